using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>The segments of an outline in vertex order: one from each vertex that leaves towards the next
    /// (the last towards the first: an outline is closed when every vertex leaves on a side, Entity.IsClosed).</summary>
    public class EntitySegments : IEnumerable<EntitySegment>
    {
        private readonly VertexList mVerticies;
        private readonly Entity mEntity;
        private readonly EntitySegmentCache mCache;

        public EntitySegments(VertexList verticies, Entity entity, EntitySegmentCache cache)
        {
            mVerticies = verticies;
            mEntity = entity;
            mCache = cache;
        }

        public IEnumerator<EntitySegment> GetEnumerator()
        {
            int count = mVerticies.Count;
            // With fewer than two vertices there is nothing to join, so no segments are produced.
            if (count < 2)
                yield break;
            for (int i = 0; i < count; i++)
            {
                Vertex start = mVerticies[i];
                // A vertex that leaves on nothing starts no segment; this is how an open outline
                // skips its closing side.
                if (start.EgressType == VertexType.None)
                    continue;
                // The modulo joins the last vertex back to the first. The cache hands back the
                // same segment objects on every pass while the outline is unchanged.
                yield return mCache.Get(mEntity, start, mVerticies[(i + 1) % count]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
