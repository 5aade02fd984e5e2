// Stand-in for UnityEngine.EventSystems: the host says whether the pointer is over a UI element.
namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Set by the host for a tap that lands on UI.</summary>
        public bool pointerOverUI;

        public bool IsPointerOverGameObject() { return pointerOverUI; }
    }
}
