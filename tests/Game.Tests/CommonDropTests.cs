/*
 * These tests check how the common component turns master rows into drop records posted in a
 * WWWForm, and how its spawners place drop objects around a target. Fields turns the form body
 * back into name/value pairs, so each assertion reads one posted field, and Stat parses a numeric
 * field. Random stats are checked against a ±30% band, and random abilities against their allowed
 * ranges.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using UnityEngine;
using Xunit;

public class CommonDropTests : TownTest
{
    /// <summary>
    /// form.data is the URL-encoded UTF-8 body, and ParseQueryString undoes the percent-encoding,
    /// so Japanese names compare as plain strings.
    /// </summary>
    static NameValueCollection Fields(WWWForm form) { return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(form.data)); }

    static float Stat(NameValueCollection f, string key) { return float.Parse(f[key]); }

    [Fact]
    public void DropRecordsScaleTheMasterByLayerAndRarityWithOneAbilityPerRarityStep()
    {
        var form = new WWWForm();
        // Index 0 gives every field the suffix "_0". The record is weapon seq 1 at rarity 3, as
        // rare_0 confirms below.
        common.SetWeaponData(0, 1, 3, form);
        var f = Fields(form);

        // Layer 3, rarity 3: attack 20 -> (int)(20 + 0.3 + 4) = 24, defence (no layer part) 5 -> 6, gold 100 -> 121; each within ±30%.
        Assert.InRange(Stat(f, "atk_0"), 24 * 0.7f, 24 * 1.3f);
        Assert.InRange(Stat(f, "def_0"), 6 * 0.7f, 6 * 1.3f);
        // Rarity 3 fills ability slots 1 and 2 but leaves slot 3 at "0": one ability per rarity
        // step above 1.
        Assert.Equal(new[] { "1", "0", "3", "ロングソード", "121", "0" }, new[] { f["weaponSeq_0"], f["weaponType_0"], f["rare_0"], f["name_0"], f["gold_0"], f["spAbility3_0"] });
        // Ability types are drawn from 1..6, and their first values from 1..5.
        Assert.InRange(int.Parse(f["spAbility2_0"]), 1, 6);
        Assert.InRange(int.Parse(f["spValue2_1_0"]), 1, 5);
        Assert.NotEqual(f["equipSkill1_0"], f["equipSkill2_0"]);

        form = new WWWForm();
        // Index 2 moves the suffix to "_2". At rarity 1 no ability is drawn, so acc_spAbility1_2
        // stays "0".
        common.SetAccData(2, 1, 1, form);
        f = Fields(form);
        Assert.InRange(Stat(f, "acc_hp_2"), 10 * 0.7f, 10 * 1.3f);
        Assert.Equal(new[] { "1", "革の腕輪", "60", "0" }, new[] { f["acc_rare_2"], f["acc_name_2"], f["acc_gold_2"], f["acc_spAbility1_2"] });
    }

    [Fact]
    public void AbilityValuesGrowWithTheLayerInTheirTypesRanges()
    {
        // The ability value ranges are read from escapeLayer, so raising it to 10 shifts every
        // range below.
        data.userData.escapeLayer = 10;
        // Layer 10: stats 5..13, rates 1..4, elements 6..16, cost and poison 3..9, hp and sp rates 3..9.
        var ranges = new[] { new[] { 1, 5, 13 }, new[] { 7, 1, 4 }, new[] { 12, 6, 16 }, new[] { 14, 3, 9 }, new[] { 16, 3, 9 } };
        foreach (var r in ranges)
        {
            // The 200 random draws are enough for both ends of each small range to turn up, so Min
            // and Max equal the bounds.
            var values = Enumerable.Range(0, 200).Select(_ => common.SetAbilityValue(r[0])).ToList();
            Assert.Equal(r[1], values.Min());
            Assert.Equal(r[2], values.Max());
        }
    }

    [Fact]
    public void SpawnersDropChargesWithTheMastersRowsForTheLayer()
    {
        // With a null enemy and a third argument of 1, GetItem leaves the kill count untouched,
        // even at this large value.
        data.recData.killEnemyNum = 999999999;
        common.GetItem(null, GameObject.Find("Player"), 1);
        Assert.Equal(999999999, data.recData.killEnemyNum);
        data.recData.killEnemyNum = 0;

        var target = new GameObject("Target");
        target.transform.position = new Vector3(3, 0, 4);
        // This row only covers floors 20 to 30, so it must never be picked at the fixture's layer;
        // the name check below proves that.
        data.masterData.weaponMaster.Add(new WeaponMaster { seq = 9, name = "深層の剣", fromFloor = 20, toFloor = 30 });
        for (int i = 0; i < 100; i++)
        {
            // Each two-argument GetItem call counts one kill, so 100 loops give exactly 100.
            common.GetItem(null, target);
            common.GetBossItem(target);
            common.GetTreasure(target);
            common.GetRecover(target);
        }
        Assert.Equal(100, data.recData.killEnemyNum);

        var drops = EngineHost.Objects.Select(g => g.GetComponent<DropItemScript>()).Where(d => d != null).ToList();
        var kinds = drops.GroupBy(d => d.name).ToDictionary(g => g.Key, g => g.ToList());
        // The four spawners together produce six distinct prefab kinds.
        Assert.Equal(6, kinds.Count);
        Assert.All(kinds["WeaponCharge(Clone)"], d => Assert.Contains(d.itemName, new[] { "ロングソード", "ダガー" }));
        Assert.All(kinds["WeaponCharge(Clone)"], d => Assert.Equal(data.masterData.weaponMaster.Single(m => m.seq == d.itemSeq).name, d.itemName));
        Assert.All(kinds["AccCharge(Clone)"], d => Assert.Equal(new object[] { 1, "革の腕輪" }, new object[] { d.itemSeq, d.itemName }));
        Assert.All(kinds["ItemCharge(Clone)"], d => Assert.Equal(data.masterData.itemMaster.Single(m => m.seq == d.itemSeq).type, d.itemType));
        foreach (var recovery in new[] { kinds["LifeCharge(Clone)"], kinds["ManaCharge(Clone)"] })
        {
            // Exactly half of each recovery kind targets CompanionParent; the rest are for the
            // player.
            Assert.Equal(recovery.Count / 2, recovery.Count(d => d.targetName == "CompanionParent"));
        }
        // Every drop lands within 7.1 units of the target.
        Assert.All(drops, d => Assert.InRange(Vector3.Distance(d.transform.position, target.transform.position), 0f, 7.1f));
    }
}
