using System.Collections.Generic;

/// <summary>
/// 迷宮データ
/// </summary>
public class DungeonData
{
    /// <summary>
    /// 階層ごとのクリア率
    /// </summary>
    public List<int> layer = new List<int>();
}
