/*
 * Holds every loaded game table in one persistent singleton: the first instance becomes Instance
 * and survives scene loads, and later copies destroy their GameObject. The fields start empty, and
 * other code fills them, as Town does from the save file and LoadObjScript does by appending rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// データ管理クラス
/// </summary>
public class DataManagerScript : MonoBehaviour
{
    public static DataManagerScript Instance { get; private set; }

    /// <summary>
    /// NonSerialized keeps these tables out of Unity serialization, so they exist only in this
    /// instance's memory.
    /// </summary>
    [System.NonSerialized]
    public UserData userData = new UserData();
    [System.NonSerialized]
    public List<SoulData> soulData = new List<SoulData>();
    [System.NonSerialized]
    public List<WeaponData> weaponData = new List<WeaponData>();
    [System.NonSerialized]
    public List<AccData> accData = new List<AccData>();
    [System.NonSerialized]
    public List<ItemData> itemData = new List<ItemData>();
    [System.NonSerialized]
    public List<CompanionData> comData = new List<CompanionData>();
    [System.NonSerialized]
    public ChrData chrData = new ChrData();
    [System.NonSerialized]
    public MasterData masterData = new MasterData();
    [System.NonSerialized]
    public GetData getData = new GetData();
    [System.NonSerialized]
    public RecData recData = new RecData();
    [System.NonSerialized]
    public DungeonData dungeonData = new DungeonData();

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
}
