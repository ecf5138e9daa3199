/// <summary>
/// アイテムデータ
/// </summary>
public class ItemData
{
    public int seq;
    public int itemSeq;
    public int num;
}
