/*
 * Opens a shop menu once: OpenMenu loads the named prefab from Prefabs/Menu, places it under
 * Canvas/MainPanel, adds the zoom camera, sets menuFlg, hides the banner and runs the menu's
 * step1.
 */
using UnityEngine;

/// <summary>
/// 町のプレイヤー
/// </summary>
public class TownPlayer : MonoBehaviour
{
    /// <summary>
    /// メニュー表示中フラグ
    /// </summary>
    [HideInInspector]
    public bool menuFlg;

    /// <summary>
    /// メニューを開く (店主をタップした場合)
    /// </summary>
    /// <param name="menuName">メニュー名</param>
    public void OpenMenu(string menuName)
    {
        // While menuFlg is set, further calls do nothing, and nothing in this class clears the
        // flag.
        if (menuFlg)
        {
            return;
        }
        GameObject menuObj = Instantiate(Resources.Load("Prefabs/Menu/" + menuName) as GameObject);
        menuObj.transform.SetParent(GameObject.Find("Canvas").transform.FindChild("MainPanel"), false);
        Instantiate(Resources.Load("Prefabs/Camera/ZoomCamera") as GameObject);

        menuFlg = true;
        AdMobManagerScript.Instance.HideBanner();
        menuObj.GetComponent<MenuControllerScript>().step1();
    }
}
