/// <summary>
/// ソウルデータ
/// </summary>
public class SoulData
{
    public int seq;
    public int soulSeq;
    public int weaponSeq;
    public int acc1Seq;
    public int acc2Seq;
    /// <summary>
    /// updDate is kept as text, not as a date type.
    /// </summary>
    public string updDate;
}
