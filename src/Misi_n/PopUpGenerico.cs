/*
 * Generic popup shell. Mostrar moves a PopupContenido into the content area, plays an entry
 * animation chosen by its mask size, copies the title, subtitle and button labels, and raises
 * AlMostrar. Cerrar plays the exit state, raises AlCerrar and destroys the popup. The static
 * helpers instantiate the configured prefab and show content. Some of them also start a coroutine
 * that closes the popup once Start is pressed while cerrable is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class PopUpGenerico : MonoBehaviour
{
    /// <summary>
    /// Button layout applied by PopUpBotones: Ambos shows both buttons, Nada shows none.
    /// </summary>
    public enum BotonesTipo
    {
        Start,
        Back,
        Ambos,
        Nada
    }

    /// <summary>
    /// Selects the entry animation state in Mostrar.
    /// </summary>
    public enum MascaraTipo
    {
        Chica,
        Grande
    }

    public Text textoTitulo;

    public Text textoSubtitulo;

    public PopUpBotones botones;

    public RectTransform contenido;

    [AnimatorStateString]
    public string estadoEntrarChico;

    [AnimatorStateString]
    public string estadoEntrarGrande;

    [AnimatorStateString]
    public string estadoOut;

    /// <summary>
    /// Not serialized, so every new instance starts as true. The close coroutines keep waiting
    /// while it is false, which lets other code hold the popup open.
    /// </summary>
    [System.NonSerialized]
    public bool cerrable = true;

    #region Get Sets

    public string Titulo
    {
        get
        {
            if (!textoTitulo)
            {
                return string.Empty;
            }
            return textoTitulo.text;
        }
        set
        {
            if (textoTitulo)
            {
                textoTitulo.text = value;
            }
        }
    }

    public string Subtitulo
    {
        get
        {
            if (!textoSubtitulo)
            {
                return string.Empty;
            }
            return textoSubtitulo.text;
        }
        set
        {
            if (textoSubtitulo)
            {
                textoSubtitulo.text = value;
            }
        }
    }

    private bool abierto;

    private Animator anim;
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

    private Canvas canvas;
    public Canvas Canvas
    {
        get
        {
            if (canvas == null)
            {
                canvas = GetComponent<Canvas>();
            }
            return canvas;
        }
    }

    public bool Abierto
    {
        get { return abierto; }
        private set
        {
            abierto = value;
        }
    }
    #endregion

    public UnityEvent AlMostrar = new UnityEvent();

    public UnityEvent AlCerrar = new UnityEvent();

    /// <summary>
    /// Points the popup's canvas at the main camera.
    /// </summary>
    private void Awake()
    {
        Canvas.worldCamera = Camera.main;
    }

    public void Mostrar(PopupContenido cont)
    {
        if (cont)
        {
            // Content outside any loaded scene (a prefab asset has a scene rootCount of 0) is
            // cloned first, so the asset itself is never reparented.
            if (cont.gameObject.scene.rootCount == 0)
            {
                cont = Instantiate(cont);
            }
        }

        Abierto = true;

        RectTransform pequeño = (RectTransform)cont.transform;
        // The offsets are saved before reparenting and restored afterwards, then zeroed, so the
        // content fills the space between its anchors inside contenido.
        Vector2 arribSave = pequeño.offsetMax;
        Vector2 abajoSave = pequeño.offsetMin;


        cont.transform.SetParent(contenido, false);

        



        if (pequeño)
        {
            pequeño.offsetMax = arribSave;
            pequeño.offsetMin = abajoSave;
            Vector3 posNueva = cont.transform.localPosition;
            // Flattens depth onto the container's plane and applies the content's own scale
            // factor.
            posNueva.z = 0;
            cont.transform.localPosition = posNueva;
            cont.transform.localScale = Vector3.one * cont.scale;

            pequeño.offsetMin = Vector2.zero; // + asegura que hasta el final en todo caso
            pequeño.offsetMax = Vector2.zero;
        }


        switch (cont.tipoMascara)
        {
            case MascaraTipo.Chica:
                Anim.Play(estadoEntrarChico);
                break;
            case MascaraTipo.Grande:
                Anim.Play(estadoEntrarGrande);
                break;
        }

        textoTitulo.text = cont.titulo;
        textoSubtitulo.text = cont.subtitulo;
        // Start is set before Back, so PopUpBotones briefly shows an intermediate layout before
        // the final one.
        botones.StartString = cont.textoStart;
        botones.BackString = cont.textoBack;

        AlMostrar.Invoke();
    }

    public void Cerrar()
    {
        Abierto = false;
        Anim.Play(estadoOut);

        // AlCerrar listeners run before the object is destroyed.
        AlCerrar.Invoke();
        Destroy(this.gameObject);
    }

    #region Funciones estáticas

    public static PopUpGenerico DesbloqueaPersonaje(Skin skin)
    {
        // The Skin overloads forward the skin's perfilSkin and NombreVisible.
        return DesbloqueaPersonaje(skin.perfilSkin, skin.NombreVisible, null);
    }

    public static PopUpGenerico DesbloqueaPersonaje(PerfilSkin perfilSkin, string nombre)
    {
        return DesbloqueaPersonaje(perfilSkin, nombre, null);
    }

    public static PopUpGenerico DesbloqueaPersonaje(Skin skin, ControlGenerico control)
    {
        return DesbloqueaPersonaje(skin.perfilSkin, skin.NombreVisible, control);
    }

    /// <summary>
    /// Clones the skin popup content and the given skin, and uses the name as the subtitle. The
    /// control only decides whether the above-transition prefab is used; Desbloquear then gets no
    /// control, so closing listens to every player's control.
    /// </summary>
    public static PopUpGenerico DesbloqueaPersonaje(PerfilSkin perfilSkin, string nombre, ControlGenerico control)
    {
        PopUpContenidoSkin cont = Instantiate(ConfiguracionShadowBrawlers.PopUp.PopUpSkinPrefab);
        cont.Skin = Instantiate(perfilSkin);
        cont.subtitulo = nombre;
        return Desbloquear(cont, control != null, null);
    }

    /// <summary>
    /// Chooses the prefab, starts the close wait on the popup itself, and then shows the content.
    /// With no control given, an InputMultiple is added and fed with all players' controls.
    /// </summary>
    public static PopUpGenerico Desbloquear(PopupContenido cont, bool arribaDeTransicion = false, ControlGenerico control = null)
    {
        var popUp = Instantiate(arribaDeTransicion ? ConfiguracionShadowBrawlers.PopUp.PrefabPopUpArribaDeTransicion : ConfiguracionShadowBrawlers.PopUp.PrefabPopUp);
        if (control)
        {
            popUp.StartCoroutine(EsperarCerrar(popUp, control));
        }
        else
        {
            popUp.StartCoroutine(EsperarCerrar(popUp, popUp.gameObject.AddComponent<InputMultiple>()));
        }
        popUp.Mostrar(cont);
        return popUp;
    }

    /// <summary>
    /// Starts no close wait, so the caller must call Cerrar.
    /// </summary>
    public static PopUpGenerico GenerarYMostrar(PopupContenido cont, bool arribaDeTransicion = false)
    {
        PopUpGenerico instanciado = Instantiate(arribaDeTransicion ? ConfiguracionShadowBrawlers.PopUp.PrefabPopUpArribaDeTransicion : ConfiguracionShadowBrawlers.PopUp.PrefabPopUp);
        instanciado.Mostrar(cont);
        return instanciado;
    }

    private static IEnumerator EsperarCerrar(PopUpGenerico pop, ControlGenerico control)
    {
        // Yields before the first check, so the popup cannot close in the frame it opened. The
        // wait ends only once Start is pressed and cerrable is true.
        do
        {
            yield return null;
        }
        while (!control.Start || !pop.cerrable);
        pop.Cerrar();
    }

    private static IEnumerator EsperarCerrar(PopUpGenerico pop, InputMultiple control)
    {
        // Gathers the non-null control of each player once; players joining later are not listened
        // to.
        var lsCon = new System.Collections.Generic.List<ControlGenerico>();
        foreach (var jug in Jugador.Todes)
        {
            if (jug.Control)
            {
                lsCon.Add(jug.Control);
            }
        }
        control.entradas = lsCon.ToArray();
        do
        {
            yield return null;
        }
        while (!control.Start || !pop.cerrable);
        pop.Cerrar();
    }
    #endregion
}
