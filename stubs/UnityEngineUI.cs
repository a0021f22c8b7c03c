// Stand-in for the Unity engine's UI module (namespace UnityEngine.UI), written for this project so
// the game's scripts can compile and run outside Unity. It is not Unity's code: the widgets only hold
// the state the scripts set and read; nothing is laid out or drawn.

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Image : Graphic
    {
        float m_fillAmount = 1f;

        public Sprite sprite { get; set; }

        // Kept within 0..1.
        public float fillAmount
        {
            get { return m_fillAmount; }
            set { m_fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class ScrollRect : Behaviour
    {
        public Vector2 velocity { get; set; }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        RectOffset m_padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_padding; }
            set { m_padding = value ?? new RectOffset(); }
        }

        // A copy made by Instantiate gets its own padding instead of sharing the original's.
        internal override void AfterClone()
        {
            var p = m_padding;
            m_padding = new RectOffset { left = p.left, right = p.right, top = p.top, bottom = p.bottom };
        }
    }
}
