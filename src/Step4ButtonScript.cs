using UnityEngine;

/// <summary>
/// ステップ4のボタン
/// </summary>
public class Step4ButtonScript : MonoBehaviour
{
    /// <summary>
    /// 選択行位置
    /// </summary>
    [HideInInspector]
    public int idx;

    /// <summary>
    /// 押された場合、メニューのステップ5へ
    /// </summary>
    public void OnClick()
    {
        GameObject.FindGameObjectWithTag("Menu").GetComponent<MenuControllerScript>().step5(idx);
    }
}
