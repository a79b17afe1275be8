// Stand-in for outside code: UnityEngine.Resources, TextAsset and ScriptableObject of the Unity engine.
// Resources are the files of the Resources folder beside the program. There is no timeline data: a timeline
// (asked for as a PlayableAsset, e.g. Resources/Animation/<scene>.playable) is a text file holding its
// duration in seconds, and is loaded as a TimelineAsset of that duration.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.Playables;
using UnityEngine.Timeline;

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
            Object asset = Load(path);
            if (asset is TextAsset file && typeof(T).IsAssignableFrom(typeof(TimelineAsset)) && typeof(PlayableAsset).IsAssignableFrom(typeof(T)))
            {
                return new TimelineAsset { name = file.name, duration = double.Parse(file.text.Trim(), CultureInfo.InvariantCulture) } as T;
            }
            return asset as T;
        }
    }
}
