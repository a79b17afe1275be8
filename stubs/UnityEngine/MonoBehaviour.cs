// Stand-in for outside code: UnityEngine.MonoBehaviour of the Unity engine. Its messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, triggers, collisions, mouse) are found by reflection and
// sent by the stand-in's frame loop (Host).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield at once, then on from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Host.StopCoroutine(routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
