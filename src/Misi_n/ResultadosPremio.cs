/*
 * Shows one result row. Each counter setter stores its number and writes it to its Text, so those
 * Text fields must be assigned first. Color is passed to a ColorAgrupado that is looked up on the
 * same object on first use, and it is skipped when none exists.
 */
using UnityEngine;
using UnityEngine.UI;
public class ResultadosPremio : MonoBehaviour
{

    #region Get Sets
    private ColorAgrupado colorAgru;
    /// <summary>
    /// Cached after the first lookup; if no component is found, it is searched for again on each
    /// access.
    /// </summary>
    private ColorAgrupado ColorAgru
    {
        get
        {
            if (colorAgru == null)
            {
                colorAgru = GetComponent<ColorAgrupado>();
            }
            return colorAgru;
        }
    }

    private int kills;
    public int Kills
    {
        get { return kills; }
        set
        {
            kills = value;
            textoKills.text = kills.ToString();
        }
    }

    private int muertes;
    public int Muertes
    {
        get { return muertes; }
        set
        {
            muertes = value;
            textoMuertes.text = muertes.ToString();
        }
    }

    private int puntos;
    public int Puntos
    {
        get { return puntos; }
        set
        {
            puntos = value;
            textoPuntos.text = puntos.ToString();
        }
    }

    private Color color;
    public Color Color
    {
        get { return color; }
        set
        {
            color = value;
            // If no ColorAgrupado is present, the colour is still stored but nothing on screen
            // changes.
            if (ColorAgru)
            {
                ColorAgru.Color = color;
            }
        }
    }

    #endregion

    public Text textoKills;

    public Text textoMuertes;

    public Text textoPuntos;
}
