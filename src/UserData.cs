/// <summary>
/// ユーザーデータ
/// </summary>
public class UserData
{
    /// <summary>
    /// Every field is an int, adRemove included; Town fills this from the save's userData object.
    /// </summary>
    public int seq;
    public int lv;
    public int soulSeq;
    public int gold;
    public int soul;
    public int eventLayer;
    public int escapeLayer;
    public int storageNum;
    public int expandChest;
    public int adRemove;
    public int timeLv;
    public int dropLv;
}
