// Stand-in for outside code: the Vuforia AR plug-in. There is no device camera here, so nothing is tracked
// and virtual buttons never fire by themselves; VuforiaBehaviour keeps its enabled flag.
using UnityEngine;

namespace Vuforia
{
    /// <summary>The AR camera's behaviour; Instance is the last one woken in the scene.</summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }
    }

    public interface IVirtualButtonEventHandler
    {
        void OnButtonPressed(VirtualButtonBehaviour vb);
        void OnButtonReleased(VirtualButtonBehaviour vb);
    }

    /// <summary>A virtual button on an image target: with no camera it is never pressed, so no handler is called.</summary>
    public class VirtualButtonBehaviour : MonoBehaviour
    {
        public void RegisterEventHandler(IVirtualButtonEventHandler eventHandler) { }
    }
}
