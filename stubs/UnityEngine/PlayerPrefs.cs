// Stand-in for UnityEngine.PlayerPrefs: int and string preferences kept in PlayerPrefs.json in
// Application.persistentDataPath, written through on every change and reloaded whenever that
// folder changes (each test uses a fresh one).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        public static int GetInt(string key)
        {
            object value;
            return Load().TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static string GetString(string key)
        {
            object value;
            return Load().TryGetValue(key, out value) && value is string ? (string)value : "";
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Load()[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Load()[key] = value ?? "";
            Write();
        }

        public static void DeleteKey(string key)
        {
            if (Load().Remove(key)) Write();
        }

        public static void DeleteAll()
        {
            Load().Clear();
            Write();
        }

        private static string FilePath
        {
            get { return Path.Combine(loadedFrom, FileName); }
        }

        // The values of the current persistentDataPath, read from its file when the folder changed.
        private static Dictionary<string, object> Load()
        {
            string folder = Application.persistentDataPath;
            if (folder == loadedFrom) return values;
            values.Clear();
            loadedFrom = folder;
            if (!File.Exists(FilePath)) return values;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    int number;
                    if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                    else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out number)) values[p.Name] = number;
                }
            }
            return values;
        }

        private static void Write()
        {
            Directory.CreateDirectory(loadedFrom);
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, FilePath, true);
        }
    }
}
