/*
 * Simulates a rectangular body of water whose top edge is a row of damped springs. Awake builds a
 * strip mesh of column quads, a trigger collider of the same size and one spring node per column.
 * Each physics step, FixedUpdate advances the nodes, spreads their heights to neighbours and
 * copies them into the mesh's top vertices. Rigidbodies that enter, leave or run through the
 * trigger push the nodes they overlap and start particle and sound splashes through the SplashEmit
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InstantReplay;

public class AguaResponsiva : MonoBehaviour, IInstantReplayKeep {

    [ColorDePaleta]
    public Color color;
    public Material materialAgua;

    [Header("Render")]
    public float ancho = 1;
    public float alto = 1;
    [Range(1, 100)]
    public int segmentosPorUnidad = 12;

    [Header("Resortes")]
    public float limiteVelocidad = 0.015f;
    public float elasticidad = 10;
    public float damping = 15;
    [Range(0, 0.5f)]
    public float velocidadOlas = 0.25f;
    public float reaccionEntrada = 0.025f;
    public float reaccionSalida = 0.025f;
    public float reaccionHorizontal = 0.0001f;
    [Tooltip("Probabilidad de que aparezca una partícula horizontal")]
    [Range(0, 1)]
    public float salpHorizRandom = .25f;
    [Tooltip("Offset de altura de las partículas de correr")]
    public float salpHorizAltura = -.1f;

    [Header("Salpicaduras")]
    [Tooltip("Partículas de salpicado")]
    public ParticleSystem salpica;
    [Tooltip("Partículas de salpicado cuando el objeto se mueve horizontalmente, como un pj corriendo")]

    public ParticleSystem salpicaHorizontal;
    [AudioString]
    public string audioSalpica = "Escenario.Charco";

    Mesh meshAgua;
    WaterNode[] nodosAgua;
    MeshRenderer meshRender;

    /// <summary>
    /// Vertex 2i is the top of column i and moves with node i; vertex 2i+1 is its fixed bottom. The
    /// uvs, colours and triangle indices follow the same layout.
    /// </summary>
    Vector3[] vertices;
    Vector2[] uvs;
    Color[] vertexColor;
    int[] tris;

    float anchoSegmento;

    [Header("Sorting Layer/Order")]
    public int sortingOrder = -5;
    public string sortingLayer = "+1";
    public bool autoUpdate = true;

    Rigidbody2D rigid;
    BoxCollider2D col;

    private void Awake() {
        // Each water recolours and moves its own copies of the particle systems, so the referenced
        // originals are left as they were.
        salpica = Instantiate(salpica);
        salpicaHorizontal = Instantiate(salpicaHorizontal);
        var main = salpica.main;
        main.startColor = color;
        main = salpicaHorizontal.main;
        main.startColor = color;

        // With a zero size or density there is no mesh to build; FixedUpdate repeats this check so
        // it never reads the arrays that are skipped here.
        if (ancho == 0 || alto == 0 || segmentosPorUnidad == 0) {
            Destroy(gameObject);
            return;
        }
        rigid = GetComponent<Rigidbody2D>();
        if (!rigid) {
            rigid = gameObject.AddComponent<Rigidbody2D>();
        }
        // Unity sends trigger messages only when one side has a Rigidbody2D; kinematic keeps the
        // water from falling or being pushed.
        rigid.isKinematic = true;
        anchoSegmento = 1 / (float)segmentosPorUnidad;
        col = gameObject.AddComponent<BoxCollider2D>();
        col.isTrigger = true;
        col.size = new Vector2(ancho, alto);
        // The offset puts the collider's lower-left corner at the transform origin, matching the
        // mesh, which spans x 0..ancho and y 0..alto locally.
        col.offset = new Vector2(ancho * .5f, alto * .5f);

        //Determinar el tamaño del agua y crear los vectores.
        meshAgua = gameObject.AddComponent<MeshFilter>().mesh;
        meshRender = gameObject.AddComponent<MeshRenderer>();
        meshRender.sharedMaterial = materialAgua;
        meshRender.sortingOrder = sortingOrder;
        meshRender.sortingLayerName = sortingLayer;
        // Segment count comes from the world-space width. Unrotated and unscaled, ancho 2 at 12
        // per unit gives 24 segments, which means 25 nodes, 50 vertices and 144 triangle indices.
        int vertexCount = Mathf.RoundToInt(segmentosPorUnidad * Mathf.Abs(transform.position.x - (transform.TransformPoint(transform.right * ancho).x)));
        nodosAgua = new WaterNode[vertexCount + 1];
        vertices = new Vector3[(vertexCount + 1) * 2];
        uvs = new Vector2[(vertexCount + 1) * 2];
        tris = new int[vertexCount * 6];
        vertexColor = new Color[vertices.Length];
        for (int i = 0; i < vertexColor.Length; i++) {
            vertexColor[i] = color;
        }
        for (int i = 0; i < vertexCount + 1; i++) {
            // x runs from 0 to 1 across the strip. Each node starts at its column's top vertex, at
            // height alto.
            float x = (float)i / vertexCount;
            vertices[i * 2 + 1] = Vector2.right * ancho * x;
            vertices[i * 2] = vertices[i * 2 + 1] + alto * Vector3.up;
            uvs[i * 2] = new Vector2(x, 1);
            uvs[i * 2 + 1] = new Vector2(x, 1);
            nodosAgua[i] = new WaterNode(vertices[i * 2], elasticidad, damping, limiteVelocidad, transform, i);
            if (i < vertexCount) {
                int j = 2 * i;
                tris[i * 6] = j;
                tris[i * 6 + 1] = j + 3;
                tris[i * 6 + 2] = j + 1;
                tris[i * 6 + 3] = j;
                tris[i * 6 + 4] = j + 2;
                tris[i * 6 + 5] = j + 3;
            }
        }
        meshAgua.vertices = vertices;
        meshAgua.uv = uvs;
        meshAgua.triangles = tris;
        meshAgua.colors = vertexColor;
    }

    void FixedUpdate() {
        if (ancho == 0 || alto == 0 || segmentosPorUnidad == 0) {
            return;
        }
        if (autoUpdate) {
            AutoUpdateAgua();
        }

        for (int i = 0; i < nodosAgua.Length; i++) {
            vertices[i * 2] = nodosAgua[i].Posicion;
        }
        meshAgua.vertices = vertices;
    }

    /// <summary>
    /// Advances every spring, then runs 8 passes in which each node pulls both neighbours by
    /// velocidadOlas times the height difference. With 0.25, node 5 at 0.1 and node 4 at 0, node 4
    /// gains 0.025 × deltaTime in both velocity and position per pass. Called from FixedUpdate, so
    /// Time.deltaTime is the fixed step.
    /// </summary>
    private void AutoUpdateAgua() {
        for (int i = 0; i < nodosAgua.Length; i++) {
            nodosAgua[i].Update();
        }

        float[] leftDeltas = new float[nodosAgua.Length];
        float[] rightDeltas = new float[nodosAgua.Length];
        // do some passes where water affects neighbours
        for (int j = 0; j < 8; j++) {
            for (int i = 0; i < nodosAgua.Length; i++) {
                if (i > 0) {
                    leftDeltas[i] = velocidadOlas * (nodosAgua[i].pos - nodosAgua[i - 1].pos);
                    nodosAgua[i - 1].vel += leftDeltas[i] * Time.deltaTime;
                }
                if (i < nodosAgua.Length - 1) {
                    rightDeltas[i] = velocidadOlas * (nodosAgua[i].pos - nodosAgua[i + 1].pos);
                    nodosAgua[i + 1].vel += rightDeltas[i] * Time.deltaTime;

                }
            }
            // now apply vertical changes
            for (int i = 0; i < nodosAgua.Length; i++) {
                // Positions change only after all deltas of the pass are known, so every delta in
                // a pass is measured against the same heights.
                if (i > 0)
                    nodosAgua[i - 1].pos += leftDeltas[i] * Time.deltaTime;
                if (i < nodosAgua.Length - 1)
                    nodosAgua[i + 1].pos += rightDeltas[i] * Time.deltaTime;
            }
        }
    }

    // can be used to activate splash
    public void Salpicar(int index, float speed) {
        // Out-of-range indices are ignored. The value replaces the node's velocity, in height
        // units per physics step.
        if (index >= 0 && index < nodosAgua.Length)
            nodosAgua[index].vel = speed;
    }

    //When something enters the water, it gets information about its velocity in terms of impact force (usually gravity pull)
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.attachedRigidbody) {
            // A body falling at -10 with reaccionEntrada 0.025 gives -0.25. The next node Update
            // moves pos by that full amount before it clamps vel to limiteVelocidad.
            float speed = collision.attachedRigidbody.velocity.y * reaccionEntrada;
            for (int i = 0; i < nodosAgua.Length; i++) {
                // Selects the nodes whose world x lies within one segment width of the collider's
                // horizontal bounds. Each selected node gets its own splash and sound.
                if (nodosAgua[i].PosWorld.x + anchoSegmento > collision.bounds.min.x &&
                    nodosAgua[i].PosWorld.x - anchoSegmento < collision.bounds.max.x) {
                    nodosAgua[i].vel = speed;
                    StartCoroutine(SplashEmit(3, 0.05f, nodosAgua[i].PosWorld, salpica));
                }
            }
        }
    }

    //When something exits the water, it gets information about its velocity in terms of impact force (usually gravity pull)
    void OnTriggerExit2D(Collider2D collision) {
        if (collision.attachedRigidbody) {
            float speed = collision.attachedRigidbody.velocity.y * reaccionSalida;
            for (int i = 0; i < nodosAgua.Length; i++) {
                if (nodosAgua[i].PosWorld.x + anchoSegmento > collision.bounds.min.x &&
                    nodosAgua[i].PosWorld.x - anchoSegmento < collision.bounds.max.x) {
                    nodosAgua[i].vel = speed;
                    StartCoroutine(SplashEmit(3, 0.02f, nodosAgua[i].PosWorld, salpica));
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision) {
        if (collision.attachedRigidbody && Mathf.Abs(collision.attachedRigidbody.velocity.x) > 0.1f) {
            // The push grows with horizontal speed and shrinks with the body's distance from the
            // top edge, with the distance floored at 0.1. vx 5, reaccionHorizontal 0.0001 and
            // distance 0.5 add 0.001 per node per step; at 0.1 or closer the push is 0.005.
            float speed = Mathf.Abs(collision.attachedRigidbody.velocity.x) * reaccionHorizontal /
                Mathf.Max(0.1f, Mathf.Abs(collision.transform.position.y - (transform.position.y + alto)));
            for (int i = 0; i < nodosAgua.Length; i++) {
                if (nodosAgua[i].PosWorld.x + anchoSegmento > collision.bounds.min.x &&
                    nodosAgua[i].PosWorld.x - anchoSegmento < collision.bounds.max.x) {
                    nodosAgua[i].vel += speed;
                    if (Random.value < salpHorizRandom) {
                        Vector2 pos = collision.transform.position;
                        pos.y = Mathf.Min(pos.y, nodosAgua[i].PosWorld.y);
                        pos.y += salpHorizAltura;
                        StartCoroutine(SplashEmit(1, 0.02f, pos, salpicaHorizontal));
                    }
                }
            }
        }
    }

    //It's a coroutine for playing a loop of particlesplash, this abstraction avoids repetition of code
    IEnumerator SplashEmit(int count, float interval, Vector3 position, ParticleSystem emitter) {
        if (!string.IsNullOrEmpty(audioSalpica)) {
            AudioPool.Play(audioSalpica, position);
        }
        for (int i = 0; i < count; i++) {
            emitter.transform.position = position;
            emitter.Emit(1);
            yield return new WaitForSeconds(interval);
        }
    }

}

/// <summary>
/// One surface spring. pos is the height offset from orPos, the rest point in the parent's local
/// space, and vel is the change in pos per Update call.
/// </summary>
public class WaterNode {
    public float pos;
    public float vel;
    Vector2 orPos;
    public Transform transform;
    public Transform parent;
    float maxSpeed;
    float k = 1.5f;
    float damp = .75f;

    public WaterNode(Vector2 _pos, float _k, float _damp, float _maxSpeed, Transform _parent, int _index = -1) {
        orPos = _pos;
        k = _k;
        damp = _damp;
        maxSpeed = _maxSpeed;
        transform = new GameObject("Water Node" + (_index >= 0 ? _index.ToString() : "")).transform;
        parent = _parent;
        transform.parent = parent;
        transform.localScale = Vector3.one;
        transform.position = PosWorld;
    }
    public void Update() {
        // Explicit step in which vel is displacement per call. With k 10, damp 15, deltaTime 0.02,
        // pos 0.05 and vel 0: acc is -0.01, pos stays 0.05 and vel becomes -0.01, inside the
        // ±0.015 clamp, so the next call lowers pos to 0.04.
        float acc = -(k * Time.deltaTime * pos + vel * damp * Time.deltaTime);
        pos += vel;
        vel += acc;
        vel = Mathf.Clamp(vel, -maxSpeed, maxSpeed);
        transform.localPosition = LocalPosition;
    }

    public Vector3 PosWorld {
        get {
            return transform.position;
        }
    }

    public Vector2 Posicion {
        get {
            return transform.localPosition;
        }
    }
    public Vector2 LocalPosition {
        get {
            return orPos + Vector2.up * pos;
        }
    }
}
