// Stand-in for the Unity engine: the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            // Only position and rotation are kept here, while Unity's SetParent with
            // worldPositionStays also adjusts the local scale to keep the world scale.
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
            Engine.RefreshTree(gameObject);
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        internal Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent is null ? q : _parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (_parent is null ? p : _parent.InverseTransformPoint(p)) - localPosition;
            q = Quaternion.Inverse(localRotation) * q;
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public bool IsChildOf(Transform t)
        {
            for (Transform x = this; x is not null; x = x._parent)
            {
                if (ReferenceEquals(x, t)) return true;
            }
            return false;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
