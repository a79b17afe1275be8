// Stand-in for outside code: UnityEngine.Material of the Unity engine. It keeps the shader properties and
// keywords the game sets, by name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal HashSet<string> keywords = new HashSet<string>();

        /// <summary>The renderer that made this material as its own copy (see Renderer.material), else null.</summary>
        internal Renderer instanceOf;

        /// <summary>The stand-in's own constructor for the host: an empty material (Unity builds one from a shader).</summary>
        public Material() { }

        /// <summary>A copy of the source material's properties and keywords.</summary>
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }
}
