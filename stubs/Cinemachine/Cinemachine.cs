// Stand-in for outside code: the Cinemachine camera plug-in (virtual cameras, the brain on the main camera)
// and the game's own version of its dolly cart. Plain: cameras keep their targets, nothing is rendered and
// no camera is blended; the cart holds the flag that lets it start.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>A virtual camera: keeps the transforms it follows and looks at.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
    }

    /// <summary>The brain on the main camera; the game only switches it on and off.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
    }

    /// <summary>The game's dolly cart: it stays at the start of its track until CanStart is set.</summary>
    public class CinemachineDollyCart : MonoBehaviour
    {
        public bool CanStart;
    }
}
