// Stand-in for Unity: the parts the game only sets or reads (Animator, Rigidbody, ParticleSystem, renderers, audio, assets),
// and Debug, Application, PlayerPrefs and SceneManager.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// The state machine behaviours that the animator controller asset holds.
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var value) && value; }
        /// <summary>
        /// A trigger stays set until SetBool clears it, unlike Unity, where a transition consumes
        /// the trigger and resets it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().ToArray(); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().FirstOrDefault(); }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Renderer : Component
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        MeshRenderer shapeMeshRenderer;

        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// Writes through to its particle system, as Unity's modules do.
        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public MeshRenderer meshRenderer { get { return system.shapeMeshRenderer; } set { system.shapeMeshRenderer = value; } }
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool playing;

        /// <summary>
        /// This stays true after Play until Stop, even for a non-looping clip. In Unity, isPlaying
        /// turns false when the clip ends.
        /// </summary>
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public static class Application
    {
        static string dataPath;

        /// A fresh temporary folder for each run.
        public static string persistentDataPath { get { return dataPath ?? (dataPath = Directory.CreateTempSubdirectory("unity-data").FullName); } }

        /// Writes a blank 1x1 PNG placeholder: nothing is drawn here.
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are held only in memory and start empty each run. Save writes them out, but this
        /// class never reads them back, whereas Unity's PlayerPrefs persist between runs.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var value) ? value : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), values.Select(v => v.Key + "\t" + v.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes.
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }
    }
}
