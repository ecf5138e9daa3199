// The host's part: builds the town's objects, fills the game's data from a save file, then reads
// `open <menu>`, `tap <label>` and `back` lines from standard input and prints the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Town
{
    /// <summary>
    /// Takes the save path from the first argument, or example/save.json when none is given, prints
    /// the first screen, then handles one command per input line until standard input ends and
    /// ReadLine returns null.
    /// </summary>
    public static void Main(string[] args)
    {
        Build(args.Length > 0 ? args[0] : "example/save.json");
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Trimming lets "back" and the tap labels match even when a line carries trailing
            // spaces or a carriage return.
            line = line.Trim();
            try
            {
                if (line.StartsWith("open "))
                {
                    // Substring(5) drops "open ", so "open BarMenu" passes "BarMenu"; OpenMenu
                    // returns at once while its menuFlg is already set.
                    GameObject.Find("Player").GetComponent<TownPlayer>().OpenMenu(line.Substring(5));
                }
                else if (line.StartsWith("tap "))
                {
                    // Substring(4) drops "tap ", so the rest of the line must equal a button's
                    // label exactly.
                    if (!Tap(line.Substring(4)))
                    {
                        Console.WriteLine("no active button reads " + line.Substring(4));
                    }
                }
                else if (line == "back")
                {
                    Back();
                }
                else if (line.Length > 0)
                {
                    // Only a non-empty unknown line prints the help; a blank line still runs
                    // frames and reprints the screen.
                    Console.WriteLine("commands: open BarMenu | open DarkMenu | tap <label> | back");
                }
                // Runs up to 600 frames so the Starts, coroutines, delayed destroys and scene
                // loads set off by the command finish before the screen is printed.
                EngineHost.RunUntilIdle(600);
            }
            catch (Exception e)
            {
                // A failing command or frame is reported, and the loop still echoes the line and
                // prints the screen.
                Console.WriteLine("error: " + e);
            }
            Console.WriteLine("> " + line);
            Console.WriteLine(Screen());
        }
    }

    /// Makes the town: the managers, Canvas/MainPanel, the camera, the player and the event system, with the save's data.
    public static void Build(string savePath)
    {
        // Resetting first empties the scene, the clock and PlayerPrefs, so a second Build starts
        // from nothing.
        EngineHost.Reset();
        SceneManager.LoadScene("MainScene");
        // The scene load is applied in this frame, before any object below exists, so the load
        // cannot destroy the town's objects.
        EngineHost.RunFrame();

        var managers = new GameObject("Managers");
        managers.AddComponent<DataManagerScript>();
        managers.AddComponent<CommonManagerScript>();
        managers.AddComponent<LoadObjScript>();
        managers.AddComponent<BGMManagerScript>();
        managers.AddComponent<SceneManagerScript>();
        managers.AddComponent<Fade>();
        managers.AddComponent<AdMobManagerScript>();
        managers.AddComponent<Purchaser>();
        // OpenMenu looks up Canvas and then its MainPanel child, so this parent and child pair
        // must exist before any menu opens.
        new GameObject("MainPanel").transform.SetParent(new GameObject("Canvas").transform);
        new GameObject("ParentCameraObject");
        // Main finds this object by the name "Player", so the name must stay as it is.
        new GameObject("Player").AddComponent<TownPlayer>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // Each top-level key of the save is turned back into JSON text and mapped onto its typed
        // class by field name.
        var save = JsonMapper.ToObject(File.ReadAllText(savePath));
        var data = DataManagerScript.Instance;
        data.userData = JsonMapper.ToObject<UserData>(save["userData"].ToJson());
        data.soulData = JsonMapper.ToObject<List<SoulData>>(save["soulData"].ToJson());
        data.weaponData = JsonMapper.ToObject<List<WeaponData>>(save["weaponData"].ToJson());
        data.accData = JsonMapper.ToObject<List<AccData>>(save["accData"].ToJson());
        data.itemData = JsonMapper.ToObject<List<ItemData>>(save["itemData"].ToJson());
        data.masterData = JsonMapper.ToObject<MasterData>(save["masterData"].ToJson());
        data.dungeonData = JsonMapper.ToObject<DungeonData>(save["dungeonData"].ToJson());
        foreach (string key in save["prefs"].Keys)
        {
            // Each pref is stored as its JSON text, so a string value keeps its quotes and a
            // number becomes its digits.
            PlayerPrefs.SetString(key, save["prefs"][key].ToJson());
        }
        // cmpNum is set, and every data list is filled, before the two companion calls run.
        CommonManagerScript.Instance.cmpNum = (int)save["cmpNum"];
        CommonManagerScript.Instance.InitCompanion();
        CommonManagerScript.Instance.CreateCompanion();
        AdMobManagerScript.Instance.ShowBanner();
        // Lets the new objects run Start and settle before the first screen is printed.
        EngineHost.RunUntilIdle(600);
    }

    /// Clicks the active, interactable button whose Text or NameText reads the label (a line break read as a space).
    public static bool Tap(string label)
    {
        // Objects lists only active objects in the order they were made, so when two buttons share
        // a label the earlier one is clicked.
        var button = EngineHost.Objects.Select(g => g.GetComponent<Button>())
            .FirstOrDefault(b => b != null && b.interactable && Label(b) == label);
        button?.onClick.Invoke();
        // False when no button matched; Main then prints a message and nothing is clicked.
        return button != null;
    }

    /// Clicks the back button when it can be clicked.
    public static void Back()
    {
        // Does nothing when no object carries the BackButton tag, when it has no Button, or when
        // the button is not interactable.
        var button = GameObject.FindGameObjectWithTag("BackButton")?.GetComponent<Button>();
        if (button != null && button.interactable)
        {
            button.onClick.Invoke();
        }
    }

    /// <summary>
    /// Prefers a child named Text over one named NameText; returns null when neither child exists
    /// or it has no Text, and such a button never matches a tap.
    /// </summary>
    static string Label(Button b)
    {
        var text = (b.transform.FindChild("Text") ?? b.transform.FindChild("NameText"))?.GetComponent<Text>();
        // A label of "Buy\nSoul" becomes "Buy Soul", which is how a tap command has to write it.
        return text?.text.Replace("\n", " ");
    }

    /// The scene, the music, the banner, every active text and every active button's label.
    public static string Screen()
    {
        var sb = new StringBuilder();
        // The AudioSource lives on the BGM manager's object, which adds it in its Awake.
        var bgm = BGMManagerScript.Instance.GetComponent<AudioSource>();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // The clip name is shown only while the source is playing; a stopped source reads "none".
        sb.AppendLine("bgm: " + (bgm.isPlaying ? bgm.clip.name : "none"));
        sb.AppendLine("banner: " + (AdMobManagerScript.Instance.bannerShown ? "shown" : "hidden"));
        foreach (var text in EngineHost.Objects.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.text.Length > 0))
        {
            // Empty texts are skipped, and continuation lines are indented by six spaces so they
            // line up after "text: ".
            sb.AppendLine("text: " + text.text.Replace("\n", "\n      "));
        }
        foreach (var button in EngineHost.Objects.Select(g => g.GetComponent<Button>()).Where(b => b != null))
        {
            // Buttons that are not interactable are still listed, marked "(off)", although Tap
            // never clicks them.
            sb.AppendLine("button: " + Label(button) + (button.interactable ? string.Empty : " (off)"));
        }
        return sb.ToString();
    }
}
