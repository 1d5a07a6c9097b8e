// Stand-in for Unity's Transform (parent/child hierarchy, local and world position, rotation, scale) and
// RectTransform (a Transform with a size; rect centred on the pivot, anchoredPosition = localPosition x/y).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        internal Transform() { }

        // A RectTransform added to an object replaces its plain Transform, keeping place, parent and children.
        internal void TakeOver(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls; par = old.par; kids = old.kids;
            foreach (Transform k in kids) k.par = this;
            if (par != null) par.kids[par.kids.IndexOf(old)] = this;
            go.comps[0] = this;
            old.destroyed = true;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        internal Vector3 Lossy { get { return par == null ? ls : Vector3.Scale(par.Lossy, ls); } }

        /// <summary>
        /// This is read-only here, whereas Unity's forward can also be set to turn the object.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            for (Transform a = p; a != null; a = a.par)
                if (a == this) { Debug.LogError("Cannot make " + name + " a child of itself."); return; }
            Vector3 wp = position, ws = Lossy;
            Quaternion wr = rotation;
            Host.ChangeActivity(go, () =>
            {
                par?.kids.Remove(this);
                par = p;
                p?.kids.Add(this);
                if (!worldPositionStays) return;
                position = wp;
                rotation = wr;
                ls = p == null ? ws : Div(ws, p.Lossy);
            });
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform GetChild(int index) { return kids[index]; }
        public int childCount { get { return kids.Count; } }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
        /// <summary>
        /// The rect here is always centred on the object and its size is always sizeDelta, because
        /// this stub has no pivot or anchors; in Unity that holds only with a pivot of (0.5, 0.5)
        /// and anchors that meet at one point, and otherwise the rect is offset by the pivot and
        /// sized by the anchors as well.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
