// Stand-in for Unity's Transform (UnityEngine): local position, rotation and scale, the world values from the
// parents, and the children in order.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        internal Transform parentInternal;
        internal List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the world position, rotation and scale; the local values change to match.</summary>
        public Transform parent
        {
            get { return parentInternal; }
            set
            {
                if (parentInternal == value) return;
                Vector3 worldPosition = position, worldScale = lossyScale;
                Quaternion worldRotation = rotation;
                PlayerLoop.ChangeActivity(gameObject, () =>
                {
                    if (parentInternal != null) parentInternal.children.Remove(this);
                    else PlayerLoop.roots.Remove(gameObject);
                    parentInternal = value;
                    if (value != null) value.children.Add(this);
                    else if (!gameObject.isAsset) PlayerLoop.roots.Add(gameObject);
                    position = worldPosition;
                    rotation = worldRotation;
                    Vector3 s = value == null ? Vector3.one : value.lossyScale;
                    localScale = new Vector3(Ratio(worldScale.x, s.x), Ratio(worldScale.y, s.y), Ratio(worldScale.z, s.z));
                });
            }
        }
        static float Ratio(float world, float parent) { return parent == 0f ? world : world / parent; }
        /// <summary>The world scale: the local scales multiplied up the parents.</summary>
        Vector3 lossyScale { get { return parentInternal == null ? localScale : Vector3.Scale(parentInternal.lossyScale, localScale); } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentInternal == null ? m : parentInternal.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
        public Vector3 position
        {
            get { return parentInternal == null ? localPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return parentInternal == null ? localRotation : parentInternal.rotation * localRotation; }
            set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public Transform FindChild(string name)
        {
            foreach (Transform c in children) if (c.name == name) return c;
            return null;
        }
        /// <summary>
        /// The loop runs over a copy of the children taken when it starts, so children added or
        /// removed during the loop are not seen; Unity's enumerator reads the live children by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
