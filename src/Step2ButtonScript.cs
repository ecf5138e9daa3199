using UnityEngine;

/// <summary>
/// ステップ2のボタン
/// </summary>
public class Step2ButtonScript : MonoBehaviour
{
    /// <summary>
    /// 選択行位置
    /// </summary>
    [HideInInspector]
    public int idx;

    /// <summary>
    /// 押された場合、メニューのステップ3へ
    /// </summary>
    public void OnClick()
    {
        GameObject.FindGameObjectWithTag("Menu").GetComponent<MenuControllerScript>().step3(idx);
    }
}
