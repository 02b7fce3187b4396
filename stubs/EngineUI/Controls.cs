// Stand-in for the Unity engine's UI Button, Toggle, ToggleGroup, InputField, Slider and Dropdown (not the real engine):
// their events run as on the phone; the console clicks, types and sets them.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        [SerializeField] bool m_Interactable = true;

        // Listeners are runtime state: a clone starts with a new, empty event.
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // The Image on the same object (the button's target graphic), added when missing.
        public Image image => GetComponent<Image>() ?? gameObject.AddComponent<Image>();

        internal bool Usable => gameObject.activeInHierarchy && enabled && m_Interactable;

        internal override bool ConsoleClick()
        {
            if (!Usable) return false;
            onClick.Invoke();
            return true;
        }

        internal override string Describe() => Usable ? "[button]" : "[button disabled]";
    }

    public class Toggle : Behaviour
    {
        [SerializeField] bool m_IsOn;
        [SerializeField, HideInInspector] ToggleGroup m_Group;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        // Raises onValueChanged only when the value changes. In a group, turning one on turns the
        // others off, and turning off the one that is on leaves it on (the event still says on).
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && (m_IsOn || !m_Group.AnyTogglesOn()))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group == null) return;
                m_Group.toggles.Add(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        internal override bool ConsoleClick()
        {
            if (!gameObject.activeInHierarchy || !enabled) return false;
            isOn = !isOn;
            return true;
        }

        internal override bool ConsoleSet(string value)
        {
            if (!gameObject.activeInHierarchy || !enabled) return false;
            switch (value.ToLowerInvariant())
            {
                case "true": case "on": case "1": isOn = true; return true;
                case "false": case "off": case "0": isOn = false; return true;
                default: return false;
            }
        }

        internal override string Describe() => m_IsOn ? "[on]" : "[off]";
    }

    // Keeps one of its toggles on at a time.
    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles)
            {
                if (t != toggle) t.isOn = false;
            }
        }
    }

    public class InputField : Behaviour
    {
        [SerializeField] string m_Text = "";
        [SerializeField, HideInInspector] Text m_TextComponent;

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        // Setting the text shows it in textComponent and raises onValueChanged when it changes.
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                if (value != null) value.text = m_Text;
            }
        }

        // The user types the text and leaves the field.
        internal override bool ConsoleType(string value)
        {
            if (!gameObject.activeInHierarchy || !enabled) return false;
            text = value;
            onEndEdit.Invoke(m_Text);
            return true;
        }

        internal override string Describe() => "[input \"" + m_Text.Replace("\n", "\\n") + "\"]";
    }

    public class Slider : Behaviour
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        // Clamped to minValue..maxValue (rounded with wholeNumbers); onValueChanged when it changes.
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        internal override bool ConsoleSet(string s)
        {
            if (!gameObject.activeInHierarchy || !enabled) return false;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return false;
            value = v;
            return true;
        }

        internal override string Describe() => "[slider " + m_Value.ToString("0.###", CultureInfo.InvariantCulture) + "]";
    }

    public class Dropdown : Behaviour
    {
        [SerializeField] int m_Value;

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        // The index of the chosen option; onValueChanged when it changes.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override bool ConsoleSet(string s)
        {
            if (!gameObject.activeInHierarchy || !enabled) return false;
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) return false;
            value = v;
            return true;
        }

        internal override string Describe() => "[dropdown " + m_Value + "]";
    }
}
