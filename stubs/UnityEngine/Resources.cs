// Stand-in for outside code: UnityEngine.Resources, TextAsset and ScriptableObject of the Unity engine.
// Resources are the files of the Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public static class Resources
    {
        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The text file at that path (any extension) under Resources, else null.</summary>
        public static Object Load(string path)
        {
            string directory = Path.GetDirectoryName(Path.Combine(Folder, path));
            if (!Directory.Exists(directory)) return null;
            foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
            {
                return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
