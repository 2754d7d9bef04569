/*
 * Base for trigger-zone traps: while a ShadowBrawler's collider stays in the 2D trigger,
 * ActivarTrampa raises AlActivar and spawns the optional VfxTrampa, tinted with the character's
 * color when colorearEfecto is set. Awake caches the Animator and then calls the virtual
 * Reiniciar, so a subclass override already runs during Awake.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class Trampa : MonoBehaviour
{
    [Header("Trampa Base")]
    public VfxBasico VfxTrampa;
    public bool posicionEfectoEnPj;
    public UnityEvent AlActivar;
    public UnityEvent AlReiniciar;

    public bool colorearEfecto = true;
    public bool reactivarAutomatico = true;
    public float tiempoReactivacion = 2;
    public float vfxEscala = 1;

    /// <summary>
    /// The base never sets these; subclasses use them to gate activation and to lock the trap until
    /// it is reset.
    /// </summary>
    protected bool triggered, activable;
    protected Animator anim;

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void Awake()
    {
        anim = GetComponent<Animator>();
        Reiniciar();
    }
    protected virtual void OnEnable()
    {

    }

    /// <summary>
    /// Fires on every physics step while the overlap lasts, so any limit on repeated activation has
    /// to live in the ActivarTrampa overrides.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        ShadowBrawler pj = other.gameObject.GetComponent<ShadowBrawler>();
        if (pj)
        {
            ActivarTrampa(pj);
        }
    }

    protected virtual void ActivarTrampa(ShadowBrawler pj)
    {
        AlActivar.Invoke();
        ActivarVFX(pj);
    }

    protected virtual void ActivarVFX(ShadowBrawler pj)
    {
        if (VfxTrampa)
        {
            Vector3 pos = posicionEfectoEnPj ? pj.Position : transform.position;
            var vfx = colorearEfecto ? Instanciador.Instantiate(VfxTrampa, pos, transform.rotation, Vector3.one * vfxEscala, pj.Color) :
                                       Instanciador.Instantiate(VfxTrampa, pos, transform.rotation, Vector3.one * vfxEscala);

            if (posicionEfectoEnPj)
                vfx.transform.SetParent(pj.transform, true);
        }
    }

    protected virtual void Reiniciar()
    {
        AlReiniciar.Invoke();
    }
}
