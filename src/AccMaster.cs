/// <summary>
/// 装身具マスタ
/// </summary>
public class AccMaster
{
    public int seq;
    public string name;
    /// <summary>
    /// fromFloor and toFloor give a floor range; WeaponMaster and ItemMaster carry the same pair.
    /// </summary>
    public int fromFloor;
    public int toFloor;
    public int gold;
    public int hp;
    public int sp;
    public int atk;
    public int def;
    public int acc;
    public int eva;
}
