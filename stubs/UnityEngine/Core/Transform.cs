// Stand-in for Unity's UnityEngine.Transform, RectTransform and Camera (the engine is not available
// here): the hierarchy with local and world position, rotation and scale; a camera's screen mapping.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>
        /// The scales are multiplied axis by axis with rotations ignored, whereas Unity derives
        /// lossyScale from the world matrix, so under a rotated child of a non-uniformly scaled
        /// parent the two can differ.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public int GetSiblingIndex()
        {
            return parentT == null ? Host.Roots().IndexOf(gameObject) : parentT.children.IndexOf(this);
        }

        // A descendant by name or by path ("Panel/Button"), inactive ones included.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var wp = position;
            var wr = rotation;
            var ws = lossyScale;
            bool was = gameObject.activeInHierarchy;
            Link(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p == null ? ws : Divide(ws, p.lossyScale);
            }
            bool now = gameObject.activeInHierarchy;
            if (now && !was) Host.Activate(gameObject);
            else if (was && !now) Host.Deactivate(gameObject);
        }

        // Moves this under p (last child) without touching the local values or calling scripts.
        internal void Link(Transform p)
        {
            if (!ReferenceEquals(parentT, null)) parentT.children.Remove(this);
            parentT = p;
            if (!ReferenceEquals(p, null)) p.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = parentT == null ? p : parentT.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotation) * (local - localPosition), localScale);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, worldUp);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            // Unity returns null when no enabled camera carries the MainCamera tag, while this
            // stub falls back to the first enabled camera it finds, so code that checks
            // Camera.main for null behaves differently here.
            get
            {
                Camera first = null;
                foreach (var c in Host.components)
                    if (c is Camera camera && camera.live)
                    {
                        if (camera.tag == "MainCamera") return camera;
                        if (first == null) first = camera;
                    }
                return first;
            }
        }

        // A screen point (pixels, z = distance from the camera) to the world point it shows.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Unity maps through the camera's pixel rect and its aspect setting, while this stub
            // always spans the whole Screen.width by Screen.height, so results match Unity only
            // for a camera that covers the full screen at the screen's aspect.
            float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((2f * p.x / Screen.width - 1f) * halfWidth, (2f * p.y / Screen.height - 1f) * halfHeight, p.z);
            return transform.position + transform.rotation * local;
        }
    }
}
