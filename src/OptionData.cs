/// <summary>
/// オプションデータ
/// </summary>
public class OptionData
{
    public int fps;
    public float bgm;
    public float se;
}
