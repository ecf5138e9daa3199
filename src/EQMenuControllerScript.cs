/*
 * Equipment menu: step1 sets the state, calls SetStatus first, then writes GetEquipDetailText's
 * result into the DetailText child of the object tagged Menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装備メニューコントローラクラス
/// </summary>
public class EQMenuControllerScript : MenuControllerScript
{
    /// <summary>
    /// ステップ1の処理 (ステータスを表示)
    /// </summary>
    public override void step1()
    {
        state = MenuState.step1;

        CommonManagerScript.Instance.SetStatus();
        GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
        menuObj.transform.FindChild("DetailText").GetComponent<Text>().text = CommonManagerScript.Instance.GetEquipDetailText();
    }
}
