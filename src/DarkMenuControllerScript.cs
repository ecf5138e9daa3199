/*
 * Runs a town-scene shop menu that sells three kinds of goods: real-money soul stone packs and
 * unlocks, souls paid for with soul stones, and random weapon or accessory blueprints. The base
 * menu flow calls step1 to step5, decide and back. Each step destroys the buttons tagged
 * MenuButton and rebuilds the shared Content grid, while mnType, step1Idx, choiceIdx and
 * confirmType carry the player's choices from one step to the next. Real-money items go straight
 * to the Purchaser singleton from step4. Soul-stone purchases wait for a yes in step5 and then run
 * a coroutine that posts a form to the game server. On a successful reply the coroutine reloads
 * local data, deducts the cost from the cached user data and closes the menu, handing control back
 * to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;

/// <summary>
/// Subclass of MenuControllerScript driven through the step overrides; step1 must run first,
/// because it looks up and caches the decide, cancel and money objects that step2 and step4
/// dereference.
/// </summary>
public class DarkMenuControllerScript : MenuControllerScript {

    /// <summary>
    /// Index of the step1 button the player chose; later steps read mnType[step1Idx] to know which
    /// category they are serving, and back() uses it to rebuild the same step2 list.
    /// </summary>
    [HideInInspector]
    public int step1Idx = 0;
    [HideInInspector]
    public int step2Idx = 0;
    /// <summary>
    /// Set in step4 to the choice being confirmed, i.e. the value of choiceIdx passed in by decide.
    /// </summary>
    [HideInInspector]
    public int step3Idx = 0;
    /// <summary>
    /// Index of the pressed confirmation button, 0 for no and 1 for yes, as passed to step5.
    /// </summary>
    [HideInInspector]
    public int step4Idx = 0;
    /// <summary>
    /// Filled by step1 so that step1 button idx n maps to the category stored in slot n; with four
    /// buttons only slots 0 to 3 are used.
    /// </summary>
    [System.NonSerialized]
    public MenuType[] mnType = new MenuType[4];

    /// <summary>
    /// These three objects are found once, in step1, as children of this object, and stay null
    /// until then, so nothing in step2 or step4 works if step1 has not run.
    /// </summary>
    private GameObject decideButtonObj;
    private GameObject cancelButtonObj;
    private GameObject moneyObj;
    [System.NonSerialized]
    private List<ItemData> appraisalData = new List<ItemData>();
    [System.NonSerialized]
    private List<int> gold = new List<int>();
    [System.NonSerialized]
    private List<int> soul = new List<int>();


    [HideInInspector]
    public BuyType[] buyType = new BuyType[2];
    [HideInInspector]
    public int[] enchantSeq = new int[4];
    [HideInInspector]
    public int[] money = new int[2];
    /// <summary>
    /// Yen price per step2 button idx in the soul stone list: 0 to 5 for the packs, 6 and 7 for the
    /// two unlocks. Slots are written as the buttons are built, and step3 reads en[idx] only for
    /// buttons that step2 created. Index 8 (restore) has no slot, so step3 tests for it before
    /// reading a price.
    /// </summary>
    [HideInInspector]
    public int[] en = new int[9];
    [HideInInspector]
    public string[] enchantName = new string[2];
    /// <summary>
    /// Maps step4 button idx 0 to no and 1 to yes; step5 reads it with the idx of the pressed
    /// button.
    /// </summary>
    [HideInInspector]
    public ConfirmType[] confirmType = new ConfirmType[2];
    /// <summary>
    /// Souls held in exactly the order step2 lists them, so a step2 button idx, and so choiceIdx,
    /// indexes this list in step3, step4 and BuySoul.
    /// </summary>
    [HideInInspector]
    List<SoulMaster> soulMaster = new List<SoulMaster>();

    private List<ItemMaster> itemMaster = new List<ItemMaster>();
    private List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
    private List<AccMaster> accMaster = new List<AccMaster>();

    /// <summary>
    /// The current step2 selection; it starts at -1 until step2 preselects a button. decide passes
    /// it to step4, which maps it to a product id or a soulMaster entry.
    /// </summary>
    private int choiceIdx = -1;


    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /* 第1ステップの表示処理 */
    public override void step1() {
        // Resets to the top level. It clears the old buttons, sets a two-column grid of 180×120
        // cells, shows the gold and soul stone totals and the shopkeeper's notice, and builds four
        // buttons whose idx 0 to 3 matches the mnType slot set beside each one.
        state = MenuState.step1;

        // All menu buttons share the MenuButton tag, so this removes whatever the previous step
        // built.
        GameObject[] btnObjs = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject btn in btnObjs)
        {
            Destroy(btn);
        }

        GameObject contentObj = GameObject.Find("Content");
        contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
        contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);

        // The balance shown here comes from cached user data; the coroutines below lower that
        // cache after a purchase, so the next step1 shows the reduced total.
        GameObject.FindGameObjectWithTag("Menu").transform.FindChild("SubText").GetComponent<UnityEngine.UI.Text>().text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;
        GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「ソウル石が欲しい場合は\n　声をかけてくれ。\n　購入には「現実のお金」\n　がかかるから注意して\n　くれよな。」";


        // Each button's idx is the key Step1ButtonScript reports back, and it must match the
        // mnType slot written next to it.
        GameObject button1 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
        mnType[0] = MenuType.buySoulStone;
        button1.GetComponent<Step1ButtonScript>().idx = 0;
        button1.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウル石の購入";
        button1.transform.SetParent(contentObj.transform, false);

        GameObject button2 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
        mnType[1] = MenuType.buySoul;
        button2.GetComponent<Step1ButtonScript>().idx = 1;
        button2.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルの購入";
        button2.transform.SetParent(contentObj.transform, false);

        GameObject button3 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
        mnType[2] = MenuType.buyWeapon;
        button3.GetComponent<Step1ButtonScript>().idx = 2;
        button3.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図ガチャ\n(武器)";
        button3.transform.SetParent(contentObj.transform, false);

        GameObject button4 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
        mnType[3] = MenuType.buyAcc;
        button4.GetComponent<Step1ButtonScript>().idx = 3;
        button4.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図ガチャ\n(装身具)";
        button4.transform.SetParent(contentObj.transform, false);

        // The lookup runs only on the first call; later calls reuse the cached objects.
        if (decideButtonObj == null)
        {
            decideButtonObj = transform.FindChild("DecideButton").gameObject;
            cancelButtonObj = transform.FindChild("CancelButton").gameObject;
            moneyObj = transform.FindChild("MoneyText").gameObject;
        }

        // At the top level nothing is selected, so decide, cancel and the price text are hidden.
        decideButtonObj.SetActive(false);
        cancelButtonObj.SetActive(false);
        moneyObj.SetActive(false);
    }

    /* 第2ステップの表示処理 */
    public override void step2(int idx) {
        // Shows the item list for the category picked in step1; idx is that step1 button's idx. In
        // each branch one button is made non-interactable, which is how this menu marks the
        // current selection. Where choiceIdx is set here, decide works before the player taps
        // anything.
        state = MenuState.step2;
        step1Idx = idx;

        GameObject[] btnObjs = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject btn in btnObjs)
        {
            Destroy(btn);
        }

        GameObject contentObj = GameObject.Find("Content");

        switch (mnType[idx])
        {
            case MenuType.buySoulStone:
                // Every branch clears the detail text that step1 filled.
                GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;

                contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
                contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);

                // The first button shown becomes the preselection: the VIP item when adRemove is
                // 0, otherwise the chest item when expandChest is 0, otherwise the 80-stone pack.
                // An unlock whose flag is nonzero is not listed at all.
                if (DataManagerScript.Instance.userData.adRemove == 0)
                {
                    GameObject button7 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                    button7.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "VIP会員 300円";
                    // Each en slot is written next to its button, so reading the button's idx back
                    // in step3 finds the same price.
                    en[6] = 300;
                    button7.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "宿屋のソウルストーン消費が免除される";
                    button7.GetComponent<Step2ButtonScript>().idx = 6;
                    button7.transform.SetParent(contentObj.transform, false);
                    button7.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    choiceIdx = 6;
                }

                if (DataManagerScript.Instance.userData.expandChest == 0)
                {
                    GameObject button8 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                    button8.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "倉庫拡張 300円";
                    en[7] = 300;
                    button8.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "宿屋の拡張とは別で100個拡張";
                    button8.GetComponent<Step2ButtonScript>().idx = 7;
                    button8.transform.SetParent(contentObj.transform, false);
                    // The chest item is preselected only when the VIP button above is absent, so
                    // at most one button starts disabled.
                    if (DataManagerScript.Instance.userData.adRemove != 0)
                    {
                        button8.GetComponent<UnityEngine.UI.Button>().interactable = false;
                        choiceIdx = 7;
                    }
                }

                GameObject button0 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button0.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×80個 100円";
                en[0] = 100;
                button0.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを80個入手";
                button0.GetComponent<Step2ButtonScript>().idx = 0;
                button0.transform.SetParent(contentObj.transform, false);
                if (DataManagerScript.Instance.userData.adRemove != 0 && DataManagerScript.Instance.userData.expandChest != 0)
                {
                    button0.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    choiceIdx = 0;
                }

                GameObject button1 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button1.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×330個 400円";
                en[1] = 400;
                button1.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを330個入手";
                button1.GetComponent<Step2ButtonScript>().idx = 1;
                button1.transform.SetParent(contentObj.transform, false);

                GameObject button2 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button2.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×670個 800円";
                en[2] = 800;
                button2.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを670個入手";
                button2.GetComponent<Step2ButtonScript>().idx = 2;
                button2.transform.SetParent(contentObj.transform, false);

                GameObject button3 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button3.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×1020個 1200円";
                button3.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを1020個入手";
                button3.GetComponent<Step2ButtonScript>().idx = 3;
                button3.transform.SetParent(contentObj.transform, false);
                en[3] = 1200;

                GameObject button4 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button4.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×2490個 3000円";
                button4.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを2490個入手";
                button4.GetComponent<Step2ButtonScript>().idx = 4;
                button4.transform.SetParent(contentObj.transform, false);
                en[4] = 3000;

                GameObject button5 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button5.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "SS×4120個 5000円";
                button5.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "ソウルストーンを4120個入手";
                button5.GetComponent<Step2ButtonScript>().idx = 5;
                button5.transform.SetParent(contentObj.transform, false);
                en[5] = 5000;

                GameObject restoreButton = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                restoreButton.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "購入の復元";
                restoreButton.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "購入済みの商品を復元";
                // The restore entry uses idx 8, and step3 and step4 test choiceIdx == 8 before
                // they read a price or pick a product id.
                restoreButton.GetComponent<Step2ButtonScript>().idx = 8;
                restoreButton.transform.SetParent(contentObj.transform, false);
                
                decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "購　入";
                // The price text matches the preselection. It reads 100 yen only when both unlocks
                // are owned, so the 80-stone pack is first; otherwise it reads 300 yen for the VIP
                // or chest item.
                if (DataManagerScript.Instance.userData.adRemove != 0 && DataManagerScript.Instance.userData.expandChest != 0)
                {

                    moneyObj.GetComponent<UnityEngine.UI.Text>().text = "現実のお金がかかります！\n購入価格 100円";
                }
                else
                {
                    moneyObj.GetComponent<UnityEngine.UI.Text>().text = "現実のお金がかかります！\n購入価格 300円";
                }
                moneyObj.SetActive(true);
                decideButtonObj.SetActive(true);
                cancelButtonObj.SetActive(true);
                break;

            case MenuType.buySoul:
                contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
                contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);

                GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;

                // Lists souls flagged for the store that the player does not own yet, meaning no
                // soulData entry has the same soulSeq, sorted by sortNo. The anonymous wrapper
                // only carries the master row.
                var newSoulMaster = DataManagerScript.Instance.masterData.soulMaster.Where(sm => sm.storeFlg == true && DataManagerScript.Instance.soulData.Any(c => sm.seq == c.soulSeq) != true).OrderBy(sm => sm.sortNo).Select(sm => new { sm = sm }).ToList();
                
                int cnt = 0;
                // soulMaster is rebuilt in the same order as the buttons, so button idx equals
                // list index; choiceIdx 0 preselects the first soul.
                soulMaster.Clear();
                choiceIdx = 0;
                foreach (var tmp in newSoulMaster)
                {
                    GameObject button = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button") as GameObject);
                    soulMaster.Add(tmp.sm);

                    button.GetComponent<Step2ButtonScript>().idx = cnt;
                    button.transform.FindChild("Image").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Sprite/" + tmp.sm.fileName);
                    button.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = tmp.sm.name;
                    button.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = CommonManagerScript.Instance.GetStoreSoulParamText(tmp.sm);
                    button.transform.SetParent(contentObj.transform, false);
                    if (cnt == 0)
                    {
                        button.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                    cnt++;
                }
                // With nothing for sale no button is built and soulMaster stays empty, so the
                // price line below, which reads soulMaster[0], runs only when at least one soul is
                // listed.
                if (newSoulMaster.Count() > 0)
                {
                    decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "購　入";
                    moneyObj.GetComponent<UnityEngine.UI.Text>().text = "購入価格 " + soulMaster[0].soul + "SS";
                    moneyObj.SetActive(true);
                    decideButtonObj.SetActive(true);
                    cancelButtonObj.SetActive(true);
                }
                break;

            case MenuType.buyWeapon:
                contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
                contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);

                GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;

                // The weapon blueprint has a single entry at idx 0 with a flat price of 80 soul
                // stones, shown disabled as the selected entry.
                GameObject button5_1 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button5_1.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図ガチャ(武器)";
                button5_1.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図に記されている素材を集めて\n武器屋で武器を作成しよう！\n作成した武器は必ずレジェンダリーとなります\n尚、オプションは到達階層までの適切な値が付きます";
                button5_1.GetComponent<Step2ButtonScript>().idx = 0;
                button5_1.transform.SetParent(contentObj.transform, false);

                button5_1.GetComponent<UnityEngine.UI.Button>().interactable = false;

                decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "購　入";
                moneyObj.GetComponent<UnityEngine.UI.Text>().text = "購入価格 80SS";
                moneyObj.SetActive(true);
                decideButtonObj.SetActive(true);
                cancelButtonObj.SetActive(true);
                break;

            case MenuType.buyAcc:
                contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
                contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);

                GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;

                // Same layout as the weapon blueprint: one entry at idx 0 priced at 80 soul
                // stones.
                GameObject button6_1 = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide4Step2Button") as GameObject);
                button6_1.transform.FindChild("NameText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図ガチャ(装身具)";
                button6_1.transform.FindChild("ParamText").gameObject.GetComponent<UnityEngine.UI.Text>().text = "設計図に記されている素材を集めて\n装身具屋で装身具を作成しよう！\n作成した装身具は必ずレジェンダリーとなります\n尚、オプションは到達階層までの適切な値が付きます";
                button6_1.GetComponent<Step2ButtonScript>().idx = 0;
                button6_1.transform.SetParent(contentObj.transform, false);
                
                button6_1.GetComponent<UnityEngine.UI.Button>().interactable = false;

                decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "購　入";
                moneyObj.GetComponent<UnityEngine.UI.Text>().text = "購入価格 80SS";
                moneyObj.SetActive(true);
                decideButtonObj.SetActive(true);
                cancelButtonObj.SetActive(true);
                break;
        }

        // Puts the shared MenuScript into its Detail state once any category is shown.
        GameObject obj = GameObject.FindGameObjectWithTag("Menu");
        obj.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
    }

    /* 第3ステップの表示処理 */
    public override void step3(int idx) {
        // Called when a step2 button is tapped; idx is that button's idx. It moves the selection
        // mark by disabling the tapped button and re-enabling the others, then refreshes the price
        // text for the category held in step1Idx. state is left as step2 set it, so back() from
        // here behaves as it does at step2.
        choiceIdx = idx;

        GameObject[] btnObjs = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject btn in btnObjs)
        {
            // Every MenuButton at this point comes from step2 and carries a Step2ButtonScript.
            if (btn.GetComponent<Step2ButtonScript>().idx == idx)
            {
                btn.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }
            else
            {
                btn.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }
        switch (mnType[step1Idx])
        {
            case MenuType.buySoulStone:
                // Restore costs nothing, so the decide label and price text switch to restore
                // wording. Any other idx reads its yen price from en; for example idx 4 shows
                // 3000.
                if (choiceIdx == 8)
                {
                    decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "復　元";
                    GameObject.Find("MoneyText").GetComponent<UnityEngine.UI.Text>().text = "復元費用は0円です\n復元価格 0円";
                }
                else
                {
                    decideButtonObj.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "購　入";
                    GameObject.Find("MoneyText").GetComponent<UnityEngine.UI.Text>().text = "現実のお金がかかります！\n購入価格 " + en[idx] + "円";
                }
                break;

            case MenuType.buySoul:
                // soulMaster[idx] is valid because step2 numbered the buttons from this same list.
                GameObject.Find("MoneyText").GetComponent<UnityEngine.UI.Text>().text = "購入価格 " + soulMaster[idx].soul + "SS";
                break;

            case MenuType.buyWeapon:
                GameObject.Find("MoneyText").GetComponent<UnityEngine.UI.Text>().text = "購入価格 80SS";
                break;

            case MenuType.buyAcc:
                GameObject.Find("MoneyText").GetComponent<UnityEngine.UI.Text>().text = "購入価格 80SS";
                break;
        }
    }

    /* 第4ステップの表示処理 */
    public override void step4(int idx) {
        // Reached through decide with choiceIdx. It replaces the list with a no/yes pair whose idx
        // 0 and 1 match confirmType, then either starts a store transaction or asks the player to
        // confirm a soul stone purchase.
        state = MenuState.step4;
        step3Idx = idx;

        GameObject[] btnObjs = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject btn in btnObjs)
        {
            Destroy(btn);
        }

        GameObject contentObj = GameObject.Find("Content");

        contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
        contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);

        GameObject button0 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
        button0.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "いいえ";
        button0.GetComponent<Step4ButtonScript>().idx = 0;
        confirmType[0] = ConfirmType.no;
        button0.transform.SetParent(contentObj.transform, false);

        GameObject button1 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
        button1.transform.FindChild("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = "はい";
        button1.GetComponent<Step4ButtonScript>().idx = 1;
        confirmType[1] = ConfirmType.yes;
        button1.transform.SetParent(contentObj.transform, false);

        // The category comes from step1Idx, not from idx; idx here is only kept in step3Idx.
        switch (mnType[step1Idx])
        {
            case MenuType.buySoulStone:
                // Soul stone items do not wait for confirmation. Restore or the purchase starts
                // here, and the menu and zoom camera are destroyed at once, so the no/yes pair
                // built above goes with them. choiceIdx 0 to 7 map to product ids in the same
                // order as the step2 buttons.
                if (choiceIdx == 8)
                {
                    Purchaser.Instance.RestorePurchases();
                }
                else
                {
                    string productId = string.Empty;
                    switch (choiceIdx)
                    {
                        case 0:
                            productId = "ss1";
                            break;
                        case 1:
                            productId = "ss2";
                            break;
                        case 2:
                            productId = "ss3";
                            break;
                        case 3:
                            productId = "ss4";
                            break;
                        case 4:
                            productId = "ss5";
                            break;
                        case 5:
                            productId = "ss6";
                            break;
                        case 6:
                            productId = "ad_remove";
                            break;
                        case 7:
                            productId = "expand_chest";
                            break;
                    }
                    Purchaser.Instance.BuyProductID(productId);
                }


                GameObject menu2 = GameObject.FindGameObjectWithTag("Menu");
                Destroy(GameObject.Find("ZoomCamera(Clone)"));
                Destroy(menu2);

                GameObject playerObj2 = GameObject.Find("Player");
                // Clearing menuFlg hands control back to the player.
                playerObj2.GetComponent<TownPlayer>().menuFlg = false;
                
                break;

            case MenuType.buySoul:
                // Compares the cached soul stone balance with the chosen soul's price. When the
                // player is short, the text says so and yes is disabled, leaving only no.
                if (DataManagerScript.Instance.userData.soul < soulMaster[choiceIdx].soul)
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「ソウル石が足りないみたいだな」";

                    if (DataManagerScript.Instance.userData.soul < soulMaster[choiceIdx].soul)
                    {
                        button1.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                }
                else
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「" + soulMaster[choiceIdx].name + "を\n　" + soulMaster[choiceIdx].soul + "SSで購入しますか？」";
                }
                break;

            // Blueprints use the same check against the fixed price of 80.
            case MenuType.buyWeapon:
                if (DataManagerScript.Instance.userData.soul < 80)
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「ソウル石が足りないみたいだな」";

                    if (DataManagerScript.Instance.userData.soul < 80)
                    {
                        button1.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                }
                else
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「設計図ガチャ(武器)を\n 80SSで購入しますか？」";
                }
                break;

            case MenuType.buyAcc:
                if (DataManagerScript.Instance.userData.soul < 80)
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「ソウル石が足りないみたいだな」";

                    if (DataManagerScript.Instance.userData.soul < 80)
                    {
                        button1.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                }
                else
                {
                    GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<UnityEngine.UI.Text>().text = "「設計図ガチャ(装身具)を\n 80SSで購入しますか？」";
                }
                break;
        }
        // These stay hidden during confirmation; step2 shows them again if the player answers no.
        moneyObj.SetActive(false);
        decideButtonObj.SetActive(false);
        cancelButtonObj.SetActive(false);
    }

    /* 第5ステップの表示処理 */
    public override void step5(int idx) {
        // idx is the pressed confirmation button. No rebuilds the step2 list for the same
        // category, which resets the selection to step2's default.
        state = MenuState.step5;
        step4Idx = idx;


        if (confirmType[idx] == ConfirmType.no)
        {
            step2(step1Idx);
        }
        else
        {
            // Yes locks every menu button and the back button, so nothing else can fire while the
            // server request runs.
            GameObject[] btnObjs = GameObject.FindGameObjectsWithTag("MenuButton");
            foreach (GameObject btn in btnObjs)
            {
                btn.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }

            GameObject backBtnObj = GameObject.FindGameObjectWithTag("BackButton");
            backBtnObj.GetComponent<UnityEngine.UI.Button>().interactable = false;


            // buySoulStone has no case because step4 already started that transaction and closed
            // the menu.
            switch (mnType[step1Idx])
            {
                case MenuType.buySoul:
                    StartCoroutine(BuySoul());
                    break;

                case MenuType.buyWeapon:
                    StartCoroutine(BuyWeaponPrint());
                    break;

                case MenuType.buyAcc:
                    StartCoroutine(BuyAccPrint());
                    break;
            }
        }
    }

    public override void step6(int idx) {

    }

    public override void step7(int idx) {

    }

    public override void step8(int idx) {

    }


    public override void decide(int type) {
        // The type argument is ignored; confirmation always opens for the current choiceIdx.
        step4(choiceIdx);
    }

    public override void back() {
        // From the top level, the menu and zoom camera are destroyed, player control is restored
        // and the banner is shown again. From step2, back returns to step1, and from steps 3 to 5
        // it rebuilds the step2 list for the same category. Steps 6 to 8 do nothing.
        switch (state)
        {
            case MenuState.step1:
                GameObject menu = GameObject.FindGameObjectWithTag("Menu");
                GameObject camera = GameObject.Find("ZoomCamera(Clone)");
                Destroy(menu);
                Destroy(camera);

                GameObject playerObj = GameObject.Find("Player");
                playerObj.GetComponent<TownPlayer>().menuFlg = false;
                AdMobManagerScript.Instance.ShowBanner();
                break;

            case MenuState.step2:
                step1();
                break;

            case MenuState.step3:
                step2(step1Idx);
                break;

            case MenuState.step4:
                step2(step1Idx);

                break;

            case MenuState.step5:
                step2(step1Idx);
                break;

            case MenuState.step6:
                break;

            case MenuState.step7:
                break;

            case MenuState.step8:
                break;
        }

    }

    private IEnumerator BuySoul()
    {
        // Posts the user seq and the chosen soul's seq, name and price to the buy_soul endpoint,
        // whose path includes the value from GetSqlVersion; wepSeq and accSeq are sent as 0.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("soulSeq", soulMaster[choiceIdx].seq);
        form.AddField("name", soulMaster[choiceIdx].name);
        form.AddField("money", soulMaster[choiceIdx].soul);
        form.AddField("wepSeq", 0);
        form.AddField("accSeq", 0);
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/buy_soul.php", CommonManagerScript.Instance.GetSqlVersion), form.data);

        // Yielding the WWW suspends the coroutine until the request completes.
        yield return result;

        Debug.Log(result.text);

        // Success means no transport error and a reply that does not begin with ERR. A reply
        // shorter than three characters counts as success, and the length test keeps Substring
        // from throwing on it.
        if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
        {
            Debug.Log("購入完了");

            // The reply goes to SetSoulData to refresh owned souls. Sorting afterwards puts
            // soulData in soulSeq order before the companions are rebuilt from it.
            LoadObjScript.Instance.SetSoulData(result.text);

            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
            // The popup text and the deduction below both read soulMaster[choiceIdx], so choiceIdx
            // must not change while the request runs; step5 ensures this by disabling every
            // button.
            resultObj.GetComponent<TextFx.TextFxUGUI>().text = soulMaster[choiceIdx].name + "のソウルを購入しました！";
            resultObj.transform.localScale = new Vector3(1, 1, 1);
            resultObj.transform.SetParent(canvasObj.transform, false);

            DataManagerScript.Instance.soulData = DataManagerScript.Instance.soulData.OrderBy(m => m.soulSeq).ToList();

            // Companions are reinitialised, their existing CompanionParent objects destroyed, and
            // the companions created again so the new soul appears.
            CommonManagerScript.Instance.InitCompanion();

            GameObject[] objs = GameObject.FindGameObjectsWithTag("CompanionParent");
            foreach (var obj in objs)
            {
                Destroy(obj);
            }

            CommonManagerScript.Instance.CreateCompanion();

            // The cached balance drops by the same price sent as money, keeping the local total in
            // step with the charge without reloading user data.
            DataManagerScript.Instance.userData.soul -= soulMaster[choiceIdx].soul;

            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);

            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;


        }
        else
        {
            // On failure the reply goes to connectErrFunc and the coroutine ends; the menu stays
            // open with the buttons step5 disabled.
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }
    }

    // 武器ガチャ印刷
    private IEnumerator BuyWeaponPrint() {
        // The blueprint is chosen on the client from non-deleted item masters of type 3, with
        // equal odds. The int overload of Random.Range excludes its maximum, so with 5 entries the
        // index is 0 to 4. The list must not be empty, since Range(0, 0) returns 0.
        List<ItemMaster> itemMasterList = DataManagerScript.Instance.masterData.itemMaster.Where(im => im.type == 3 && im.deleteFlg == false).ToList();
        ItemMaster itemMaster = itemMasterList[UnityEngine.Random.Range(0, itemMasterList.Count())];

        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("itemSeq", itemMaster.seq);
        form.AddField("name", itemMaster.name);
        form.AddField("money", 80);

        // The price is fixed at 80, the same figure step2 shows and step4 checks.
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/buy_weapon_print.php", CommonManagerScript.Instance.GetSqlVersion), form.data);

        yield return result;

        Debug.Log(result.text);

        if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
        {
            Debug.Log("ガチャ完了");

            // itemData is emptied first, so the reply passed to SetItemData is loaded into a clean
            // list.
            DataManagerScript.Instance.itemData.Clear();
            LoadObjScript.Instance.SetItemData(result.text);
            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            // The result popup gets empty text and receives the item's name through GathaScript;
            // its scale is set to 1 after parenting.
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/GathaText") as GameObject);

            resultObj.GetComponent<TextFx.TextFxUGUI>().text = string.Empty;
            resultObj.GetComponent<GathaScript>().getName = itemMaster.name;
            resultObj.transform.SetParent(canvasObj.transform, false); resultObj.transform.localScale = new Vector3(1, 1, 1);

            

            // The cached balance drops by the 80 sent as money.
            DataManagerScript.Instance.userData.soul -= 80;

            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);

            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }
    }

    // 装身具ガチャ印刷
    private IEnumerator BuyAccPrint()
    {
        // Same flow as BuyWeaponPrint, but it draws from type 5 item masters and posts to the
        // accessory print endpoint.
        List<ItemMaster> itemMasterList = DataManagerScript.Instance.masterData.itemMaster.Where(im => im.type == 5 && im.deleteFlg == false).ToList();
        ItemMaster itemMaster = itemMasterList[UnityEngine.Random.Range(0, itemMasterList.Count())];

        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("itemSeq", itemMaster.seq);
        form.AddField("name", itemMaster.name);
        form.AddField("money", 80);

        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/buy_acc_print.php", CommonManagerScript.Instance.GetSqlVersion), form.data);

        yield return result;

        Debug.Log(result.text);

        if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
        {
            Debug.Log("ガチャ完了");

            // Same reload order as the weapon case: clear itemData, then load the server reply
            // into it.
            DataManagerScript.Instance.itemData.Clear();

            LoadObjScript.Instance.SetItemData(result.text);

            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/GathaText") as GameObject);

            resultObj.GetComponent<TextFx.TextFxUGUI>().text = string.Empty;
            resultObj.GetComponent<GathaScript>().getName = itemMaster.name;
            resultObj.transform.SetParent(canvasObj.transform, false); resultObj.transform.localScale = new Vector3(1, 1, 1);

            DataManagerScript.Instance.userData.soul -= 80;

            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);

            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }
    }

    // 装身具のデータを作成する
    private void SetAccData(int type, int seq, WWWForm form)
    {
        // Finds the item master with the given type and seq, follows its compSeq to the matching
        // accMaster row, and writes that accessory's fields into form. SingleOrDefault throws if
        // more than one row matches.
        AccMaster accMaster = DataManagerScript.Instance.masterData.itemMaster.Where(im => im.type == type && im.seq == seq).Join(DataManagerScript.Instance.masterData.accMaster, im => im.compSeq, am => am.seq, (im, am) => am).SingleOrDefault();

        form.AddField("rare", 1);
        form.AddField("name", accMaster.name);
        // Each stat is base×0.7 plus base×a random 0 to 0.6, so it falls between 70% and 130% of
        // base. For example, hp 200 with a roll of 0.25 gives 140 + 50 = 190. The float is sent as
        // its string form.
        form.AddField("hp", (accMaster.hp * 0.7f + accMaster.hp * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        form.AddField("sp", (accMaster.sp * 0.7f + accMaster.sp * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        form.AddField("atk", (accMaster.atk * 0.7f + accMaster.atk * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        form.AddField("def", (accMaster.def * 0.7f + accMaster.def * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        form.AddField("acc", (accMaster.acc * 0.7f + accMaster.acc * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        form.AddField("eva", (accMaster.eva * 0.7f + accMaster.eva * UnityEngine.Random.Range(0f, 0.6f)).ToString());
        // The special ability slots and cost are always 0, rare is always 1, and gold is copied
        // from the master row.
        form.AddField("spAbility1", 0);
        form.AddField("spValue1_1", 0);
        form.AddField("spValue1_2", 0);
        form.AddField("spValue1_3", 0);
        form.AddField("spAbility2", 0);
        form.AddField("spValue2_1", 0);
        form.AddField("spValue2_2", 0);
        form.AddField("spValue2_3", 0);
        form.AddField("spAbility3", 0);
        form.AddField("spValue3_1", 0);
        form.AddField("spValue3_2", 0);
        form.AddField("spValue3_3", 0);
        form.AddField("cost", 0);
        form.AddField("gold", accMaster.gold);
    }

    /// <summary>
    /// Values match the step1 button idx that step1 assigns to each mnType slot.
    /// </summary>
    public enum MenuType
    {
        buySoulStone = 0,
        buySoul = 1,
        buyWeapon = 2,
        buyAcc = 3,
    }

    public enum BuyType
    {
        gold = 0,
        soul = 1,
    }

    /// <summary>
    /// no is idx 0 and yes is idx 1 of the two buttons step4 builds.
    /// </summary>
    public enum ConfirmType
    {
        no = 0,
        yes = 1,
    }
}
