// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Dropdown,
// InputField, ScrollRect): only the members this game, the host and the tests call.
// Instantiate gives a copy new, empty events (run-time listeners are not serialized in Unity).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>The Image the control tints: the one on its own object.</summary>
        public Image image { get { return GetComponent<Image>(); } }

        /// <summary>Enabled, active in the hierarchy and interactable.</summary>
        internal bool Usable { get { return m_Interactable && isActiveAndEnabled; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>Raises onClick when the button is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        static readonly List<Toggle> s_All = new List<Toggle>();
        static Toggle() { Engine.Resetting += s_All.Clear; }

        [SerializeField] internal bool m_IsOn;
        ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        protected Toggle() { s_All.Add(this); }

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

        /// <summary>The toggles of a group that are on, active and enabled, other than t.</summary>
        internal static List<Toggle> OthersOn(ToggleGroup g, Toggle t)
        {
            s_All.RemoveAll(o => o == null);
            return s_All.FindAll(o => o != t && o.m_Group == g && o.m_IsOn && o.isActiveAndEnabled);
        }

        /// <summary>Setting a new value raises onValueChanged with it. In an active group, turning one
        /// on turns the others off first, and the last one on cannot be turned off unless the group
        /// allows it.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled;
                if (!value && grouped && !m_Group.allowSwitchOff && OthersOn(m_Group, this).Count == 0) return;
                m_IsOn = value;
                if (value && grouped)
                    foreach (Toggle other in OthersOn(m_Group, this)) other.isOn = false;
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>Flips isOn when the toggle is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] internal bool m_AllowSwitchOff;

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] internal List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] internal int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>The chosen option's index, kept within the options; a new value raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = System.Math.Clamp(value, 0, System.Math.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] internal string m_Text = "";
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>A new text raises onValueChanged with it.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] internal RectTransform m_Content;
        [SerializeField] internal RectTransform m_Viewport;
        [SerializeField] internal bool m_Horizontal = true;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector3 lastContentPos;
        bool seen;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Nothing drags here; when the content has been moved (by code or a test), onValueChanged is
        // raised with the normalized scroll position, once a frame, as Unity does after a scroll.
        void Update()
        {
            if (m_Content == null) return;
            Vector3 p = m_Content.localPosition;
            bool moved = seen && (p.x != lastContentPos.x || p.y != lastContentPos.y);
            lastContentPos = p;
            seen = true;
            if (!moved) return;
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            float vw = view != null ? view.rect.width : 0f, vh = view != null ? view.rect.height : 0f;
            float cw = m_Content.rect.width, ch = m_Content.rect.height;
            float x = cw > vw ? System.Math.Clamp(-p.x / (cw - vw), 0f, 1f) : 0f;
            float y = ch > vh ? System.Math.Clamp(1f - p.y / (ch - vh), 0f, 1f) : 0f;
            m_OnValueChanged.Invoke(new Vector2(x, y));
        }
    }
}
