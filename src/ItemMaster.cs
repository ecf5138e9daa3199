/// <summary>
/// アイテムマスタ
/// </summary>
public class ItemMaster
{
    public int seq;
    public string name;
    public int type;
    public int compSeq;
    /// <summary>
    /// Floor range pair, the same as in the weapon and accessory masters.
    /// </summary>
    public int fromFloor;
    public int toFloor;
    public bool deleteFlg;
}
