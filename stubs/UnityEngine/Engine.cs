// Stand-in for Unity engine services: Time (fixed frames from PlayerLoop), Application (persistentDataPath
// from GAME_DATA_DIR), Debug (log to standard error), Random (seeded from GAME_SEED), LayerMask and
// SortingLayer names, the script attributes, TextAsset and RuntimeAnimatorController.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)now; } }
        /// <summary>The time in double, so a long run of float steps does not fall behind.</summary>
        internal static double now;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            now += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            now = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        /// <summary>GAME_DATA_DIR, else a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        /// <summary>
        /// Fixed value, unlike Unity, which takes the identifier and version from the project's
        /// player settings.
        /// </summary>
        public static string bundleIdentifier { get { return "com.example.match3"; } }
        public static string version { get { return "1.0.0"; } }
        /// <summary>
        /// Starts at 60, unlike Unity's default of -1, which leaves the rate to the platform.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;

        /// <summary>Prints the address: nothing is opened.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit() { PlayerLoop.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }

        internal static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public static class Random
    {
        private static System.Random rng;

        private static System.Random Rng
        {
            get
            {
                if (rng == null)
                {
                    string seed = Environment.GetEnvironmentVariable("GAME_SEED");
                    rng = int.TryParse(seed, out int s) ? new System.Random(s) : new System.Random();
                }
                return rng;
            }
        }

        internal static void Reset() { rng = null; }

        public static int Range(int min, int max) { return min >= max ? min : Rng.Next(min, max); }

        /// <summary>
        /// The maximum is never returned because NextDouble stays below 1, unlike Unity, whose
        /// float Range can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)Rng.NextDouble() * (max - min); }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Heart", "Setting", "StageFriend", "StageItem", "LevelEntry", "Artwork", "Box", "Fish" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            // Any name is accepted, and a new one is added with the next index, while Unity knows
            // only the sorting layers defined in the project.
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, so nothing adds the required component, unlike Unity, which adds it
        /// along with the script.
        /// </summary>
        public RequireComponent(Type t) { }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes, string name)
        {
            data = bytes;
            this.name = name;
        }

        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }

        // As Unity's: the text.
        public override string ToString() { return text; }
    }
}
