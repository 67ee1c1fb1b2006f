// Stand-in for Unity's UI module (UnityEngine.UI): Graphic and the graphics the project uses (Image,
// RawImage, Text). Components hold their state; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    /// <summary>Every UI graphic sits on a RectTransform, so AddComponent gives the object one.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1f;
        [NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite;

        /// <summary>As in Unity: reads the override if one is set, else the sprite.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        /// <summary>Null is kept as "", as in Unity.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = m_FontSize, lineSpacing = 1f, generationExtents = extents };
        }
    }
}
