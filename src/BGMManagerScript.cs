/*
 * Keeps a single persistent music player: the first instance becomes Instance, survives scene
 * loads and owns the AudioSource it adds, and each Play method loads a clip from Resources under
 * BGM/ and starts it. The time and flg arguments are ignored, and only loop reaches the
 * AudioSource.
 */
using UnityEngine;

/// <summary>
/// BGM管理クラス
/// </summary>
public class BGMManagerScript : MonoBehaviour
{
    public static BGMManagerScript Instance { get; private set; }

    /// <summary>
    /// 保存した音楽ボリューム
    /// </summary>
    [System.NonSerialized]
    public float elimVolume;

    private AudioSource audioSource;

    void Awake()
    {
        // A later copy destroys its whole GameObject, so the first instance and its AudioSource
        // are the only ones used.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// 音楽ボリュームを保存
    /// </summary>
    public void loadElimBGM()
    {
        // This only records the current volume; nothing in this class applies the stored value
        // again.
        elimVolume = audioSource.volume;
    }

    public void PlayTownBGM(float time, bool flg, bool loop) { Play("Town", loop); }
    public void PlayDungeon1BGM(float time, bool loop) { Play("Dungeon1", loop); }
    public void PlayDungeon2BGM(float time, bool loop) { Play("Dungeon2", loop); }
    public void PlayDungeon3BGM(float time, bool loop) { Play("Dungeon3", loop); }
    public void PlayDungeon4BGM(float time, bool loop) { Play("Dungeon4", loop); }
    public void PlayEventBGM1(float time, bool loop) { Play("Event1", loop); }
    public void PlayEventBGM2(float time, bool loop) { Play("Event2", loop); }

    /// <summary>
    /// 停止
    /// </summary>
    public void StopBGM()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// BGM/ の曲を再生
    /// </summary>
    private void Play(string clipName, bool loop)
    {
        audioSource.clip = Resources.Load<AudioClip>("BGM/" + clipName);
        audioSource.loop = loop;
        audioSource.Play();
    }
}
