// Stand-in for Unity's uGUI (UnityEngine.UI) and UnityEngine.Events: plain data holders that the
// host reads to print the screen; Button.onClick is invoked by the host when the player presses it.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            // A copy, so a listener may remove itself while the event runs.
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        Material m_Material;
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Made on first use when none is set (Unity gives the default UI material).</summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material("Default UI Material")); }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The Image on the same GameObject, added when there is none.</summary>
        public Image image { get { return GetComponent<Image>() ?? gameObject.AddComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        /// <summary>Invoked by the host when the player presses the button.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
