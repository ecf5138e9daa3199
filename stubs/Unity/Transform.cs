// Stand-in for Unity: Transform and RectTransform (plain stored values, no hierarchy maths).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// worldPositionStays is ignored here and position keeps its stored value. In Unity,
        /// passing false keeps the local position instead, so the object moves in world space.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
        }

        public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// Takes the place of another transform on the same object (AddComponent of a RectTransform).
        internal void TakeOver(Transform old)
        {
            position = old.position;
            rotation = old.rotation;
            localScale = old.localScale;
            foreach (var child in old.children.ToList())
            {
                child.SetParent(this);
            }
            var p = old.parentTransform;
            old.SetParent(null);
            SetParent(p);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}
