/*
 * Runs one persistent screen transition: a wipe animation covers the screen, a cover image hides
 * the screen while the game loads, and a second wipe uncovers it once every pending Tarea has
 * finished. Callers start it through an Iniciar overload, which sets the mode and any aim points
 * before the coroutine runs on the lazily created singleton. The coroutine fires the static events
 * at fixed points (start, covered, load finished, uncovered). At each point it picks the Suave
 * variant when the smooth flag was passed. Code that needs the transition to wait creates a Tarea
 * and marks it Realizada when done, either directly or through a UnityEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Transicion : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners survive scene loads and instance replacement; at each stage
    /// TransicionCorut invokes only the plain event or only the Suave event, according to
    /// transicionSuave.
    /// </summary>
    public static UnityEvent AlFadeOut = new UnityEvent(), AlFadeIn = new UnityEvent(),
                        AlIniciar = new UnityEvent(), AlFadeOutSuave = new UnityEvent(),
                        AlFadeInSuave = new UnityEvent(), AlIniciarSuave = new UnityEvent(), AlTerminarCarga=new UnityEvent();



    private Canvas canvas;
    private static Transicion instancia;
    /// <summary>
    /// Pending tasks: the coroutine will not start the uncovering wipe while this list holds
    /// anything.
    /// </summary>
    static List<Tarea> tareas = new List<Tarea>();
    static bool activa = false;
    /// <summary>
    /// Written by every Iniciar overload and read at each event stage of the coroutine.
    /// </summary>
    static bool transicionSuave = false;

    private Canvas MyCanvas
    {
        get 
        {
            // Unity's null check makes this search the children again if the cached canvas was
            // destroyed.
            if (canvas == null)
            {
                canvas = GetComponentInChildren<Canvas>();
            }

            return canvas;
        }
    }
    /// <summary>
    /// Reads or writes the world camera of the singleton's canvas; using it may create the
    /// singleton through Q.
    /// </summary>
    public static Camera cam 
    {
        get
        {
            if (Q.MyCanvas)
            {
                return Q.MyCanvas.worldCamera;
            }
            else
            {
                return null;
            }
        }

        set
        {
            if (Q.MyCanvas)
            {
                Q.MyCanvas.worldCamera = value;
            }
        }
    }
    
    public static bool Activa { get => activa; private set => activa = value; }
    public static Transicion Q
    {
        get
        {
            // Creating the GameObject with this component type runs Awake at once, which assigns
            // instancia, so the getter returns the new object.
            if (!instancia)
            {
                new GameObject("Transicion Autogenerado", typeof(Transicion));
            }

            return instancia;
        }
    }

    /// <summary>
    /// A unit of work that holds the transition on its covered screen; it joins the static list
    /// when constructed and leaves it when Realizada is set true.
    /// </summary>
    public class Tarea
    {
        public UnityEngine.Object Referente;
        private float creacion;
        private bool realizada;

        public bool Realizada { get => realizada;
            set
            {
                realizada = value;
                if (realizada)
                {
                    // Removal is what lets the waiting loop in TransicionCorut move on; setting
                    // false afterwards does not add it back.
                    tareas.Remove(this);
                }
            }
        }
        public float Creacion => creacion;

        bool alertaLongevidad = true;

        public Tarea()
        {
            creacion = Time.realtimeSinceStartup;
            if (!Realizada && !tareas.Contains(this))
            {
                tareas.Add(this);
            }
        }

        /// <summary>
        /// Called each frame by the waiting loop; it warns once, after 30 seconds of real time
        /// since construction, and passes Referente as the log context when present.
        /// </summary>
        public void ControlarLongevidad()
        {
            if (alertaLongevidad && Time.realtimeSinceStartup - Creacion> 30)
            {
                string log = $"Tarea de transicion durando mas de 30 segundos";

                if (Referente)
                {
                    Debug.LogWarning(log, Referente);
                }
                else
                {
                    Debug.LogWarning(log);
                }

                alertaLongevidad = false;
            }
        }

        /// <summary>
        /// Marks the task done the first time the event fires. accion is declared before the lambda
        /// so the lambda can capture it and unsubscribe itself.
        /// </summary>
        public void VincularInterrupcion(UnityEvent evento)
        {
            UnityAction accion = null;
            
            accion =()=> { Realizada = true; evento.RemoveListener(accion); };
            evento.AddListener(accion);
        }
    }

    /// <summary>
    /// None leaves the aim points and flags unchanged.
    /// </summary>
    public enum PointType { In, Out, InOut, None };

    public Transform barridaApuntadaTransform;
    public Animator barridaApuntada, barridaGeneral;
    static Vector2 posIn, posOut;


    /// <summary>
    /// The PosIn and PosOut setters raise pointIn and pointOut. sinBarridaOut skips the uncovering
    /// wipe. The coroutine clears all three at its end, so each request lasts one transition.
    /// </summary>
    public static bool pointIn, pointOut, sinBarridaOut;

    [AudioString]
	public string audioFadeout, audioFadein;
	[AnimatorStateString(true)]
	public string inState, inStateApuntada, outState, outStateApuntada;

	public Image luzTapaTodo;

    /// <summary>
    /// Real-time seconds left in the current wipe stage; AnimacionTransicionCompleta zeroes it to
    /// end the wait early.
    /// </summary>
    private float timerTransicion;
    private Animator animator;

    /// <summary>
    /// Sets both points, so both wipes use the aimed animator when barridaApuntada exists.
    /// </summary>
    public static void Iniciar(Vector2 _posIn, Vector2 _posOut, bool suave =false)
    {
        transicionSuave = suave;
        PosIn = _posIn;
		PosOut = _posOut;

        Q.StartCoroutine(Q.TransicionCorut());
    }

    public static void Iniciar(Vector2 _posApuntar, PointType _tipoPoint, bool suave=false)
    {
        transicionSuave = suave;

        if (_tipoPoint == PointType.In)
        {
            PosIn = _posApuntar;
        }
        else if (_tipoPoint == PointType.Out)
        {
            PosOut = _posApuntar;
        }
		else if (_tipoPoint == PointType.InOut)
		{
			PosIn = _posApuntar;
			PosOut = _posApuntar;
		}

        Q.StartCoroutine(Q.TransicionCorut());
    }

    /// <summary>
    /// Uses whatever aim points and flags were set before the call.
    /// </summary>
    public static void Iniciar(bool suave = false)
    {
        transicionSuave = suave;
        Q.StartCoroutine(Q.TransicionCorut());
    }

    public static Vector2 PosIn
    {
        get => posIn;
        set
        {
            pointIn = true;
            posIn = value;
        }
    }

    public static Vector2 PosOut
    {
        get => posOut;
        set
        {
            pointOut = true;
            posOut = value;
        }
    }

    void Awake()
    {
        // The newest instance wins: an earlier singleton is destroyed, and this one persists
        // across scene loads.
        if (instancia)
        {
            Destroy(instancia.gameObject);
        }
        
        instancia = this;

        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += AlCargarEscena;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= AlCargarEscena;
    }

    /// <summary>
    /// Inspector menu action that fires only the fade-in event for the current mode, without
    /// running the coroutine.
    /// </summary>
    [ContextMenu("FadeIn")]
    void FadeInManual()
    {
        if (!transicionSuave)
        {
            AlFadeIn.Invoke();
        }
        else
        {
            AlFadeInSuave.Invoke();
        }
    }

    /// <summary>
    /// After each scene load the canvas renders with the new scene's main camera.
    /// </summary>
    void AlCargarEscena(Scene scene, LoadSceneMode mode)
    {
        if (MyCanvas)
        {
            MyCanvas.worldCamera = Camera.main;
        }


    }

    IEnumerator TransicionCorut()
    {
        // A second request made while one is running is dropped with an error.
        if (Activa)
        {
            Debug.LogError("Corutina de transicion cancelada porque ya estaba activa, esto seguro es malo", gameObject);
            yield break;
        }
        else
        {
            Activa = true;

            if (!transicionSuave)
            {
                AlIniciar.Invoke();
            }
            else
            {
                AlIniciarSuave.Invoke();
            }

			AudioPool.Play(audioFadeout);
			luzTapaTodo.enabled = false;
			// The aimed wipe is used only when an aim point was set and the aimed animator exists;
			// with no aim point the general wipe is used. If pointIn is set but barridaApuntada is
			// missing, neither branch runs and animator keeps its previous value.
			if (pointIn && barridaApuntada)
            {
				animator = barridaApuntada;
				if (barridaApuntadaTransform)
				{
					barridaApuntadaTransform.position = new Vector3(PosIn.x, PosIn.y, barridaApuntada.transform.position.z);
				}

				barridaApuntada.gameObject.SetActive(true);
                barridaApuntada.Play(inStateApuntada);
                if (barridaGeneral)
                {
                    barridaGeneral.gameObject.SetActive(false);
                }
			}
            else if (!pointIn && barridaGeneral)
            {
				if (barridaApuntada)
				{
					barridaApuntada.gameObject.SetActive(false);
				}

				barridaGeneral.gameObject.SetActive(true);
                barridaGeneral.Play(inState);
                animator = barridaGeneral;
			}
			
            // Animator.Play takes effect on the animator's next update, so reading the state
            // before this frame could report the old state.
            yield return null;

            timerTransicion = 10;

            // Waits until the layer 0 state reaches normalizedTime 1, or until the timer runs out.
            // Unscaled time keeps the countdown running when timeScale is 0. When the countdown
            // reaches zero, the warning is logged and the loop exits without another yield. When
            // AnimacionTransicionCompleta zeroes the timer, the loop exits with no warning.
            while(timerTransicion>0)
            {
                if (Application.isPlaying)
                {
                    timerTransicion -= Time.unscaledDeltaTime;
                }

                if (timerTransicion <= 0)
                {
                    Debug.LogWarning("La transicion tardo mas de 10 segundos en la etapa de fade out");
                }
                else
                {
                    yield return null;
                }

                if (animator)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                    {
                        break;
                    }
                }
            }


            // The cover image hides the screen from here until the uncovering wipe starts.
            luzTapaTodo.enabled = true;

            // Fade-out listeners run with the screen covered, which is where loading work and
            // Tarea creation fit.
            if (!transicionSuave)
            {
                AlFadeOut.Invoke();
            }
            else
            {
                AlFadeOutSuave.Invoke();
            }


            // Work started by the fade-out and load-finished events gets a frame after each before
            // the task list is checked.
            yield return null;
            AlTerminarCarga.Invoke();
            yield return null;


            // Waits with no time limit until every Tarea is done; ControlarLongevidad only logs.
            while (tareas.Count > 0)
            {
                foreach (Tarea tarea in tareas)
                {
                    tarea.ControlarLongevidad();
                }

                yield return null;
            }


            timerTransicion = 10;
         
            if (!sinBarridaOut)
            {
                if (pointOut && barridaApuntada)
                {
                    animator = barridaApuntada;
                    if (barridaApuntadaTransform)
                    {
                        barridaApuntadaTransform.position = new Vector3(PosOut.x, PosOut.y, barridaApuntada.transform.position.z);
                    }

                    barridaApuntada.gameObject.SetActive(true);
                    barridaApuntada.Play(outStateApuntada);
                    if (barridaGeneral)
                    {
                        barridaGeneral.gameObject.SetActive(false);
                    }
                }
                else if (!pointOut && barridaGeneral)
                {
                    if (barridaApuntada)
                    {
                        barridaApuntada.gameObject.SetActive(false);
                    }

                    barridaGeneral.gameObject.SetActive(true);
                    barridaGeneral.Play(outState);
                    animator = barridaGeneral;
                }

                AudioPool.Play(audioFadein);

                yield return null;

                // The aimed position is written again one frame after Play, just before the cover
                // is removed.
                if (pointOut && barridaApuntada &&barridaApuntadaTransform)
                {
                    barridaApuntadaTransform.position = new Vector3(PosOut.x, PosOut.y, barridaApuntada.transform.position.z);
                }

                luzTapaTodo.enabled = false;

                while (timerTransicion > 0)
                {
                    if (Application.isPlaying)
                    {
                        timerTransicion -= Time.unscaledDeltaTime;
                    }

                    if (timerTransicion <= 0)
                    {
                        Debug.LogWarning("La transicion tardo mas de 10 segundos en la etapa de fade in");
                    }
                    else
                    {
                        yield return null;
                    }

                    if (animator && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                    {
                        break;
                    }
                }
            }
            else
            {
                // With sinBarridaOut the cover and both wipes are switched off at once, with no
                // fade-in sound and no wait.
                luzTapaTodo.enabled = false;

				if (barridaApuntada)
				{
					barridaApuntada.gameObject.SetActive(false);
				}
				if (barridaGeneral)
				{
					barridaGeneral.gameObject.SetActive(false);
				}
			}

            // The next transition starts unaimed unless its caller sets these flags again.
            pointIn = false;
            pointOut = false;
            sinBarridaOut = false;

            // Activa is cleared before the fade-in event, so its listeners can start another
            // transition without being rejected.
            Activa = false;

            if (!transicionSuave)
            {
                AlFadeIn.Invoke();
            }
            else
            {
                AlFadeInSuave.Invoke();
            }
        }
    }

    /// <summary>
    /// Public so an animation event or other caller can end the current wipe stage; the loop exits
    /// on its next check without logging.
    /// </summary>
    public void AnimacionTransicionCompleta()
    {
        timerTransicion = 0;
    }

}
