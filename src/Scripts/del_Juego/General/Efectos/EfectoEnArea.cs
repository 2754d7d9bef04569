/*
 * Applies stun, paint and push effects to every PersonajeGenerico overlapping this object's
 * Collider2D under contactFilter, skipping anyone on the creador's team. It runs on enable when
 * activarEnEnable is set. The push runs as a coroutine hosted on the target, so it keeps going
 * after this object destroys itself, which it does right after applying effects when
 * destruirAlActivar is set.
 */
using System.Collections;
using UnityEngine;

public class EfectoEnArea : MonoBehaviour
{
    public bool activarEnEnable = true;
    public bool destruirAlActivar = true;
    public bool stun;
    public float tiempoStun;
    public bool pintar;
    public float tiempoPintar;
    public bool empujar;
    public float tiempoEmpuje;
    public float velocidadEmpuje;
    public TipoEmpuje tipoEmpuje;
    public ContactFilter2D contactFilter;
    [System.NonSerialized]
    public PersonajeGenerico creador;

    public enum TipoEmpuje
    {
        Direccional,
        Radial,
    }

    Collider2D m_col;
    Collider2D Col { get { if (m_col == null) m_col = GetComponent<Collider2D>(); return m_col; } }

    /// <summary>
    /// Reused overlap buffer; OverlapCollider fills at most 30 entries, so further overlaps are
    /// ignored.
    /// </summary>
    Collider2D[] hits = new Collider2D[30];

    void OnEnable()
    {
        if (activarEnEnable)
            Activar();
    }
    void Activar()
    {
        int hitsCont = 0;
        // Without a Collider2D nothing is hit, but the object is still destroyed below if
        // configured.
        if (Col)
            hitsCont = Col.OverlapCollider(contactFilter, hits);

        for (int i = 0; i < hitsCont; i++)
            Aplicar(hits[i]);

        if (destruirAlActivar)
            Destroy(gameObject);
    }

    void Aplicar(Collider2D col)
    {
        var pg = col.GetComponent<PersonajeGenerico>();

        // Non-characters and allies of creador are skipped before any effect is applied.
        if (!pg || Jugador.MismoEquipo(creador, pg)) return;

        if (stun && tiempoStun > 0f)
            pg.Aturdir(tiempoStun);

        if (pintar && tiempoPintar > 0f)
        {
            var sb = pg.ShadowBrawler;
            if (sb)
                sb.visibleColoreado += new MivoroEstado(tiempoPintar);
        }

        if (empujar && tiempoEmpuje > 0f)
        {
            Vector2 dir = Vector2.zero;
            switch (tipoEmpuje)
            {
                case TipoEmpuje.Direccional:
                    dir = transform.right;
                    break;
                case TipoEmpuje.Radial:
                    // Radial pushes along PointTo from this object's position to the target's
                    // position; Direccional uses this object's facing.
                    dir = transform.position.PointTo(pg.Position);
                    break;
                default:
                    break;
            }

            // Hosted on pg because a coroutine stops when its host MonoBehaviour is destroyed, and
            // this object may be destroyed immediately after.
            pg.StartCoroutine(Empujar(pg, dir));
        }
    }

    IEnumerator Empujar(PersonajeGenerico receptor, Vector2 dir)
    {
        var estadoEmpuje = new MivoroEstado("Empuje de Efecto en Area");

        var sb = receptor.ShadowBrawler;
        if (sb)
            sb.movimientoDesactivado += estadoEmpuje;

        // Velocity is overwritten every frame for tiempoEmpuje seconds; a zero dir normalizes to
        // zero, so the target is held still.
        float t = tiempoEmpuje;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            if (sb)
                sb.Velocidad = dir.normalized * velocidadEmpuje;
            yield return null;
        }

        estadoEmpuje.Interrumpido = true;
    }
}
