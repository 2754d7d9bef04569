/*
 * Each LateUpdate casts cantidadRayos + 1 rays across a fan of +/- Angulo around transform.right.
 * Every ray is stopped at the first collider in layer, or else at Radio. The hit points become a
 * triangle-fan mesh in local space, drawn in one color.
 */
using UnityEngine;

// Luz o cono de vision 2D: un abanico de rayos desde el objeto hacia su transform.right,
// cortado por los obstaculos de Layer, dibujado como malla.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Luz2D : MonoBehaviour
{
    public float Angulo = 45f; // media apertura, en grados
    public float Radio = 5f;
    /// <summary>
    /// The fan has cantidadRayos segments and one more ray than that. It must be at least 1,
    /// because the spacing divides by it.
    /// </summary>
    public int cantidadRayos = 24;
    [SerializeField] private LayerMask layer;
    public Color color = Color.white;
    public int sortingOrder;

    private Vector2[] circulo; // direcciones locales de los rayos, para Angulo
    private float anguloCirculo;
    private Mesh mesh;
    private MeshRenderer meshRenderer;
    /// <summary>
    /// One slot, so each ray reads at most one hit without allocating a new array.
    /// </summary>
    private readonly RaycastHit2D[] hit = new RaycastHit2D[1];

    public LayerMask Layer { set { layer = value; } }

    public ContactFilter2D filtro
    {
        get { return new ContactFilter2D { useLayerMask = true, layerMask = layer }; }
    }

    void Awake()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        meshRenderer = GetComponent<MeshRenderer>();
        RecrearCirculosVertice();
    }

    void OnEnable()
    {
        meshRenderer.enabled = true;
    }

    void OnDisable()
    {
        if (meshRenderer)
            meshRenderer.enabled = false;
    }

    public void RecrearCirculosVertice()
    {
        // LateUpdate compares against this to rebuild when Angulo changes. A change to
        // cantidadRayos alone needs an explicit call.
        anguloCirculo = Angulo;
        circulo = new Vector2[cantidadRayos + 1];
        for (int i = 0; i <= cantidadRayos; i++)
            circulo[i] = Mivoro.Vector2DesdeAngulo(Mathf.Lerp(-Angulo, Angulo, (float)i / cantidadRayos));
    }

    void LateUpdate()
    {
        if (anguloCirculo != Angulo)
            RecrearCirculosVertice();

        // Vertex 0 stays at the local origin as the fan's hub. Ray i ends at vertex i + 1.
        var vertices = new Vector3[circulo.Length + 1];
        var colores = new Color[vertices.Length];
        // One triangle for each pair of neighbouring rays.
        var triangulos = new int[(circulo.Length - 1) * 3];
        var filtroActual = filtro;
        colores[0] = color;
        for (int i = 0; i < circulo.Length; i++)
        {
            Vector2 dir = transform.rotation * circulo[i];
            // The distance to the hit, or the full Radio when nothing is hit.
            float dist = Physics2D.Raycast(transform.position, dir, filtroActual, hit, Radio) > 0 ? hit[0].distance : Radio;
            // The world hit point is brought back into local space, because mesh vertices are
            // local to this transform.
            vertices[i + 1] = transform.InverseTransformPoint(transform.position + (Vector3)dir * dist);
            colores[i + 1] = color;
            if (i > 0)
            {
                triangulos[(i - 1) * 3] = 0;
                // Each triangle is wound hub, next ray, previous ray.
                triangulos[(i - 1) * 3 + 1] = i + 1;
                triangulos[(i - 1) * 3 + 2] = i;
            }
        }
        // Emptying the triangles first keeps old indices from pointing past a shorter vertex array
        // when the ray count shrinks.
        mesh.triangles = new int[0];
        mesh.vertices = vertices;
        mesh.colors = colores;
        mesh.triangles = triangulos;
        meshRenderer.sortingOrder = sortingOrder;
    }
}
