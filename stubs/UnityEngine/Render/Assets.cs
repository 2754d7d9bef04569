// Stand-in for Unity's rendering assets (Sprite, Texture, Texture2D, Material, MaterialPropertyBlock, Shader, Mesh):
// they store what the game gives them (texture pixels really kept, mesh arrays, shader globals); nothing reaches a GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Mirror = 2 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        private static Texture2D blanca;

        // Pixels row by row from the bottom-left corner, as Unity lays them out.
        private readonly Color[] pixeles;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixeles = new Color[width * height];
        }

        // A small all-white texture, made once.
        public static Texture2D whiteTexture
        {
            get
            {
                if (blanca == null)
                {
                    blanca = new Texture2D(4, 4, TextureFormat.ARGB32, false, false);
                    for (int i = 0; i < blanca.pixeles.Length; i++)
                        blanca.pixeles[i] = Color.white;
                }
                return blanca;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixeles[x + y * width] = color;
        }

        public void SetPixels(Color[] colors)
        {
            colors.CopyTo(pixeles, 0);
        }

        // Uploads the pixels to the GPU in Unity; here they are already where they stay.
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }
    }

    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        private float pixelsPorUnidad;

        // pivot is given normalized (0..1 over the rect), as in Unity; the property keeps it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            float ancho = rect.xMax - rect.xMin;
            float alto = rect.yMax - rect.yMin;
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * ancho, pivot.y * alto),
                pixelsPorUnidad = pixelsPerUnit
            };
        }

        // The sprite as a quad: corners in pixels from the rect's bottom-left (bottom-left, top-left, top-right, bottom-right).
        private Vector2[] Esquinas
        {
            get
            {
                float ancho = rect.xMax - rect.xMin;
                float alto = rect.yMax - rect.yMin;
                return new[] { new Vector2(0f, 0f), new Vector2(0f, alto), new Vector2(ancho, alto), new Vector2(ancho, 0f) };
            }
        }

        // Corners in local units, around the pivot.
        public Vector2[] vertices
        {
            get
            {
                var esquinas = Esquinas;
                for (int i = 0; i < esquinas.Length; i++)
                    esquinas[i] = (esquinas[i] - pivot) / pixelsPorUnidad;
                return esquinas;
            }
        }

        // Corners in texture coordinates.
        public Vector2[] uv
        {
            get
            {
                var esquinas = Esquinas;
                for (int i = 0; i < esquinas.Length; i++)
                    esquinas[i] = new Vector2((rect.xMin + esquinas[i].x) / texture.width, (rect.yMin + esquinas[i].y) / texture.height);
                return esquinas;
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }

        // Every material here has one texture slot, the main one, as the sprite shaders do.
        public string[] GetTexturePropertyNames()
        {
            return new[] { "_MainTex" };
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Texture> texturas = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            texturas[name] = value;
        }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> floatsGlobales = new Dictionary<string, float>();
        internal static readonly Dictionary<string, Texture> texturasGlobales = new Dictionary<string, Texture>();

        private Shader()
        {
        }

        public static void SetGlobalFloat(string name, float value)
        {
            floatsGlobales[name] = value;
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            texturasGlobales[name] = value;
        }
    }

    public class Mesh : Object
    {
        // Like Unity, the arrays are copied in and out.
        private Vector3[] puntos = new Vector3[0];
        private Vector2[] coordenadasUv = new Vector2[0];
        private int[] triangulos = new int[0];
        private Color[] colores = new Color[0];

        public Vector3[] vertices { get => (Vector3[])puntos.Clone(); set => puntos = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])coordenadasUv.Clone(); set => coordenadasUv = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])triangulos.Clone(); set => triangulos = (int[])value.Clone(); }
        public Color[] colors { get => (Color[])colores.Clone(); set => colores = (Color[])value.Clone(); }
        public int vertexCount => puntos.Length;
    }
}
