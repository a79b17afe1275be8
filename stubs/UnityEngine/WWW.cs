// Stand-in for outside code: UnityEngine.WWW of the Unity engine: it reads file:// addresses (no network here).
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;

        public WWW(string url)
        {
            Uri uri = new Uri(url);
            if (uri.IsFile && File.Exists(uri.LocalPath)) bytes = File.ReadAllBytes(uri.LocalPath);
            else error = "Cannot reach " + url;
        }
    }
}
