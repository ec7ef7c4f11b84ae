using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>
    /// Keeps one EntitySegment per pair of neighbouring vertices, so that a segment keeps its
    /// selection item (and the colour given to it) while the outline is unchanged.
    /// </summary>
    public class EntitySegmentCache
    {
        /// <summary>
        /// Entries are keyed by start vertex alone. When the end vertex or the entity differs, the
        /// entry is replaced and the old selection item is dropped.
        /// </summary>
        private readonly Dictionary<Vertex, EntitySegment> mSegments = new Dictionary<Vertex, EntitySegment>();

        public EntitySegment Get(Entity entity, Vertex start, Vertex end)
        {
            if (!mSegments.TryGetValue(start, out EntitySegment s) || s.EndVertex != end || s.GetEntity() != entity)
            {
                s = new EntitySegment(entity, start, end);
                mSegments[start] = s;
            }
            return s;
        }
    }
}
