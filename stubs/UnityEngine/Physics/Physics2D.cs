// Stand-in for Unity's Physics2D: ray, line, box and circle casts and overlaps over the axis-aligned shapes
// of the enabled colliders of active objects (layer masks, ContactFilter2D, trigger setting), the ignore
// lists, and Step, which the engine loop calls each fixed step: it moves the bodies (held by their slider
// joints), pushes dynamic bodies out of solid colliders (taking away the velocity into them) and sends
// OnCollision*2D / OnTrigger*2D.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics2D
    {
        internal const int TodasLasCapas = ~0;
        internal const int CapasPorDefecto = ~(1 << 2);   // all but "Ignore Raycast"
        internal const float DistanciaContacto = 0.01f;

        private static Vector2 gravedad = new Vector2(0f, -9.81f);
        private static readonly int[] mascarasCapas = NuevasMascaras();
        private static readonly HashSet<long> paresIgnorados = new HashSet<long>();
        private static Dictionary<long, Par> paresPrevios = new Dictionary<long, Par>();

        public static Vector2 gravity { get { return gravedad; } set { gravedad = value; } }
        public static bool queriesHitTriggers { get; set; } = true;

        static int[] NuevasMascaras()
        {
            int[] m = new int[32];
            for (int i = 0; i < 32; i++) m[i] = TodasLasCapas;
            return m;
        }

        // ---- ignore lists ----

        static long Clave(Collider2D a, Collider2D b)
        {
            int x = System.Math.Min(a.serie, b.serie), y = System.Math.Max(a.serie, b.serie);
            return ((long)x << 32) | (uint)y;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore) paresIgnorados.Add(Clave(collider1, collider2));
            else paresIgnorados.Remove(Clave(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                mascarasCapas[layer1] &= ~(1 << layer2);
                mascarasCapas[layer2] &= ~(1 << layer1);
            }
            else
            {
                mascarasCapas[layer1] |= 1 << layer2;
                mascarasCapas[layer2] |= 1 << layer1;
            }
        }

        public static int GetLayerCollisionMask(int layer)
        {
            return mascarasCapas[layer];
        }

        internal static bool Ignorados(Collider2D a, Collider2D b)
        {
            return paresIgnorados.Contains(Clave(a, b)) || (mascarasCapas[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0;
        }

        // ---- query helpers ----

        internal static ContactFilter2D FiltroConsultas(int layerMask)
        {
            return new ContactFilter2D { useLayerMask = true, layerMask = layerMask, useTriggers = queriesHitTriggers };
        }

        internal static List<Collider2D> Activos()
        {
            List<Collider2D> lista = new List<Collider2D>();
            foreach (Collider2D c in Object.Vivos<Collider2D>())
                if (c.Simulado) lista.Add(c);
            return lista;
        }

        // the collider and the others on its body, which its own queries leave out
        internal static List<Collider2D> Propios(Collider2D c)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            List<Collider2D> lista = rb != null ? rb.Colliders() : new List<Collider2D>();
            if (!lista.Contains(c)) lista.Add(c);
            return lista;
        }

        internal static int Guardar<T>(List<T> lista, T[] destino)
        {
            int n = System.Math.Min(lista.Count, destino.Length);
            for (int i = 0; i < n; i++) destino[i] = lista[i];
            return n;
        }

        internal static List<RaycastHit2D> Lanzar(Forma2D forma, Vector2 direccion, float distancia, ContactFilter2D filtro,
            List<Collider2D> excluir, float minZ = float.NegativeInfinity, float maxZ = float.PositiveInfinity)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 u = direccion.normalized;
            foreach (Collider2D c in Activos())
            {
                if (excluir != null && excluir.Contains(c)) continue;
                if (!filtro.Deja(c)) continue;
                float z = c.transform.position.z;
                if (z < minZ || z > maxZ) continue;
                Forma2D fc = c.Forma();
                Impacto2D imp;
                if (!Geometria2D.Lanzar(forma, u, distancia, fc, out imp)) continue;
                if (filtro.IsFilteringNormalAngle(imp.normal)) continue;
                Vector2 centro = forma.centro + u * imp.t;
                hits.Add(new RaycastHit2D(c, fc.PuntoMasCercano(centro), imp.normal, imp.t));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        internal static List<Collider2D> Solapar(Forma2D forma, ContactFilter2D filtro, List<Collider2D> excluir)
        {
            List<Collider2D> lista = new List<Collider2D>();
            foreach (Collider2D c in Activos())
            {
                if (excluir != null && excluir.Contains(c)) continue;
                if (filtro.Deja(c) && Geometria2D.Separar(forma, c.Forma()).d <= 0f) lista.Add(c);
            }
            return lista;
        }

        static Forma2D Rayo(Vector2 origen)
        {
            return Forma2D.Caja(origen, Vector2.zero);
        }

        static RaycastHit2D Primero(List<RaycastHit2D> hits)
        {
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Primero(Lanzar(Rayo(origin), direction, distance, FiltroConsultas(layerMask), null));
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return Guardar(Lanzar(Rayo(origin), direction, distance, contactFilter, null), results);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Lanzar(Rayo(origin), direction, distance, FiltroConsultas(layerMask), null).ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results)
        {
            return RaycastNonAlloc(origin, direction, results, float.PositiveInfinity, CapasPorDefecto);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance)
        {
            return RaycastNonAlloc(origin, direction, results, distance, CapasPorDefecto);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            return Guardar(Lanzar(Rayo(origin), direction, distance, FiltroConsultas(layerMask), null), results);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth)
        {
            return Guardar(Lanzar(Rayo(origin), direction, distance, FiltroConsultas(layerMask), null, minDepth), results);
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth)
        {
            return Guardar(Lanzar(Rayo(origin), direction, distance, FiltroConsultas(layerMask), null, minDepth, maxDepth), results);
        }

        public static int Linecast(Vector2 start, Vector2 end, ContactFilter2D contactFilter, RaycastHit2D[] results)
        {
            return Guardar(Lanzar(Rayo(start), end - start, (end - start).magnitude, contactFilter, null), results);
        }

        // the box keeps to the axes: its angle is not modelled
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Primero(Lanzar(Forma2D.Caja(origin, size), direction, distance, FiltroConsultas(layerMask), null));
        }

        public static int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            // The angle is ignored here too, whereas Unity turns the box by it.
            return Guardar(Lanzar(Forma2D.Caja(origin, size), direction, distance, contactFilter, null), results);
        }

        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return Guardar(Lanzar(Forma2D.Circulo(origin, radius), direction, distance, contactFilter, null), results);
        }

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            return Guardar(Solapar(Forma2D.Circulo(point, radius), contactFilter, null), results);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            return Guardar(Solapar(Forma2D.Circulo(point, radius), FiltroConsultas(layerMask), null), results);
        }

        // ---- simulation step ----

        class Par
        {
            public Collider2D a, b;
            public bool trigger;
            public Separacion2D s;
            public Vector2 velA, velB;
            public float impulso;
        }

        static long ClavePar(Collider2D a, Collider2D b, bool trigger)
        {
            return Clave(a, b) * 2 + (trigger ? 1 : 0);
        }

        internal static void Step(float dt)
        {
            List<Rigidbody2D> cuerpos = new List<Rigidbody2D>();
            foreach (Rigidbody2D rb in Object.Vivos<Rigidbody2D>())
                if (rb.simulated && rb.gameObject.activeInHierarchy) cuerpos.Add(rb);
            List<SliderJoint2D> deslizantes = new List<SliderJoint2D>(Object.Vivos<SliderJoint2D>());
            foreach (SliderJoint2D j in deslizantes) j.Empujar();
            foreach (Rigidbody2D rb in cuerpos) rb.Integrar(dt);
            foreach (SliderJoint2D j in deslizantes) j.Sujetar();

            List<Collider2D> cols = Activos();
            int n = cols.Count;
            Rigidbody2D[] rbs = new Rigidbody2D[n];
            Forma2D[] formas = new Forma2D[n];
            for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; formas[i] = cols[i].Forma(); }
            Dictionary<Rigidbody2D, Vector2> velPrevia = new Dictionary<Rigidbody2D, Vector2>();
            foreach (Rigidbody2D rb in cuerpos) velPrevia[rb] = rb.velocity;
            Dictionary<long, float> impulsos = new Dictionary<long, float>();

            // push dynamic bodies out of the solid colliders they went into, the widest overlap first
            // (so a body sliding over a row of boxes is lifted by the one under it, not stopped at the seam)
            for (int vuelta = 0; vuelta < 2; vuelta++)
            {
                for (int i = 0; i < n; i++)
                {
                    if (cols[i].isTrigger || !Dinamico(rbs[i])) continue;
                    formas[i] = cols[i].Forma();
                    List<KeyValuePair<float, int>> solapes = new List<KeyValuePair<float, int>>();
                    for (int j = 0; j < n; j++)
                    {
                        if (j == i || cols[j].isTrigger || rbs[j] == rbs[i] || Ignorados(cols[i], cols[j])) continue;
                        if (Dinamico(rbs[j])) formas[j] = cols[j].Forma();
                        float ancho = Mathf.Min(formas[i].Max.x, formas[j].Max.x) - Mathf.Max(formas[i].Min.x, formas[j].Min.x);
                        float alto = Mathf.Min(formas[i].Max.y, formas[j].Max.y) - Mathf.Max(formas[i].Min.y, formas[j].Min.y);
                        if (ancho > 0f && alto > 0f && Geometria2D.Separar(formas[i], formas[j]).d < 0f)
                            solapes.Add(new KeyValuePair<float, int>(ancho * alto, j));
                    }
                    solapes.Sort((x, y) => y.Key.CompareTo(x.Key));
                    foreach (KeyValuePair<float, int> solape in solapes)
                    {
                        int j = solape.Value;
                        Separacion2D s = Geometria2D.Separar(formas[i], formas[j]);
                        if (s.d >= 0f) continue;
                        bool ambos = Dinamico(rbs[j]);
                        float parte = ambos ? -s.d / 2f : -s.d;
                        rbs[i].position += s.n * parte;
                        // Only the velocity into the contact is removed and the tangential part is
                        // kept, so contacts give no friction and no bounce in this stub; Unity's
                        // solver applies both from the colliders' materials.
                        float quitado = QuitarVelocidad(rbs[i], s.n);
                        if (ambos)
                        {
                            rbs[j].position -= s.n * parte;
                            quitado += QuitarVelocidad(rbs[j], -s.n);
                            formas[j] = cols[j].Forma();
                        }
                        formas[i] = cols[i].Forma();
                        long k = Clave(cols[i], cols[j]);
                        impulsos.TryGetValue(k, out float previo);
                        impulsos[k] = previo + quitado;
                    }
                }
            }
            for (int i = 0; i < n; i++) formas[i] = cols[i].Forma();

            // contacts and trigger overlaps after the step
            foreach (Rigidbody2D rb in cuerpos) rb.contactos.Clear();
            Dictionary<long, Par> actuales = new Dictionary<long, Par>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (rbs[i] == rbs[j] || Ignorados(cols[i], cols[j])) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && !Dinamico(rbs[i]) && !Dinamico(rbs[j])) continue;
                    Separacion2D s = Geometria2D.Separar(formas[i], formas[j]);
                    if (s.d > (trigger ? 0f : DistanciaContacto)) continue;
                    Par p = new Par { a = cols[i], b = cols[j], trigger = trigger, s = s };
                    if (!trigger)
                    {
                        p.velA = rbs[i] != null && velPrevia.ContainsKey(rbs[i]) ? velPrevia[rbs[i]] : Vector2.zero;
                        p.velB = rbs[j] != null && velPrevia.ContainsKey(rbs[j]) ? velPrevia[rbs[j]] : Vector2.zero;
                        impulsos.TryGetValue(Clave(cols[i], cols[j]), out p.impulso);
                        if (rbs[i] != null) rbs[i].contactos.Add(Contacto(p, true));
                        if (rbs[j] != null) rbs[j].contactos.Add(Contacto(p, false));
                    }
                    actuales[ClavePar(cols[i], cols[j], trigger)] = p;
                }
            }

            Dictionary<long, Par> previos = paresPrevios;
            paresPrevios = actuales;
            foreach (KeyValuePair<long, Par> kv in actuales)
                Avisar(kv.Value, previos.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
            foreach (KeyValuePair<long, Par> kv in previos)
                if (!actuales.ContainsKey(kv.Key)) Avisar(kv.Value, "Exit2D");
        }

        static bool Dinamico(Rigidbody2D rb)
        {
            return rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
        }

        // takes away the velocity going against normal n; gives the impulse taken
        static float QuitarVelocidad(Rigidbody2D rb, Vector2 n)
        {
            float vn = Vector2.Dot(rb.velocity, n);
            if (vn >= 0f) return 0f;
            rb.velocity -= n * vn;
            return -vn * rb.mass;
        }

        // the contact as seen from a (paraA) or from b
        static ContactPoint2D Contacto(Par p, bool paraA)
        {
            return new ContactPoint2D
            {
                otro = paraA ? p.b : p.a,
                punto = (p.s.pa + p.s.pb) / 2f,
                normalContacto = paraA ? p.s.n : -p.s.n,
                velocidadRelativa = paraA ? p.velB - p.velA : p.velA - p.velB,
                impulso = p.impulso
            };
        }

        static void Avisar(Par p, string fase)
        {
            if (p.trigger)
            {
                Enviar(p.a, "OnTrigger" + fase, p.b);
                Enviar(p.b, "OnTrigger" + fase, p.a);
                return;
            }
            bool salida = fase == "Exit2D";
            Enviar(p.a, "OnCollision" + fase, Choque(p, true, salida));
            Enviar(p.b, "OnCollision" + fase, Choque(p, false, salida));
        }

        static Collision2D Choque(Par p, bool paraA, bool salida)
        {
            Collision2D c = new Collision2D { otro = paraA ? p.b : p.a, velocidadRelativa = paraA ? p.velB - p.velA : p.velA - p.velB };
            if (!salida) c.contactos = new[] { Contacto(p, paraA) };
            return c;
        }

        // to the collider's object, and to its body's object when that is another
        static void Enviar(Collider2D c, string metodo, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            c.gameObject.EnviarMensaje(metodo, arg);
            Rigidbody2D rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.EnviarMensaje(metodo, arg);
        }
    }
}
