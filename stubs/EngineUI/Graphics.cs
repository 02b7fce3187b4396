// Stand-in for the Unity engine's UI Text and Image (not the real engine): what they show is kept as data.
using System;
using System.Globalization;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform => (RectTransform)transform;

        internal override string Describe() => enabled && m_Text.Length > 0 ? "\"" + m_Text.Replace("\n", "\\n") + "\"" : null;
    }

    public class Image : Behaviour
    {
        // Serialized so Instantiate copies it; hidden so the blank fill leaves an empty image empty.
        [SerializeField, HideInInspector] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public RectTransform rectTransform => (RectTransform)transform;

        internal override string Describe()
        {
            if (!enabled) return null;
            string s = m_Sprite != null ? "sprite=" + m_Sprite.name : null;
            if (m_FillAmount < 1f) s = (s == null ? "" : s + " ") + "fill=" + m_FillAmount.ToString("0.##", CultureInfo.InvariantCulture);
            return s;
        }
    }
}
