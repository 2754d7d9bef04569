// Stand-in for Unity's Canvas and UI components (Graphic, Image, Text, layout groups): they keep the values the
// game sets (text, sprite, colour, fill); nothing is drawn and no layout is computed.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private Camera camara;
        [SerializeField] private int capaDeOrden;
        [SerializeField] private int orden;

        public Camera worldCamera { get => camara; set => camara = value; }
        public int sortingLayerID { get => capaDeOrden; set => capaDeOrden = value; }
        public int sortingOrder { get => orden; set => orden = value; }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField] private Color tinte = Color.white;
        [SerializeField] private Material materialPropio;

        public Color color { get => tinte; set => tinte = value; }
        public Material material { get => materialPropio; set => materialPropio = value; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite imagen;
        [SerializeField] private float relleno = 1f;

        public Sprite sprite { get => imagen; set => imagen = value; }

        // Filled part, 0..1.
        public float fillAmount { get => relleno; set => relleno = Mathf.Clamp(value, 0f, 1f); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string texto = "";

        public string text { get => texto; set => texto = value; }
    }

    public class LayoutRebuilder
    {
        // Layouts are not computed here, so there is nothing to rebuild.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
