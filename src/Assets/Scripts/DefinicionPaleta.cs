/*
 * Palette asset holding scenery colors, player colors and one extra color, oficialista, that can
 * be turned into a texture. Textura builds a texture on first access and caches it in a
 * non-serialized field, so it is rebuilt in each session. ConstruirTexturaPaleta lays the colors
 * out left to right: scenery first, then oficialista, then players. Optionally each color appears
 * twice. Without a size it makes one column per color and four rows; with a size it stretches the
 * list across the width.
 */
using UnityEngine;

[CreateAssetMenu]
public class DefinicionPaleta : ScriptableObject
{
    public Traductor.String nombreVisible = "";
    public string NombreVisible
    {
        get
        {
            // With no display name set, the lookup key uses the lower-cased asset name, so an
            // asset named "Noche" looks up "paletas/noche".
            return (nombreVisible != null && !string.IsNullOrEmpty(nombreVisible)) ? nombreVisible : Traductor.Actual["paletas/" + name.ToLower()];
        }
    }



    public TextureFormat formato = TextureFormat.ARGB32;
    public FilterMode filterMode = FilterMode.Point;
    public TextureWrapMode wrapMode = TextureWrapMode.Mirror;
    [Tooltip("false es sRGB que es mejor para visualizar colores, el linear es mejor para cosas matematicas")]
    public bool linearRGB = false;
    public bool mipChain = false;

    public bool repeticionColor = false;

    [System.NonSerialized]
    private Texture2D textura;
    /// <summary>
    /// Later color edits show up only if ConstruirTexturaPaleta rewrites this same texture in
    /// place, which it does when the column count still matches.
    /// </summary>
    public Texture2D Textura { get { if (!textura) return textura = ConstruirTexturaPaleta(); else return textura; } }

    [HideInInspector]
    public Color[] escenario = new Color[]
    {
        new Color32(000, 00_0, 000, 255),

        new Color32(042, 042, 042, 255),
        new Color32(080, 080, 080, 255),
        new Color32(172, 172, 172, 255),
        new Color32(255, 255, 255, 255),
    };
    [HideInInspector]
    public Color[] jugadores = new Color[]
    {
        new Color32(255, 053, 227, 255),
        new Color32(246, 040, 088, 255),
        new Color32(255, 122, 036, 255),
        new Color32(255, 213, 051, 255),

        new Color32(102, 227, 050, 255),

        new Color32(000, 196, 214, 255),
        new Color32(044, 079, 249, 255),
        new Color32(130, 008, 223, 255),
    };
    [HideInInspector]
    public Color oficialista;

    /// <summary>
    /// indiceOscuridad and indiceLuz index escenario. They fill the bottom and top texture rows,
    /// and ColorDePaleta uses indiceOscuridad for camera clears. With the default five colors they
    /// pick the second entry and the white one.
    /// </summary>
    [HideInInspector]
    public int indiceOscuridad = 1;
    [HideInInspector]
    public int indiceLuz = 4;
    
    public int EscenarioCount { get { return escenario != null ? escenario.Length : 0; } }
    public int JugadoresCount { get { return jugadores != null ? jugadores.Length : 0; } }
    /// <summary>
    /// The extra 1 is oficialista, so the defaults give 5 + 8 + 1 = 14. Doubling by repeticionColor
    /// is not counted here.
    /// </summary>
    public int Count { get { return JugadoresCount + EscenarioCount + 1; } }

    public Texture2D ConstruirTexturaPaleta(bool conEscenario = true, bool conJugadores = true, int width = 0, int height = 0)
    {
        // This returns the shared white texture and skips the wrap and filter settings below.
        if (!conEscenario && !conJugadores)
            return Texture2D.whiteTexture;

        // With repeticionColor each entry is added twice, so the default palette gives 28 columns
        // instead of 14.
        var l = new System.Collections.Generic.List<Color>();
        
        if (conEscenario)
        {

            foreach (var c in escenario)
            {
                l.Add(c);
                if (repeticionColor)
                    l.Add(c);
            }
        }
        if (conJugadores)
        {
            l.Add(oficialista);
            if (repeticionColor)
                l.Add(oficialista);
            foreach (var c in jugadores)
            {
                l.Add(c);
                if (repeticionColor)
                    l.Add(c);
            }
        }

        Texture2D ret = null;
        // A zero width or height means the native layout. Rows 1 and 2 hold the colors; rows 0 and
        // 3 hold the dark and light scenery colors when players are included, or repeat the color
        // otherwise.
        if (width * height == 0)
        {
            if (textura)
            {
                // A match means the cached texture is overwritten in place rather than allocating
                // a new one.
                if (textura.width == l.Count && textura.height == 4) // Reuso textura existente si mide lo mismo
                    ret = textura;
            }
            if (!ret)
                ret = new Texture2D(l.Count, 4, formato, mipChain, linearRGB);

            for (int i = 0; i < ret.width; i++)
            {
                if (conJugadores)
                    ret.SetPixel(i, 0, escenario[indiceOscuridad]);
                else
                    ret.SetPixel(i, 0, l[i]);
                ret.SetPixel(i, 1, l[i]);
                ret.SetPixel(i, 2, l[i]);
                if (conJugadores)
                    ret.SetPixel(i, 3, escenario[indiceLuz]);
                else
                    ret.SetPixel(i, 3, l[i]);
            }
        }
        else
        {
            var pixelMap = new Color[width * height];
            for (int x = 0; x < width; x++)
            {
                // Maps each pixel column to a list entry. With 14 colors and width 28, x = 3 gives
                // 42 / 28 = 1.
                var indice = (x * l.Count) / width;
                for (int y = 0; y < height; y++)
                {
                    // Every row gets the same color here, with no dark or light rows, and a new
                    // texture is always created.
                    pixelMap[x + y * width] = l[indice];
                }
            }
            ret = new Texture2D(width, height, formato, mipChain, linearRGB);
            ret.SetPixels(pixelMap);
        }

        ret.wrapMode = wrapMode;
        ret.filterMode = filterMode;

        // Uploads the pixels and recalculates mipmaps, keeping the texture readable on the CPU.
        ret.Apply(true, false);
        return ret;
    }
}
