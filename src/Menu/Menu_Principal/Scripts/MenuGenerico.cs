/*
 * Runs a vertical menu in which a ControlEventos component's direction, jump and back events move
 * a wrapping selection through the list of TemplateOpcion entries, or pass left, right, accept and
 * cancel on to the selected entry, playing a menu sound each time. Enabling the component sets the
 * animator bool, runs each option's update event, schedules a layout rebuild and staggers the
 * options' reappearance, while disabling undoes these steps. Each frame, Update shifts the scroll
 * zone, by a capped amount, so that the selected option's edge moves back toward the corners
 * stored at Start. The opciones list is protected, and this class only reads and sorts it;
 * OrdenarMenu reorders it and resets the selection to the first entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuGenerico : MonoBehaviour
{
    [AnimatorVariable]
    public string bActivo = "activo";

    public float factorScroll = 0.03f;
    public float boostScroll = 3;

    public float delayEntreEnableOpciones = 0.05f;
    public bool desplagarOpcionesAuto = true;

    private RectTransform rectTransform;
    public RectTransform RectTransform { get { if (!rectTransform) { rectTransform = GetComponent<RectTransform>(); } return rectTransform; } }

    private Animator animator;
    private Animator Animator { get { if (!animator) { return animator = GetComponent<Animator>(); } return animator; } }

    public ControlGenerico controlDefault;

    private Canvas canvas;
    public virtual Canvas Canvas
    {
        get
        {
            // Returns null while the object's scene has no root objects, before any GetComponent
            // lookup.
            if (gameObject.scene.rootCount == 0)
                return null;
            if (!canvas)
            { return canvas = GetComponent<Canvas>(); }
            return canvas;
        }
    }
    public RectTransform zonaScroll;

    private Vector3 posYInicial;
    /// <summary>
    /// Unity's GetWorldCorners fills these in the order bottom-left, top-left, top-right,
    /// bottom-right, so Update uses index 0 as the bottom edge and index 1 as the top edge.
    /// </summary>
    private Vector3[] esquinasZonaScroll = new Vector3[4];
    private Vector3[] esquinasOpcionSeleccionada = new Vector3[4];

    protected List<TemplateOpcion> opciones = new List<TemplateOpcion>();

    public bool volverCierra;

    [AudioString]
    public string audioMover;
    [AudioString]
    public string audioAccept;
    [AudioString]
    public string audioBack;

    /// <summary>
    /// True as soon as any option reports Confirmacion, false for an empty list.
    /// </summary>
    public bool Confirmacion
    {
        get
        {
            foreach (TemplateOpcion opcion in opciones)
            {
                if (opcion.Confirmacion)
                    return true;
            }

            return false;
        }
    }

    private float smoothDampCurrent;

    private int indexOpcionSeleccionada;

    private ControlEventos controlEventos;
    public ControlGenerico Control
    {
        get { return ControlEventos.Control; }
        set
        {
            // Clearing the control when no ControlEventos exists returns early, so the getter does
            // not add a component only to set it to null.
            if (!controlEventos && !value)
                return;


            ControlEventos.Control = value;
        }
    }

    protected ControlEventos ControlEventos
    {
        get
        {
            if (!controlEventos)
                controlEventos = GetComponent<ControlEventos>();

            // Listeners are wired only when the component is created here; a ControlEventos
            // already on the object, found by GetComponent, gets none of these handlers from this
            // class.
            if (!controlEventos)
            {
                controlEventos = gameObject.AddComponent<ControlEventos>();
                controlEventos.AlAbajo.AddListener(Abajo);
                controlEventos.AlArriba.AddListener(Arriba);
                controlEventos.AlDerecha.AddListener(Derecha);
                controlEventos.AlIzquierda.AddListener(Izquierda);
                controlEventos.AlSaltar.AddListener(Accion);
                controlEventos.AlVolver.AddListener(Volver);
            }

            return controlEventos;
        }
    }

    private IEnumerator Start()
    {

        if (controlDefault)
            ControlEventos.Control = controlDefault;

        if (string.IsNullOrEmpty(audioMover))
            audioMover = ConfiguracionShadowBrawlers.AudioMenus.AudioMover;
        if (string.IsNullOrEmpty(audioAccept))
            audioAccept = ConfiguracionShadowBrawlers.AudioMenus.AudioAccept;
        if (string.IsNullOrEmpty(audioBack))
            audioBack = ConfiguracionShadowBrawlers.AudioMenus.AudioBack;


        // The zone's corners are captured once, so Update later compares against this stored
        // reference even though it translates zonaScroll itself.
        RecalcularRectScroll();

        yield return null;

        ActualizarLayout();
    }

    [ContextMenu("RecalcularRectScroll")]
    protected void RecalcularRectScroll()
    {
        if (zonaScroll)
            zonaScroll.GetWorldCorners(esquinasZonaScroll); //Se inicializan las esquinas de la zona de scroll.
    }

    [ContextMenu("ActualizarLayout")]
    protected void ActualizarLayout()
    {
        StartCoroutine(ActualizarLayoutDelayUnFrame());
    }

    private IEnumerator ActualizarLayoutDelayUnFrame()
    {

        yield return null; //Hay que esperar un frame para poder actualizar el layout (Los rect transform cambian hasta el siguiente frame).
        LayoutRebuilder.MarkLayoutForRebuild(RectTransform); //Se activa la actualización del layout (esto es para que las opciones se ordenen solas).

        if (zonaScroll)
            LayoutRebuilder.MarkLayoutForRebuild(zonaScroll); //La zona de scroll se redimensiona.
    }

    private void OnEnable()
    {
        ControlEventos.enabled = true;

        // Options refresh their content before the selected one is activated and the layout is
        // rebuilt.
        Actualizar();

        if (Animator)
        {
            if (!string.IsNullOrEmpty(bActivo))
                Animator.SetBool(bActivo, true);
        }


        if (OpcionSeleccionada)
            OpcionSeleccionada.Activa = true;

        Traductor.AlCambiarIdioma.AddListener(ActualizarLayout);
        ActualizarLayout();
        if (desplagarOpcionesAuto)
            DesplegarOpciones();
    }

    protected virtual void OnDisable()
    {
        ControlEventos.enabled = false;

        Traductor.AlCambiarIdioma.RemoveListener(ActualizarLayout);

        if (Animator)
        {
            if (!string.IsNullOrEmpty(bActivo))
                Animator.SetBool(bActivo, false);
        }

        if (OpcionSeleccionada)
            OpcionSeleccionada.Activa = false;

        // OnDisable also runs when the GameObject is deactivated while this component stays
        // enabled; only an explicit disable, as in Volver, hides the options.
        if (!enabled && desplagarOpcionesAuto)
            OcultarOpciones();
    }


    public void Actualizar()
    {

        foreach (TemplateOpcion opc in opciones)
        {
            opc.Actualizar.Invoke();
        }
    }

    public void DesplegarOpciones()
    {
        float acum = 0;

        foreach (TemplateOpcion opc in opciones)
        {
            opc.enabled = false;
            // Each option is disabled, then enabled after a growing delay; with the default 0.05
            // and three options, the delays are 0, 0.05 and 0.10.
            StartCoroutine(opc.DelayEnableCorut(acum));

            acum += delayEntreEnableOpciones;
        }
    }

    public void OcultarOpciones()
    {
        foreach (TemplateOpcion opc in opciones)
        {
            opc.DelayDisable(0);
        }
    }

    public TemplateOpcion OpcionSeleccionada
    {
        get
        {
            // Any index outside the list, including the unwrapped value stored while the list is
            // empty, yields null.
            if (opciones.Count <= 0 || indexOpcionSeleccionada < 0 || indexOpcionSeleccionada >= opciones.Count)
                return null;

            return opciones[indexOpcionSeleccionada];
        }
        set
        {
            // IndexOf gives -1 for an option that is not in the list, and the wrap below turns
            // that into the last index, e.g. 3 for four options.
            IndexOpcionSeleccionada = opciones.IndexOf(value);
        }
    }
    public int IndexOpcionSeleccionada
    {
        get
        {
            return indexOpcionSeleccionada;
        }
        set
        {
            if (OpcionSeleccionada)
                OpcionSeleccionada.Activa = false;

            if (opciones.Count == 0)
                indexOpcionSeleccionada = value;
            else
                indexOpcionSeleccionada = ((value % opciones.Count) + opciones.Count) % opciones.Count;

            // A disabled menu stores the index without highlighting the option; OnEnable activates
            // it later.
            if (OpcionSeleccionada && enabled)
                OpcionSeleccionada.Activa = true;
        }
    }

    protected void OrdenarMenu(bool ordenDeJerarquia = false)
    {
        if (OpcionSeleccionada)
            OpcionSeleccionada.Activa = false;

        if (ordenDeJerarquia)
        {
            opciones.Sort(delegate (TemplateOpcion a, TemplateOpcion b)
            {
                return a.transform.GetSiblingIndex().CompareTo(b.transform.GetSiblingIndex());
            });
        }
        else
        {
            opciones.Sort(delegate (TemplateOpcion a, TemplateOpcion b)
            {
                // Sorts by descending world y, so the topmost option becomes index 0 and Abajo
                // moves down the screen.
                return b.transform.position.y.CompareTo(a.transform.position.y);
            });
        }

        // Resetting to 0 activates the first option, because the previous one was deactivated
        // before the sort.
        IndexOpcionSeleccionada = 0;
    }

    public virtual void Arriba()
    {

        if (enabled)
        {
            AudioPool.Play(audioMover);
            IndexOpcionSeleccionada--;
        }
    }

    public virtual void Abajo()
    {
        if (enabled)
        {
            AudioPool.Play(audioMover);
            IndexOpcionSeleccionada++;
        }
    }

    private void Update()
    {
        LayoutRebuilder.MarkLayoutForRebuild(zonaScroll);

        if (zonaScroll && OpcionSeleccionada && OpcionSeleccionada.transform.IsChildOf(zonaScroll) && OpcionSeleccionada.Rect)
        {
            OpcionSeleccionada.Rect.GetWorldCorners(esquinasOpcionSeleccionada);

            float alto = OpcionSeleccionada.Rect.rect.height;
            float delta = Time.unscaledDeltaTime;
            float factor = factorScroll;


            // The selected option's bottom lies below the zone's stored bottom, so the zone moves
            // up by the gap with caps, all in world units. With delta 0.02, factor 0.03 and boost
            // 3, a gap of 0.5 moves 0.06, a gap of 0.01 moves 0.0006 and a gap of 0.0003 moves in
            // full.
            if (esquinasOpcionSeleccionada[0].y < esquinasZonaScroll[0].y)
            {
                float dif = esquinasZonaScroll[0].y - esquinasOpcionSeleccionada[0].y;
                if (dif > boostScroll * delta)
                    dif = boostScroll * delta;
                else if (dif > factor * delta)
                    dif = factor * delta;
                zonaScroll.Translate(0, dif, 0);
                LayoutRebuilder.MarkLayoutForRebuild(zonaScroll);
            }
            else if (esquinasOpcionSeleccionada[1].y > esquinasZonaScroll[1].y)
            {
                // Mirror case for the top edge: dif is negative and moves the zone down, capped in
                // the same way.
                float dif = esquinasZonaScroll[1].y - esquinasOpcionSeleccionada[1].y;

                if (dif < -boostScroll * delta)
                    dif = -boostScroll * delta;
                else if (dif < -factor * delta)
                    dif = -factor * delta;


                zonaScroll.Translate(0, dif, 0);
                LayoutRebuilder.MarkLayoutForRebuild(zonaScroll);
            }
        }
    }

    public virtual void Izquierda()
    {
        // Left and right are ignored with no selection or while disabled; the selected option
        // decides what the event does.
        if (OpcionSeleccionada && enabled)
        {
            AudioPool.Play(audioMover);
            OpcionSeleccionada.Izquierda.Invoke();
        }
    }

    public virtual void Derecha()
    {
        if (OpcionSeleccionada && enabled)
        {
            AudioPool.Play(audioMover);
            OpcionSeleccionada.Derecha.Invoke();
        }
    }

    public void Accion()
    {
        if (OpcionSeleccionada && enabled)
        {
            AudioPool.Play(audioAccept);
            OpcionSeleccionada.Accion.Invoke();
        }
    }

    public virtual void Volver()
    {

        // Back first cancels an option that is in confirmation; otherwise, with volverCierra set,
        // it disables the menu, even when the menu is already disabled, and OnDisable then hides
        // the options.
        if (OpcionSeleccionada && OpcionSeleccionada.Confirmacion && enabled)
        {
            AudioPool.Play(audioBack);
            OpcionSeleccionada.Cancelar.Invoke();
        }
        else if (volverCierra)
        {
            AudioPool.Play(audioBack);
            enabled = false;
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (esquinasZonaScroll != null && esquinasZonaScroll.Length > 2)
        {
            Gizmos.color = Color.blue;
            // Draws the stored scroll zone from its bottom-left and top-right corners; the size
            // components come out negative, but the box spans the same area.
            Gizmos.DrawWireCube(new Vector3((esquinasZonaScroll[0].x + esquinasZonaScroll[2].x) / 2, (esquinasZonaScroll[0].y + esquinasZonaScroll[2].y) / 2, 0), new Vector3((esquinasZonaScroll[0].x - esquinasZonaScroll[2].x), (esquinasZonaScroll[0].y - esquinasZonaScroll[2].y), 0));
        }
    }
}
