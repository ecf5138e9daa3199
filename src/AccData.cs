/// <summary>
/// 装身具データ
/// </summary>
public class AccData
{
    /// <summary>
    /// JsonMapper fills these rows from the save's accData list by matching JSON keys to these
    /// field names.
    /// </summary>
    public int seq;
    public int accSeq;
    public int sortNo;
    public int hp;
    public int sp;
    public int atk;
    public int def;
    public int acc;
    public int eva;
    /// <summary>
    /// Three ability slots follow, each made of an ability field and three values; WeaponData uses
    /// the same layout.
    /// </summary>
    public int spAbility1;
    public int spValue1_1;
    public int spValue1_2;
    public int spValue1_3;
    public int spAbility2;
    public int spValue2_1;
    public int spValue2_2;
    public int spValue2_3;
    public int spAbility3;
    public int spValue3_1;
    public int spValue3_2;
    public int spValue3_3;
}
