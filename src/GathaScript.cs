using UnityEngine;

/// <summary>
/// ガチャ結果テキスト
/// </summary>
public class GathaScript : MonoBehaviour
{
    /// <summary>
    /// 入手した名前
    /// </summary>
    [HideInInspector]
    public string getName;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        GetComponent<TextFx.TextFxUGUI>().text = getName;
    }
}
