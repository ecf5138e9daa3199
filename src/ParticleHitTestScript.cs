using UnityEngine;

/// <summary>
/// 攻撃判定
/// </summary>
public class ParticleHitTestScript : MonoBehaviour
{
    /// <summary>
    /// 攻撃者
    /// </summary>
    [HideInInspector]
    public GameObject parentObject;
    /// <summary>
    /// ノックバック力
    /// </summary>
    public float knockbackValue;
    /// <summary>
    /// ダメージ倍率
    /// </summary>
    public float dmgRate;
}
