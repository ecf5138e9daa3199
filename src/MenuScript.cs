using UnityEngine;

/// <summary>
/// メニュースクリプト
/// </summary>
public class MenuScript : MonoBehaviour
{
    /// <summary>
    /// 表示状態
    /// </summary>
    [HideInInspector]
    public StateType state;

    /// <summary>
    /// 状態区分
    /// </summary>
    public enum StateType
    {
        Normal,
        Detail
    }
}
