// Stand-in for Unity's uGUI graphics (plain, not Unity's code): Graphic, Image, RawImage, ScrollRect hold their state; nothing is drawn.

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        float _fillAmount = 1f;
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
