using System;
using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>
    /// The ordered vertices of an entity. Add and Insert connect a vertex that has no types yet
    /// (Add with a line by default, Insert with the sides of the segment it splits), Remove joins
    /// the neighbours up again; the *AndPreserve edits (but for an open end that AddAndPreserve
    /// continues), RemoveAt and RemoveWithoutRecalculating leave every type and control point as it is.
    /// The control points of curved sides are kept in the entity's control point list.
    /// </summary>
    public class VertexList : IList<Vertex>, ICollection
    {
        private readonly List<Vertex> mItems = new List<Vertex>();
        /// <summary>
        /// Counts how often each vertex is in the list, so a duplicate stays contained until its
        /// last copy goes. It also makes Contains a dictionary lookup.
        /// </summary>
        private readonly Dictionary<Vertex, int> mMembers = new Dictionary<Vertex, int>();
        private readonly VertexList mControlPoints;

        public VertexList(DrawingSettings settings)
            : this(settings, null)
        {
        }

        public VertexList(DrawingSettings settings, VertexList controlPoints)
        {
            mControlPoints = controlPoints;
        }

        public Vertex this[int index]
        {
            get { return mItems[index]; }
            set
            {
                // Detach runs before Attach, so putting the same vertex back keeps its count and
                // control point registration right.
                Detach(mItems[index]);
                mItems[index] = value;
                Attach(value);
            }
        }

        public int Count => mItems.Count;

        public bool IsReadOnly => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        public bool Contains(Vertex v)
        {
            return v != null && mMembers.ContainsKey(v);
        }

        public int IndexOf(Vertex v)
        {
            // Absent vertices return -1 without a linear search.
            return Contains(v) ? mItems.IndexOf(v) : -1;
        }

        public void Add(Vertex v)
        {
            // A loose vertex is joined to the current last one. Two open sides become a Line.
            if (mItems.Count > 0 && IsLoose(v))
                Join(mItems[mItems.Count - 1], v);
            AddAndPreserve(v);
        }

        /// <summary>Adds <paramref name="v"/> with its types; an open end before it takes the side <paramref name="v"/> comes in on.</summary>
        public void AddAndPreserve(Vertex v)
        {
            // Control points never change an outline neighbour's type. That is why SetControlPoint
            // can add them through this method.
            if (mItems.Count > 0 && !(v is ControlVertex) && v.IngressType != VertexType.None && mItems[mItems.Count - 1].EgressType == VertexType.None)
                mItems[mItems.Count - 1].EgressType = v.IngressType;
            mItems.Add(v);
            Attach(v);
        }

        /// <summary>Inserts <paramref name="v"/>; a vertex without types takes on the sides of the segment it splits.</summary>
        public void Insert(int index, Vertex v)
        {
            if (IsLoose(v))
            {
                // At index 0 there is no side before, and at Count no side after, so only the
                // other side is taken.
                if (index > 0 && index <= mItems.Count)
                    v.IngressType = mItems[index - 1].EgressType;
                if (index >= 0 && index < mItems.Count)
                    v.EgressType = mItems[index].IngressType;
            }
            InsertAndPreserve(index, v);
        }

        public void InsertAndPreserve(int index, Vertex v)
        {
            mItems.Insert(index, v);
            Attach(v);
        }

        public bool Remove(Vertex v)
        {
            return Remove(v, false);
        }

        /// <summary>Removes <paramref name="v"/>; the neighbours meet with the type of the side before it, or an open end passes on.</summary>
        public bool Remove(Vertex v, bool isFirstOrLast)
        {
            int pos = IndexOf(v);
            if (pos < 0)
                return false;
            // A control point is just dropped; no neighbour's types change.
            if (v is ControlVertex)
            {
                RemoveAt(pos);
                return true;
            }
            int count = mItems.Count;
            // The neighbour wraps to the other end only for more than two vertices and a typed
            // side there, meaning a closed outline. prev and next are found before RemoveAt shifts
            // the indices.
            Vertex prev = pos > 0 ? mItems[pos - 1] : (v.IngressType != VertexType.None && count > 2 ? mItems[count - 1] : null);
            Vertex next = pos < count - 1 ? mItems[pos + 1] : (v.EgressType != VertexType.None && count > 2 ? mItems[0] : null);
            RemoveAt(pos);
            if (isFirstOrLast || v.IngressType == VertexType.None || v.EgressType == VertexType.None)
            {
                // An open side on the removed vertex leaves the neighbour on that side open too;
                // so does removing a first or last vertex.
                if (next != null && (v.IngressType == VertexType.None || (isFirstOrLast && pos == 0)))
                    next.IngressType = VertexType.None;
                if (prev != null && (v.EgressType == VertexType.None || (isFirstOrLast && pos == count - 1)))
                    prev.EgressType = VertexType.None;
            }
            else if (prev != null && next != null && prev != next)
            {
                // Example: removing B from A-B-C gives C the type A leaves with. With two vertices
                // left, prev equals next and nothing changes.
                next.IngressType = prev.EgressType;
            }
            return true;
        }

        public void RemoveWithoutRecalculating(Vertex v)
        {
            int pos = IndexOf(v);
            if (pos >= 0)
                RemoveAt(pos);
        }

        public void RemoveAt(int index)
        {
            Vertex v = mItems[index];
            mItems.RemoveAt(index);
            Detach(v);
        }

        public void RemoveAndPreserveAt(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// Closes the outline: a last vertex lying on the first is merged into it, otherwise
        /// the last vertex is joined back to the first.
        /// </summary>
        public void Loop()
        {
            int count = mItems.Count;
            if (count < 2)
                return;
            Vertex first = mItems[0];
            Vertex last = mItems[count - 1];
            // Positions are compared exactly, so a last vertex merely near the first is joined
            // rather than merged.
            if (count > 2 && first.Position == last.Position)
            {
                // The first vertex takes the merged vertex's incoming side, and its control point
                // position, before that vertex is removed.
                first.IngressType = last.IngressType;
                first.IngressControlPoint.Position = last.IngressControlPoint.Position;
                RemoveAt(count - 1);
                // After the removal the vertex before the old last becomes the last one.
                last = mItems[count - 2];
                if (last.EgressType == VertexType.None)
                    last.EgressType = first.IngressType == VertexType.None ? VertexType.Line : first.IngressType;
                if (first.IngressType == VertexType.None)
                    first.IngressType = last.EgressType;
                return;
            }
            Join(last, first);
        }

        public void Clear()
        {
            // Detaching first takes each vertex's control points out of the control point list.
            foreach (Vertex v in mItems)
                Detach(v);
            mItems.Clear();
        }

        public void CopyTo(Vertex[] array, int arrayIndex)
        {
            mItems.CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)mItems).CopyTo(array, index);
        }

        public IEnumerator<Vertex> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        /// <summary>An outline vertex without types yet (control points never take part in the outline).</summary>
        private static bool IsLoose(Vertex v)
        {
            return !(v is ControlVertex) && v.IngressType == VertexType.None && v.EgressType == VertexType.None;
        }

        /// <summary>Gives the open sides between <paramref name="a"/> and the following <paramref name="b"/> a common type.</summary>
        private static void Join(Vertex a, Vertex b)
        {
            // Example: two open sides get Line. One open side takes the type of the other. Two
            // typed sides are left as they are.
            if (a.EgressType == VertexType.None && b.IngressType == VertexType.None)
            {
                a.EgressType = VertexType.Line;
                b.IngressType = VertexType.Line;
            }
            else if (a.EgressType == VertexType.None)
            {
                a.EgressType = b.IngressType;
            }
            else if (b.IngressType == VertexType.None)
            {
                b.IngressType = a.EgressType;
            }
        }

        private void Attach(Vertex v)
        {
            mMembers.TryGetValue(v, out int n);
            mMembers[v] = n + 1;
            // The control point list itself is built without a control point list, so adding to it
            // never recurses.
            if (mControlPoints == null)
                return;
            // Only sides that are currently curves have their control points registered.
            SetControlPoint(v.IngressControlPoint, v.IngressType.IsCurve);
            SetControlPoint(v.EgressControlPoint, v.EgressType.IsCurve);
        }

        private void Detach(Vertex v)
        {
            // The member count goes down by one, but the control points leave the list on every
            // detach.
            if (mMembers.TryGetValue(v, out int n) && n > 1)
                mMembers[v] = n - 1;
            else
                mMembers.Remove(v);
            if (mControlPoints == null)
                return;
            SetControlPoint(v.IngressControlPoint, false);
            SetControlPoint(v.EgressControlPoint, false);
        }

        private void SetControlPoint(ControlVertex cp, bool registered)
        {
            if (cp == null)
                return;
            // AddAndPreserve and RemoveAt change the control point list without touching any
            // types.
            if (registered && !mControlPoints.Contains(cp))
                mControlPoints.AddAndPreserve(cp);
            else if (!registered && mControlPoints.Contains(cp))
                mControlPoints.RemoveAt(mControlPoints.IndexOf(cp));
        }
    }
}
