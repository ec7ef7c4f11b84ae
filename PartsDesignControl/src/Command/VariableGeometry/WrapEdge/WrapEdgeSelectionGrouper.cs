/*
 * Provides two wrap-edge helpers: an undoable command that adds a guide copy of an entity, and a
 * grouper that turns selected segments into outline spans. The command records the source's
 * previous UniqueId, makes sure the source has one, and then clones the source as a hidden guide
 * that points back to that id. Execute adds the clone and colours it, and Unexecute removes both
 * and restores the earlier id. The grouper collects segment start indices per entity and sorts
 * them into contiguous runs. It merges a wrap-around run on closed entities and emits one span per
 * run, from its first vertex to the vertex after its last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
    public class WrapEdgeAddGuideCommand : ICommand
    {
        private readonly Drawing mWorld;
        private readonly DrawingSettings mSettings;
        private readonly Entity mSource;
        private readonly Entity mGuideClone;
        private readonly System.Drawing.Color mGuideColor;
        private readonly int? mSourceUniqueIdBefore;

        public WrapEdgeAddGuideCommand(Drawing world, DrawingSettings settings, Entity source)
        {
            mWorld = world;
            mSettings = settings;
            mSource = source;
            // Captured before EnsureUniqueId so that Unexecute can restore the id the source had
            // before this command, which may be null.
            mSourceUniqueIdBefore = source.UniqueId;

            CreateGuideEntitiesCommand.EnsureUniqueId(source);
            mGuideClone = (Entity)source.Clone(settings);
            // The clone gets no id of its own here; GuideSourceUniqueId below links it back to the
            // source's id as set by EnsureUniqueId.
            mGuideClone.UniqueId = null;
            mGuideClone.GuideEntity = true;
            mGuideClone.DisplayInArtwork = false;
            mGuideClone.GuideSourceUniqueId = source.UniqueId;

            // Falls back to green when the settings, the colorizer or its guide colour is null.
            mGuideColor = settings?.GetColorizer()?.GetGuideEntityColor() ?? System.Drawing.Color.Green;
        }

        public void Execute()
        {
            if (mSource != null)
            {
                // Reapplies the id settled at construction, so a redo after Unexecute restores the
                // id that the guide clone refers to.
                mSource.UniqueId = mGuideClone.GuideSourceUniqueId;
            }
            mWorld.AddDrawingItem(mGuideClone);
            mSettings?.GetColorizer()?.SetColor(mGuideClone.GetSelectionItem(), mGuideColor);
        }

        public void Unexecute()
        {
            // Each step is wrapped separately, so a failure while removing the colour still lets
            // the item removal and the id restore run.
            try
            {
                mSettings?.GetColorizer()?.RemoveColor(mGuideClone.GetSelectionItem());
            }
            catch (Exception)
            {
            }

            try
            {
                mWorld.RemoveDrawingItem(mGuideClone);
            }
            catch (Exception)
            {
            }

            if (mSource != null && mSource.UniqueId != mSourceUniqueIdBefore)
            {
                mSource.UniqueId = mSourceUniqueIdBefore;
            }
        }

        public string GetDescription() => "Add wrap guide entity";
    }

    /// <summary>
    /// Groups selected WrapEdge segments into contiguous runs per drawing entity. Each run yields
    /// one <see cref="OutlineSpan"/> from the entity's start vertex of the lowest-indexed selected
    /// segment to the end vertex of the highest. For a closed entity whose selection wraps index
    /// <c>vertexCount - 1 → 0</c>, the wrap-around pair is merged into a single run whose span
    /// starts near the end of the vertex list and ends near its beginning.
    /// </summary>
    public static class WrapEdgeSelectionGrouper
    {
        public static List<OutlineSpan> GroupIntoRuns(IEnumerable<EntitySegmentSelectionItem> segments)
        {
            List<OutlineSpan> spans = new List<OutlineSpan>();
            if (segments == null)
            {
                return spans;
            }

            // Holds start vertex indices per entity. A segment is skipped if it is null, if its
            // entity is null or has fewer than two vertices, or if its start position is outside
            // the vertex list.
            Dictionary<Entity, List<int>> bucketIndices = new Dictionary<Entity, List<int>>();
            foreach (EntitySegmentSelectionItem segment in segments)
            {
                if (segment == null)
                {
                    continue;
                }

                Entity entity = segment.GetEntity();
                if (entity == null || entity.VertexCount < 2)
                {
                    continue;
                }

                if (!bucketIndices.TryGetValue(entity, out List<int> indices))
                {
                    indices = new List<int>();
                    bucketIndices[entity] = indices;
                }

                int startIndex = segment.GetStartVertexPosition();
                if (startIndex >= 0 && startIndex < entity.VertexCount)
                {
                    indices.Add(startIndex);
                }
            }

            foreach (KeyValuePair<Entity, List<int>> kvp in bucketIndices)
            {
                Entity entity = kvp.Key;

                // Distinct + order so runs can be detected by sequential-index adjacency.
                List<int> sortedIndices = kvp.Value.Distinct().OrderBy(i => i).ToList();
                // Reached when every start position for this entity was out of range, because the
                // bucket is created before the range check.
                if (sortedIndices.Count == 0)
                {
                    continue;
                }

                // Partition sorted-unique indices into contiguous runs.
                List<(int Low, int High)> runs = new List<(int Low, int High)>();
                // Example: sorted indices 1, 2, 3, 7 give the runs (1,3) and (7,7).
                int runStart = sortedIndices[0];
                int runEnd = runStart;
                for (int i = 1; i < sortedIndices.Count; i++)
                {
                    int current = sortedIndices[i];
                    if (current == runEnd + 1)
                    {
                        runEnd = current;
                    }
                    else
                    {
                        runs.Add((runStart, runEnd));
                        runStart = current;
                        runEnd = current;
                    }
                }
                runs.Add((runStart, runEnd));

                int vertexCount = entity.VertexCount;
                bool isClosed = entity.IsClosed();

                bool mergedWrap = false;
                int mergedHigh = -1;
                // On a closed entity, a run starting at 0 and a run ending at the last vertex form
                // one run across the seam. Example: with 6 vertices and indices 0, 1, 4, 5, the
                // runs (0,1) and (4,5) merge into a single run starting at 4, and mergedHigh 1
                // makes its span end at vertex 2.
                if (isClosed && runs.Count >= 2)
                {
                    (int first0, int first1) = runs[0];
                    (int last0, int last1) = runs[runs.Count - 1];
                    if (first0 == 0 && last1 == (vertexCount - 1))
                    {
                        mergedWrap = true;
                        mergedHigh = first1;
                        runs.RemoveAt(runs.Count - 1);
                        runs.RemoveAt(0);
                        runs.Insert(0, (last0, last1));
                    }
                }

                for (int r = 0; r < runs.Count; r++)
                {
                    (int runLow, int runHigh) = runs[r];

                    int spanEndIndex;
                    if (r == 0 && mergedWrap)
                    {
                        // The end vertex is the one after the last selected segment, wrapped by
                        // modulo; for the merged run it follows the part of the run that began at
                        // 0.
                        spanEndIndex = (mergedHigh + 1) % vertexCount;
                    }
                    else
                    {
                        // Example: the run (2,3) ends its span at vertex 4.
                        spanEndIndex = (runHigh + 1) % vertexCount;
                    }

                    Vertex startVertex = entity.myVerticies[runLow];
                    Vertex endVertex = entity.myVerticies[spanEndIndex];

                    // Both endpoints sit exactly on vertices, with a fraction of 0.
                    SpanEndpoint spanStart = new SpanEndpoint(runLow, 0f, startVertex.Position);
                    SpanEndpoint spanEnd = new SpanEndpoint(spanEndIndex, 0f, endVertex.Position);

                    spans.Add(new OutlineSpan(entity, spanStart, spanEnd, false));
                }
            }

            return spans;
        }
    }
}
