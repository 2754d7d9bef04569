// Stand-in for Unity's Transform and RectTransform: the parent/children hierarchy and local position, rotation
// and scale; world values are computed from the hierarchy. RectTransform keeps its offsets and takes its size from
// its parent's rect as if stretched over it (pivot in the middle).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentRef is not null) t = t.parentRef;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list; Unity throws a
        /// UnityException (Transform child out of bounds) instead.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            get { return parentRef is null ? m_localPosition : parentRef.TransformPoint(m_localPosition); }
            set { m_localPosition = parentRef is null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef is null ? m_localRotation : parentRef.rotation * m_localRotation; }
            set { m_localRotation = parentRef is null ? value : Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromRight(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        internal Vector3 lossyScale
        {
            get { return parentRef is null ? m_localScale : Mul(parentRef.lossyScale, m_localScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return parentRef is null ? m : parentRef.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_localPosition + m_localRotation * Mul(m_localScale, position);
            return parentRef is null ? p : parentRef.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = parentRef is null ? position : parentRef.InverseTransformPoint(position);
            return Div(Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            var v = m_localRotation * Mul(m_localScale, vector);
            return parentRef is null ? v : parentRef.TransformVector(v);
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 axis, float angle) { m_localRotation = m_localRotation * AxisAngle(axis, angle); }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t is not null; t = t.parentRef)
                if (t == parent) return true;
            return false;
        }

        public int GetSiblingIndex()
        {
            if (parentRef is not null) return parentRef.children.IndexOf(this);
            return Array.IndexOf(SceneData.Roots(gameObject.sceneData), gameObject);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place because this stub returns without reordering,
            // whereas Unity moves a root to the end of its scene's root list; here GetSiblingIndex
            // and the order of GetRootGameObjects stay as they were.
            if (parentRef is null) return;
            parentRef.children.Remove(this);
            parentRef.children.Add(this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef)) return;
            // a transform cannot go under itself or under one of its own children: the hierarchy stays as it is
            if (p is not null && p.IsChildOf(this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneData scene = root.gameObject.sceneData;
            SetParentRaw(p);
            if (p is null) gameObject.sceneData = scene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_localScale = p is null ? ws : Div(ws, p.lossyScale);
            }
            Lifecycle.SyncTree(gameObject);
        }

        // Moves this transform under p (or to the root) without keeping world values and without messages.
        internal void SetParentRaw(Transform p)
        {
            if (parentRef is not null) parentRef.children.Remove(this);
            parentRef = p;
            if (p is not null) p.children.Add(this);
        }

        /// <summary>
        /// Enumerates a snapshot of the children taken at the call, so reparenting children inside
        /// a foreach neither skips nor repeats any; Unity's enumerator reads the live child list by
        /// index, where that can happen.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal void CopyLocalFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        static Quaternion Inverse(Quaternion q)
        {
            var r = Quaternion.identity;
            r.Set(-q.x, -q.y, -q.z, q.w);
            return r;
        }

        // The shortest rotation taking Vector3.right to the direction (half a turn about y when opposite).
        static Quaternion FromRight(Vector3 to)
        {
            var q = Quaternion.identity;
            if (to.sqrMagnitude == 0f) return q;
            to = to.normalized;
            if (to.x < -0.999999f) { q.Set(0f, 1f, 0f, 0f); return q; }
            float y = -to.z, z = to.y, w = 1f + to.x;
            float n = (float)Math.Sqrt(y * y + z * z + w * w);
            q.Set(0f, y / n, z / n, w / n);
            return q;
        }

        static Quaternion AxisAngle(Vector3 axis, float degrees)
        {
            axis = axis.normalized;
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            var q = Quaternion.identity;
            q.Set(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
            return q;
        }
    }

    public class RectTransform : Transform
    {
        Vector2 m_offsetMin, m_offsetMax;

        public Vector2 offsetMin { get { return m_offsetMin; } set { m_offsetMin = value; } }
        public Vector2 offsetMax { get { return m_offsetMax; } set { m_offsetMax = value; } }

        public Rect rect
        {
            get
            {
                Vector2 size = m_offsetMax - m_offsetMin;
                if (parent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size = new Vector2(pr.xMax - pr.xMin, pr.yMax - pr.yMin) + size;
                }
                return new Rect(new Vector2(-size.x / 2f, -size.y / 2f), size);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
