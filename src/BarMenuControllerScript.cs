/*
 * Runs the bar's sortie menu, a multi-step dialog that takes the player from picking a dungeon
 * layer to entering that layer. step1 builds one button per unlocked layer. step2 counts stored
 * gear against storage capacity, checks that a weapon is equipped, and shows a no/yes prompt whose
 * yes button is disabled when either check fails. step3 either returns to step1 or resets and
 * saves the run data, then fades into the event or battle scene. The inherited state field records
 * the current step, and back() uses it together with step1Idx to rebuild the previous screen.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バメニューコントローラクラス
/// </summary>
public class BarMenuControllerScript : MenuControllerScript
{
    /// <summary>
    /// 更新区分
    /// </summary>
    int updateKbn;
    /// <summary>
    /// 選択肢区分
    /// </summary>
    [HideInInspector]
    public MenuType[] mnType = new MenuType[4];
    /// <summary>
    /// 確認区分
    /// </summary>
    [HideInInspector]
    public ConfirmType[] confirmType = new ConfirmType[2];

    /// <summary>
    /// 確認区分
    /// </summary>
    public enum ConfirmType
    {
        no,
        yes
    }

    /// <summary>
    /// メニュー区分
    /// </summary>
    public enum MenuType
    {
        main,
        sub,
        sp,
        multi
    }

    /// <summary>
    /// 現在のステップ1の選択
    /// </summary>
    [HideInInspector]
    public int step1Idx;
    /// <summary>
    /// 現在のステップ2の選択
    /// </summary>
    [HideInInspector]
    public int step2Idx;
    /// <summary>
    /// 現在のステップ3の選択
    /// </summary>
    [HideInInspector]
    public int step3Idx;
    /// <summary>
    /// 現在のステップ4の選択
    /// </summary>
    [HideInInspector]
    public int step4Idx;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// 描画更新処理
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// ステップ1の処理
    /// </summary>
    public override void step1()
    {

        // back() switches on state, so it must be set here before the buttons are rebuilt.
        state = MenuState.step1;

        //ボタンを削除
        GameObject[] buttonObj = GameObject.FindGameObjectsWithTag("MenuButton");
        // Removes the buttons left by whichever step was shown before, so each step starts from an
        // empty Content panel.
        foreach (GameObject obj in buttonObj)
        {
            Destroy(obj);
        }

        //コンテンツパネルを取得
        GameObject content = GameObject.Find("Content");

        //解説テキスト
        GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
        // The Menu-tagged object must have a DetailText child holding a Text component, or this
        // line throws.
        Text text = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
        text.text = "「冒険者の行き先を\n\u3000サポートするわ。\n\u3000どこに向かいたいのか\n\u3000教えてね。」";


        //ボタンを生成
        for (int i = DataManagerScript.Instance.userData.eventLayer - 1; i >= 0; i--)
        {
            // The loop counts down from eventLayer - 1 to 0, so buttons are added deepest layer
            // first. For example, eventLayer 3 yields buttons 3層, 2層, 1層 in that order. If
            // eventLayer is 0 or less, no buttons are made.
            GameObject tmpPrefab = (GameObject)Resources.Load("Prefabs/Menu/Button/NormalStep1Button");
            GameObject tmpButton = Instantiate(tmpPrefab);
            // idx holds the 1-based layer number shown on the button, not the loop index.
            tmpButton.GetComponent<Step1ButtonScript>().idx = 1 + i;
            tmpButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = (1 + i) + "層";
            tmpButton.transform.SetParent(content.transform, false);
        }
    }

    /// <summary>
    /// ステップ2の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step2(int idx)
    {

        state = MenuState.step2;
        // The chosen layer is kept in step1Idx so step3 can set escapeLayer and back() can rebuild
        // this screen.
        step1Idx = idx;

        //ボタンを削除
        GameObject[] buttonObj = GameObject.FindGameObjectsWithTag("MenuButton");
        foreach (GameObject obj in buttonObj)
        {
            Destroy(obj);
        }

        //コンテンツパネルを取得
        GameObject content = GameObject.Find("Content");

        // cnt ends as the number of stored items: all weapons and accessories minus those
        // referenced by a soul's weaponSeq, acc1Seq or acc2Seq. For example, 12 weapons with 3
        // equipped plus 8 accessories with 2 in acc1 and 1 in acc2 gives 9 + 5 = 14.
        int cnt = 0;

        // Join yields one result per matching pair, so an item referenced by two souls is counted,
        // and later subtracted, twice.
        var weaponCount = DataManagerScript.Instance.weaponData
            .Join(DataManagerScript.Instance.soulData,
            wd => wd.seq,
            sd => sd.weaponSeq,
            (wd, sd) => wd)
            .Count();

        //アクセサリ2をカウント
        var acc1Count = DataManagerScript.Instance.accData
            .Join(DataManagerScript.Instance.soulData,
            ad => ad.seq,
            sd => sd.acc1Seq,
            (ad, sd) => ad)
            .Count();

        //アクセサリ3をカウント
        var acc2Count = DataManagerScript.Instance.accData
            .Join(DataManagerScript.Instance.soulData,
            ad => ad.seq,
            sd => sd.acc2Seq,
            (ad, sd) => ad)
            .Count();

        //倉庫にある武器をカウント
        cnt += DataManagerScript.Instance.weaponData.Count - weaponCount;

        //倉庫にあるアクセサリをカウント
        cnt += DataManagerScript.Instance.accData.Count - acc1Count - acc2Count;

        //アクティブにしている武器を取得
        SoulData soulData = DataManagerScript.Instance.soulData.Where(m => m.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();

        //解説テキスト
        GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
        // The message set below depends on which check fails; the storage check is tested first,
        // so it wins when both fail.
        Text text = menuObj.transform.FindChild("DetailText").GetComponent<Text>();

        // Capacity is storageNum + expandChest, and the test is strictly greater. With 10 + 5, a
        // cnt of 15 passes and 16 is blocked.
        if (cnt > DataManagerScript.Instance.userData.storageNum + DataManagerScript.Instance.userData.expandChest)
        {
            text.text = "「倉庫がいっぱいみたいね。\n\u3000女将さん困ってたわよ。\n\u3000出撃は整理をしてから\n\u3000にした方がいいわ。」";
        }
        else if (soulData.weaponSeq == 0)
        {
            // A weaponSeq of 0 is treated as no weapon equipped, matching the message's wording.
            text.text = "「武器を装備していないと\n\u3000出撃出来ないわよ」";
        }
        else
        {
            // Both checks passed, so the prompt names the chosen layer, e.g. step1Idx 4 shows 4層.
            text.text = "「迷宮の " + step1Idx + "層\n\u3000に出撃するのね？」";
        }

        //ボタンを生成
        GameObject tmpPrefab1 = (GameObject)Resources.Load("Prefabs/Menu/Button/NormalStep2Button");

        //「いいえ」ボタンの作成
        GameObject tmpButton1 = Instantiate(tmpPrefab1);
        // Button idx 0 is "no"; step3 looks up confirmType by this idx.
        tmpButton1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
        tmpButton1.GetComponent<Step2ButtonScript>().idx = 0;
        // confirmType maps button idx to meaning: index 0 is no and index 1 is yes.
        confirmType[0] = ConfirmType.no;
        tmpButton1.transform.SetParent(content.transform, false);

        GameObject tmpPrefab2 = (GameObject)Resources.Load("Prefabs/Menu/Button/NormalStep2Button");

        //「はい」ボタンの作成
        GameObject tmpButton2 = Instantiate(tmpPrefab2);
        // Uses the same prefab as the no button, distinguished only by text and idx.
        tmpButton2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
        tmpButton2.GetComponent<Step2ButtonScript>().idx = 1;
        // Sets index 1 to yes, so step3 receiving idx 1 takes the sortie branch.
        confirmType[1] = ConfirmType.yes;
        tmpButton2.transform.SetParent(content.transform, false);

        // Repeats the two blocking checks and disables only the yes button, leaving no usable so
        // the player can return.
        if (cnt > DataManagerScript.Instance.userData.storageNum + DataManagerScript.Instance.userData.expandChest
            || soulData.weaponSeq == 0)
        {
            Button tmpBtn2 = tmpButton2.GetComponent<Button>();
            tmpBtn2.interactable = false;
        }
    }

    /// <summary>
    /// ステップ3の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step3(int idx)
    {

        // Recorded so back() from this state calls step2(step1Idx).
        state = MenuState.step3;
        step2Idx = idx;

        //確認タイプが「いいえ」の場合
        if (confirmType[idx] == ConfirmType.no)
        {
            // Choosing no rebuilds the layer list from scratch.
            step1();
        }
        else
        {
            var buttons = GameObject.FindGameObjectsWithTag("MenuButton");

            //音楽ボリュームを保存
            BGMManagerScript.Instance.loadElimBGM();

            // Every menu button, plus the back button below, is made non-interactive so no further
            // input reaches the menu during the fade and scene load.
            foreach (var button in buttons)
            {
                var tmpBtn = button.GetComponent<Button>();
                tmpBtn.interactable = false;
            }

            var backButton = GameObject.FindGameObjectWithTag("BackButton");
            var tmpBackButton = backButton.GetComponent<Button>();
            tmpBackButton.interactable = false;

            //エスケープ階層
            if (step1Idx != 0)
            {
                // escapeLayer changes only when step1Idx is nonzero; otherwise the previous value
                // is kept. It then drives clearRate, the saved layer and the BGM choice.
                DataManagerScript.Instance.userData.escapeLayer = step1Idx;
            }

            //ボス戦闘中フラグをオフにする
            CommonManagerScript.Instance.bossFlg = false;

            //PCからの脱出フラグをオフにする
            CommonManagerScript.Instance.escapeFlg = false;

            //消去数をリセットする
            CommonManagerScript.Instance.InitTimerCount();

            #region "GetData"

            // Rewards gathered in the previous run are cleared before the new run's GetData is
            // built and saved.
            DataManagerScript.Instance.getData.exp = 0;
            DataManagerScript.Instance.getData.gold = 0;
            DataManagerScript.Instance.getData.soul = 0;

            DataManagerScript.Instance.getData.itemList.Clear();
            DataManagerScript.Instance.getData.weaponList.Clear();
            DataManagerScript.Instance.getData.accList.Clear();

            // doubleFlg starts off for each new run.
            DataManagerScript.Instance.getData.doubleFlg = false;

            //ソウルデータを取得
            var soulData = DataManagerScript.Instance.soulData.Where(m => m.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();

            //キャラクターデータの初期化
            var chrData = new ChrData();

            //ステータスセット
            CommonManagerScript.Instance.SetStatus(chrData, soulData);

            //HP情報を設定
            CommonManagerScript.Instance.hp = chrData.hp;

            #region "DATA SETTING"

            //保存区分
            DataManagerScript.Instance.getData.saveKbn = 1;

            //HP
            DataManagerScript.Instance.getData.hp = chrData.hp;

            //SP
            DataManagerScript.Instance.getData.sp = chrData.sp;

            //もし同行者が存在していたら設定
            if (CommonManagerScript.Instance.cmpNum >= 0)
            {
                //コンパニオン
                DataManagerScript.Instance.getData.comIdx = CommonManagerScript.Instance.cmpNum;

                //保存コンパニオン
                DataManagerScript.Instance.getData.saveIdx = CommonManagerScript.Instance.cmpNum;

                //コンパニオンのHP
                DataManagerScript.Instance.getData.comHp = DataManagerScript.Instance.comData[CommonManagerScript.Instance.cmpNum].chrData.hp;

                //コンパニオンのSP
                DataManagerScript.Instance.getData.comSp = DataManagerScript.Instance.comData[CommonManagerScript.Instance.cmpNum].chrData.sp;
            }
            else
            {
                //コンパニオン
                DataManagerScript.Instance.getData.comIdx = -1;

                //保存コンパニオン
                DataManagerScript.Instance.getData.saveIdx = -1;

                //コンパニオンのHP
                DataManagerScript.Instance.getData.comHp = 0;

                //コンパニオンのSP
                DataManagerScript.Instance.getData.comSp = 0;
            }

            //クリア率
            DataManagerScript.Instance.getData.clearRate = DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1];

            //消去数
            DataManagerScript.Instance.getData.elimCount = (int)CommonManagerScript.Instance.timerCount;

            //ランダムシード値
            DataManagerScript.Instance.getData.seed = Environment.TickCount;

            //クリア時の迷宮と階
            DataManagerScript.Instance.getData.layer = DataManagerScript.Instance.userData.escapeLayer;
            // layer mirrors escapeLayer and floor starts at 0. clearRate reads dungeonData.layer
            // at escapeLayer - 1 because layers are 1-based, and GetData is saved before the fade
            // starts.
            DataManagerScript.Instance.getData.floor = 0;

            //セーブ関数
            SaveManagerScript.Save<GetData>("GetData", DataManagerScript.Instance.getData);
            #endregion

            #endregion

            //暗転
            Fade.Instance.FadeIn(1.0f, () =>
            {
                //フィールド準備データ取得
                var prepareData = SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData");

                //バナーを非表示
                AdMobManagerScript.Instance.HideBanner();

                // When prepareData.firstPlayKbn equals 7, the sortie goes to EventScene with fixed
                // event and map numbers instead of BattleScene, and battleFlg is not set.
                if (prepareData.firstPlayKbn == 7)
                {
                    //再生
                    BGMManagerScript.Instance.PlayEventBGM2(3.0f, true);

                    //イベント1中区分
                    CommonManagerScript.Instance.eventNo = 78;

                    //表示するマップ
                    CommonManagerScript.Instance.eventMapNo = 10;

                    //イベント場面
                    UnityEngine.SceneManagement.SceneManager.LoadScene("EventScene");
                }
                else
                {
                    //戦闘中の場合
                    CommonManagerScript.Instance.battleFlg = true;

                    //再生
                    if (DataManagerScript.Instance.userData.escapeLayer <= 10)
                    {
                        // The BGM is picked by escapeLayer in bands of ten: up to 10 uses
                        // Dungeon1, 11–20 Dungeon2, 21–30 Dungeon3, 31–40 Dungeon4. Layer 15, for
                        // example, plays Dungeon2. Above 40 none of these is started.
                        BGMManagerScript.Instance.PlayDungeon1BGM(3.0f, true);
                    }
                    else if (DataManagerScript.Instance.userData.escapeLayer > 10 && DataManagerScript.Instance.userData.escapeLayer <= 20)
                    {
                        // Layers 11 through 20.
                        BGMManagerScript.Instance.PlayDungeon2BGM(3.0f, true);
                    }
                    else if (DataManagerScript.Instance.userData.escapeLayer > 20 && DataManagerScript.Instance.userData.escapeLayer <= 30)
                    {
                        // Layers 21 through 30.
                        BGMManagerScript.Instance.PlayDungeon3BGM(3.0f, true);
                    }
                    else if (DataManagerScript.Instance.userData.escapeLayer > 30 && DataManagerScript.Instance.userData.escapeLayer <= 40)
                    {
                        // Layers 31 through 40; the scene still loads after this chain even when
                        // no band matched.
                        BGMManagerScript.Instance.PlayDungeon4BGM(3.0f, true);
                    }

                    //戦闘場面
                    UnityEngine.SceneManagement.SceneManager.LoadScene("BattleScene");
                }
            });
        }
    }

    /// <summary>
    /// ステップ4の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step4(int idx)
    {

    }
    /// <summary>
    /// ステップ5の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step5(int idx)
    {

    }
    /// <summary>
    /// ステップ6の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step6(int idx)
    {

    }
    /// <summary>
    /// ステップ7の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step7(int idx)
    {

    }
    /// <summary>
    /// ステップ8の処理
    /// </summary>
    /// <param name="idx">現在の選択行位置</param>
    public override void step8(int idx)
    {

    }

    /// <summary>
    /// 戻るボタンが押された場合
    /// </summary>
    public override void back()
    {
        // Each case moves the menu back one screen, based on the step recorded in state.
        switch (state)
        {
            //-------------------------------------------------
            //ステップ1場面の場合
            //-------------------------------------------------
            case MenuState.step1:

                //メニューと背景とプレイヤー情報を削除
                GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
                // Finds the map camera by its instantiated clone name, so a renamed instance would
                // not be found.
                GameObject mapObj = GameObject.Find("ZoomCamera(Clone)");
                Destroy(menuObj);
                Destroy(mapObj);

                //ゲームオブジェクトを検索
                GameObject playerObj = GameObject.Find("Player");

                //プレイヤーのコンポネントを取得
                TownPlayer playerScript = playerObj.GetComponent<TownPlayer>();

                //メニューフラグをFalseに変更
                playerScript.menuFlg = false;

                //バナーを表示
                AdMobManagerScript.Instance.ShowBanner();

                // Backing out of step1 closes the whole menu: it clears the player's menuFlg and
                // shows the banner that step3 hides.
                break;

            //-------------------------------------------------
            //ステップ2場面の場合
            //-------------------------------------------------
            case MenuState.step2:

                //ステップ1に戻す
                step1();
                // From the confirmation screen, back returns to the layer list.
                break;

            //-------------------------------------------------
            //ステップ3場面の場合
            //-------------------------------------------------
            case MenuState.step3:
                // Rebuilds the confirmation screen for the same layer recorded in step1Idx.
                step2(step1Idx);
                break;

            //-------------------------------------------------
            //ステップ4場面の場合
            //-------------------------------------------------
            case MenuState.step4:
                // step4 also returns to the step2 confirmation screen.
                step2(step1Idx);
                break;

            //-------------------------------------------------
            //ステップ5場面の場合
            //-------------------------------------------------
            case MenuState.step5:
                // Steps 5 to 8 take no action on back.
                break;

            //-------------------------------------------------
            //ステップ6場面の場合
            //-------------------------------------------------
            case MenuState.step6:
                break;

            //-------------------------------------------------
            //ステップ7場面の場合
            //-------------------------------------------------
            case MenuState.step7:
                break;

            //-------------------------------------------------
            //ステップ8場面の場合
            //-------------------------------------------------
            case MenuState.step8:
                break;
        }
    }
}
