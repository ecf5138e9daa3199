using UnityEngine;

/// <summary>
/// 町のコンパニオン
/// </summary>
public class TownCompanion : MonoBehaviour
{
    /// <summary>
    /// コンパニオン番号
    /// </summary>
    [HideInInspector]
    public int comIdx;
}
