// Stand-in for the Unity engine (not the real thing): the transform hierarchy with Unity's maths.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return parentValue is null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue is null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentValue is null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        /// <summary>
        /// Read-only in this stub, whereas Unity's parent property can also be assigned, which acts
        /// like SetParent with worldPositionStays true; here a new parent must go through
        /// SetParent.
        /// </summary>
        public Transform parent
        {
            get { return parentValue; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <param name="worldPositionStays">true keeps the world pose and recomputes the local values</param>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentValue))
            {
                return;
            }
            for (var t = parent; !(t is null); t = t.parentValue)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot set the parent of '" + name + "' to itself or to one of its children.");
                    return;
                }
            }
            if (!(parent is null) && parent.IsAsset != IsAsset)
            {
                Debug.LogError("Setting the parent of a transform which resides in a prefab asset is disabled to prevent data corruption.");
                return;
            }
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            if (!(parentValue is null))
            {
                parentValue.children.Remove(this);
            }
            parentValue = parent;
            if (!(parent is null))
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                localScaleValue = parent is null ? worldScale : Divide(worldScale, parent.lossyScale);
                rotation = worldRotation;
                position = worldPosition;
            }
            Engine.OnParentChanged(this);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // local space of this transform -> world space
        internal Vector3 TransformPoint(Vector3 point)
        {
            var p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentValue is null ? p : parentValue.TransformPoint(p);
        }

        // world space -> local space of this transform
        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentValue is null ? point : parentValue.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotationValue) * (p - localPositionValue), localScaleValue);
        }

        internal void CopyLocalPose(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }

        internal override void DestroyNow()
        {
            Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        }

        private static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(
                scale.x == 0f ? 0f : v.x / scale.x,
                scale.y == 0f ? 0f : v.y / scale.y,
                scale.z == 0f ? 0f : v.z / scale.z);
        }

        private static Quaternion Normalize(Quaternion q)
        {
            var n = (float)System.Math.Sqrt(Quaternion.Dot(q, q));
            if (n < 1E-06f)
            {
                return Quaternion.identity;
            }
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>
        /// Unity's RectTransform also holds anchors, pivot and anchored position, but this stub
        /// keeps only sizeDelta, so nothing else is stored or copied by Instantiate.
        /// </summary>
        public Vector2 sizeDelta { get; set; }

        internal override void CopyEngineState(Component source)
        {
            sizeDelta = ((RectTransform)source).sizeDelta;
        }
    }
}
