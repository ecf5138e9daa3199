using UnityEngine;

/// <summary>
/// ダメージテキスト
/// </summary>
public class DmgTextScript : MonoBehaviour
{
    /// <summary>
    /// 追従する対象
    /// </summary>
    [HideInInspector]
    public Transform target;

    /// <summary>
    /// 描画更新処理
    /// </summary>
    void Update()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
