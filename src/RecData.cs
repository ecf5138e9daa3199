/// <summary>
/// 記録データ
/// </summary>
public class RecData
{
    public int killEnemyNum;
}
