/*
 * Keeps one persistent sceneType value, normal or browsing, on a singleton that is separate from
 * Unity's SceneManager: the first instance becomes Instance and survives scene loads, and later
 * copies destroy their GameObject.
 */
using UnityEngine;

/// <summary>
/// 場面管理クラス
/// </summary>
public class SceneManagerScript : MonoBehaviour
{
    public static SceneManagerScript Instance { get; private set; }

    /// <summary>
    /// 場面区分
    /// </summary>
    [System.NonSerialized]
    public SceneType sceneType;

    /// <summary>
    /// 場面区分
    /// </summary>
    public enum SceneType
    {
        normal,
        browsing
    }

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
