/// <summary>
/// ソウルマスタ
/// </summary>
public class SoulMaster
{
    public int seq;
    public string name;
    public string fileName;
    public int sortNo;
    public bool storeFlg;
    public int soul;
    /// <summary>
    /// Base stats in the same order as in ChrData, AccMaster and WeaponMaster: hp, sp, atk, def,
    /// acc, eva.
    /// </summary>
    public int hp;
    public int sp;
    public int atk;
    public int def;
    public int acc;
    public int eva;
}
