using UnityEngine;

/// <summary>
/// 剣スキル1 (2段階)
/// </summary>
public class SwdSkill1 : StateMachineBehaviour
{
    /// <summary>
    /// 段階 (1 が1段目)
    /// </summary>
    public int state;
    public GameObject effectObj1;
    public GameObject colObj1;
    public GameObject effectObj2;
    public GameObject colObj2;
    public MonoBehaviour monoBehaviour;
}
