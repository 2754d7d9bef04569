/*
 * Base class for pickups that a ShadowBrawler grabs to gain temporary or permanent abilities.
 * OnEnable and OnDisable keep a static count of pickups still available, and the agregado flag
 * makes each instance count at most once. Agarrar starts the private Equipar coroutine, which
 * swaps in the movilidad and proteccion abilities, optionally waits duracion seconds to restore
 * the originals, and then destroys the object. OnDestroy asks the recorded shadowBrawler to drop
 * this power-up. TengoEstoIniter adds an indicator vfx that is recoloured every frame while the
 * holder and the power-up both exist.
 */
using System.Collections;
using UnityEngine;

public class PowerUp : Colectable
{
    public float duracion;
    public bool colorearTengoEsto = true;
    public int usos;

    public int partidasDesbloqueo = 5;

    /// <summary>
    /// Shared by every PowerUp instance: the number of pickups that are enabled and not yet
    /// equipped. It is changed only where agregado flips, which keeps increments and decrements
    /// paired.
    /// </summary>
    private static int agarrables = 0;
    public static int Agarrables
    {
        get => agarrables;
        private set => agarrables = value;
    }
    /// <summary>
    /// True while this instance is included in Agarrables, so repeated OnEnable or OnDisable calls
    /// do not move the count twice.
    /// </summary>
    private bool agregado = false;

    public HabilidadMovilidad movilidad;
    public HabilidadProteccion proteccion;

    public VfxBasico vfxTengoEstoPrefab;
    protected VfxBasico vfxTengoEsto;

    private void OnEnable()
    {
        if (!agregado)
        {
            agregado = true;
            Agarrables++;
        }
    }

    private void OnDisable()
    {
        if (agregado)
        {
            agregado = false;
            Agarrables--;
        }
    }

    /// <summary>
    /// A second grab is ignored once the component is disabled. Disabling after StartCoroutine
    /// still lets the coroutine run, because disabling a MonoBehaviour does not stop its
    /// coroutines, and it fires OnDisable, which removes the pickup from Agarrables.
    /// </summary>
    public virtual void Agarrar(ShadowBrawler sb)
    {
        if (!enabled)
        {
            return;
        }
        StartCoroutine(Equipar(sb, duracion, movilidad, proteccion));
        enabled = false;
    }

    public bool acumulable = false;

    [Tooltip("En segundos")]
    public float tiempoDesbloqueo;

    /// <summary>
    /// Removes this pickup from the available count, records the holder in shadowBrawler so
    /// OnDestroy can notify it, and registers this power-up with the brawler. A null sb leaves
    /// shadowBrawler null.
    /// </summary>
    public virtual void Equipar(ShadowBrawler sb)
    {
        if (agregado)
        {
            agregado = false;
            Agarrables--;
        }

        shadowBrawler = sb;
        if (shadowBrawler)
        {
            shadowBrawler.Equipar(this);
        }
    }

    protected ShadowBrawler shadowBrawler;

    /// <summary>
    /// Runs each frame until the brawler, this power-up or the vfx is destroyed. The vfx uses the
    /// brawler's colour only when the brawler is visibly coloured and colorearTengoEsto is set;
    /// otherwise it uses Luz or Oscuridad according to Blanco.
    /// </summary>
    IEnumerator TengoEstoCorut(ShadowBrawler sb, PowerUp powup, VfxBasico vfx)
    {
        while (sb && this && vfx)
        {
            if (sb.visibleColoreado && colorearTengoEsto)
            {
                vfx.Color = sb.Color;
            }
            else
            {
                vfx.Color = sb.Blanco ? PaletasDeColores.Luz : PaletasDeColores.Oscuridad;
            }
            yield return null;
        }
        vfx.enabled = false;
    }

    protected void TengoEstoIniter(ShadowBrawler sb)
    {
        if (vfxTengoEstoPrefab)
        {
            vfxTengoEsto = Instanciador.Instantiate(vfxTengoEstoPrefab, sb.transform, sb.Blanco ? PaletasDeColores.Luz : PaletasDeColores.Oscuridad);
            // The coroutine is started on the vfx rather than on this component, so disabling this
            // power-up in Agarrar does not stop it.
            vfxTengoEsto.StartCoroutine(TengoEstoCorut(sb, this, vfxTengoEsto));
        }
    }

    private IEnumerator Equipar(ShadowBrawler sb, float duracion, HabilidadMovilidad movilidad, HabilidadProteccion proteccion)
    {
        // Parenting to the brawler lets the original abilities parked under this object travel
        // with the holder.
        transform.parent = sb.transform;
        TengoEstoIniter(sb);

        var pjPrefab = (sb.Jugador && sb.Jugador.PersonajePrefab) ? sb.Jugador.PersonajePrefab : null;
        var movOrig = sb.HabilidadMovilidad;
        HabilidadProteccion protOrig = sb.HabilidadDefensiva;

        // When the brawler has a player prefab, the current ability object is destroyed and the
        // prefab's initial ability becomes the one to restore. Otherwise the current ability is
        // deactivated and parked under this object for later reuse.
        if (movilidad)
        {
            sb.Equipar(movilidad);
            if (pjPrefab)
            {
                Destroy(movOrig.gameObject);
                movOrig = pjPrefab.habilidadMovilidadInicial;
            }
            else
            {
                movOrig.gameObject.SetActive(false);
                movOrig.transform.parent = transform;
            }

        }
        if (proteccion)
        {
            sb.Equipar(proteccion);
            if (pjPrefab)
            {
                Destroy(protOrig.gameObject);
                protOrig = pjPrefab.habilidadDefensivaInicial;
            }
            else
            {
                protOrig.gameObject.SetActive(false);
                protOrig.transform.parent = transform;
            }
        }

        // When duracion is 0 or less, the swap is permanent and the object is destroyed at once,
        // together with any original ability parked under it.
        if (duracion > 0)
        {
            yield return new WaitForSeconds(duracion);
            // If the brawler was destroyed during the wait, restoring is skipped and only the
            // power-up is destroyed.
            if (sb)
            {
                if (movilidad)
                {
                    if (sb.HabilidadMovilidad)
                    {
                        // The temporary ability is moved under this object before the original is
                        // re-equipped, so the Destroy at the end also removes it.
                        sb.HabilidadMovilidad.transform.parent = transform;
                    }
                    sb.Equipar(movOrig);
                }
                if (proteccion)
                {
                    if (sb.HabilidadDefensiva)
                    {
                        sb.HabilidadDefensiva.transform.parent = transform;
                    }
                    sb.Equipar(protOrig);
                }
            }
        }
        Destroy(gameObject);
    }
    private void OnDestroy()
    {
        if (shadowBrawler)
        {
            shadowBrawler.QuitarPowerup(this);
        }
    }
}
