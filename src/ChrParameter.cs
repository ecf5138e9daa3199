/// <summary>
/// キャラクターパラメータ
/// </summary>
public class ChrParameter
{
    public int hp;
    public int maxHp;
    public int soulSeq;
    public int guardStance;
    public int danceStance;
    public int berserkStance;
    public int aimStance;
    public int parryTime;
    public bool backFlg;

    /// <summary>
    /// 強制ダメージ (HPは0未満にならない)
    /// </summary>
    /// <returns>与えたダメージ</returns>
    public int SetForceDamage(int dmg)
    {
        // Caps the damage at the current HP, so the caller gets the amount actually taken: with hp
        // 30 and dmg 50, it returns 30 and hp ends at 0.
        if (dmg > hp)
        {
            dmg = hp;
        }
        hp -= dmg;
        return dmg;
    }

    /// <summary>
    /// HP回復 (最大HPまで)
    /// </summary>
    public void AddHp(int v)
    {
        hp += v;
        // Clamped only at the top: with hp 90, maxHp 100 and v 25, hp ends at 100.
        if (hp > maxHp)
        {
            hp = maxHp;
        }
    }
}
