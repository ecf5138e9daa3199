/*
 * These tests pin the exact strings the common component builds: status, companion, soul, weapon
 * and accessory texts, their store and crafting variants, and the names of enchantments, soul
 * abilities and passives, skills, rarity colours and floor numbers. Numbers are right-aligned to a
 * width of three, and each special ability adds one line, or a single no-ability line when there
 * is none.
 */
using UnityEngine;
using Xunit;

public class CommonTextTests : TownTest
{
    [Fact]
    public void StatusAndEquipmentTextsFillAbilitiesFromTheMasters()
    {
        var masters = data.masterData;
        // SetStatus has to run first, because GetEquipDetailText reads the level and totals it
        // computes.
        common.SetStatus();
        Assert.Equal("ＬＶ:10\nＨＰ:235　攻撃: 71　命中: 53\nＳＰ: 72　防御: 55　回避: 49", common.GetEquipDetailText());
        Assert.Equal("ＨＰ:180　攻撃: 58　命中: 61\nＳＰ: 84　防御: 45　回避: 65\n通常攻撃速度1.3倍", common.GetCompanionDetailText(data.comData[1]));
        Assert.Equal("ＨＰ:110% 攻撃:110% 命中:100%\nＳＰ: 90% 防御:100% 回避: 90%\n特殊能力なし", common.GetSoulParamText(masters.soulMaster[0], data.soulData[0]));
        Assert.Equal("ＨＰ:100% 攻撃: 90% 命中:100\nＳＰ:130% 防御:100% 回避:100\n死亡を75%の確率で耐える", common.GetStoreSoulParamText(masters.soulMaster[2]));

        // weaponData[0] has one ability, attack +4, shown on the last line.
        Assert.Equal("ＨＰ:  5　攻撃: 12　命中:  3\nＳＰ:  0　防御:  2　回避:  0\n攻撃+4", common.GetWeaponParamText(data.weaponData[0]));
        Assert.EndsWith("\n特殊能力なし", common.GetWeaponParamText(data.weaponData[1]));
        // Abilities are listed in slot order, one per line: type 1 is HP, type 2 is SP and type 6
        // is evasion.
        var threeAbilities = new WeaponData { spAbility1 = 1, spValue1_1 = 3, spAbility2 = 2, spValue2_1 = 4, spAbility3 = 6, spValue3_1 = 5 };
        Assert.EndsWith("\nＨＰ+3\nＳＰ+4\n回避+5", common.GetWeaponParamText(threeAbilities));
        var accessory = new AccData { hp = 10, spAbility1 = 1, spValue1_1 = 3, spAbility2 = 2, spValue2_1 = 4, spAbility3 = 7, spValue3_1 = 5 };
        // Accessories word the same types differently: types 1 and 2 become maximum HP and SP, and
        // type 7 is a critical rate in percent.
        Assert.Equal("ＨＰ: 10　攻撃:  0　命中:  0\nＳＰ:  0　防御:  0　回避:  0\n最大ＨＰ+3\n最大ＳＰ+4\n会心率+5%", common.GetAccParamText(accessory));
        Assert.EndsWith("\n特殊能力なし", common.GetAccParamText(new AccData()));

        Assert.Equal("ＨＰ:  0　攻撃: 20　命中: 10\nＳＰ:  0　防御:  5　回避:  0\n特殊能力なし", common.GetStoreWeaponParamText(masters.weaponMaster[0]));
        // The crafting text is the store text followed by three material lines.
        Assert.EndsWith("回避:  0\n素材1:a\n素材2:b\n素材3:c", common.GetCreateWeaponParamText(masters.weaponMaster[0], "a", "b", "c"));
        Assert.Equal("ＨＰ: 10　攻撃:  0　命中:  0\nＳＰ:  0　防御:  4　回避:  3\n特殊能力なし", common.GetStoreAccParamText(masters.accMaster[0]));
        Assert.EndsWith("回避:  3\n素材1:a\n素材2:b\n素材3:c", common.GetCreateAccParamText(masters.accMaster[0], "a", "b", "c"));
    }

    [Fact]
    public void NamesColoursAndFloorNumbers()
    {
        Assert.Equal("パワー5%アップ", common.GetEnchantName(2, 5, 0, 0));
        // Enchantment type 4 yields an empty name.
        Assert.Equal(string.Empty, common.GetEnchantName(4, 5, 0, 0));
        Assert.Equal("[堅牢]\n\nＡＲ10%アップ", common.GetSoulAbilityName(3));
        Assert.Equal("被ダメージ時、ノックバック半減", common.GetSoulPassive(13));
        // Passive 15 falls back to the no-ability text.
        Assert.Equal("特殊能力なし", common.GetSoulPassive(15));

        Assert.Equal("リフレクトタイム", common.GetSkillName(0, 4));
        Assert.Equal("流転斬", common.GetSkillName(1, 1));
        Assert.Equal("双突閃", common.GetSkillName(2, 2));
        Assert.Equal("エイムスタンス", common.GetSkillName(3, 3));
        Assert.Equal("ヒーリング", common.GetSkillName(7, 0));
        // Slot 5 of weapon type 0 returns the unset-skill label.
        Assert.Equal("未設定スキル", common.GetSkillName(0, 5));

        Assert.Equal(new Color(0f, 0.4f, 1f), common.GetRareColor(3));
        // An unknown rarity such as 9 gives black.
        Assert.Equal(new Color(0f, 0f, 0f), common.GetRareColor(9));
        // 42 becomes three zero-padded digits separated by spaces.
        Assert.Equal("0 4 2", common.getFormatFloorNumber(42));
    }
}
