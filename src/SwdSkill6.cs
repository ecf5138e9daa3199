/*
 * Holds four object references for an animator state and overrides none of its callbacks.
 */
using UnityEngine;

/// <summary>
/// 剣スキル6
/// </summary>
public class SwdSkill6 : StateMachineBehaviour
{
    public GameObject effectObj;
    public GameObject colObj;
    public GameObject modelObj;
    public MonoBehaviour monoBehaviour;
}
