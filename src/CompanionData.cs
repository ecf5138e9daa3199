/// <summary>
/// コンパニオンデータ
/// </summary>
public class CompanionData
{
    /// <summary>
    /// Every part starts as an empty object, so a new companion never has null parts.
    /// </summary>
    public SoulData soulData = new SoulData();
    public WeaponData wepData = new WeaponData();
    public AccData acc1Data = new AccData();
    public AccData acc2Data = new AccData();
    public ChrData chrData = new ChrData();
}
