/*
 * These tests cover the common component's services: picking the event and music for a floor, the
 * UpdateEventFloor coroutine that switches scenes through the server, saving equipment and
 * refreshing menus, building and placing companions, wiring skills into animator behaviours,
 * weapon particle effects, option files, sharing, and small UI and search helpers. Coroutines and
 * server replies are run to completion by Settle before assertions read state or the rendered
 * screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CommonServiceTests : TownTest
{
    /// <summary>
    /// The menu is tagged "Menu" and has a "DetailText" child, which the equip methods write into
    /// and Detail() reads back by name. For that reason only one such menu should exist at a time.
    /// </summary>
    static T MakeMenu<T>() where T : MenuControllerScript
    {
        var menu = new GameObject("Menu") { tag = "Menu" };
        new GameObject("DetailText").AddComponent<Text>().transform.SetParent(menu.transform);
        return menu.AddComponent<T>();
    }

    static string Detail() { return GameObject.Find("DetailText").GetComponent<Text>().text; }

    /// <summary>
    /// The second line of the rendered screen is the current "bgm:" line.
    /// </summary>
    static string Bgm() { return Town.Screen().Split('\n')[1]; }

    [Fact]
    public void SetEventPicksTheEventMapAndMusicOfTheFloor()
    {
        // Floor 2 gives event 6 on map 4 with Event2 music. Floor -3 gives event 2 on map 1. Floor
        // 41 gives event 59 on map 2 with no music.
        common.SetEvent(2);
        Assert.Equal(new[] { 6, 4 }, new[] { common.eventNo, common.eventMapNo });
        Assert.Equal("bgm: Event2", Bgm());
        common.SetEvent(-3);
        Assert.Equal(new[] { 2, 1 }, new[] { common.eventNo, common.eventMapNo });
        Assert.Equal("bgm: Event1", Bgm());
        common.SetEvent(41);
        Assert.Equal(new[] { 59, 2 }, new[] { common.eventNo, common.eventMapNo });
        Assert.Equal("bgm: none", Bgm());
    }

    [Fact]
    public void TheEventFloorGoesToTheEventWhileReachedElseToTownOrBrowsing()
    {
        // With escapeLayer at 4, the first update sets eventLayer to 4 and loads EventScene with
        // event 12 on map 5.
        data.userData.escapeLayer = 4;
        common.StartCoroutine(common.UpdateEventFloor());
        Settle();
        Assert.Equal(4, data.userData.eventLayer);
        Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { 12, 5 }, new[] { common.eventNo, common.eventMapNo });

        // The second update moves eventLayer past escapeLayer to 5, which returns to MainScene
        // with town music.
        common.StartCoroutine(common.UpdateEventFloor());
        Settle();
        Assert.Equal(5, data.userData.eventLayer);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("bgm: Town", Bgm());

        // In browsing mode eventLayer is not advanced. The scene goes back to MainScene as the
        // browsing type, and the flag is cleared.
        common.browsingFlg = true;
        SceneManager.LoadScene("EventScene");
        common.StartCoroutine(common.UpdateEventFloor());
        Settle();
        Assert.Equal(5, data.userData.eventLayer);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(SceneManagerScript.SceneType.browsing, SceneManagerScript.Instance.sceneType);
        Assert.False(common.browsingFlg);
    }

    [Fact]
    public void TheEventFloorWithoutServerShowsTheErrorBox()
    {
        // With the server gone the request fails. The error box appears and the scene does not
        // change.
        server.Dispose();
        common.StartCoroutine(common.UpdateEventFloor());
        Settle();

        Assert.NotNull(GameObject.Find("ConnectErrBox(Clone)"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EquipmentSavesStoreTheSoulsEquipmentAndRefreshTheMenu()
    {
        var eqm = MakeMenu<EQMenuControllerScript>();
        data.soulData[0].weaponSeq = 3;
        // One save stamps the same updDate on every soul and rebuilds companions without making
        // duplicates, so there is still a single CompanionParent.
        common.EquipItem(eqm);
        Settle();
        Assert.Contains("攻撃: 65", Detail());
        Assert.NotEmpty(data.soulData[0].updDate);
        Assert.All(data.soulData, s => Assert.Equal(data.soulData[0].updDate, s.updDate));
        Assert.Single(GameObject.FindGameObjectsWithTag("CompanionParent"));

        // The first menu is destroyed and settled first, so Detail() finds the companion menu's
        // text and not the old one.
        Object.Destroy(eqm.gameObject);
        Settle();
        var cmpm = MakeMenu<CmpMenuControllerScript>();
        cmpm.step1Idx = 1;
        // updDate is cleared so that the NotEmpty check at the end proves this second save wrote
        // it.
        data.soulData.ForEach(s => s.updDate = string.Empty);
        data.soulData[1].weaponSeq = 3;
        // Companion 1 now holds weaponData[2] for weaponSeq 3, its hp and attack are recomputed to
        // 183 and 60, and the detail text is the companion text.
        common.EquipItem(cmpm, 1);
        Settle();
        Assert.Same(data.weaponData[2], data.comData[1].wepData);
        Assert.Equal(new[] { 183, 60 }, new[] { data.comData[1].chrData.hp, data.comData[1].chrData.atk });
        Assert.Equal(common.GetCompanionDetailText(data.comData[1]), Detail());
        Assert.Contains("攻撃: 60", Detail());
        Assert.NotEmpty(data.soulData[1].updDate);
    }

    [Fact]
    public void CompanionsAreMadeForEverySoulAndPlacedForAllButTheActiveOne()
    {
        // The fixture has two souls. A companion record is made for each, with no accessory in
        // slot 1.
        Assert.Equal(2, data.comData.Count);
        Assert.Same(data.weaponData[1], data.comData[1].wepData);
        Assert.Equal(0, data.comData[1].acc1Data.accSeq);
        Assert.Equal(58, data.comData[1].chrData.atk);

        var companion = GameObject.FindGameObjectsWithTag("CompanionParent").Single();
        Assert.Equal(1, companion.GetComponent<TownCompanion>().comIdx);
        // Only companion 1 is placed, because soul 0 is the active one. x is 50 * 4.8 - 168 = 72
        // and z is -49 * 4.8 + 168 = -67.2, facing 270 degrees.
        Assert.Equal(50 * 4.8f - 168f, companion.transform.position.x);
        Assert.Equal(-49 * 4.8f + 168f, companion.transform.position.z);
        Assert.Equal(Quaternion.Euler(0, 270, 0), companion.transform.rotation);
    }

    [Fact]
    public void SkillsHangTheSlashOnTheCharacterAndFeedTheAnimatorsBehaviours()
    {
        var parent = new GameObject("Hero");
        parent.transform.position = new Vector3(1, 2, 3);
        var anim = parent.AddComponent<Animator>();
        // SwdSkill1 behaviours receive the first or second slash depending on their state value.
        var first = new SwdSkill1 { state = 1 };
        var second = new SwdSkill1 { state = 2 };
        var sixth = new SwdSkill6();
        anim.behaviours.AddRange(new StateMachineBehaviour[] { first, second, sixth });

        // Skill 0 attaches Slashing_03_2 and SlashCollider2 with a damage rate of 1.2. Both go
        // under a holder child of the parent; the holder sits at y 5 while the parent is at y 2.
        common.SetSkill(0, parent, null, anim);
        Assert.Equal("Slashing_03_2", first.effectObj1.name);
        Assert.Equal("SlashCollider2", second.colObj2.name);
        Assert.Equal(parent, first.colObj1.GetComponent<ParticleHitTestScript>().parentObject);
        Assert.Equal(1.2f, second.colObj2.GetComponent<ParticleHitTestScript>().dmgRate);
        Assert.Equal(parent.transform, first.effectObj1.transform.parent.parent);
        Assert.Equal(5f, first.effectObj1.transform.parent.position.y);
        Assert.Same(common.GetComponent<MonoBehaviour>(), second.monoBehaviour);

        var model = new GameObject("Model");
        // Skill 5 uses Slashing_03_3 with a damage rate of 2 and also receives the model object.
        common.SetSkill(5, parent, model, anim);
        Assert.Equal("Slashing_03_3", sixth.effectObj.name);
        Assert.Equal(2f, sixth.colObj.GetComponent<ParticleHitTestScript>().dmgRate);
        Assert.Equal(model, sixth.modelObj);
    }

    [Theory]
    [InlineData(1, "LegendEffect", 2)]
    [InlineData(2, "FireEffect", 4)]
    [InlineData(3, "IceEffect", 3)]
    [InlineData(4, "PoisonEffect", 3)]
    [InlineData(5, "ThunderEffect", 4)]
    [InlineData(6, "HpEffect", 3)]
    [InlineData(7, "SpEffect", 3)]
    public void WeaponEffectsShapeTheirParticlesOnTheWeaponsMesh(int type, string effect, int systems)
    {
        var weapon = new GameObject("Weapon");
        // The effect looks up the weapon's mesh renderer in the child named Model_0.
        var mesh = new GameObject("Model_0").AddComponent<MeshRenderer>();
        mesh.transform.SetParent(weapon.transform);
        common.SetWeaponEffect(weapon, type);

        var root = weapon.transform.FindChild(effect + "(Clone)");
        // The root system and each of its direct children must all emit from that mesh, with
        // systems counting them.
        var shaped = new[] { root }.Concat(root.Cast<Transform>()).Select(t => t.GetComponent<ParticleSystem>().shape.meshRenderer);
        Assert.Equal(Enumerable.Repeat(mesh, systems), shaped);
    }

    [Fact]
    public void OptionsAreSavedAndLoadedAgain()
    {
        common.LoadOption();
        Assert.NotNull(common.optData);
        common.optData.fps = 30;
        common.optData.bgm = 0.5f;
        // SaveOption writes PlayerPrefs.txt under persistentDataPath.
        common.SaveOption();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));

        // optData is cleared so that LoadOption has to read the values back from the file.
        common.optData = null;
        common.LoadOption();
        Assert.Equal(30, common.optData.fps);
        Assert.Equal(0.5f, common.optData.bgm);
    }

    [Fact]
    public void SharingHandsTheScreenshotToTheShareSheetAndShowsTheBannerOutsideBattle()
    {
        // The banner is hidden first, so bannerShown shows what OnPushShare did. During battle the
        // banner stays hidden.
        AdMobManagerScript.Instance.HideBanner();
        common.battleFlg = true;
        common.OnPushShare();
        Settle();
        Assert.False(AdMobManagerScript.Instance.bannerShown);
        Assert.True(File.Exists(SocialConnector.SocialConnector.lastImagePath));
        Assert.Equal(Application.persistentDataPath + "/screenShot.png", SocialConnector.SocialConnector.lastImagePath);
        // The share text starts with a hashtag.
        Assert.StartsWith("#", SocialConnector.SocialConnector.lastText);

        common.battleFlg = false;
        common.OnPushShare();
        Settle();
        Assert.True(AdMobManagerScript.Instance.bannerShown);
    }

    [Fact]
    public void UiAndSearchHelpers()
    {
        var pad = new GameObject("Pad") { tag = "CircleController" }.AddComponent<RectTransform>();
        pad.sizeDelta = new Vector2(100, 100);
        // With only the pad present the point is not an event button. Once a 40×40 button exists,
        // (10,10) falls inside it and (30,10) does not.
        Assert.False(common.IsEventButton(new Vector2(10, 10)));
        var button = new GameObject("Button").AddComponent<RectTransform>();
        button.sizeDelta = new Vector2(40, 40);
        Assert.True(common.IsEventButton(new Vector2(10, 10)));
        Assert.False(common.IsEventButton(new Vector2(30, 10)));

        var enemies = Enumerable.Range(1, 3).Select(i => new GameObject("Enemy" + i) { tag = "EnemyParent" }).ToList();
        enemies.ForEach(e => e.transform.position = new Vector3(int.Parse(e.name.Substring(5)), 0, 0));
        enemies.ForEach(e => e.AddComponent<Character>().chrParam.hp = 10);
        // The enemy at x 1 has 0 hp and is skipped, so the nearest living enemy, at x 2, is
        // returned.
        enemies[0].GetComponent<Character>().chrParam.hp = 0;
        Assert.Equal(enemies[1], common.serchTag(GameObject.Find("Player"), "EnemyParent"));

        // (0,0) to (1,1) gives 45 degrees. The Vector3 overload from (0,5,0) to (0,0,-1) gives -90
        // degrees.
        Assert.Equal(45f, common.GetAim(new Vector2(0, 0), new Vector2(1, 1)), 3);
        Assert.Equal(-90f, common.GetAim(new Vector3(0, 5, 0), new Vector3(0, 0, -1)), 3);
        // Volume 1 maps to 0 dB and 0.1 to -20 dB. Zero is floored at -80 dB, and 2 is capped at 0
        // dB.
        Assert.Equal(new[] { 0f, -20f, -80f, 0f }, new[] { 1f, 0.1f, 0f, 2f }.Select(v => (float)System.Math.Round(common.GetDecibelConversion(v), 3)));

        var text = new GameObject("Status").AddComponent<Text>();
        // The error box is parented to MainPanel at scale 1.5, and the status text is set to
        // "Connect Error!!".
        common.connectErrFunc("down", text);
        var box = GameObject.Find("ConnectErrBox(Clone)");
        Assert.Equal("MainPanel", box.transform.parent.name);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), box.transform.localScale);
        Assert.Equal("Connect Error!!", text.text);
    }
}
