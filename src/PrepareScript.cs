using UnityEngine;

/// <summary>
/// フィールド準備スクリプト
/// </summary>
public class PrepareScript : MonoBehaviour
{
    /// <summary>
    /// フィールド準備データ
    /// </summary>
    public class PrepareData
    {
        public int firstPlayKbn;
    }
}
