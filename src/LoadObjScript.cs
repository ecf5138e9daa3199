/*
 * Parses JSON arrays into data rows and appends them to the lists on DataManagerScript.Instance.
 * As with the other managers, only the first instance is kept, and it survives scene loads.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// サーバーの応答をデータに読み込むクラス
/// </summary>
public class LoadObjScript : MonoBehaviour
{
    public static LoadObjScript Instance { get; private set; }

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

    /// <summary>
    /// ソウルデータの行を追加
    /// </summary>
    public void SetSoulData(string json)
    {
        // Appends and never replaces: existing rows stay, so loading the same rows twice
        // duplicates them.
        DataManagerScript.Instance.soulData.AddRange(JsonMapper.ToObject<List<SoulData>>(json));
    }

    /// <summary>
    /// アイテムデータの行を追加
    /// </summary>
    public void SetItemData(string json)
    {
        DataManagerScript.Instance.itemData.AddRange(JsonMapper.ToObject<List<ItemData>>(json));
    }
}
