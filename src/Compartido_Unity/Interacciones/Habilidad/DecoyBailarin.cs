/*
 * Provides a dancing decoy that mirrors its creator's skin and absorbs a single hit. Creador,
 * `skinAnimator` and the facing are expected to be set before Init. Init then makes a private copy
 * of the skin animator and starts its dance. Awake hooks the Atacable's hit event. An enemy attack
 * may mark or stun the attacker, may interrupt or destroy the attack, and always destroys the
 * decoy. The decoy also removes itself after a random short delay when its own brawler reports
 * death.
 */
using System;
using UnityEngine;

public class DecoyBailarin : MonoBehaviour, ITieneEquipo
{
    public float tiempoEfecto;
    public EfectoType efecto; public enum EfectoType { Pintar, AturdirYPintar }
    public VfxBasico vfxActivar;
    public VfxBasico vfxDesaparecen;

    public bool interrumpirAtaque = true;
    public bool destruirAtaque;
    public bool desaparecenAlMorirBrawler = true;
    public float randomDelayDesaparecen = 0.5f;

    public Animator animBase;
        [AnimatorStateString(nameof(animBase))]
    public string animStateBaila;
        [AnimatorVariable(nameof(animBase))]
    public string variableBailaAnim;
        [AnimatorVariable(nameof(animBase))]
    public string variableIdleAnim;
        [AnimatorVariable(nameof(animBase))]
    public string variableFlipXAnim;
    [AnimatorVariable(nameof(animBase))]
    public string bColoreado = "coloreado";
    [HideInInspector]
    public Animator skinAnimator;

    private ShadowBrawler pj;
    private Jugador creador;
    [HideInInspector]
    public float normalizedDancingTime;

    private bool miraDerecha;

    public ShadowBrawler Creador {
        get => pj;
        set {
            // Caches the brawler's Jugador so team checks work through `creador`.
            creador = value.Jugador;
            pj = value;
        }
    }
    /// <summary>
    /// Returns −1 when there is no creator player, which keeps the decoy off every team index.
    /// </summary>
    public int Equipo => creador == false ? -1 : creador.Equipo;
    private Atacable at;
    /// <summary>
    /// Gets the Atacable component on first use, adding one if the object has none.
    /// </summary>
    private Atacable Atacab {
        get {
            if(at == null) {
                at = GetComponent<Atacable>();
                if(at == null) at = gameObject.AddComponent<Atacable>(); 
            }
            return at;
        }
    }

    private Color color;
    public Color Color {
        get => color;
        set {
            SpriteRenderer.color = value;
            color = value;
        }
    }

    private Animator animator;
    /// <summary>
    /// Clones `skinAnimator` under this object on first access and reuses that clone afterwards.
    /// Without a skin it returns null.
    /// </summary>
    public Animator Animator {
        get {
            if(skinAnimator == null) return null;
            if(!animator) animator = Instantiate(skinAnimator, transform);
            return animator;
        }
    }
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Taken from the cloned animator, so it is the clone's renderer, not the decoy's own.
    /// </summary>
    public SpriteRenderer SpriteRenderer {
        get {
            if(skinAnimator == null) return null;
            if(!spriteRenderer) spriteRenderer = Animator.GetComponent<SpriteRenderer>();
            return spriteRenderer;
        }
    }
    public bool MiraDerecha {
        get => miraDerecha;
        set {
            // Facing left is drawn by flipping the sprite.
            if(SpriteRenderer) SpriteRenderer.flipX = !value;
            if(Animator) Animator.SetBool(variableFlipXAnim, !MiraDerecha);
            miraDerecha = value;
        }
    }
    public void Init() {
        // A decoy without a skin has nothing to show, so it is removed at once.
        if(skinAnimator == null) {
            Destroy(gameObject);
            return;
        }

        // Draws the clone one layer above its default order.
        if(SpriteRenderer) SpriteRenderer.sortingOrder++;

        var rend = GetComponent<SpriteRenderer>();
        // Hides the decoy's own sprite so only the skin clone is visible.
        if(rend) rend.enabled = false;

        var skinInterface = GetComponentInChildren<ShadowBrawlerSkinAnimatorInterface>();
        if(skinInterface) skinInterface.jugador = this.creador;

        Animator.SetBool(variableBailaAnim, true);
        Animator.SetBool(variableIdleAnim, false);
        Animator.SetBool(bColoreado, true);
        Animator.SetBool(variableFlipXAnim, !MiraDerecha);
        // Starts the dance at the given normalized time, so the decoy can continue the pose it was
        // copied from.
        Animator.Play(animStateBaila, -1, normalizedDancingTime);

        var clonable = Animator.GetComponent<CloneSpriteGrafic>();
        // Strips the cloning component from the copy.
        if(clonable) Destroy(clonable);

        if(desaparecenAlMorirBrawler)
            ShadowBrawler.AlReportarMuerte.AddListener(AlReportarMuerte);
    }
    private void AlReportarMuerte(Ataque att, ShadowBrawler sb) {
        // Only the death of this decoy's own brawler counts.
        if(sb == pj && pj) {
            // The random delay (0 to 0.5 s by default) staggers when several decoys disappear.
            StartCoroutine(Mivoro.DelayYEntonces(UnityEngine.Random.value * randomDelayDesaparecen, () => {
                if(vfxDesaparecen) Instanciador.Instantiate(vfxDesaparecen, transform.position, 
                    Quaternion.Euler(0,0,90), vfxDesaparecen.transform.localScale, Color);

                InstantReplay.InstantReplay.Destroy(gameObject, true);
            }));

            // Removed after the first match, so the handler runs once.
            ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
        }
    }
    private void Awake() {
        Subscribe();
    }
    private void OnDestroy() {
        Unsubscribe();
        // Also removes the death listener, in case the decoy is destroyed before its brawler dies.
        ShadowBrawler.AlReportarMuerte.RemoveListener(AlReportarMuerte);
    }
    private void Subscribe() {
        Atacab.AlRecibirAtaque.AddListener(AlRecibirAtaque);
    }
    private void Unsubscribe() {
        Atacab.AlRecibirAtaque.RemoveListener(AlRecibirAtaque);
    }
    private void AlRecibirAtaque(Ataque a) {
        // Attacks from the decoy's own team are ignored and leave it intact.
        if(Jugador.MismoEquipo(a, this)) return;

        PersonajeGenerico b = a.Creador;

        // A zero effect time or an attack without a creator skips the effect, but the rest still
        // runs.
        if(tiempoEfecto > 0 && b) {
            ShadowBrawler c = b.ShadowBrawler;
            if(efecto == EfectoType.Pintar) {
                // Pintar marks the attacker's brawler as colored for `tiempoEfecto` seconds.
                if(c) c.visibleColoreado +=  new MivoroEstado("Coloreado Decoy", tiempoEfecto);
            }
            else if(efecto == EfectoType.AturdirYPintar) {
                // AturdirYPintar stuns the attacking character for `tiempoEfecto`.
                b.Aturdir(tiempoEfecto);
            }
        }

        if(vfxActivar) {
            Instanciador.Instantiate(vfxActivar, transform.position, Quaternion.identity, Color);
        }

        // Interruption is applied only when the attack allows it.
        if(interrumpirAtaque && a.interrumpible) {
            a.Interrumpido = true;
        }

        if(destruirAtaque) {
            InstantReplay.InstantReplay.Destroy(a.gameObject, true);
        }

        // Any enemy hit consumes the decoy.
        InstantReplay.InstantReplay.Destroy(gameObject, true);
    }
}
