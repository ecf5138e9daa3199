/// <summary>
/// 特殊能力マスタ
/// </summary>
public class UqAbilityMaster
{
    /// <summary>
    /// 説明 ({0}〜{2} に値が入る)
    /// </summary>
    public string detail;
}
