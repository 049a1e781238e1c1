// Stand-in for Unity UI's graphics: nothing is drawn; each keeps the colour, sprite or text set.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Outline : MonoBehaviour { }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>
        /// Unity resizes the RectTransform to its content here; this stub leaves it unchanged.
        /// </summary>
        public void SetLayoutVertical() { }

        public void SetLayoutHorizontal() { }
    }
}
