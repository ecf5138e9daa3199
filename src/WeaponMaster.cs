/// <summary>
/// 武器マスタ
/// </summary>
public class WeaponMaster
{
    public int seq;
    public string name;
    /// <summary>
    /// Adds weaponType and guardRate to the fields AccMaster has; all the other fields match it in
    /// name and order.
    /// </summary>
    public int weaponType;
    public int guardRate;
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
