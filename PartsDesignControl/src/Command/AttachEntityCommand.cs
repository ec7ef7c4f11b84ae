using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Joins two open entities where an open end of one (srcVertex) was dropped on an open end of
    /// the other (destVertex): one entity runs through the joined vertex, which stands where
    /// destVertex stood. It takes the source's place (in its group if it has one) and is opened
    /// for editing. Undo puts the two entities back.
    /// </summary>
    public class AttachEntityCommand : ICommand
    {
        private Drawing mWorld;
        private DrawingSettings mSettings;
        private Entity mSource;
        private Entity mDest;
        private Entity mJoined;
        private Group mSourceGroup;
        private Group mDestGroup;
        private bool mSourceEditable;
        private bool mDestEditable;

        public AttachEntityCommand(Drawing world, DrawingSettings settings, Entity srcParent, Vertex srcVertex, Entity destParent, Vertex destVertex)
        {
            mWorld = world;
            mSettings = settings;
            mSource = srcParent;
            mDest = destParent;
            // The joined entity is built once, here, so every redo re-adds the same instance.
            mJoined = Join(settings, srcParent, srcVertex, destParent, destVertex);
        }

        public void Execute()
        {
            // Groups and editable states are read before anything is taken out, because Take
            // removes the entities from them.
            mSourceGroup = GroupHelper.GetGroupContainingEntity(mWorld, mSource);
            mDestGroup = GroupHelper.GetGroupContainingEntity(mWorld, mDest);
            mSourceEditable = mSource.Editable;
            mDestEditable = mDest.Editable;
            // Both originals leave the selection, the colours, their group or the drawing, and the
            // editables before the joined entity goes in.
            Take(mDest, mDestGroup);
            Take(mSource, mSourceGroup);
            if (mSourceGroup != null)
                mSourceGroup.Add(mJoined.GetSelectionItem());
            else
                mWorld.Add(mJoined);
            // The joined entity is always opened for editing, whatever the originals were.
            mWorld.AddEditable(mJoined);
        }

        public void Unexecute()
        {
            // The joined entity was put in the source's group or in the drawing, so it is taken
            // from there.
            Take(mJoined, mSourceGroup);
            Put(mSource, mSourceGroup, mSourceEditable);
            Put(mDest, mDestGroup, mDestEditable);
        }

        public string GetDescription()
        {
            return "Attach Entities";
        }

        private void Take(Entity e, Group g)
        {
            mWorld.GetSelection().Remove(e.GetSelectionItem(), false);
            mSettings?.GetColorizer()?.RemoveColor(e.GetSelectionItem());
            if (g != null)
                g.Remove(e.GetSelectionItem());
            else
                mWorld.Remove(e);
            mWorld.RemoveEditable(e);
        }

        private void Put(Entity e, Group g, bool editable)
        {
            if (g != null)
                g.Add(e.GetSelectionItem());
            else
                mWorld.Add(e);
            if (editable)
                mWorld.AddEditable(e);
        }

        /// <summary>The source's vertices up to its open end, the joined vertex, then the destination's vertices after its open end.</summary>
        private static Entity Join(DrawingSettings settings, Entity src, Vertex srcVertex, Entity dest, Vertex destVertex)
        {
            Entity joined = new Entity(settings, src.Zorder);
            src.CopySettingsToOtherEntity(joined);
            // A srcVertex with an egress side is the start of the source, so the source is
            // reversed to end at it.
            List<Vertex> first = Copies(src, joined, srcVertex.EgressType != VertexType.None);
            // A destVertex with an ingress side is the end of the destination, so the destination
            // is reversed to start at it.
            List<Vertex> second = Copies(dest, joined, destVertex.IngressType != VertexType.None);
            // Both entities need at least one vertex, or this indexing throws.
            Vertex end = first[first.Count - 1];
            Vertex start = second[0];
            // Example: for source A-B-C (open end C) and destination X-Y-Z (open end X), the
            // result is A-B-X-Y-Z, where X takes C's ingress and C is dropped.
            start.IngressType = end.IngressType;
            start.IngressControlPoint.Position = end.IngressControlPoint.Position;
            first.RemoveAt(first.Count - 1);
            foreach (Vertex v in first)
                joined.myVerticies.AddAndPreserve(v);
            foreach (Vertex v in second)
                joined.myVerticies.AddAndPreserve(v);
            return joined;
        }

        /// <summary>Copies of the vertices of <paramref name="e"/> for <paramref name="owner"/>, in reverse order (sides swapped) when asked.</summary>
        internal static List<Vertex> Copies(Entity e, Entity owner, bool reverse)
        {
            List<Vertex> copies = new List<Vertex>();
            foreach (Vertex v in e.myVerticies)
                copies.Add((Vertex)v.Clone(owner));
            if (!reverse)
                return copies;
            copies.Reverse();
            foreach (Vertex v in copies)
            {
                // Reversing the direction swaps each vertex's ingress and egress types and control
                // points, so the curves keep their shape.
                VertexType t = v.IngressType;
                v.IngressType = v.EgressType;
                v.EgressType = t;
                var p = v.IngressControlPoint.Position;
                v.IngressControlPoint.Position = v.EgressControlPoint.Position;
                v.EgressControlPoint.Position = p;
            }
            return copies;
        }
    }
}
