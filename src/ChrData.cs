/// <summary>
/// キャラクターステータス
/// </summary>
public class ChrData
{
    /// <summary>
    /// Flat stats come first; every field from critRate on is a rate, kept as a whole number.
    /// </summary>
    public int hp;
    public int sp;
    public int atk;
    public int def;
    public int acc;
    public int eva;
    public int critRate;
    public int guardRate;
    public int silentFootRate;
    public int spCostRate;
    public int recoverRate;
    public int thunderRate;
    public int fireRate;
    public int iceRate;
    public int poisonRate;
    public int hpRate;
    public int spRate;
}
