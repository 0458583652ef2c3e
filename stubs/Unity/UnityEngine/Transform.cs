// Stand-in for Unity's Transform and RectTransform: the hierarchy (parent, children in sibling
// order, Find), local and world position, rotation and scale, and the rect of a UI element
// (size, pivot, anchors, world corners). Written from the game's calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform() { }

        internal void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            parentValue = other.parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var child in children) child.parentValue = this;
        }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObjectValue.name == part);
                if (current == null) return null;
            }

            return current;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentValue)) return;
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }

            if (newParent != null && newParent.gameObject.isPrefab) Engine.MarkPrefab(gameObject);
            if (wasActive != gameObject.activeInHierarchy) Engine.HierarchyActivationChanged(gameObject);
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>
        /// In this stub a transform without a parent always reports 0 and SetSiblingIndex does
        /// nothing for it, unlike Unity, where a root transform's sibling index is its place among
        /// the scene's root objects and can be changed.
        /// </summary>
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? _localRotation : parentValue.rotation * _localRotation;
            set => _localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 lossyScale => parentValue == null ? _localScale : Vector3.Scale(parentValue.lossyScale, _localScale);

        /// <summary>
        /// This stub applies the combined scale of all ancestors before the combined rotation.
        /// Unity applies each level's scale and rotation in turn through the local-to-world matrix,
        /// so for a rotated child under a parent with non-uniform scale the results differ.
        /// </summary>
        public Vector3 TransformVector(Vector3 vector) => rotation * Vector3.Scale(lossyScale, vector);

        public Vector3 TransformPoint(Vector3 point) => position + TransformVector(point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(Div(local.x, scale.x), Div(local.y, scale.y), Div(local.z, scale.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        private Rect ParentRect => parentValue is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                var parentSize = ParentRect.size;
                var size = sizeDelta + Vector2.Scale(parentSize, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // The point the anchored position is measured from, in the parent's local space.
        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = ParentRect;
                var min = parentRect.min + Vector2.Scale(parentRect.size, anchorMin);
                var max = parentRect.min + Vector2.Scale(parentRect.size, anchorMax);
                return min + Vector2.Scale(max - min, pivot);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set => localPosition = new Vector3(value.x + AnchorReference.x, value.y + AnchorReference.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z);
            set
            {
                anchoredPosition = value;
                localPosition = new Vector3(localPosition.x, localPosition.y, value.z);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
