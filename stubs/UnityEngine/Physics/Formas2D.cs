// Stand-in for Unity's 2D physics engine, internal part: the geometry of the axis-aligned shapes
// (boxes and circles) that the stand-in colliders become, with signed distances and shape casts.
namespace UnityEngine
{
    internal struct Forma2D
    {
        public bool circulo;
        public Vector2 centro;
        public Vector2 ext;   // half size of a box
        public float radio;   // radius of a circle

        public static Forma2D Caja(Vector2 centro, Vector2 tam)
        {
            return new Forma2D { centro = centro, ext = new Vector2(Mathf.Abs(tam.x) / 2f, Mathf.Abs(tam.y) / 2f) };
        }

        public static Forma2D Circulo(Vector2 centro, float radio)
        {
            return new Forma2D { circulo = true, centro = centro, radio = Mathf.Abs(radio) };
        }

        public Vector2 Min { get { return circulo ? centro - new Vector2(radio, radio) : centro - ext; } }
        public Vector2 Max { get { return circulo ? centro + new Vector2(radio, radio) : centro + ext; } }

        public Vector2 PuntoMasCercano(Vector2 p)
        {
            if (circulo)
            {
                Vector2 d = p - centro;
                float m = d.magnitude;
                return m <= radio ? p : centro + d / m * radio;
            }
            return new Vector2(Mathf.Clamp(p.x, centro.x - ext.x, centro.x + ext.x), Mathf.Clamp(p.y, centro.y - ext.y, centro.y + ext.y));
        }

        public bool Contiene(Vector2 p)
        {
            if (circulo) return (p - centro).sqrMagnitude <= radio * radio;
            return Mathf.Abs(p.x - centro.x) <= ext.x && Mathf.Abs(p.y - centro.y) <= ext.y;
        }
    }

    // Separation of shape a from shape b: d is the signed distance (negative when they overlap), n the unit
    // direction that takes a away from b, pa and pb the nearest (or deepest) points of each.
    internal struct Separacion2D
    {
        public float d;
        public Vector2 n, pa, pb;
    }

    internal struct Impacto2D
    {
        public float t;
        public Vector2 normal;
    }

    internal static class Geometria2D
    {
        const float Eps = 1e-5f;

        static float Signo(float v) { return v < 0f ? -1f : 1f; }

        public static Separacion2D Separar(Forma2D a, Forma2D b)
        {
            if (!a.circulo && !b.circulo) return CajaCaja(a, b);
            if (a.circulo && b.circulo)
            {
                Vector2 delta = a.centro - b.centro;
                float m = delta.magnitude;
                Vector2 n = m > 0f ? delta / m : Vector2.up;
                return new Separacion2D { d = m - a.radio - b.radio, n = n, pa = a.centro - n * a.radio, pb = b.centro + n * b.radio };
            }
            if (a.circulo) return CirculoCaja(a, b);
            Separacion2D s = CirculoCaja(b, a);
            return new Separacion2D { d = s.d, n = -s.n, pa = s.pb, pb = s.pa };
        }

        static Separacion2D CajaCaja(Forma2D a, Forma2D b)
        {
            Vector2 delta = a.centro - b.centro;
            float ox = a.ext.x + b.ext.x - Mathf.Abs(delta.x);
            float oy = a.ext.y + b.ext.y - Mathf.Abs(delta.y);
            float sx = Signo(delta.x), sy = Signo(delta.y);
            Separacion2D s = new Separacion2D();
            Vector2 pa, pb;
            // per axis: overlapping intervals meet at the middle of their overlap, the others at their facing edges
            pa.x = pb.x = (Mathf.Max(a.centro.x - a.ext.x, b.centro.x - b.ext.x) + Mathf.Min(a.centro.x + a.ext.x, b.centro.x + b.ext.x)) / 2f;
            pa.y = pb.y = (Mathf.Max(a.centro.y - a.ext.y, b.centro.y - b.ext.y) + Mathf.Min(a.centro.y + a.ext.y, b.centro.y + b.ext.y)) / 2f;
            if (ox > 0f && oy > 0f)
            {
                if (ox < oy)
                {
                    s.d = -ox; s.n = new Vector2(sx, 0f);
                    pa.x = a.centro.x - sx * a.ext.x; pb.x = b.centro.x + sx * b.ext.x;
                }
                else
                {
                    s.d = -oy; s.n = new Vector2(0f, sy);
                    pa.y = a.centro.y - sy * a.ext.y; pb.y = b.centro.y + sy * b.ext.y;
                }
            }
            else
            {
                float gx = Mathf.Max(0f, -ox), gy = Mathf.Max(0f, -oy);
                if (ox <= 0f) { pa.x = a.centro.x - sx * a.ext.x; pb.x = b.centro.x + sx * b.ext.x; }
                if (oy <= 0f) { pa.y = a.centro.y - sy * a.ext.y; pb.y = b.centro.y + sy * b.ext.y; }
                if (gx > 0f && gy > 0f)
                {
                    s.d = Mathf.Sqrt(gx * gx + gy * gy);
                    s.n = new Vector2(sx * gx, sy * gy) / s.d;
                }
                else if (ox <= oy)
                {
                    s.d = gx; s.n = new Vector2(sx, 0f);
                }
                else
                {
                    s.d = gy; s.n = new Vector2(0f, sy);
                }
            }
            s.pa = pa;
            s.pb = pb;
            return s;
        }

        static Separacion2D CirculoCaja(Forma2D c, Forma2D caja)
        {
            Vector2 q = caja.PuntoMasCercano(c.centro);
            Vector2 v = c.centro - q;
            float m = v.magnitude;
            if (m > 0f)
            {
                Vector2 n = v / m;
                return new Separacion2D { d = m - c.radio, n = n, pa = c.centro - n * c.radio, pb = q };
            }
            // centre inside the box: leave through the nearest face
            Vector2 rel = c.centro - caja.centro;
            float fx = caja.ext.x - Mathf.Abs(rel.x), fy = caja.ext.y - Mathf.Abs(rel.y);
            Vector2 normal = fx < fy ? new Vector2(Signo(rel.x), 0f) : new Vector2(0f, Signo(rel.y));
            float prof = Mathf.Min(fx, fy);
            return new Separacion2D { d = -(prof + c.radio), n = normal, pa = c.centro - normal * c.radio, pb = c.centro + normal * prof };
        }

        // Casts shape m from its centre along unit dir u against shape t; true with the travelled distance.
        public static bool Lanzar(Forma2D m, Vector2 u, float max, Forma2D t, out Impacto2D imp)
        {
            imp = new Impacto2D { t = float.PositiveInfinity };
            Vector2 o = m.centro;
            if (!m.circulo && !t.circulo) return RayoCaja(o, u, t.centro, t.ext + m.ext, max, ref imp);
            if (m.circulo && t.circulo) return RayoCirculo(o, u, t.centro, t.radio + m.radio, max, ref imp);
            // a box against a circle, or a circle against a box: a box with rounded corners
            Vector2 ext = m.circulo ? t.ext : m.ext;
            float r = m.circulo ? m.radio : t.radio;
            Vector2 c = t.centro;
            bool hay = RayoCaja(o, u, c, new Vector2(ext.x + r, ext.y), max, ref imp);
            hay |= RayoCaja(o, u, c, new Vector2(ext.x, ext.y + r), max, ref imp);
            for (int i = 0; i < 4; i++)
            {
                Vector2 esquina = c + new Vector2(i % 2 == 0 ? -ext.x : ext.x, i < 2 ? -ext.y : ext.y);
                if (r > 0f) hay |= RayoCirculo(o, u, esquina, r, max, ref imp);
            }
            return hay;
        }

        // Ray against a box; a ray starting inside hits at 0 with the normal against its direction.
        static bool RayoCaja(Vector2 o, Vector2 u, Vector2 c, Vector2 ext, float max, ref Impacto2D imp)
        {
            float tEntra = float.NegativeInfinity, tSale = float.PositiveInfinity;
            Vector2 nEntra = Vector2.zero;
            for (int eje = 0; eje < 2; eje++)
            {
                float oi = eje == 0 ? o.x : o.y, ui = eje == 0 ? u.x : u.y;
                float lo = (eje == 0 ? c.x : c.y) - (eje == 0 ? ext.x : ext.y);
                float hi = (eje == 0 ? c.x : c.y) + (eje == 0 ? ext.x : ext.y);
                if (Mathf.Abs(ui) < Eps)
                {
                    if (oi <= lo + Eps || oi >= hi - Eps) return false;
                    continue;
                }
                float t1 = (lo - oi) / ui, t2 = (hi - oi) / ui;
                float cerca = Mathf.Min(t1, t2), lejos = Mathf.Max(t1, t2);
                if (cerca > tEntra)
                {
                    tEntra = cerca;
                    nEntra = eje == 0 ? new Vector2(-Signo(ui), 0f) : new Vector2(0f, -Signo(ui));
                }
                tSale = Mathf.Min(tSale, lejos);
            }
            if (tEntra > tSale || tSale <= Eps || tEntra > max) return false;
            if (tEntra < 0f) { tEntra = 0f; nEntra = -u; }
            if (tEntra >= imp.t) return true;
            imp.t = tEntra;
            imp.normal = nEntra;
            return true;
        }

        static bool RayoCirculo(Vector2 o, Vector2 u, Vector2 c, float r, float max, ref Impacto2D imp)
        {
            Vector2 f = o - c;
            if (f.sqrMagnitude < (r - Eps) * (r - Eps))
            {
                if (imp.t > 0f) { imp.t = 0f; imp.normal = -u; }
                return true;
            }
            float b = Vector2.Dot(f, u);
            float disc = b * b - (f.sqrMagnitude - r * r);
            if (b >= 0f || disc <= Eps * r) return false;   // grazing is no hit
            float t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            if (t > max) return false;
            if (t < imp.t)
            {
                imp.t = t;
                imp.normal = (o + u * t - c).normalized;
            }
            return true;
        }
    }
}
