/*
 * A plain container for what one sortie collects: counters such as exp, gold and soul, lists of
 * items, weapons and accessories, and index, seed, layer and floor fields. The lists start empty,
 * never null.
 */
using System.Collections.Generic;

/// <summary>
/// 出撃中の取得データ
/// </summary>
public class GetData
{
    public int saveKbn;
    public int exp;
    public int gold;
    public int soul;
    public List<ItemData> itemList = new List<ItemData>();
    public List<WeaponData> weaponList = new List<WeaponData>();
    public List<AccData> accList = new List<AccData>();
    public bool doubleFlg;
    public int hp;
    public int sp;
    public int comIdx;
    public int saveIdx;
    public int comHp;
    public int comSp;
    public int clearRate;
    public int elimCount;
    public int seed;
    public int layer;
    public int floor;
}
