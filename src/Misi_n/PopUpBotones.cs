/*
 * Keeps a popup's button bar in step with the labels it is given. Setting either label writes it
 * to its Text, if one is assigned, and then picks one of four layouts from which labels are
 * non-empty. Choosing a layout plays the matching Animator state, so the animation decides which
 * buttons appear.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class PopUpBotones : MonoBehaviour
{
    [HideInInspector()]
    public PopUpGenerico.BotonesTipo tipo;

    [AnimatorStateString]
    public string estadoStart;

    [AnimatorStateString]
    public string estadoAmbos;

    [AnimatorStateString]
    public string estadoBack;

    [AnimatorStateString]
    public string estadoNada;

    public Text textoStart;

    public Text textoBack;

    #region Get Sets
    private Animator anim;
    /// <summary>
    /// Looks up the Animator on first use, so Tipo works even before Awake; RequireComponent makes
    /// sure one exists.
    /// </summary>
    private Animator Anim
    {
        get
        {
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }
            return anim;
        }
    }

    public PopUpGenerico.BotonesTipo Tipo
    {
        get { return tipo; }
        // The value is stored before the state is played, so the getter reports the new layout
        // whichever branch runs.
        set
        {
            tipo = value;
            if (tipo == PopUpGenerico.BotonesTipo.Start)
            {
                Anim.Play(estadoStart);
            }
            else if (tipo == PopUpGenerico.BotonesTipo.Back)
            {
                Anim.Play(estadoBack);
            }
            else if (tipo == PopUpGenerico.BotonesTipo.Ambos)
            {
                Anim.Play(estadoAmbos);
            }
            else if (tipo == PopUpGenerico.BotonesTipo.Nada)
            {
                Anim.Play(estadoNada);
            }
        }
    }

    private string startString;

    public string StartString
    {
        get { return startString; }
        set
        {
            startString = value;
            if (textoStart)
            {
                textoStart.text = value;
            }
            // The layout is recomputed on every label change. Setting StartString and then
            // BackString therefore passes through an intermediate layout, for example Start and
            // then Ambos.
            SetButtons();
        }
    }

    private string backString;

    public string BackString
    {
        get { return backString; }
        set
        {
            backString = value;
            if (textoBack)
            {
                textoBack.text = value;
            }
            SetButtons();
        }
    }

    #endregion

    /// <summary>
    /// Maps which labels are non-empty to a layout: both gives Ambos, start alone gives Start, back
    /// alone gives Back, and neither gives Nada. Null and "" both count as empty.
    /// </summary>
    private void SetButtons()
    {
        bool hasStart = !string.IsNullOrEmpty(StartString);
        bool hasBack = !string.IsNullOrEmpty(BackString);
        if (hasBack && hasStart)
        {
            Tipo = PopUpGenerico.BotonesTipo.Ambos;
        }
        else if (!hasBack && hasStart)
        {
            Tipo = PopUpGenerico.BotonesTipo.Start;
        }
        else if (hasBack && !hasStart)
        {
            Tipo = PopUpGenerico.BotonesTipo.Back;
        }
        else
        {
            Tipo = PopUpGenerico.BotonesTipo.Nada;
        }
    }
}
