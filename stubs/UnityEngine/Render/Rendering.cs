// Stand-in for Unity's renderer components (SpriteRenderer, LineRenderer, TrailRenderer, MeshRenderer, MeshFilter,
// TextMesh): they keep the values the game sets on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Apart from sorting-layer names and the mesh a filter creates when first read, each member
    /// here only stores the value it is given.
    /// </summary>
    public enum SpriteDrawMode { Simple }
    public enum SpriteMaskInteraction { None }
    public enum SpriteSortPoint { Center }

    public class Renderer : Component
    {
        // Sorting layers by name; a layer's ID is its place in this list ("Default" is 0).
        private static readonly List<string> capasDeOrden = new List<string> { "Default" };

        [SerializeField] private bool habilitado = true;
        [SerializeField] private Material material;
        [SerializeField] private int capaDeOrden;
        [SerializeField] private int orden;

        public bool enabled { get => habilitado; set => habilitado = value; }
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder { get => orden; set => orden = value; }
        public int sortingLayerID { get => capaDeOrden; set => capaDeOrden = value; }

        public string sortingLayerName
        {
            get => capasDeOrden[capaDeOrden];
            set
            {
                // An unknown name becomes a new layer with the next ID here. Unity's sorting
                // layers are defined only in the project settings and cannot be added at runtime.
                if (!capasDeOrden.Contains(value))
                    capasDeOrden.Add(value);
                capaDeOrden = capasDeOrden.IndexOf(value);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite imagen;
        [SerializeField] private Color tinte = Color.white;
        [SerializeField] private bool volteoX;
        [SerializeField] private bool volteoY;
        [SerializeField] private Vector2 tamano;
        [SerializeField] private SpriteDrawMode modoDibujo;
        [SerializeField] private SpriteMaskInteraction interaccionMascara;
        [SerializeField] private SpriteSortPoint puntoOrden;

        public Sprite sprite { get => imagen; set => imagen = value; }
        public Color color { get => tinte; set => tinte = value; }
        public bool flipX { get => volteoX; set => volteoX = value; }
        public bool flipY { get => volteoY; set => volteoY = value; }
        public Vector2 size { get => tamano; set => tamano = value; }
        public SpriteDrawMode drawMode { get => modoDibujo; set => modoDibujo = value; }
        public SpriteMaskInteraction maskInteraction { get => interaccionMascara; set => interaccionMascara = value; }
        public SpriteSortPoint spriteSortPoint { get => puntoOrden; set => puntoOrden = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Color colorInicio = Color.white;
        [SerializeField] private Color colorFin = Color.white;

        public Color startColor { get => colorInicio; set => colorInicio = value; }
        public Color endColor { get => colorFin; set => colorFin = value; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private Color colorInicio = Color.white;
        [SerializeField] private Color colorFin = Color.white;

        public Color startColor { get => colorInicio; set => colorInicio = value; }
        public Color endColor { get => colorFin; set => colorFin = value; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh malla;

        // Like Unity, reading the mesh of a filter that has none gives it a new, empty one.
        public Mesh mesh
        {
            get
            {
                if (malla == null)
                    malla = new Mesh();
                return malla;
            }
            set => malla = value;
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string texto = "";

        public string text { get => texto; set => texto = value; }
    }
}
