/*
 * These tests drive the dark menu through Open and Tap and read the rendered screen. They cover
 * buying soul stones and restoring purchases through Purchaser, and buying a soul or a blueprint
 * draw through the server, including the not-enough, err and no-server cases. MenuClosed settles,
 * then checks that no Menu, no zoom camera and no player menu flag remain. AssertErrorBoxShows
 * checks that the error box hangs under MainPanel.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DarkMenuTests : TownTest
{
    static bool MenuClosed()
    {
        Settle();
        return GameObject.FindGameObjectWithTag("Menu") == null && GameObject.Find("ZoomCamera(Clone)") == null
            && !GameObject.Find("Player").GetComponent<TownPlayer>().menuFlg;
    }

    static void AssertErrorBoxShows()
    {
        Assert.Equal("MainPanel", GameObject.Find("ConnectErrBox(Clone)").transform.parent.name);
    }

    [Fact]
    public void SoulStonesAreAskedOfTheBillingStandInWhichGrantsNothing()
    {
        Open("DarkMenu");
        Assert.Contains("所持 G:1200\n      所持SS:500", Town.Screen());
        // The first product is selected on entry. The selected product's button is shown "(off)",
        // and its price is displayed.
        Tap("ソウル石の購入");
        var screen = Town.Screen();
        Assert.Contains("button: VIP会員 300円 (off)\nbutton: 倉庫拡張 300円\nbutton: SS×80個 100円\n", screen);
        Assert.Contains("button: SS×4120個 5000円\nbutton: 購入の復元\n", screen);
        Assert.Contains("購入価格 300円", screen);

        Tap("SS×330個 400円");
        Assert.Contains("購入価格 400円", Town.Screen());
        Assert.Contains("button: SS×330個 400円 (off)", Town.Screen());
        // Purchasing sends product id "ss2" to Purchaser, but the soul stone count stays at 500
        // and the menu closes.
        Tap("購　入");

        Assert.Equal("ss2", Purchaser.Instance.lastProductId);
        Assert.Equal(500, data.userData.soul);
        Assert.True(MenuClosed());
    }

    [Fact]
    public void BoughtItemsLeaveTheListAndTheRestoreAsksForRestorePurchases()
    {
        // With adRemove set the VIP entry is left out, so the storage product becomes the first
        // and selected one.
        data.userData.adRemove = 1;
        Open("DarkMenu");
        Tap("ソウル石の購入");
        Assert.DoesNotContain("VIP会員", Town.Screen());
        Assert.Contains("button: 倉庫拡張 300円 (off)", Town.Screen());

        // Restoring shows a price of 0 and sends "restore" to Purchaser.
        Tap("購入の復元");
        Assert.Contains("復元価格 0円", Town.Screen());
        Tap("復　元");
        Assert.Equal("restore", Purchaser.Instance.lastProductId);
        Assert.True(MenuClosed());
    }

    [Fact]
    public void ASoulIsBoughtThroughTheServer()
    {
        Open("DarkMenu");
        Tap("ソウルの購入");
        Assert.Contains("button: 魔術師 (off)\nbutton: 神官\n", Town.Screen());
        Tap("神官");
        Assert.Contains("購入価格 300SS", Town.Screen());
        Tap("購　入");
        Assert.Contains("「神官を\n      　300SSで購入しますか？」", Town.Screen());
        // The server adds soul seq 5 as record 3 and charges 300, so 500 becomes 200. The new soul
        // also adds a second placed companion.
        Tap("はい");

        Assert.Equal(new[] { 1, 3, 5 }, data.soulData.Select(s => s.soulSeq));
        Assert.Equal(3, data.soulData[2].seq);
        Assert.Equal(200, data.userData.soul);
        Assert.Contains("神官のソウルを購入しました！", Town.Screen());
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("CompanionParent").Length);
        Assert.True(MenuClosed());
    }

    [Fact]
    public void TooFewSoulStonesTurnYesOff()
    {
        Open("DarkMenu");
        Tap("ソウルの購入");
        // Buying the first-listed soul with the fixture's 500 stones shows the not-enough line and
        // disables yes.
        Tap("購　入");

        Assert.Contains("「ソウル石が足りないみたいだな」", Town.Screen());
        Assert.Contains("button: はい (off)", Town.Screen());
    }

    [Theory]
    [InlineData("設計図ガチャ (武器)", 2, "ロングソードの設計図")]
    [InlineData("設計図ガチャ (装身具)", 3, "革の腕輪の設計図")]
    public void ABlueprintDrawReplacesTheItemsWithTheServersList(string label, int itemSeq, string name)
    {
        // The count is set to 99 so that ending at 3 proves the server's list replaced it rather
        // than adding to it.
        data.itemData[0].num = 99;
        Open("DarkMenu");
        Tap(label);
        Tap("購　入");
        Assert.Contains("80SSで購入しますか？", Town.Screen());
        Tap("はい");

        Assert.Equal(3, data.itemData[0].num);
        Assert.Equal(itemSeq, data.itemData[1].itemSeq);
        Assert.Contains("text: " + name + "\n", Town.Screen());
        // The draw costs 80, so 500 becomes 420.
        Assert.Equal(420, data.userData.soul);
        Assert.True(MenuClosed());
    }

    [Fact]
    public void AnErrAnswerShowsTheErrorBoxAndChangesNothing()
    {
        // The server answers err for this purchase, so the 1000 stones and both souls stay as they
        // were.
        data.userData.soul = 1000;
        Open("DarkMenu");
        Tap("ソウルの購入");
        Tap("購　入");
        Tap("はい");

        AssertErrorBoxShows();
        Assert.Equal(1000, data.userData.soul);
        Assert.Equal(2, data.soulData.Count);
    }

    [Fact]
    public void NoServerShowsTheErrorBoxAndChangesNothing()
    {
        // With the server disposed the draw fails, and the stones and items stay unchanged.
        server.Dispose();
        Open("DarkMenu");
        Tap("設計図ガチャ (武器)");
        Tap("購　入");
        Tap("はい");

        AssertErrorBoxShows();
        Assert.Equal(500, data.userData.soul);
        Assert.Single(data.itemData);
    }
}
