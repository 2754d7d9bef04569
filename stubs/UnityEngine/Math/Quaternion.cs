// Stand-in for Unity's Quaternion: a real unit quaternion rotation. Euler angles follow Unity's convention
// (degrees; applied z, then x, then y); products compose rotations and rotate vectors.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public void Set(float newX, float newY, float newZ, float newW)
        {
            x = newX;
            y = newY;
            z = newZ;
            w = newW;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return Eje(y, 0f, 1f, 0f) * Eje(x, 1f, 0f, 0f) * Eje(z, 0f, 0f, 1f);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Rotation of 'grados' about a unit axis.
        static Quaternion Eje(float grados, float ax, float ay, float az)
        {
            double medio = grados * Math.PI / 360.0;
            float s = (float)Math.Sin(medio);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(medio));
        }

        // Degrees in 0..360, the inverse of Euler.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double r00 = 1 - 2 * (qy * qy + qz * qz);
                double r02 = 2 * (qx * qz + qy * qw);
                double r10 = 2 * (qx * qy + qz * qw);
                double r11 = 1 - 2 * (qx * qx + qz * qz);
                double r12 = 2 * (qy * qz - qx * qw);
                double r20 = 2 * (qx * qz - qy * qw);
                double r22 = 1 - 2 * (qx * qx + qy * qy);
                double ex, ey, ez;
                if (Math.Abs(r12) < 0.999999)
                {
                    ex = Math.Asin(-r12);
                    ey = Math.Atan2(r02, r22);
                    ez = Math.Atan2(r10, r11);
                }
                else
                {
                    // Looking straight up or down: y and z turn about the same axis; put it all in y.
                    ex = r12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                    ey = Math.Atan2(-r20, r00);
                    ez = 0;
                }
                return new Vector3(Grados360(ex), Grados360(ey), Grados360(ez));
            }
            set
            {
                this = Euler(value);
            }
        }

        static float Grados360(double radianes)
        {
            double g = radianes * 180.0 / Math.PI;
            g %= 360.0;
            if (g < 0)
                g += 360.0;
            float f = (float)(g + 0.0);
            return f >= 360f ? 0f : f;
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // The point rotated by the rotation.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v + 2w(q x v) + 2 q x (q x v)
            float tx = 2f * (rotation.y * point.z - rotation.z * point.y);
            float ty = 2f * (rotation.z * point.x - rotation.x * point.z);
            float tz = 2f * (rotation.x * point.y - rotation.y * point.x);
            return new Vector3(
                point.x + rotation.w * tx + (rotation.y * tz - rotation.z * ty),
                point.y + rotation.w * ty + (rotation.z * tx - rotation.x * tz),
                point.z + rotation.w * tz + (rotation.x * ty - rotation.y * tx));
        }
    }
}
