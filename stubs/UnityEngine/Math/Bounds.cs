// Stand-in for Unity's Bounds: an axis-aligned box kept as centre and extents (half the size), with its
// corners and growing to enclose another box.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center => m_Center;
        public Vector3 extents => m_Extents;
        public Vector3 size => m_Extents * 2f;

        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        // Grows to hold both boxes.
        public void Encapsulate(Bounds bounds)
        {
            Vector3 nuevoMin = Vector3.Min(min, bounds.min);
            Vector3 nuevoMax = Vector3.Max(max, bounds.max);
            m_Extents = (nuevoMax - nuevoMin) * 0.5f;
            m_Center = nuevoMin + m_Extents;
        }
    }
}
