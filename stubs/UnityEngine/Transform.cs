// Stand-in for UnityEngine.Transform: hierarchy, path lookup (creating placeholders on placeholders) and plain 3D geometry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 pos;
        Vector3 scale = Vector3.one;
        Vector3 euler;

        public Vector3 localPosition { get { return pos; } set { pos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        // Read back in 0..360, as Unity reports the angles of its stored rotation.
        public Vector3 localEulerAngles { get { return new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)); } set { euler = value; } }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        public Vector3 position
        {
            get { return parentT == null ? pos : parentT.TransformPoint(pos); }
            set { pos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentT == null ? Vector3.one : parentT.lossyScale;
                return new Vector3(s.x * scale.x, s.y * scale.y, s.z * scale.z);
            }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        void SetParent(Transform p)
        {
            if (p == parentT)
                return;
            for (Transform a = p; a != null; a = a.parentT)
                if (a == this)
                    return;
            Vector3 world = position;
            if (parentT != null)
                parentT.children.Remove(this);
            else
                World.roots.Remove(go);
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
                SetAsset(p.go.asset);
            }
            else if (!go.asset)
            {
                World.roots.Add(go);
            }
            position = world;
            World.SyncTree(go);
        }

        void SetAsset(bool asset)
        {
            go.asset = asset;
            foreach (Transform c in children)
                c.SetAsset(asset);
        }

        public Transform root
        {
            get
            {
                Transform r = this;
                while (r.parentT != null)
                    r = r.parentT;
                return r;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string name)
        {
            Transform cur = this;
            foreach (string segment in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                    if (c.go.name == segment)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                {
                    if (!cur.go.placeholder || cur.go.strict)
                        return null;
                    next = World.Placeholder(segment, cur).t;
                }
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void Rotate(Vector3 axis, float angle)
        {
            // This adds the angle to the stored Euler angles in the axis's direction, scaled by
            // the axis's length. Unity instead combines the current rotation with a rotation of
            // that angle about the axis in local space, so the two give the same result only in
            // special cases.
            euler += axis * (angle / axis.magnitude);
        }

        public void Translate(Vector3 translation)
        {
            position += TransformDirection(translation);
        }

        Vector3 TransformDirection(Vector3 direction)
        {
            Vector3 d = Rotation(euler, direction);
            return parentT == null ? d : parentT.TransformDirection(d);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = pos + Rotation(euler, new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z));
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parentT == null ? p : parentT.InverseTransformPoint(p);
            Vector3 r = InverseRotation(euler, local - pos);
            return new Vector3(Div(r.x, scale.x), Div(r.y, scale.y), Div(r.z, scale.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // Unity applies Euler angles in Z, X, Y order.
        static Vector3 Rotation(Vector3 e, Vector3 v)
        {
            v = RotZ(v, e.z);
            v = RotX(v, e.x);
            return RotY(v, e.y);
        }

        static Vector3 InverseRotation(Vector3 e, Vector3 v)
        {
            v = RotY(v, -e.y);
            v = RotX(v, -e.x);
            return RotZ(v, -e.z);
        }

        static Vector3 RotZ(Vector3 v, float deg)
        {
            if (deg == 0f) return v;
            double a = deg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }

        static Vector3 RotX(Vector3 v, float deg)
        {
            if (deg == 0f) return v;
            double a = deg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3(v.x, (float)(v.y * c - v.z * s), (float)(v.y * s + v.z * c));
        }

        static Vector3 RotY(Vector3 v, float deg)
        {
            if (deg == 0f) return v;
            double a = deg * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3((float)(v.x * c + v.z * s), v.y, (float)(-v.x * s + v.z * c));
        }
    }
}
