/*
 * Fills a single-player results popup with one basic objective (completion) and three optional
 * medals (silent, fast, collect-all), each with a Text line, a colour and animators. Each flag
 * property stores its value and sets the stringComplete bool on its medal animator. It then
 * rebuilds its text from a Bien or Fail template, with textoReemplazable replaced by a count or
 * time. It also sets the icon level to the flag plus Perfecto. The count and time setters rebuild
 * the text too, but only the flag setters set its colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpContenidoResultadosSingle : PopupContenido
{
    /// <summary>
    /// Placeholder whose parent, position, scale and rotation a newly assigned Skin copies; it is
    /// hidden once a skin is set.
    /// </summary>
    public RectTransform skinEjemplo;

    /// <summary>
    /// Used both as the bool parameter set on each medal animator and as the state name passed to
    /// Play afterwards.
    /// </summary>
    [AnimatorStateString("logroListo")]
    public string stringComplete = "complete";

    public Animator logroListo;

    public Animator logroDesvalijado;

    public Animator logroATiempo;

    public Animator logroInvisible;

    #region Texto Logros
    public Text textoTiempo;
    public Text textoTiempoFail;

    public string tiempoPre = "Completado en ";

    public string tiempoPost = "";

    public string tiempoFailPre = "Terminalo en ";

    public string tiempoFailPost = "";
    #endregion

    /// <summary>
    /// Backing fields for the properties below. The setters read one another's values, so the order
    /// in which callers assign them decides what text is built in between.
    /// </summary>
    bool desvalijado;
    bool invisible;
    bool aTiempo;
    float tiempoTomado;
    float tiempoParaGanar;
    bool complete;

    /// <summary>
    /// Alternative button labels that SetTextosFailEnBackYStart copies over the inherited textoBack
    /// and textoStart.
    /// </summary>
    public Traductor.String textoBackFail;
    public Traductor.String textoStartFail;

    #region iconos
    [Header("Iconos")]

    [AnimatorVariable("animatorBasica")]
    public string nivelDeLogro = "nivel";
    private bool perfecto;
    public Animator animatorBasica;
    public Animator animatorSilencioso;
    public Animator animatorRapido;
    public Animator animatorJaula;
    #endregion

    #region Texto logros
    public Traductor.String misionBasicaFail;
    public Traductor.String misionBasicaBien;
    public Traductor.String misionSilencioFail;
    public Traductor.String misionSilencioBien;
    public Traductor.String misionRapidoFail;
    public Traductor.String misionRapidoBien;
    public Traductor.String misionJaulasFail;
    public Traductor.String misionJaulasBien;
    [Header("Textos")]
    public string textoReemplazable = "$$$";
    public Text textoBasica;
    public Text textoSilencio;
    public Text textoRapido;
    public Text textoJaulas;

    /// <summary>
    /// Custom numeric formats for float.ToString. With formatoTiempo, 12.3 becomes "12.30"; with
    /// formatoTiempoCasi, the space and parentheses are kept literally, giving " (12.30)". The
    /// decimal separator follows the current culture.
    /// </summary>
    public string formatoTiempo = "00.00";
    public string formatoTiempoCasi = " (00.00)";
    public ColorIndexado colorFail;
    public ColorIndexado colorBien;
    #endregion

    /// <summary>
    /// Counts inserted into the basic and collect-all texts.
    /// </summary>
    PerfilSkin skin;
    int cristalesNecesarios;
    int cristalesTotales;

    #region Get Sets

    public PerfilSkin Skin
    {
        get { return skin; }
        // A different previous skin is destroyed, while re-assigning the same one only lays it out
        // again. SetParent keeps the world transform, which is then overwritten from the
        // placeholder.
        set
        {
            if (skin != null && skin != value)
            {
                Destroy(skin.gameObject);
            }

            skinEjemplo.gameObject.SetActive(false);
            skin = value;
            skin.transform.SetParent(skinEjemplo.parent);
            skin.transform.position = skinEjemplo.position;
            skin.transform.localScale = skinEjemplo.localScale;
            skin.transform.localRotation = skinEjemplo.localRotation;
        }

    }
    #endregion
    #region Logros

    /// <summary>
    /// Shows or hides both the medal animator and the icon animator for each optional medal. The
    /// basic objective is left untouched, and any unassigned reference is skipped.
    /// </summary>
    public void SetMedallasActivas(bool silencioso, bool rapido, bool completista)
    {
        if (logroInvisible)
        {
            logroInvisible.gameObject.SetActive(silencioso);
        }
        if (animatorSilencioso)
        {
            animatorSilencioso.gameObject.SetActive(silencioso);
        }

        if (logroATiempo)
        {
            logroATiempo.gameObject.SetActive(rapido);
        }
        if (animatorRapido)
        {
            animatorRapido.gameObject.SetActive(rapido);
        }

        if (logroDesvalijado)
        {
            logroDesvalijado.gameObject.SetActive(completista);
        }
        if (animatorJaula)
        {
            animatorJaula.gameObject.SetActive(completista);
        }
    }

    /// <summary>
    /// Must run before the content is shown, because PopUpGenerico.Mostrar reads textoStart and
    /// textoBack at that moment.
    /// </summary>
    public void SetTextosFailEnBackYStart()
    {
        textoBack = textoBackFail;
        textoStart = textoStartFail;
    }

    public bool Complete
    {
        get { return complete; }
        set
        {
            complete = value;
            if (logroListo)
            {
                logroListo.SetBool(stringComplete, value);
            }

            // Overwrites the button labels with fixed strings. An empty back label makes
            // PopUpBotones choose the Start-only layout, as long as this runs before Mostrar.
            if (complete)
            {
                textoBack = "Remake";
                textoStart = "Next";
            }
            else
            {
                textoBack = string.Empty;
                textoStart = "Try Again";
            }
            // Uses the current cristalesNecesarios, so setting that count afterwards rewrites the
            // text but keeps this colour.
            if (Complete)
            {
                textoBasica.text = misionBasicaBien.ToString().Replace(textoReemplazable, cristalesNecesarios.ToString());
                textoBasica.color = colorBien;
            }
            else
            {
                textoBasica.text = misionBasicaFail.ToString().Replace(textoReemplazable, cristalesNecesarios.ToString());
                textoBasica.color = colorFail;
            }
            if (animatorBasica && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorBasica.SetInteger(nivelDeLogro, (complete ? 1 : 0) + (perfecto ? 1 : 0));
            }
            // Plays the state right after setting the bool, restarting it on every assignment.
            if (logroListo && !string.IsNullOrEmpty(stringComplete))
            {
                logroListo.Play(stringComplete);
            }
        }
    }

    public bool Invisible
    {
        get
        {
            return invisible;
        }

        // Same pattern as Complete for the silent medal, except that these templates are assigned
        // directly with no token replacement.
        set
        {
            invisible = value;
            if (logroInvisible)
            {
                logroInvisible.SetBool(stringComplete, value);
            }
            if (invisible)
            {
                textoSilencio.text = misionSilencioBien;
                textoSilencio.color = colorBien;
            }
            else
            {
                textoSilencio.text = misionSilencioFail;
                textoSilencio.color = colorFail;
            }
            if (animatorSilencioso && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorSilencioso.SetInteger(nivelDeLogro, (invisible ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (logroInvisible && !string.IsNullOrEmpty(stringComplete))
            {
                logroInvisible.Play(stringComplete);
            }
        }
    }

    public bool ATiempo
    {
        get { return aTiempo; }
        set
        {
            aTiempo = value;
            if (logroATiempo)
            {
                logroATiempo.SetBool(stringComplete, value);
            }
            // SetTiempo picks between the taken time and the target time from this flag, so it
            // must run after the flag is stored.
            SetTiempo();
            if (animatorRapido && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorRapido.SetInteger(nivelDeLogro, (aTiempo ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (logroATiempo && !string.IsNullOrEmpty(stringComplete))
            {
                logroATiempo.Play(stringComplete);
            }
        }
    }

    public bool Desvalijado
    {
        get { return desvalijado; }
        set
        {
            desvalijado = value;
            if (logroDesvalijado)
            {
                logroDesvalijado.SetBool(stringComplete, value);
            }

            if (textoJaulas)
            {
                if (desvalijado)
                {
                    textoJaulas.text = misionJaulasBien.ToString().Replace(textoReemplazable, cristalesTotales.ToString());
                    textoJaulas.color = colorBien;
                }
                else
                {
                    textoJaulas.text = misionJaulasFail.ToString().Replace(textoReemplazable, cristalesTotales.ToString());
                    textoJaulas.color = colorFail;
                }
            }
            if (animatorJaula && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorJaula.SetInteger(nivelDeLogro, (desvalijado ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (logroDesvalijado && !string.IsNullOrEmpty(stringComplete))
            {
                logroDesvalijado.Play(stringComplete);
            }
        }
    }

    /// <summary>
    /// Only refreshes the four icon levels from the current flags; texts and medal animators are
    /// left as they are. The final levels are the same whether this is set before or after the
    /// flags, because each flag setter also adds perfecto.
    /// </summary>
    public bool Perfecto
    {
        get { return perfecto; }
        set
        {
            perfecto = value;
            if (animatorBasica && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorBasica.SetInteger(nivelDeLogro, (complete ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (animatorSilencioso && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorSilencioso.SetInteger(nivelDeLogro, (invisible ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (animatorRapido && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorRapido.SetInteger(nivelDeLogro, (aTiempo ? 1 : 0) + (perfecto ? 1 : 0));
            }
            if (animatorJaula && !string.IsNullOrEmpty(nivelDeLogro))
            {
                animatorJaula.SetInteger(nivelDeLogro, (desvalijado ? 1 : 0) + (perfecto ? 1 : 0));
            }
        }
    }

    /// <summary>
    /// Each time setter reruns SetTiempo, so the text always reflects the latest pair of values,
    /// whatever the order of assignment.
    /// </summary>
    public float TiempoTomado
    {
        get { return tiempoTomado; }
        set
        {
            tiempoTomado = value;
            SetTiempo();
        }
    }

    public float TiempoParaGanar
    {
        get { return tiempoParaGanar; }
        set
        {
            tiempoParaGanar = value;
            SetTiempo();
        }
    }

    /// <summary>
    /// Updates only the text. The colour comes from the last Complete assignment.
    /// </summary>
    public int CristalesNecesarios
    {
        get { return cristalesNecesarios; }
        set
        {
            cristalesNecesarios = value;
            if (textoBasica)
            {
                if (Complete)
                {
                    textoBasica.text = misionBasicaBien.ToString().Replace(textoReemplazable, cristalesNecesarios.ToString());
                }
                else
                {
                    textoBasica.text = misionBasicaFail.ToString().Replace(textoReemplazable, cristalesNecesarios.ToString());
                }
            }

        }
    }

    public int CristalesTotales
    {
        get { return cristalesTotales; }
        set
        {
            cristalesTotales = value;
            if (textoJaulas)
            {
                if (Desvalijado)
                {
                    textoJaulas.text = misionJaulasBien.ToString().Replace(textoReemplazable, cristalesTotales.ToString());
                }
                else
                {
                    textoJaulas.text = misionJaulasFail.ToString().Replace(textoReemplazable, cristalesTotales.ToString());
                }
            }
        }
    }

    /// <summary>
    /// On success, shows the time taken. On failure, shows the target time, then appends the taken
    /// time if it is positive. For example, a target of 60 and a taken time of 72.5 give the fail
    /// template with "60.00" followed by " (72.50)".
    /// </summary>
    private void SetTiempo()
    {
        if (ATiempo)
        {
            if (textoRapido)
            {
                string tiempitoTomado = TiempoTomado.ToString(formatoTiempo);
                textoRapido.text = misionRapidoBien.ToString().Replace(textoReemplazable , tiempitoTomado);
                textoRapido.color = colorBien;
            }
        }
        else
        {
            if (textoRapido)
            {
                string tiempitoTomado = TiempoParaGanar.ToString(formatoTiempo);
                textoRapido.text = misionRapidoFail.ToString().Replace(textoReemplazable, tiempitoTomado);
                // A TiempoTomado of 0 or less appends nothing.
                if (!string.IsNullOrEmpty(formatoTiempoCasi) && TiempoTomado > 0) { 
                    textoRapido.text += TiempoTomado.ToString(formatoTiempoCasi);
                }
                textoRapido.color = colorFail;
            }
        }
    }

    #endregion
}
