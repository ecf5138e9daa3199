/*
 * Drives the bar menu through the TownTest helpers (Open, Tap, Town.Back, Settle) and checks the
 * screen text, the active scene, the shared common flags and the GetData save. The tests cover
 * several paths: a sortie to a floor, which saves the run and loads BattleScene with music chosen
 * by layer; the first-play case that goes to EventScene instead; the cases where はい is turned off;
 * and the Back path out of the menu. Each test changes the shared data, common or saved state
 * before calling Open, because the menu reads them when it opens.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BarMenuTests : TownTest
{
    [Fact]
    public void SortieSavesTheRunAndLoadsTheBattleWithTheDungeonMusic()
    {
        Open("BarMenu");
        // The floors are listed from the deepest down, so the screen text must contain them in
        // this exact order.
        Assert.Contains("button: 3層\nbutton: 2層\nbutton: 1層\n", Town.Screen());
        Tap("2層");
        Assert.Contains("に出撃するのね？", Town.Screen());

        Assert.True(Town.Tap("はい"));
        // Straight after はい, and before any frame settles, no interactable button may remain, so
        // nothing on the menu can be pressed while the scene change is pending.
        Assert.DoesNotContain(EngineHost.Objects, g => g.GetComponent<Button>() != null && g.GetComponent<Button>().interactable);
        // The stub's LoadScene only loads at the end of a frame, so the scene name is checked only
        // after Settle.
        Settle();

        Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        Assert.Contains("bgm: Dungeon1", Town.Screen());
        Assert.True(common.battleFlg);
        var saved = SaveManagerScript.Load<GetData>("GetData");
        // The layer field is 2 because 2層 was tapped. The other numbers are the values the
        // TownTest fixture leads to, and they are pinned exactly.
        Assert.Equal(new[] { 1, 235, 72, 2, 0, 60, 1, 1, 215 },
            new[] { saved.saveKbn, saved.hp, saved.sp, saved.layer, saved.floor, saved.clearRate, saved.comIdx, saved.saveIdx, saved.elimCount });
        // comHp must match companion slot 1, the same index that comIdx holds.
        Assert.Equal(data.comData[1].chrData.hp, saved.comHp);
    }

    /// <summary>
    /// The cases pin the edges of each ten-layer block: 10 is the last layer of Dungeon1, 11 the
    /// first of Dungeon2, 40 the last layer with music, and 41 gets none.
    /// </summary>
    [Theory]
    [InlineData(10, "bgm: Dungeon1")]
    [InlineData(11, "bgm: Dungeon2")]
    [InlineData(30, "bgm: Dungeon3")]
    [InlineData(40, "bgm: Dungeon4")]
    [InlineData(41, "bgm: none")]
    public void TheDungeonMusicGoesByBlocksOfTenLayers(int layer, string bgm)
    {
        // Both are set to 41 before the menu opens, so that a 41層 button exists for the last case.
        data.userData.eventLayer = 41;
        data.dungeonData.layer = Enumerable.Repeat(0, 41).ToList();
        Open("BarMenu");
        Tap(layer + "層");
        Tap("はい");

        Assert.Contains(bgm, Town.Screen());
    }

    [Fact]
    public void FirstPlayKindSevenGoesToTheEventSceneInstead()
    {
        // The PrepareData save is written before the menu opens, since the sortie reads it only at
        // confirmation.
        SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 7 });
        common.cmpNum = -1;
        Open("BarMenu");
        Tap("1層");
        Tap("はい");

        Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
        Assert.Equal(78, common.eventNo);
        Assert.Equal(10, common.eventMapNo);
        Assert.Contains("bgm: Event2", Town.Screen());
        Assert.False(common.battleFlg);
        var saved = SaveManagerScript.Load<GetData>("GetData");
        // On the event route, no companion or save slot is recorded (-1, -1 and hp 0), unlike the
        // 1, 1 and companion hp of a battle sortie.
        Assert.Equal(new[] { -1, -1, 0 }, new[] { saved.comIdx, saved.saveIdx, saved.comHp });
    }

    [Fact]
    public void AFullStorageOrNoWeaponTurnsYesOff()
    {
        // One weapon lies in the storage; nine more fill its ten places exactly, which is still allowed.
        for (int i = 0; i < 9; i++)
        {
            // Nine weapons are added, with seq values clear of the fixture's own.
            data.weaponData.Add(new WeaponData { seq = 100 + i, weaponSeq = 1 });
        }
        Open("BarMenu");
        Tap("3層");
        // With exactly ten items stored, はい stays enabled, shown without "(off)".
        Assert.Contains("button: はい\n", Town.Screen());

        // One more item, here an accessory, is enough to make the storage count as full.
        data.accData.Add(new AccData { seq = 100, accSeq = 1 });
        // Back returns to the floor list, so 3層 can be tapped again and the menu re-checks the
        // storage.
        Town.Back();
        Tap("3層");
        Assert.Contains("倉庫がいっぱいみたいね。", Town.Screen());
        Assert.Contains("button: はい (off)", Town.Screen());

        // This drops the extra accessory, then unequips and removes the only weapon, leaving the
        // no-weapon case.
        data.accData.RemoveAt(1);
        data.soulData[0].weaponSeq = 0;
        data.weaponData.RemoveAt(0);
        Tap("いいえ");
        Tap("3層");
        Assert.Contains("武器を装備していないと", Town.Screen());
        Assert.Contains("button: はい (off)", Town.Screen());
        // いいえ on a disabled prompt still leads back to the floor list.
        Tap("いいえ");
        Assert.Contains("button: 3層", Town.Screen());
    }

    [Fact]
    public void BackLeadsToTheFloorsAndThenClosesTheMenu()
    {
        Open("BarMenu");
        // Opening DarkMenu while the bar menu is up must not add a second Menu-tagged object or
        // show DarkMenu content.
        Open("DarkMenu");
        Assert.Single(GameObject.FindGameObjectsWithTag("Menu"));
        Assert.DoesNotContain("ソウル石の購入", Town.Screen());
        Tap("2層");
        Tap("いいえ");
        Assert.Contains("どこに向かいたいのか", Town.Screen());

        Tap("2層");
        // Back from the confirmation returns to the floor list once frames have settled.
        Town.Back();
        Settle();
        Assert.Contains("button: 1層", Town.Screen());

        // A second Back closes the whole menu: the menu object, the zoom camera clone and the
        // player's menuFlg all go, and the banner shows again.
        Town.Back();
        Settle();
        Assert.Null(GameObject.FindGameObjectWithTag("Menu"));
        Assert.Null(GameObject.Find("ZoomCamera(Clone)"));
        Assert.False(GameObject.Find("Player").GetComponent<TownPlayer>().menuFlg);
        Assert.Contains("banner: shown", Town.Screen());

        // Once the bar menu is closed, DarkMenu can open and show its own content.
        Open("DarkMenu");
        Assert.Contains("ソウル石の購入", Town.Screen());
    }
}
