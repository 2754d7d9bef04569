/*
 * Spawns visual effects either as plain instances or from per-prefab pools. Pooled copies are
 * created inactive, survive scene loads, are handed out when inactive, and go back by deactivation
 * in FinalizarClip. Setters for color, flip, sprite and an animator float push values to the
 * cached child renderers, particle systems or a ColorAgrupado. The sprite setter and the replay
 * marker tie effects into instant replay: while the animator records, a sprite change adds a
 * sticker component and restarts recording.
 */
using InstantReplay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

public class VfxBasico : MonoBehaviour
{
    /// <summary>
    /// One control track per pool prefab, created lazily through the ControlTrack property.
    /// </summary>
    static Dictionary<VfxBasico, ControlTrack> tracksParaReplay = new Dictionary<VfxBasico, ControlTrack>();
    /// <summary>
    /// Keyed by prefab; each list holds every instance created for it, free or in use.
    /// </summary>
    static Dictionary<VfxBasico, List<VfxBasico>> pools = new Dictionary<VfxBasico, List<VfxBasico>>();
    public bool DestruirAlFinalizar = true;
    
    /// <summary>
    /// Zero disables pooling; a positive value is the number of copies created on the first
    /// request.
    /// </summary>
    public int pool;
    public bool updateAutoOnEnable = true;
    public bool apagarParticulasOnDisable;
    [AnimatorStateString]
    public string AnimacionDefault;
    [AnimatorVariable]
    public string BoolActivo;
    [AnimatorVariable]
    public string FloatAnimacion;
    Animator animator;
    VfxBasico originalPool;
    SpriteRenderer spriteRenderer;
    /// <summary>
    /// Stores a sprite and its renderer and reassigns that sprite whenever the component is enabled
    /// or disabled.
    /// </summary>
    [AddComponentMenu("")]
    class VfxBasicoSpriteSticker : MonoBehaviour, IInstantReplayKeep
    {
        Sprite s;
        SpriteRenderer sr;

        /// <summary>
        /// Each call adds another component, so repeated calls on one renderer stack stickers.
        /// </summary>
        public static void PonerSticker(SpriteRenderer sr, Sprite s)
        {
            if (!sr)
                return;
            if (!sr.gameObject)
                return;
            VfxBasicoSpriteSticker vsp = sr.gameObject.AddComponent<VfxBasicoSpriteSticker>();

            vsp.sr = sr;
            vsp.s = s;
        }

        void OnEnable()
        {
            if(sr)
                sr.sprite = s;
        }
        void OnDisable()
        {
            if(sr)
                sr.sprite = s;
        }
    }
    ParticleSystem[] particles;
    SpriteRenderer[] sprites;
    TimelineClip clipReplayActual;

    /// <summary>
    /// Like the other overload, this delegates to the base Generar and only applies the extra
    /// setting when an instance came back.
    /// </summary>
    public static VfxBasico Generar(VfxBasico vfx, Vector3 pos, Quaternion rot, Vector3 scal, Transform transform, Color col)
    {
        VfxBasico vb = Generar(vfx, pos, rot, scal, transform);
        if (vb)
            vb.Color = col;
        return vb;
    }
    public static VfxBasico Generar(VfxBasico vfx, Vector3 pos, Quaternion rot, Vector3 scal, Transform transform, bool flipX)
    {
        VfxBasico vb = Generar(vfx, pos, rot, scal, transform);
        if (vb)
            vb.FlipX = flipX;
        return vb;
    }
    public static VfxBasico Generar(VfxBasico vfx, Vector3 pos, Quaternion rot, Vector3 scal, Transform transform)
    {
        VfxBasico vb = null;
        // Pooling is used only when pool is positive and vfx's scene has no root objects, as for a
        // prefab asset; a scene object is always instantiated.
        if (vfx.pool == 0 || vfx.gameObject.scene.rootCount > 0) // gameobject asset
            vb = Instantiate(vfx, pos, rot, transform);
        else
        {
            vb = RecuperarDePool(vfx);
            vb.StartDePool(pos, rot, scal, transform);
        }
        if (vb)
            vb.transform.localScale = scal;
        return vb;
    }
    public static VfxBasico RecuperarDePool(VfxBasico vfx)
    {
        List<VfxBasico> vfxs = null;
        if (pools.ContainsKey(vfx))
            vfxs = pools[vfx];
        else
        {
            // The prefab is switched off while the copies are made so they are created inactive
            // and count as free, then its previous state is restored.
            bool estabaencendido = vfx.gameObject.activeSelf;
            if (!estabaencendido)
                Debug.LogError(vfx + " activeSelf = false; no es recomendable que un objeto con pool este apagado su prefab");
            vfx.gameObject.SetActive(false);
            vfxs = new List<VfxBasico>();
            for (int i = 0; i < vfx.pool; i++)
            {
                vfxs.Add(Instantiate(vfx));
                // Setting OriginalPool caches components and marks the copy DontDestroyOnLoad.
                vfxs[i].OriginalPool = vfx;
            }
            vfx.gameObject.SetActive(estabaencendido);
            pools.Add(vfx, vfxs);
        }
        // Returns the first inactive copy; destroyed entries are logged and skipped but stay in
        // the list.
        for (int i = 0; i < vfxs.Count; i++)
        {
            if (!vfxs[i])
            {
                Debug.LogError("objeto de pool destruido");
            }
            else
            {
                if (!vfxs[i].gameObject.activeSelf)
                    return vfxs[i];
            }
        }
       
        // When every copy is busy the pool grows by one, e.g. a pool of 5 becomes 6 and the new
        // copy is returned.
        Debug.LogError("extendiendo pool de "+vfx+"("+vfxs.Count+")");
        VfxBasico vb = Instantiate(vfx);
        vb.OriginalPool = vfx;
        vfxs.Add(vb);
        return vb;
    }

    /// <summary>
    /// Null is ignored, so only pool-created copies get an original and become persistent.
    /// </summary>
    VfxBasico OriginalPool
    {
        get
        {
            return originalPool;
        }
        set
        {
            if(value != null)
            {
                originalPool = value;
                AsociarComponentes();
                DontDestroyOnLoad(gameObject);
            }

        }
    }

    /// <summary>
    /// With no animator or parameter name the getter reports 1 and the setter does nothing.
    /// </summary>
    public float FloatEnAnimator
    {
        get
        {
            if(Animator && !string.IsNullOrEmpty(FloatAnimacion))
                return Animator.GetFloat(FloatAnimacion);
            return 1;
        }
        set
        {
            if(Animator && !string.IsNullOrEmpty(FloatAnimacion))
            {
                Animator.SetFloat(FloatAnimacion, value);
            }
        }
    }
    ColorAgrupado colorAgrupado;
    /// <summary>
    /// Looked up lazily and looked up again if the cached component is missing or destroyed.
    /// </summary>
    ColorAgrupado ColorAgrupado
    {
        get
        {
            if (!colorAgrupado)
                colorAgrupado = GetComponent<ColorAgrupado>();
            return colorAgrupado;
        }
    }
    bool flipX;
    public bool FlipX {
        get
        {
            return flipX;
        }
        set{
            flipX = value;
            if (spriteRenderer)
                spriteRenderer.flipX = flipX;
        }        
    }

    /// <summary>
    /// Reads the ColorAgrupado color first, then the first child sprite renderer, else gray;
    /// writing goes only to ColorAgrupado when present, else to every cached sprite and particle
    /// start color.
    /// </summary>
    public Color Color
    {
        get
        {
            if (ColorAgrupado)
                return ColorAgrupado.Color;
            if (!spriteRenderer)
                return Color.gray;
            return spriteRenderer.color;
        }
        set
        {
            if (ColorAgrupado)
            {
                ColorAgrupado.Color = value;
                return;
            }
            if (sprites != null && sprites.Length > 0)
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].color = value;
                }
            if (particles != null && particles.Length > 0)
                for (int i = 0; i < particles.Length; i++)
                {
                    var main = particles[i].main;
                    main.startColor = value;
                }
        }
    }

    public Sprite Sprite
    {
        get
        {
            if(!spriteRenderer)
                return null;
            return spriteRenderer.sprite;
        }
        set
        {
            if (spriteRenderer)
            {
                // The recorder mode is read only while a replay is active; otherwise 0 (Offline)
                // is used, so neither branch below runs.
                var rmode = Animator && InstantReplay.InstantReplay.Activa ? Animator.recorderMode : 0;
                var rc = Animator ? Animator.runtimeAnimatorController : null;
                // The controller is removed while the sprite is assigned, then restored and its
                // default state replayed.
                if (rc)
                    Animator.runtimeAnimatorController = null;
                spriteRenderer.sprite = value;
                if (rc)
                {
                    Animator.runtimeAnimatorController = rc;
                    if (!string.IsNullOrEmpty(AnimacionDefault))
                    {
                        Animator.Play(AnimacionDefault);
                    }
                    // While recording, the sticker keeps the new sprite on enable and disable, and
                    // recording restarts with the replay's buffer size; in playback, playback is
                    // stopped.
                    if(rmode == AnimatorRecorderMode.Record)
                    {
                        VfxBasicoSpriteSticker.PonerSticker(spriteRenderer, value);
                        Animator.StartRecording(InstantReplay.InstantReplay.Activa.tamBufferFrames);
                    }
                    else if (rmode == AnimatorRecorderMode.Playback)
                        Animator.StopPlayback();
                }
            }
               
        }
    }
    public Animator Animator
    {
        get
        {
            return animator;
        }
    }

    /// <summary>
    /// Only pooled copies have a track; it is made on first use per prefab and made again if the
    /// stored one is missing or destroyed.
    /// </summary>
    public ControlTrack ControlTrack
    {
        get
        {
            if (originalPool)
            {
                if (!tracksParaReplay.ContainsKey(originalPool))
                {
                    ControlTrack ct = IniciarTrackParaReplay();
                    tracksParaReplay.Add(originalPool, ct);
                    return ct;
                }

                ControlTrack c =  tracksParaReplay[originalPool];
                return c ? c : tracksParaReplay[originalPool] = IniciarTrackParaReplay(); ;
            }
            return null;
        }
    }

    /// <summary>
    /// With a ColorAgrupado the particle and sprite arrays stay unfilled, which is why the Color
    /// setter returns early in that case.
    /// </summary>
    private void AsociarComponentes()
    {
        if (ColorAgrupado)
        {
            if (ColorAgrupado.Count == 0)
                ColorAgrupado.BuscarImagenes();
        }
        else
        {

            particles = GetComponentsInChildren<ParticleSystem>();
            sprites = GetComponentsInChildren<SpriteRenderer>();
        }
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();

    }

    /// <summary>
    /// A non-pooled object in a loaded scene gets one InstantReplayMarcador; assets and pooled
    /// copies are skipped.
    /// </summary>
    private void Awake()
    {
        AsociarComponentes();

        if (pool == 0)
        {
            if (gameObject.scene.rootCount > 0) // Evitar errores en assets
            {
                if(!GetComponent<InstantReplayMarcador>())
                    gameObject.AddComponent<InstantReplayMarcador>();
            }
        }
        
    }

    ControlTrack IniciarTrackParaReplay()
    {
        return null;
    }

    /// <summary>
    /// The ControlTrack read makes sure a track entry exists for the pool. Position and rotation
    /// are set in world space and scale locally, and activation comes last so OnEnable sees the
    /// final transform.
    /// </summary>
    public void StartDePool(Vector3 locPos, Quaternion locRot, Vector3 locScal, Transform parent)
    {
        ControlTrack cont = ControlTrack;
        transform.SetParent(parent);
        transform.position = locPos;
        transform.rotation = locRot;
        transform.localScale = locScal;
        gameObject.SetActive(true);
    }

    public void AnimarPorTiempo(float tiempo, bool unscaledTime = false)
    {
        StartCoroutine(AnimarPorTiempoCorut(tiempo, unscaledTime));
    }
    /// <summary>
    /// Writes t/tiempo each frame and once more after the loop, so the last value can pass 1: with
    /// tiempo 0.5 and 0.2 s frames it writes 0, 0.4, 0.8, then 1.2.
    /// </summary>
    IEnumerator AnimarPorTiempoCorut(float tiempo, bool unscaledTime = false)
    {
        float t = 0;
        while (t <= tiempo)
        {
            FloatEnAnimator = t / tiempo;
            if(unscaledTime)
                t += Time.unscaledDeltaTime;
            else
                t += Time.deltaTime;
            yield return null;
        }
        FloatEnAnimator = t / tiempo;
    }

    /// <summary>
    /// Plays the default state, raises the active bool and, unless the animator runs on unscaled
    /// time, forces an Update(0) so the new pose is applied on the first frame.
    /// </summary>
    private void OnEnable()
    {
        if (Animator)
        {
            if (!string.IsNullOrEmpty(AnimacionDefault))
            {
                Animator.Play(AnimacionDefault);
            }

            if (!string.IsNullOrEmpty(BoolActivo))
            {
                Animator.SetBool(BoolActivo, true);
            }
            
            if (Animator && updateAutoOnEnable && Animator.updateMode != AnimatorUpdateMode.UnscaledTime)
                Animator.Update(0);
        }
    }

    /// <summary>
    /// Lowers the active bool; when particles are to be stopped, the array is filled lazily if it
    /// was never cached.
    /// </summary>
    private void OnDisable()
    {
        if (!string.IsNullOrEmpty(BoolActivo) && Animator)
        {
            Animator.SetBool(BoolActivo, false);
        }
        if (apagarParticulasOnDisable)
        {
            if (particles == null)
                particles = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particles)
            {
                if (p)
                    p.Stop();
            }
        }
    }

    public void Play(string animacion)
    {
        if (Animator && !string.IsNullOrEmpty(animacion))
        {
            Animator.Play(animacion);
        }
    }

    /// <summary>
    /// A non-pooled effect is destroyed through InstantReplay; a pooled one is unparented and
    /// deactivated, which makes RecuperarDePool hand it out again.
    /// </summary>
    public void FinalizarClip()
    {
        if (DestruirAlFinalizar)
        {
            if (pool == 0)
                InstantReplay.InstantReplay.Destroy(gameObject, true);
            else
            {
                gameObject.transform.SetParent(null);
                gameObject.SetActive(false);
            }
        }
    }
}
