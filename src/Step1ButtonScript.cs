using UnityEngine;

/// <summary>
/// ステップ1のボタン
/// </summary>
public class Step1ButtonScript : MonoBehaviour
{
    /// <summary>
    /// 選択行位置
    /// </summary>
    [HideInInspector]
    public int idx;

    /// <summary>
    /// 押された場合、メニューのステップ2へ
    /// </summary>
    public void OnClick()
    {
        GameObject.FindGameObjectWithTag("Menu").GetComponent<MenuControllerScript>().step2(idx);
    }
}
