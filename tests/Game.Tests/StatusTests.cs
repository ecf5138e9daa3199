using Xunit;

public class StatusTests : TownTest
{
    [Fact]
    public void SetStatusScalesTheBaseBySoulAndAddsWeaponAndAccessory()
    {
        common.SetStatus();

        // Level 10: 200/80/50/50/50/50; soul 110/90/110/100/100/90 %; weapon +5 hp, +12 atk (+4 ability), +2 def, +3 acc;
        // accessory +10 hp, +3 def, +2 eva (+2 ability).
        var chr = data.chrData;
        Assert.Equal(new[] { 235, 72, 71, 55, 53, 49 }, new[] { chr.hp, chr.sp, chr.atk, chr.def, chr.acc, chr.eva });
        Assert.Equal(10, chr.guardRate);
    }
}
