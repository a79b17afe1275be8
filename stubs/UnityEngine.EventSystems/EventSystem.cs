// Stand-in for outside code: UnityEngine.EventSystems.EventSystem of Unity's UI package. No pointer or
// navigation reaches the UI here, so nothing is ever selected.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject => null;
    }
}
