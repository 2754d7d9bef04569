/*
 * Drives Unity's global time scale from a list of timed slow-motion states. Callers push
 * EstadoTiempo entries through TimeManager.Add, and each LateUpdate the manager prunes expired
 * ones, picks the slowest, and eases Time.timeScale into it or back to 1 along the entry or exit
 * curves. The physics step and the pitch of the global SFX and music mixers are then rescaled from
 * the resulting time scale. The manager is a persistent singleton created on first static access,
 * and interruption flags every state and restores normal time at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour
{

    #region singleton
    static TimeManager instancia = null;

    /// <summary>
    /// Lazily creates a persistent host object on first access, so static calls work even if no
    /// TimeManager exists in the scene; AddComponent runs the new component's Awake, which assigns
    /// instancia itself.
    /// </summary>
    static TimeManager Q
    {
        get
        {
            if (!instancia)
            {
                GameObject go = new GameObject("Time Manager");
                instancia = go.AddComponent<TimeManager>();
            }
            return instancia;
        }
    }
    #endregion

    /// <summary>
    /// Fixed timestep captured in Awake; every physics-step adjustment is computed from it, never
    /// from the current, already scaled value.
    /// </summary>
    public float originalFixedTimestep;

    #region pila de estados

    PilaEstadosTiempo pila = new PilaEstadosTiempo();
    float tsc = 1; // timescale que se está chequeando
    float tsg = 1; // tiempo gradual de salida que se está chequeando
    float timescaleSFX = 1;
    float timescaleMusic = 1;
    /// <summary>
    /// Multipliers on the configured pitch slowdown, where 1 means the configured amount applies
    /// fully; Add resets both to 1 whenever a state is pushed, so custom values must be set after
    /// calling Add.
    /// </summary>
    public static float slowDownMusic = 1f;
    public static float slowDownSFX = 1f;

	void Awake(){
        originalFixedTimestep = Time.fixedDeltaTime;

		// A second manager replaces the earlier one rather than destroying itself, so the newest
		// instance owns the stack.
		if (instancia != null && instancia != this) {
			Destroy(instancia.gameObject);
			Debug.LogError("Había otro time manager, esto no debería pasar");
		}
		instancia = this;
		DontDestroyOnLoad(this.gameObject);
        Subscribe();
	}

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        Navegacion.AlOut.AddListener(InterrumpirTodoInterno);
    }
    private void Unsubscribe()
    {
        Navegacion.AlOut.RemoveListener(InterrumpirTodoInterno);
    }

    public static PilaEstadosTiempo Estados {
		get { return Q.pila; }
		private set { Q.pila = value; }
	}

	public static EstadoTiempo Add (EstadoTiempo estado){
        slowDownMusic = slowDownSFX = 1;
        Estados += estado;
		return estado;
	}

    public static void InterrumpirTodo()
    {
        if (Q)
        {
            Q.InterrumpirTodoInterno();
        }
    }

    void InterrumpirTodoInterno()
    {
        // States are only flagged here; the next scan in EstadoActual sees Eliminar as true and
        // removes them.
        foreach (EstadoTiempo est in Estados)
        {
            est.Interrumpido = true;
        }

        // Clearing lastE as well skips the gradual exit branch in LateUpdate, so time snaps back
        // to 1 instead of easing out.
        e = lastE = null;

        Time.timeScale = 1f;
        Time.fixedDeltaTime = originalFixedTimestep;

    }

    private EstadoTiempo e; private EstadoTiempo lastE; float tiempoCambio; float timescaleCambio; AnimationCurve curva; bool salida;

    void LateUpdate()
    {
        // EstadoActual also prunes expired states, so this call is what removes them each frame.
        e = Estados.EstadoActual();

        if(e != null)
        {
            // A new winning state restarts the entry transition from whatever time scale is in
            // effect now, which may itself be mid-transition.
            if(e != lastE)
            {
                tiempoCambio = Time.unscaledTime;
                timescaleCambio = Time.timeScale;
                lastE = e;
                salida = false;
            }
            // Entry easing uses unscaled time so it progresses while the game is slowed. Example:
            // from 1 toward 0.2 over 0.5 s with the linear default curve, after 0.25 s t is 0.5
            // and timeScale becomes 0.6. Once the value equals the target, the else branch just
            // holds it.
            if(Time.timeScale != e.timescale && e.entradaGradual && e.tiempoGradualEntrada > 0)
            {
                float t = (Time.unscaledTime - tiempoCambio) / e.tiempoGradualEntrada;
                Time.timeScale = Mathf.Lerp(timescaleCambio, e.timescale, e.curvaEntrada.Evaluate(t));
            } else
            {
                Time.timeScale = e.timescale;
            }
        } else
        {
            // Runs only on the first frame after the stack empties; nulling lastE keeps the exit
            // parameters from being captured again on later frames.
            if(lastE != null && e == null)
            {
                if (lastE.curvaSalida != null && lastE.salidaGradual && lastE.tiempoGradualSalida > 0)
                {
                    tiempoCambio = Time.unscaledTime;
                    curva = lastE.curvaSalida;
                    tsc = lastE.timescale;
                    tsg = lastE.tiempoGradualSalida;
                    timescaleCambio = Time.timeScale;
                    salida = true;
                    lastE = null;
                } else
                {
                    salida = false;
                }
            }
            // Exit easing goes from the scale at the moment the stack emptied to 1 over tsg
            // unscaled seconds along the last state's exit curve; without a gradual exit, time
            // jumps straight to 1.
            if (Time.timeScale != 1 && salida)
            {
                float t = (Time.unscaledTime - tiempoCambio) / tsg;
                Time.timeScale = Mathf.Lerp(timescaleCambio, 1f, curva.Evaluate(t));
            } else
            {
                Time.timeScale = 1;
            }
        }

        // Scaling the fixed step keeps physics steps per real second constant, e.g. 0.02 at
        // timeScale 0.5 becomes 0.01; at zero the original step is kept to avoid a zero step.
        if (Time.timeScale > 0)
        {
            Time.fixedDeltaTime = originalFixedTimestep * Time.timeScale;
        }
        else
        {
            Time.fixedDeltaTime = originalFixedTimestep;
        }

        if (ConfiguracionShadowBrawlers.AudioMixerSfxGlobal)
        {
            ConfiguracionShadowBrawlers.ConfigTimeManager config = ConfiguracionShadowBrawlers.TimeManagerConfig;
            // Pitch blends between 1 and the time scale by weight p: pitch = (1 - p) + p *
            // timeScale. With p = 0.5 and timeScale 0.2 the pitch is 0.6; p = 0 leaves audio
            // untouched and p = 1 follows time exactly. The music block below does the same with
            // its own weights.
            float sfxp = config.slowDownSFX * slowDownSFX;
            timescaleSFX = (1 - sfxp) + (sfxp) * Time.timeScale;
            // The mixer must expose a parameter named Pitch for this to take effect.
            ConfiguracionShadowBrawlers.AudioMixerSfxGlobal.audioMixer.SetFloat("Pitch", timescaleSFX);
        }
        if (ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal)
        {
            ConfiguracionShadowBrawlers.ConfigTimeManager config = ConfiguracionShadowBrawlers.TimeManagerConfig;
            float musp = config.slowDownMusic * slowDownMusic;
            timescaleMusic = (1 - musp) + (musp) * Time.timeScale;
            ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal.audioMixer.SetFloat("Pitch", timescaleMusic);
        }
    }
    #endregion
}
#region clases del TimeManager
/// <summary>
/// One time-scale request: its target scale, an optional lifetime measured on scaled or unscaled
/// time from construction, and optional eased entry and exit with their durations and curves.
/// </summary>
[Serializable]
public class EstadoTiempo
{
    public bool UnscaledTime { get; private set; }

    /// <summary>
    /// Public so the stacks and VincularInterrupcion can end a state early; once true, Eliminar
    /// reports the state as expired.
    /// </summary>
    public bool Interrumpido = false;
    public string Identificador { get; private set; }
    public float Duracion { get; private set; }
    public float timescale { get; private set; }
    public float tiempoGradualEntrada { get; private set; }
    public float tiempoGradualSalida { get; private set; }
    public bool entradaGradual { get; private set; }
    public bool salidaGradual { get; private set; }
    public double tInicial { get; private set; }

    const float tiempoGradualDefault = 1f;
    const bool gradualDefault = false;

    public AnimationCurve curvaEntrada { get; private set; }
    public AnimationCurve curvaSalida { get; private set; }
    /// <summary>
    /// Shared linear ramp from 0 to 1, used by every constructor that takes no curves.
    /// </summary>
    static AnimationCurve curvaDefault = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 1) });

    /// <summary>
    /// A negative Duracion means no lifetime, so such a state lasts until interrupted; otherwise
    /// elapsed time is read on the same clock tInicial used. Example: created at unscaled time 10
    /// with Duracion 2, it expires once unscaledTime reaches 12.
    /// </summary>
    public bool Eliminar
    {
        get {
            if (Interrumpido)
            {
                return true;
            }
            else if(Duracion < 0)
            {
                return false;
            }
            else
            {
                float t = (UnscaledTime) ? Time.unscaledTime : Time.time;

                return t - tInicial >= Duracion;
            }
        }
    }

    /// <summary>
    /// Subscribes a one-shot listener that interrupts this state and then removes itself; accion is
    /// declared before assignment so the delegate can refer to itself.
    /// </summary>
    public void VincularInterrupcion(UnityEngine.Events.UnityEvent evento)
    {
        UnityEngine.Events.UnityAction accion = null;
        accion = delegate
        {
            Interrumpido = true;
            evento.RemoveListener(accion);
        };
        evento.AddListener(accion);
    }

    /// <summary>
    /// Identifier-only form: duration -1 so it never expires on its own, unscaled clock, no easing.
    /// </summary>
    public EstadoTiempo(float timeScale, string identificador) : this(timeScale, identificador, -1, true, false, false, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }

    public EstadoTiempo(float timeScale, float duracion) : this(timeScale, string.Empty, duracion, true, false, false, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }
    public EstadoTiempo(float timeScale, float duracion, bool unscaledTime) : this(timeScale, string.Empty, duracion, unscaledTime, false, false, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }

    public EstadoTiempo(float timeScale, string identificador, float duracion) : this(timeScale, identificador, duracion, true, false, false, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }
    public EstadoTiempo(float timeScale, string identificador, float duracion, bool unscaledTime) : this(timeScale, identificador, duracion, unscaledTime, false, false, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }

    /// <summary>
    /// Passing explicit easing times turns on both entry and exit easing.
    /// </summary>
    public EstadoTiempo(float timeScale, string identificador, float duracion, bool unscaledTime, float tiempoGradualEntrada, float tiempoGradualSalida) : this(timeScale, identificador, duracion, unscaledTime, true, true, tiempoGradualEntrada, tiempoGradualSalida, curvaDefault, curvaDefault) { }
    public EstadoTiempo(float timeScale, string identificador, float duracion, bool unscaledTime, bool entradaGradual, bool salidaGradual) : this(timeScale, identificador, duracion, unscaledTime, entradaGradual, salidaGradual, tiempoGradualDefault, tiempoGradualDefault, curvaDefault, curvaDefault) { }
    public EstadoTiempo(float _timescale, string _identificador, float _duracion, bool _unscaledTime, bool _entradaGradual, bool _salidaGradual, float _tiempoGradualEntrada, float _tiempoGradualSalida, AnimationCurve _curvaEntrada, AnimationCurve _curvaSalida)
    {
        UnscaledTime = _unscaledTime;
        // The start time is fixed at construction, so a state built early and added later has
        // already used part of its lifetime.
        tInicial = (_unscaledTime) ? Time.unscaledTime : Time.time;
        Identificador = _identificador;
        Duracion = _duracion;
        timescale = _timescale;
        entradaGradual = _entradaGradual;
        tiempoGradualEntrada = _tiempoGradualEntrada;
        tiempoGradualSalida = _tiempoGradualSalida;
        salidaGradual = _salidaGradual;
        curvaEntrada = _curvaEntrada;
        curvaSalida = _curvaSalida;
    }

}

/// <summary>
/// A list of states that prunes expired entries whenever it is queried; the operators mutate and
/// return the same list, so Estados += estado adds in place.
/// </summary>
public class PilaEstadosTiempo : List<EstadoTiempo>
{
    public static PilaEstadosTiempo operator +(PilaEstadosTiempo pila, EstadoTiempo estado)
    {
        pila.Add(estado);
        return pila;
    }

    public static PilaEstadosTiempo operator -(PilaEstadosTiempo pila, EstadoTiempo estado)
    {
        pila.Remove(estado);
        return pila;
    }

    //Devuelve el timescale mas bajo de los estados de la pila; espera hasta el próximo frame para calcular
    public static implicit operator float(PilaEstadosTiempo pila)
    {
        if (pila != null)
        {
            return pila.CalcularTiempoMasBajo();
        } else
        {
            return 1;
        }
    }

    EstadoTiempo e;

    /// <summary>
    /// Removes expired states and returns the lowest remaining scale, kept within 0 to 1 because
    /// the running minimum starts at 1. Example: scales 0.5 and 2 give 0.5; a lone 2 gives 1; -0.3
    /// gives 0.
    /// </summary>
    public float CalcularTiempoMasBajo()
    {
        if (Count == 0)
        {
            return 1f;
        }

        float minTimescale = 1;
        // Walking backward lets RemoveAt drop an entry without shifting the ones still to visit.
        for (int i = this.Count - 1; i >= 0; i--)
        {
            if (this[i].Eliminar)
            {
                // Marking removed states as interrupted makes expiry look the same as interruption
                // to anyone holding a reference.
                this[i].Interrumpido = true;
                this.RemoveAt(i);
            }
            else
            {
                minTimescale = Mathf.Min(minTimescale, this[i].timescale);
            }
        }
        return Mathf.Max(minTimescale, 0);
    }

    /// <summary>
    /// Picks the slowest live state; on equal scales the one constructed latest wins. Because the
    /// minimum starts at infinity, scales above 1 are eligible here, so a lone state of 2 speeds
    /// time up.
    /// </summary>
    public EstadoTiempo EstadoActual()
    {
        if (Count == 0)
        {
            return null;
        }

        float minTimescale = float.PositiveInfinity;
        double maxFecha = double.NegativeInfinity;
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
                if (this[i].timescale < minTimescale || (this[i].timescale == minTimescale && this[i].tInicial > maxFecha))
                {
                    minTimescale = this[i].timescale;
                    e = this[i];
                    maxFecha = this[i].tInicial;
                }
            }
        }
        return e;
    }

    //Devuelve el booleano resultante de chequear el estado y eliminar aquellos que hay que eliminar
    public static implicit operator bool(PilaEstadosTiempo pila)
    {
        return pila != null && pila.ChequearEstado();
    }

    /// <summary>
    /// Prunes every expired state and reports whether any remain.
    /// </summary>
    public bool ChequearEstado()
    {
        if(Count == 0)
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
        }
        return Count > 0;
    }
}


#endregion
