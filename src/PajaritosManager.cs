/*
 * Spawns cantidad birds in Awake, each on a random perch point found by raycasting onto one of the
 * perchas colliders, and passes itself and the perch to each bird. Start plays an optional audio
 * cue, then every frame runs CheckOverlap on chequeosPorFrame birds in turn. Birds call
 * PuntoDisponibleRandom again whenever they return. A Percha stores its point in the collider's
 * local space, so it follows a collider that moves or rotates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PajaritosManager : MonoBehaviour
{
    [System.Serializable]
    public class Percha
    {
        private Vector3 pos;
        private Collider2D col;

        public Percha()
        {
            Pos = Vector3.zero;
            Col = null;
        }

        public Percha(Vector3 _pos, Collider2D _col)
        {
            Col = _col;
            // Stored in local space so posMundo follows the collider.
            Pos = Col.transform.InverseTransformPoint(_pos);
        }

        public Vector3 posMundo
		{
			get
			{
                // A Percha with no collider, made by the default constructor or left by a
                // destroyed one, resolves to the world origin.
                if (!Col)
                {
                    return Vector3.zero;
                }
                return Col.transform.TransformPoint(Pos);
			}
		}

        public Collider2D Col
		{
			get
			{
                return col;
			}
			private set
			{
				col = value;
			}
		}

        public Vector3 Pos
		{
			get
			{
                return pos;
			}
			private set
			{
				pos = value;
			}
		}
    }

    public Collider2D[] perchas;
    public Pajarito prefab;

    public int cantidad;
    public float anguloAceptable = 45;
    public LayerMask raycastLayers;
    List<Pajarito> pajaritos;
    public bool enTecho;
    public int chequeosPorFrame = 10;
    private Collider2D[] overlaps = new Collider2D[2];
    private RaycastHit2D[] hits = new RaycastHit2D[2];
    public float distanciaRaycast = 0.2f;
    /// <summary>
    /// Written by PuntoDisponible and read right after by PuntoDisponibleRandom, so the two calls
    /// must stay paired.
    /// </summary>
    Vector3 puntoPercha;
	[AudioString]
	public string audioAlStart = "Escenario.Pajaritos";

    void Awake()
    {
        // With no perches, pajaritos stays null and Start skips the scanning loop.
        if (perchas.Length == 0) return;
        pajaritos = new List<Pajarito>();
        for (int i = 0; i < cantidad; i++)
        {
            Percha pj = PuntoDisponibleRandom();
            Pajarito p = Instantiate(prefab, pj.posMundo, Quaternion.identity);
            p.manager = this;
            p.HaciaPercha = pj;
            pajaritos.Add(p);

        }
    }

    IEnumerator Start()
    {
		if (!string.IsNullOrEmpty(audioAlStart))
		{
			AudioPool.Play(audioAlStart);
		}
		int n = 0;
        if (pajaritos == null) yield break;
        // Clamped once, for example 10 checks with 4 birds becomes 4, so no bird is checked twice
        // in a frame.
        chequeosPorFrame = Mathf.Min(chequeosPorFrame, pajaritos.Count);
        while (pajaritos != null && pajaritos.Count > 0)
        {
            for (int j = 0; j < chequeosPorFrame; j++)
            {
                // n wraps around the list, so 4 birds are visited 0, 1, 2, 3, 0, and so on across
                // frames.
                n %= pajaritos.Count;
                pajaritos[n].CheckOverlap();
                n++;
            }
            yield return null;
        }
    }

    public Percha PuntoDisponibleRandom()
    {
        puntoPercha = Vector3.zero;
        if (perchas.Length == 0)
        {
            Debug.Log("NO HAY PERCHAS");
            return new Percha();
        }
        Collider2D r = null;
        // Tries up to 100 random colliders, then falls back to an empty Percha.
        for (int i = 0; i < 100; i++)
        {
            int iCol = Random.Range(0, perchas.Length);
            r = PuntoDisponible(perchas[iCol]);
            if (r)
            {
                return new Percha(puntoPercha, r);
            }
        }
        Debug.Log("EL CHEQUEO SE PASO DE CICLOS");
        return new Percha();
    }

    /// <summary>
    /// Casts a vertical ray at a random x across the collider's bounds. It goes down from just
    /// above the top or, when enTecho, up from just below the bottom, over the full height plus
    /// distanciaRaycast. It accepts the first hit with distance above 0 whose normal is within
    /// anguloAceptable of up (down for ceilings). The returned collider may differ from col.
    /// </summary>
    public Collider2D PuntoDisponible(Collider2D col)
    {
        if (!col)
        {
            return null;
        }
        Bounds b = col.bounds;
        Vector2 ini;
        if (enTecho)
        {
            ini = b.min;
            ini.x = Random.Range(ini.x, b.max.x);
            ini.y -= distanciaRaycast;
            hits = Physics2D.RaycastAll(ini, Vector2.up, Mathf.Abs(b.max.y - b.min.y) + distanciaRaycast, raycastLayers.value);
        }
        else
        {
            ini = b.max;
            ini.x = Random.Range(b.min.x, ini.x);
            ini.y += distanciaRaycast;

            hits = Physics2D.RaycastAll(ini, Vector2.down, Mathf.Abs(b.max.y - b.min.y) + distanciaRaycast, raycastLayers.value);

        }
        foreach (RaycastHit2D h in hits)
        {
            if (h.distance > 0f)
            {
                if (Vector2.Angle(h.normal, enTecho ? Vector2.down : Vector2.up) <= anguloAceptable)
                {
                    puntoPercha = h.point;

                    return h.collider;
                }
            }
        }
        return null;
    }
}
