using LitJson;
using UnityEngine;

/// <summary>
/// 保存管理クラス (PlayerPrefs に JSON で保存する)
/// </summary>
public class SaveManagerScript
{
    /// <summary>
    /// 保存
    /// </summary>
    public static void Save<T>(string key, T obj)
    {
        PlayerPrefs.SetString(key, JsonMapper.ToJson(obj));
    }

    /// <summary>
    /// 読込 (保存されていない場合は null)
    /// </summary>
    public static T Load<T>(string key) where T : class
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        return JsonMapper.ToObject<T>(PlayerPrefs.GetString(key));
    }
}
