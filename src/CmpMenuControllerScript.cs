/*
 * Shows one companion's details: step1 marks the menu as being at step1, calls InitCompanion, then
 * writes the detail text for comData[step1Idx] into the DetailText child of the object tagged
 * Menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// コンパニオンメニューコントローラクラス
/// </summary>
public class CmpMenuControllerScript : MenuControllerScript
{
    /// <summary>
    /// 選択中のコンパニオン
    /// </summary>
    [HideInInspector]
    public int step1Idx;

    /// <summary>
    /// ステップ1の処理 (ステータスを表示)
    /// </summary>
    public override void step1()
    {
        state = MenuState.step1;

        CommonManagerScript.Instance.InitCompanion();
        GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
        // step1Idx is 0 unless it was set before, so the first companion is shown by default.
        menuObj.transform.FindChild("DetailText").GetComponent<Text>().text = CommonManagerScript.Instance.GetCompanionDetailText(DataManagerScript.Instance.comData[step1Idx]);
    }
}
