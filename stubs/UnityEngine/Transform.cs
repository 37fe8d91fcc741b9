// Stand-in for UnityEngine's Transform and RectTransform: the object tree with local and world poses.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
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

        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return Vector3.Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            if (_parent is null)
                Engine.roots.Remove(gameObject);
            else
                _parent.children.Remove(this);
            _parent = newParent;
            if (newParent is null)
                Engine.roots.Add(gameObject);
            else
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = newParent is null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
            }
            Engine.Sync(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == part);
                if (found is null)
                    return null;
            }
            return found;
        }

        /// <summary>
        /// Enumerates a copy of the child list, so reparenting or adding children inside a foreach
        /// does not change which children are visited. Unity's Transform enumerator reads
        /// childCount and GetChild on each step, so there such changes can skip or add children.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 _anchoredPosition;
        [SerializeField] private Vector2 _sizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        public Vector2 offsetMin
        {
            get => _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set
            {
                var max = offsetMax;
                _sizeDelta = max - value;
                _anchoredPosition = value + Vector2.Scale(_sizeDelta, _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => offsetMin + _sizeDelta;
            set
            {
                var min = offsetMin;
                _sizeDelta = value - min;
                _anchoredPosition = min + Vector2.Scale(_sizeDelta, _pivot);
            }
        }
    }
}
