/*
 * Stand-in for the Unity engine: Transform and RectTransform. Position and scale only; a parent's
 * position and scale apply to its children, so a mirrored parent mirrors them.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Transform.Find matches only direct children unless given a slash-separated path;
    /// this stub also searches every deeper level, so a grandchild's name matches here but not in
    /// Unity.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (was && !now)
            {
                World.Deactivated(gameObject);
            }
            if (!was && now)
            {
                World.Activated(gameObject);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return localPosition;
                }
                return parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = value - parentTransform.position;
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        /// <summary>
        /// Finds a descendant by name, depth first.
        /// </summary>
        public Transform Find(string n)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].name == n)
                {
                    return children[i];
                }
                Transform t = children[i].Find(n);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Here the size goes straight into sizeDelta; in Unity the two are equal only when the
            // anchors on that axis coincide, since sizeDelta is the size minus the span between
            // the anchors.
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            parentTransform = old.parentTransform;
            children = old.children;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            for (int i = 0; i < children.Count; i++)
            {
                children[i].parentTransform = this;
            }
            old.destroyed = true;
        }
    }
}
