// Stand-in for Unity's Transform and RectTransform (engine core): the object tree with sibling order,
// local and world position, rotation and scale; RectTransform's anchors, pivot, size and rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        Vector3 position3 = Vector3.zero;
        Quaternion rotation4 = Quaternion.identity;
        Vector3 scale3 = Vector3.one;

        internal List<Transform> Children
        {
            get { return children; }
        }

        internal void CopyLocal(Transform other)
        {
            rotation4 = other.rotation4;
            scale3 = other.scale3;
            if (this is RectTransform rt && other is RectTransform ro)
                rt.CopyRect(ro);
            else
                localPosition = other.localPosition;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// Reparenting with worldPositionStays false leaves this flag as it was, while Unity also
        /// sets it when the parent changes.
        /// </summary>
        public bool hasChanged { get; set; }

        /// <summary>
        /// An index outside the children throws the list's ArgumentOutOfRangeException here, where
        /// Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasAlive = gameObject.IsAlive;
            SetParentRaw(newParent, -1);
            if (newParent == null && !gameObject.isAsset)
                gameObject.MoveToScene(SceneManagement.SceneManager.GetActiveScene());
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                scale3 = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            bool isAlive = gameObject.IsAlive;
            if (wasAlive && !isAlive)
            {
                // The move has already happened, so the subtree is disabled from its new place.
                gameObject.isBuilding = false;
                EngineLoop.DisableTree(gameObject);
            }
            else if (!wasAlive && isAlive)
                EngineLoop.Activate(gameObject);
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        internal void SetParentRaw(Transform newParent, int index)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
            {
                if (index < 0 || index > newParent.children.Count)
                    newParent.children.Add(this);
                else
                    newParent.children.Insert(index, this);
            }
        }

        /// <summary>
        /// A transform without a parent gives 0 here; in Unity it gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        /// <summary>
        /// Without a parent this does nothing, whereas Unity reorders the scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void DetachChildren()
        {
            foreach (Transform child in new List<Transform>(children))
                child.SetParent(null, true);
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
                if (t == other)
                    return true;
            return false;
        }

        // Finds a child by name, or by a path of names separated by '/'.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public virtual Vector3 localPosition
        {
            get { return position3; }
            set { position3 = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return rotation4; }
            set { rotation4 = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return scale3; }
            set { scale3 = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return rotation4.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? rotation4 : parentTransform.rotation * rotation4; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? scale3 : Vector3.Scale(parentTransform.lossyScale, scale3); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + rotation4 * Vector3.Scale(scale3, point);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(rotation4) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, scale3.x), Divide(unrotated.y, scale3.y), Divide(unrotated.z, scale3.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, rotation4, scale3);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRotation = localRotation * delta;
            else
                rotation = delta * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }
    }

    public enum Space
    {
        World,
        Self
    }

    // The anchored layout of a UI object. Its localPosition is its pivot in the parent's rect space.
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        Vector2 minAnchor = new Vector2(0.5f, 0.5f);
        Vector2 maxAnchor = new Vector2(0.5f, 0.5f);
        Vector2 pivotPoint = new Vector2(0.5f, 0.5f);
        Vector2 size = new Vector2(100f, 100f);
        Vector2 anchored;
        float depth;

        internal void CopyRect(RectTransform other)
        {
            minAnchor = other.minAnchor;
            maxAnchor = other.maxAnchor;
            pivotPoint = other.pivotPoint;
            size = other.size;
            anchored = other.anchored;
            depth = other.depth;
        }

        // A parent that is not a RectTransform gives a rect of no size at its origin, as in Unity.
        Rect ParentRect
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // The stored value is anchoredPosition; the local position follows the parent's rect.
        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector3(reference.x + anchored.x, reference.y + anchored.y, depth);
            }
            set
            {
                Vector2 reference = AnchorReference;
                anchored = new Vector2(value.x - reference.x, value.y - reference.y);
                depth = value.z;
                hasChanged = true;
            }
        }

        // Where the pivot sits in the parent when anchoredPosition is zero.
        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return new Vector2(
                    p.xMin + p.width * Mathf.Lerp(minAnchor.x, maxAnchor.x, pivotPoint.x),
                    p.yMin + p.height * Mathf.Lerp(minAnchor.y, maxAnchor.y, pivotPoint.y));
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float width = p.width * (maxAnchor.x - minAnchor.x) + size.x;
                float height = p.height * (maxAnchor.y - minAnchor.y) + size.y;
                return new Rect(-pivotPoint.x * width, -pivotPoint.y * height, width, height);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchored; }
            set { anchored = value; hasChanged = true; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchored.x, anchored.y, depth); }
            set { anchored = new Vector2(value.x, value.y); depth = value.z; }
        }

        // Setting anchors or pivot keeps anchoredPosition and sizeDelta, as Unity does.
        public Vector2 anchorMin
        {
            get { return minAnchor; }
            set { minAnchor = value; }
        }

        public Vector2 anchorMax
        {
            get { return maxAnchor; }
            set { maxAnchor = value; }
        }

        public Vector2 pivot
        {
            get { return pivotPoint; }
            set { pivotPoint = value; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - size.x * pivotPoint.x, a.y - size.y * pivotPoint.y); }
            set
            {
                Vector2 change = value - offsetMin;
                size -= change;
                anchoredPosition += new Vector2(change.x * (1f - pivotPoint.x), change.y * (1f - pivotPoint.y));
            }
        }

        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + size.x * (1f - pivotPoint.x), a.y + size.y * (1f - pivotPoint.y)); }
            set
            {
                Vector2 change = value - offsetMax;
                size += change;
                anchoredPosition += new Vector2(change.x * pivotPoint.x, change.y * pivotPoint.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            Rect p = ParentRect;
            int i = (int)axis;
            float parentSize = i == 0 ? p.width : p.height;
            Vector2 s = size;
            s[i] = value - parentSize * (maxAnchor[i] - minAnchor[i]);
            size = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float newSize)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            Vector2 min = minAnchor, max = maxAnchor, s = size, a = anchoredPosition;
            min[i] = anchor;
            max[i] = anchor;
            s[i] = newSize;
            minAnchor = min;
            maxAnchor = max;
            size = s;
            a[i] = fromEnd ? -inset - newSize * (1f - pivotPoint[i]) : inset + newSize * pivotPoint[i];
            anchoredPosition = a;
        }

        // The four corners in world space: bottom left, top left, top right, bottom right.
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
                corners[i] = TransformPoint(corners[i]);
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
    }
}
