// Stand-in for Unity's uGUI controls (plain, not Unity's code): Button, Toggle, Slider with their events.
// Setting Toggle.isOn or Slider.value from code fires onValueChanged when the value changes, as Unity does;
// Slider.value is clamped to Unity's default range 0..1.
// Host hook: Button.Press() invokes onClick when the button is interactable and active (what a tap does).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f) }; // Unity's default
        public Graphic targetGraphic;
        public bool IsInteractable() { return interactable && enabled && gameObject.activeInHierarchy; }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void Press() { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_Value;

        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float v)
        {
            float n = Mathf.Clamp01(v);
            if (m_Value == n) return;
            m_Value = n;
            onValueChanged.Invoke(n);
        }
    }
}
