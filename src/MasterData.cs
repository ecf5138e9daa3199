/*
 * Groups the master tables by kind; Town fills it from the save's masterData, and weapons and
 * accessories each get their own unique-ability list.
 */
using System.Collections.Generic;

/// <summary>
/// マスタデータ
/// </summary>
public class MasterData
{
    public List<SoulMaster> soulMaster = new List<SoulMaster>();
    public List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
    public List<AccMaster> accMaster = new List<AccMaster>();
    public List<ItemMaster> itemMaster = new List<ItemMaster>();
    public List<UqAbilityMaster> weaponUqAbility = new List<UqAbilityMaster>();
    public List<UqAbilityMaster> accUqAbility = new List<UqAbilityMaster>();
}
