// Stand-in for outside code: UnityEngine.PlayerPrefs of the Unity engine; the keys are kept in a file
// (PlayerPrefs.txt, one "key=value" a line) in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string _loadedFrom;
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (_loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    values.Clear();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int split = line.LastIndexOf('=');
                            if (split > 0 && int.TryParse(line.Substring(split + 1), out int value)) values[line.Substring(0, split)] = value;
                        }
                    }
                }
                return values;
            }
        }

        static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each change is written to the file at once here, while the engine keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }
}
