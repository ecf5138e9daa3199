// Stand-ins for the game's plug-ins and services, none of which can run here:
// iTween (tweens), TextFx (text effects), SocialConnector (the phone's share sheet), Fade (screen fade),
// AdMobManagerScript (ads) and Purchaser (billing, which always answers unpaid).
using System;
using System.Collections;
using UnityEngine;

/// Stand-in for iTween: ShakePosition shakes the target's position within x/y for time seconds, then puts it back.
public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Shake(Convert.ToSingle(args["x"] ?? 0f), Convert.ToSingle(args["y"] ?? 0f), Convert.ToSingle(args["time"] ?? 1f)));
    }

    IEnumerator Shake(float x, float y, float time)
    {
        var start = transform.position;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            transform.position = start + new Vector3(UnityEngine.Random.Range(-x, x), UnityEngine.Random.Range(-y, y), 0);
            yield return null;
        }
        transform.position = start;
        Destroy(this);
    }
}

namespace TextFx
{
    /// Stand-in for TextFx's uGUI text: a plain UI Text (the effects are drawing).
    public class TextFxUGUI : UnityEngine.UI.Text
    {
    }
}

namespace SocialConnector
{
    /// Stand-in for the phone's share sheet: logs the share and keeps the last one.
    public static class SocialConnector
    {
        public static string lastText;
        public static string lastUrl;
        public static string lastImagePath;

        public static void Share(string text, string url, string textureUrl)
        {
            lastText = text;
            lastUrl = url;
            lastImagePath = textureUrl;
            Debug.Log("share: " + text + " " + url + " " + textureUrl);
        }
    }
}

/// Stand-in for the screen fade: FadeIn raises its alpha over the time, then calls the action.
public class Fade : MonoBehaviour
{
    public static Fade Instance { get; private set; }
    public float alpha;

    void Awake()
    {
        Instance = this;
    }

    public void FadeIn(float time, Action action)
    {
        StartCoroutine(FadeInRoutine(time, action));
    }

    IEnumerator FadeInRoutine(float time, Action action)
    {
        for (alpha = 0; alpha < 1; alpha += Time.deltaTime / time)
        {
            yield return null;
        }
        alpha = 1;
        action?.Invoke();
    }
}

/// Stand-in for the ad service: keeps whether the banner shows.
public class AdMobManagerScript : MonoBehaviour
{
    public static AdMobManagerScript Instance { get; private set; }
    public bool bannerShown;

    void Awake()
    {
        Instance = this;
    }

    public void ShowBanner() { bannerShown = true; }
    public void HideBanner() { bannerShown = false; }
}

/// Stand-in for the billing service: always answers unpaid. It logs the refusal, keeps the product asked for, grants nothing.
public class Purchaser : MonoBehaviour
{
    public static Purchaser Instance { get; private set; }
    public string lastProductId;

    void Awake()
    {
        Instance = this;
    }

    public void BuyProductID(string productId)
    {
        lastProductId = productId;
        Debug.Log("purchase refused: " + productId + " (no billing service here)");
    }

    public void RestorePurchases()
    {
        lastProductId = "restore";
        Debug.Log("restore refused: nothing was bought (no billing service here)");
    }
}
