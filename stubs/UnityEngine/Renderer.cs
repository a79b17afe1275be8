// Stand-in for outside code: UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer of the Unity engine.
// They hold the materials the game sets and reads; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialValue;

        /// <summary>Like the engine, the first read gives the renderer its own copy of a shared material,
        /// so changes to it touch this renderer only.</summary>
        public Material material
        {
            get
            {
                if (materialValue != null && materialValue.instanceOf != this)
                {
                    materialValue = new Material(materialValue) { instanceOf = this };
                    materialValue.name += " (Instance)";
                }
                return materialValue;
            }
            set { materialValue = value; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
