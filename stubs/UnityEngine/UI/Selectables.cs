// Stand-in for Unity's UI module (UnityEngine.UI): Button and Slider. Components hold their state;
// nothing is drawn. A click reaches a Button through OnPointerClick (IPointerClickHandler).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Every UI object in a Unity scene has a RectTransform; AddComponent gives it one.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Listeners are added at run time, so Instantiate gives a clone its own, empty event.
        [NonSerialized] private ButtonClickedEvent m_OnClick;

        public bool interactable = true;

        public ButtonClickedEvent onClick
        {
            get
            {
                if (m_OnClick == null) m_OnClick = new ButtonClickedEvent();
                return m_OnClick;
            }
        }

        /// <summary>The Image on the button's object (Unity's targetGraphic, which the editor sets
        /// to it).</summary>
        public Image image { get { return GetComponent<Image>(); } }

        /// <summary>As in Unity: onClick runs only while the button is active, enabled and
        /// interactable, and no CanvasGroup above it forbids interaction.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable || !GroupsAllowInteraction()) return;
            onClick.Invoke();
        }

        private bool GroupsAllowInteraction()
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (!g.interactable) return false;
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : MonoBehaviour
    {
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        /// <summary>The lower end is 0, Unity's default minValue.</summary>
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, 0f, m_MaxValue); }
        }

        /// <summary>As in Unity, a new maximum clamps the value again.</summary>
        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }
    }
}
