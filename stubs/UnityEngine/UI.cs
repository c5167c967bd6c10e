// Stand-in for UnityEngine.UI (uGUI): Graphic, MaskableGraphic, Image, Text, Selectable, Button, Slider,
// CanvasScaler, LayoutRebuilder. Nothing is drawn; the components keep their values, Button and Slider
// raise their events, and Text measures and lays out with TextGenerator's fixed glyph width.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;

        static Graphic()
        {
            Engine.Resetting += () => defaultMaterial = null;
        }

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        // With no material set, Unity hands out its shared default UI material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultMaterial == null) defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
                return defaultMaterial;
            }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public virtual void SetNativeSize()
        {
            if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        [NonSerialized] private TextGenerator generator;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        // The longest line's width, unwrapped; rich-text tags take none.
        public virtual float preferredWidth
        {
            get { return TextGenerator.PreferredWidth(m_Text, m_FontSize); }
        }

        // Laid out afresh from the current text and the rect's size each time it is read.
        public TextGenerator cachedTextGenerator
        {
            get
            {
                // Unity's getter only returns the cached generator and does not lay it out on
                // read, unlike this stub, which repopulates it on every access.
                if (generator == null) generator = new TextGenerator(m_Text.Length);
                generator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
                return generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            Canvas c = canvas;
            // Only the font size, the extents and the canvas scale are passed, so the alignment,
            // font and other settings that Unity copies in have no effect on layout here.
            return new TextGenerationSettings
            {
                fontSize = m_FontSize,
                generationExtents = extents,
                scaleFactor = c != null ? c.scaleFactor : 1f,
            };
        }
    }

    public class Selectable : MonoBehaviour
    {
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        // Clamped to the slider's range; a change raises onValueChanged.
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Math.Max(m_MinValue, Math.Min(m_MaxValue, value));
                if (clamped == m_Value) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }

    public static class LayoutRebuilder
    {
        // No layout groups here: sizes are always current.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
