/*
 * A ground pickup that holds one weapon or one power-up and gives it to a ShadowBrawler who grabs
 * it. When enabled while empty, it fills itself at random, from its own id list or from the
 * configured available list. Revolear hides the pickup's grab cues and launches a separate thrown
 * copy; when that copy raises AlAterrizar, Aterrizar moves the pickup to the landing point and
 * makes it grabbable again. Agarrar picks the weapon or power-up path. A weapon swap can reuse
 * this pickup to throw out the replaced weapon; other successful grabs destroy it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    /// <summary>
    /// True only while no throw is in progress and the component is enabled.
    /// </summary>
    public bool Agarrable { get { return agarrable && enabled; } }
    public ContactFilter2D solidos;
    public VfxBasico vfxAgarraItem;
    public GameObject indicadorAgarrable;
    public Image icono;
    public SpriteRenderer iconoSR;
    /// <summary>
    /// Reads the UI Image first, then the SpriteRenderer, else null; setting writes to each of the
    /// two that is assigned.
    /// </summary>
    public Sprite Icono { get { if (icono) return icono.sprite; if (iconoSR) return iconoSR.sprite; return null; } set { if (icono) icono.sprite = value; if (iconoSR) iconoSR.sprite = value; } }
    [AnimatorVariable]
    public string bAnimator = "activo";

    public enum Clase
    {
        Arma, PowerUp
    }

    public bool agarraOnTouch;
    [SerializeField, HideInInspector]
    Clase clase;
    [SerializeField, StringOrIntAsColectable]
    string[] armasRandom;
    [SerializeField, StringOrIntAsColectable(true)]
    string[] powerUpRandom;
    bool agarrable = true;

    Text texto;
    CircleCollider2D collider;

    Animator animator;
    Animator Animator { get { if (animator == null) animator = GetComponent<Animator>(); return animator; } }

    PowerUp powerUp;
    public PowerUp PowerUp
    {
        get { return powerUp; }
        set
        {
            // A non-null value also sets the label and icon and is re-parented under this pickup,
            // keeping its local transform; null only clears the field.
            if (value != null)
            {
                if (texto)
                    texto.text = value.Nombre;
                Icono = value.icono;
                value.transform.SetParent(transform, false);
            }
            powerUp = value;
        }
    }


    Arma arma;
    public Arma Arma
    {
        get { return arma; }
        set
        {
            if (value != null)
            {
                if (texto)
                    texto.text = value.Nombre;
                Icono = value.icono;
                value.transform.SetParent(transform, false);
            }
            arma = value;
        }
    }

    public ItemRevoleado itemRevoleado;
    ColorItem efectoItem;

    void Awake()
    {

        texto = GetComponentInChildren<Text>();
        collider = GetComponent<CircleCollider2D>();
        efectoItem = GetComponentInChildren<ColorItem>();
        // GetComponentInChildren also searches this object itself, so a ColorItem found on the
        // root is dropped and only one on a child is kept.
        if (efectoItem == GetComponent<ColorItem>()) efectoItem = null;

        if (itemRevoleado)
        {
            // The assigned reference is replaced by a per-pickup instance, kept hidden until a
            // throw, whose landing calls Aterrizar.
            itemRevoleado = Instantiate(itemRevoleado);
            itemRevoleado.gameObject.SetActive(false);
            itemRevoleado.AlAterrizar.AddListener(Aterrizar);
        }
    }
    void OnDestroy()
    {
        if (itemRevoleado)
        {
            // Unsubscribing keeps a later landing of the thrown copy from calling into this
            // destroyed pickup.
            itemRevoleado.AlAterrizar.RemoveListener(Aterrizar);
        }
    }

    void OnEnable()
    {
        // A pickup that already holds something keeps it instead of drawing at random.
        if (Arma != null || PowerUp != null) return;

        if (clase == Clase.Arma)
        {
            if (armasRandom == null || armasRandom.Length == 0)
            {
                var armasDisp = ConfiguracionShadowBrawlers.ListaArmaDisponibles;

                if (armasDisp.Count > 0)
                {
                    // Random.Range on ints excludes the maximum, so with Count 3 the index is 0, 1
                    // or 2.
                    Arma = Instantiate(armasDisp[UnityEngine.Random.Range(0, armasDisp.Count)]);
                    Arma.enabled = false;
                }
            }
            else
            {
                string id = armasRandom[UnityEngine.Random.Range(0, armasRandom.Length)];
                // An unknown id returns early, leaving the pickup empty, not destroyed and with
                // its animator flag unchanged.
                if (!ConfiguracionShadowBrawlers.DiccionarioArmas.ContainsKey(id))
                    return;
                Arma = Instantiate(ConfiguracionShadowBrawlers.DiccionarioArmas[id]) as Arma;
                Arma.enabled = false;
            }

            // Nothing could be drawn, so the empty pickup removes itself.
            if (Arma == null)
                Destroy(gameObject);
            else
                name = "Item(" + Arma.Id + ")";
        }
        else
        {
            if (powerUpRandom == null || powerUpRandom.Length == 0)
            {
                var powerUpsDisp = ConfiguracionShadowBrawlers.ListaPowerUpsDisponibles;

                if (powerUpsDisp.Count > 0)
                {
                    PowerUp = Instantiate(powerUpsDisp[UnityEngine.Random.Range(0, powerUpsDisp.Count)]);
                }
            }
            else
                PowerUp = Instantiate(ConfiguracionShadowBrawlers.DiccionarioPowerUps[
                    powerUpRandom[UnityEngine.Random.Range(0, powerUpRandom.Length)]]) as PowerUp;

            if (PowerUp == null)
                Destroy(gameObject);
            else
                name = "Item(" + PowerUp.Id + ")";
        }

        if (Agarrable && Animator)
            Animator.SetBool(bAnimator, true);
    }

    void OnDisable()
    {
        // Only the weapon object is destroyed here, so clearing Arma first keeps a weapon that was
        // handed over alive.
        if (Arma)
            Destroy(Arma.gameObject);
        if (Animator)
            Animator.SetBool(bAnimator, false);
    }

    public static void Generar(Vector3 pos, Arma arma, bool miraderecha)
    {
        // Spawns from the ItemArma prefab at pos, then throws the given weapon from it in the
        // facing direction.
        var i = Instantiate(ConfiguracionShadowBrawlers.ItemArma, pos, Quaternion.identity);
        i.armasRandom = null;
        i.Revolear(arma, miraderecha);
    }

    public void Revolear(Arma arma, bool miraderecha)
    {
        Arma = arma;
        // Re-enabling lets Agarrable become true again once the throw lands.
        enabled = true;
        if (Arma != null)
            Arma.enabled = false;
        // Without a thrown copy the pickup just holds the weapon in place and its grab state is
        // not changed.
        if (itemRevoleado)
        {

            itemRevoleado.transform.position = transform.position;
            itemRevoleado.gameObject.SetActive(true);
            itemRevoleado.Revolear(miraderecha);

            revoleando = true;

            agarrable = false;
            if (efectoItem)
                efectoItem.Visible = false;
            if (indicadorAgarrable)
                indicadorAgarrable.SetActive(false);
            if (Animator)
                Animator.SetBool(bAnimator, false);
        }
    }

    bool revoleando;
    void Aterrizar(Vector3 pos)
    {
        // A landing that arrives with no throw in progress is ignored.
        if (!revoleando) return;

        transform.position = pos;
        if (efectoItem)
            efectoItem.Visible = true;
        if (indicadorAgarrable)
            indicadorAgarrable.SetActive(true);
        agarrable = true;
        revoleando = false;
        itemRevoleado.gameObject.SetActive(false);
        if (Agarrable && Animator)
            Animator.SetBool(bAnimator, true);
    }

    public void Agarrar(ShadowBrawler sb)
    {
        if (Arma)
            AgarrarArma(sb);
        else if (PowerUp)
            AgararPowerUp(sb);
    }

    public void AgararPowerUp(ShadowBrawler sb)
    {
        // A non-stackable power-up is refused while the brawler already has one with the same Id;
        // the pickup stays.
        if (!PowerUp.acumulable && sb.powerUps.Exists(x => x.Id == PowerUp.Id))
            return;

        PowerUp.Agarrar(sb);
        powerUp.Equipar(sb);

        if (vfxAgarraItem)
        {
            var vfxInst = Instantiate(vfxAgarraItem, sb.transform);
            vfxInst.Sprite = Icono;
            vfxInst.Color = sb.Color;
        }

        Destroy(gameObject);
    }

    public void AgarrarArma(ShadowBrawler sb)
    {
        var armaActual = sb.Arma;
        // A different Id, or an unarmed brawler compared against the empty string, means a swap;
        // the same Id means a reload attempt.
        if (!Arma.Id.Equals(sb.Arma ? sb.Arma.Id : string.Empty))
        {
            sb.Equipar(Arma, false);

            if (vfxAgarraItem)
            {
                var vfxInst = Instantiate(vfxAgarraItem, sb.transform);
                vfxInst.Sprite = Icono;
                vfxInst.Color = sb.Color;
            }
            armasRandom = null;
            // A replaced weapon that persists is thrown from the brawler's position by this same
            // pickup instead of destroying it.
            if (armaActual && armaActual.persisteAlReemplazar)
            {
                transform.position = sb.Position;
                Revolear(armaActual, sb.MiraDerecha);
            }
            else
            {
                // Cleared before Destroy so OnDisable does not destroy the weapon the brawler now
                // carries.
                Arma = null;
                Destroy(gameObject);
            }
        }
        else if (sb.Arma && sb.Arma.Recargar(Arma))
        {
            if (vfxAgarraItem)
            {
                var vfxInst = Instantiate(vfxAgarraItem, sb.transform);
                vfxInst.Sprite = Icono;
                vfxInst.Color = sb.Color;
            }
            // After a successful reload the pickup is destroyed, and OnDisable destroys its weapon
            // copy with it; if Recargar returns false the pickup stays.
            Destroy(gameObject);
        }
    }
}
