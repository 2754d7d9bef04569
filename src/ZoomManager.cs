/*
 * Keeps a stack of zoom requests and, each LateUpdate, frames the one with the largest tInicial by
 * moving a generated parent of the main camera toward its focus and shrinking the orthographic
 * size, never beyond the view the scene started with. The camera bounds captured for the scene
 * also clamp every position, so the view stays inside that original area. The singleton is created
 * automatically at startup; on each scene load it interrupts all requests, letterboxes the main
 * camera to 16:9 and re-parents the scene's camera.
 */
using UnityEngine;

public class ZoomManager : MonoBehaviour
{

    #region singleton
    static ZoomManager instancia = null;

    static ZoomManager Q
    {
        get
        {
            if (!instancia)
            {
                Inicializar();
            }
            return instancia;
        }
    }

    /// <summary>
    /// camera2DSizeOrig holds half-extents, so the rect starts at the original center minus them
    /// and spans twice their size. Example: ortho size 5 at 16:9 gives a 17.78 by 10 rectangle
    /// centered on the starting camera position.
    /// </summary>
    public static Rect LimitesDeNivel
    {
        get
        {
            return new Rect(Q.cameraPosOrig - Q.camera2DSizeOrig, Q.camera2DSizeOrig * 2);
        }
    }

    /// <summary>
    /// Runs at startup, so Q normally finds an instance; calling it again creates a second object
    /// whose Awake destroys the first.
    /// </summary>
    [RuntimeInitializeOnLoadMethod()]
    public static void Inicializar()
    {
        GameObject go = new GameObject("Zoom Manager");
        instancia = go.AddComponent<ZoomManager>();
    }

    #endregion

    #region Variables
    float aspect = 16f / 9f;

    #region pila de estados
    PilaEstadosZoom pila = new PilaEstadosZoom();

    Transform cameraParent;

    Vector2 targetPos;
    /// <summary>
    /// Zoom factor being approached for the current request.
    /// </summary>
    float targetZoom;
    /// <summary>
    /// Weight on targetZoom, where 0 means the original size; it only grows while a request is
    /// active and decays to 0 when none is.
    /// </summary>
    float targetZoomMult;
    Transform targetObj;
    float velocidadMovimiento;

    EstadoZoom e;

    /// <summary>
    /// Half-width and half-height of the view when the scene camera was captured; together with
    /// cameraPosOrig they bound what the camera may show.
    /// </summary>
    Vector2 camera2DSizeOrig;
    float cameraOrthoSizeOrig;
    Vector2 cameraPosOrig;
    #endregion

    #region valores por defecto
    public static ConfiguracionZoomManager Default { get { return ConfiguracionShadowBrawlers.ZoomDefault; } }
    #endregion

    #region singleton

    void Awake()
    {
        if (instancia != null && instancia != this)
        {
            Destroy(instancia.gameObject);
            Debug.LogError("Habia otro zoom manager, esto no debería pasar");
        }
        instancia = this;
        DontDestroyOnLoad(this.gameObject);
        SetSceneCamera();
        Subscribe();


    }
    #endregion
    #endregion

    #region camara
    void LateUpdate()
    {
        // Nothing happens until a camera parent exists, and only orthographic cameras get one.
        if (cameraParent)
        {
            e = pila.EstadoActual();
            if (e != null)
            {
                if (e.ObjetivoFoco)
                {
                    targetPos = e.ObjetivoFoco.position;
                }
                else
                {
                    targetPos = e.PosicionFoco;
                }

                //No mover zoom con estados de mayor prioridad
                targetZoom = ((targetZoomMult < 1) ? e.FactorZoom : Mathf.MoveTowards(targetZoom, e.FactorZoom, Default.advanced.velocidadAjusteZoom * Time.unscaledDeltaTime));
                // While the weight is below 1 the factor above jumps straight to the request's
                // value; once the weight reaches 1 it moves at velocidadAjusteZoom per unscaled
                // second.
                targetZoomMult = Mathf.Max(targetZoomMult, e.ZoomActual());

                velocidadMovimiento = e.VelocidadMovimiento;
            }
            else
            {
                // With no active request, the weight decays at velocidadZoomOut per unscaled
                // second, easing back to the original size while the last focus is kept.
                targetZoomMult = Mathf.MoveTowards(targetZoomMult, 0, Default.advanced.velocidadZoomOut * Time.unscaledDeltaTime);
            }
            // Size = original / (1 + (zoom - 1) * weight), capped at the original. Example:
            // original 5, zoom 2, weight 0.5 gives 5 / 1.5 = 3.33; a zoom below 1 would widen the
            // view and is capped back to 5.
            Camera.main.orthographicSize = Mathf.Min(cameraOrthoSizeOrig, cameraOrthoSizeOrig / (1f + (targetZoom - 1) * targetZoomMult));
            if (cameraParent)
            {
                // Subtracting the camera's local offset puts the camera itself, not the parent, on
                // the focus.
                cameraParent.position = CalcularPosCamara((Vector3)targetPos - Camera.main.transform.localPosition, velocidadMovimiento);
            }
        }
    }

    /// <summary>
    /// A positive speed moves the parent toward the goal at that many units per unscaled second;
    /// otherwise it snaps straight there. Either way the result is then clamped.
    /// </summary>
    Vector3 CalcularPosCamara(Vector3 pos, float velocidad)
    {
        if (velocidadMovimiento > 0)
        {
            pos = Vector2.MoveTowards(cameraParent.position, pos, velocidad * Time.unscaledDeltaTime);
        }

        return CalcularPosCamara(pos);
    }

    /// <summary>
    /// The center may range over the original half-extents minus the current ones. Example:
    /// original half-width 8.89 and current 5.93 let x move 2.96 either side of the start; at the
    /// original size it is pinned. The parent's z is restored, since the 2D move above drops it.
    /// </summary>
    Vector3 CalcularPosCamara(Vector3 pos)
    {
        Camera cam = Camera.main;
        float sizey = cam.orthographicSize;
        float sizex = cam.aspect * sizey;

        pos.x = Mathf.Clamp(pos.x, cameraPosOrig.x - camera2DSizeOrig.x + sizex, cameraPosOrig.x + camera2DSizeOrig.x - sizex);
        pos.y = Mathf.Clamp(pos.y, cameraPosOrig.y - camera2DSizeOrig.y + sizey, cameraPosOrig.y + camera2DSizeOrig.y - sizey);

        return new Vector3(pos.x, pos.y, cameraParent.position.z);
    }

    #region evento de cambio de nivel
    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += AlCargarEscena;
    }
    private void Unsubscribe()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= AlCargarEscena;
    }

    void AlCargarEscena(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Interrupting first drops requests from the previous scene before the new camera is
        // captured.
        InterrumpirTodo();
        SetAspect();
        SetSceneCamera();
    }
    #endregion

    /// <summary>
    /// Letterboxes or pillarboxes the main camera's viewport to 16:9 by trimming equal bars from
    /// both sides. Example: on a 21:9 screen (2.33) the bar is (1 - 1.78 / 2.33) / 2 ≈ 0.12, so the
    /// viewport runs from 0.12 to 0.88 horizontally.
    /// </summary>
    public void SetAspect()
    {
        Camera cam = Camera.main;
        if (cam && cam.aspect != aspect)
        {
            float screenAspect = (float)(Screen.width) / (float)(Screen.height);
            float targetAspect = aspect;
            if (targetAspect != screenAspect)
            {
                if (screenAspect > targetAspect)
                {
                    float mitadBarra = 1 - targetAspect / screenAspect;
                    mitadBarra *= 0.5f;
                    Camera.main.rect = Rect.MinMaxRect(0 + mitadBarra, 0, 1 - mitadBarra, 1);
                }
                else
                {
                    float mitadBarra = 1 - screenAspect / targetAspect;
                    mitadBarra *= 0.5f;
                    Camera.main.rect = Rect.MinMaxRect(0, 0 + mitadBarra, 1, 1 - mitadBarra);
                }
            }
        }
    }

    /// <summary>
    /// Only orthographic cameras are handled: the camera goes under a new parent at its own
    /// position, and its size and position become the bounds for clamping and the original zoom
    /// level.
    /// </summary>
    void SetSceneCamera()
    {
        Camera cam = Camera.main;
        if (!cam)
        {
            return;
        }
        if (cam.orthographic)
        {
            float sizey = cameraOrthoSizeOrig = cam.orthographicSize;
            float sizex = cam.aspect * sizey;
            cameraParent = new GameObject("Camera Parent").transform;
            cameraParent.transform.position = Camera.main.transform.position;
            cameraPosOrig = cameraParent.position;
            Camera.main.transform.SetParent(cameraParent);
            camera2DSizeOrig = new Vector2(sizex, sizey);
        }
    }

    /// <summary>
    /// Moves the parent onto the camera's world position and zeroes the local offset, so later
    /// clamping and LimitesDeNivel measure from there; the original half-extents are not
    /// recomputed.
    /// </summary>
    public static void ResetSceneCamera()
    {
        Q.cameraParent.transform.position = Camera.main.transform.position;
        Camera.main.transform.localPosition = Vector3.zero;
        Q.cameraPosOrig = Q.cameraParent.position;
    }
    #endregion

    #region Manejo de la pila
    public static PilaEstadosZoom Estados
    {
        get { return Q.pila; }
        private set { Q.pila = value; }
    }

    public static EstadoZoom Add(EstadoZoom estado)
    {
        Estados += estado;
        return estado;
    }

    public static void Interrumpir()
    {
        Q.InterrumpirTodo();
    }

    /// <summary>
    /// Resetting the factor to 1 and the weight to 0 returns the size to the original on the next
    /// frame rather than easing out; the flagged requests are removed by the next EstadoActual.
    /// </summary>
    public void InterrumpirTodo()
    {
        targetZoom = 1;
        targetZoomMult = 0;
        foreach (EstadoZoom est in Estados)
        {
            est.Interrumpido = true;
        }
    }
    #endregion
}
#region clases del ZoomManager
/// <summary>
/// Same list-as-stack pattern as the time states, but the current entry is chosen by tInicial
/// alone.
/// </summary>
[System.Serializable]
public class PilaEstadosZoom : System.Collections.Generic.List<EstadoZoom>
{
    public static PilaEstadosZoom operator +(PilaEstadosZoom pila, EstadoZoom estado)
    {
        pila.Add(estado);
        return pila;
    }

    public static PilaEstadosZoom operator -(PilaEstadosZoom pila, EstadoZoom estado)
    {
        pila.Remove(estado);
        return pila;
    }

    EstadoZoom e;

    /// <summary>
    /// Prunes expired requests and returns the live one with the largest tInicial; on a tie the
    /// later list entry wins because it is seen first and the comparison is strict.
    /// </summary>
    public EstadoZoom EstadoActual()
    {
        if (Count == 0)
        {
            return null;
        }

        float maxTime = Mathf.NegativeInfinity;
        e = null;
        for (int i = this.Count - 1; i >= 0; i--)
        {
            if (this[i].Eliminar)
            {
                this[i].Interrumpido = true;
                this.RemoveAt(i);
            }
            else
            {
                if (this[i].tInicial > maxTime)
                {
                    e = this[i];
                    maxTime = this[i].tInicial;
                }
            }
        }
        return e;
    }

    //Devuelve el booleano resultante de chequear el estado y eliminar aquellos que hay que eliminar
    public static implicit operator bool(PilaEstadosZoom pila)
    {
        return pila != null && pila.ChequearEstado();
    }

    /// <summary>
    /// Stops at the first live entry from the end, so expired entries before it are only pruned by
    /// a later full scan in EstadoActual.
    /// </summary>
    public bool ChequearEstado()
    {
        if (Count == 0)
        {
            return false;
        }

        for (int i = this.Count - 1; i >= 0; i--)
        {
            if (this[i].Eliminar)
            {
                this[i].Interrumpido = true;
                this.RemoveAt(i);
            }
            else
            {
                return true;
            }
        }
        return Count > 0;
    }
}

#endregion
