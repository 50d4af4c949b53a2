// Stand-in for Unity's Transform (a translate-rotate-scale chain of parents) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value.Normalized(); }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }

        public Vector3 position
        {
            get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
            set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }

        // The product of the scales up the chain (rotations ignored).
        public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent { get => mParent; set => SetParent(value); }

        public Transform root => mParent == null ? this : mParent.root;
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];

        // A direct child by name; inactive children too.
        public Transform Find(string name)
        {
            // Matches only a direct child's exact name; Unity's Find also takes a "/"-separated
            // path to deeper descendants.
            return mChildren.Find(c => c.gameObject.name == name);
        }

        // Keeps the world pose.
        void SetParent(Transform p)
        {
            if ((object)p == mParent)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
            position = pos;
            rotation = rot;
            mLocalScale = p == null ? scale : Div(scale, p.lossyScale);
            Host.Refresh(gameObject);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = mLocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return mParent == null ? q : mParent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = mParent == null ? p : mParent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(mLocalRotation) * (q - mLocalPosition), mLocalScale);
        }

        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        internal virtual void CopyFrom(Transform t)
        {
            mLocalPosition = t.mLocalPosition;
            mLocalRotation = t.mLocalRotation;
            mLocalScale = t.mLocalScale;
        }
    }

    // The rect is sizeDelta around the centre; anchoredPosition is the local x, y.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Read-only here, unlike Unity, where anchoredPosition can also be set.
        /// </summary>
        public Vector2 anchoredPosition => localPosition;

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
            }
        }

        // Puts a RectTransform in place of the object's Transform, keeping pose, parent and children.
        internal static RectTransform Replace(Transform old)
        {
            GameObject g = old.gameObject;
            RectTransform rt = new RectTransform { gameObject = g, mParent = old.mParent, mChildren = old.mChildren };
            rt.CopyFrom(old);
            if (old.mParent != null)
            {
                old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
            }
            rt.mChildren.ForEach(c => c.mParent = rt);
            g.mComponents[0] = rt;
            g.transform = rt;
            old.mDestroyed = true;
            return rt;
        }
    }
}
