// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, Cursor, Input, Resources and the
// inspector attributes. Time follows the player loop's frames (PlayerLoop.cs).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedStep;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        internal static float unscaledTime { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            frameDelta = dt;
            unscaledTime += dt;
            time += dt * timeScale;
        }
        internal static void Reset()
        {
            frameDelta = time = unscaledTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e)
        {
            string at = e.StackTrace?.Split('\n')[0].Trim();
            Console.WriteLine($"{e.GetType().Name}: {e.Message} {at}");
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Rebel Story");
                // Unlike Unity's path, which is built from the company and product names, this
                // path can come from an environment variable, and the folder is created on every
                // read.
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// This only sets PlayerLoop.QuitRequested, where Unity's player closes.
        /// </summary>
        public static void Quit() => PlayerLoop.QuitRequested = true;
        /// <summary>
        /// The address is printed instead of being opened in a browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Opening " + url);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int w, int h, bool full)
        {
            // The size changes at once, where Unity applies it at the end of the frame.
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        /// <summary>Unity's legacy input reads the same state as Rewired's player 0 here.</summary>
        public static bool GetButtonDown(string buttonName) => Rewired.ReInput.players.GetPlayer(0).GetButtonDown(buttonName);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads src/Assets/Resources/PATH.xml, copied beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
            // Only text assets load, and only from .xml files. Any other type gives null, unlike
            // Unity.
            if (typeof(T) != typeof(TextAsset) || !File.Exists(file)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.Profiling
{
    /// <summary>The namespace the scripts import; none of its members is called.</summary>
    public static class Profiler { }
}

namespace UnityEngine.Rendering
{
    /// <summary>The namespace the scripts import; none of its members is called.</summary>
    public class SortingGroup : Behaviour { }
}
