/*
 * Deletes the selected segments and individually selected vertices from the drawing, then removes
 * items that these deletions left with fewer than three points, recording everything as one nested
 * command in the history. Execute first copies positions out of the selection, because each
 * sub-command changes the entities and would leave earlier references stale. It then finds
 * segments and vertices again by coordinate, using the tolerance helpers at the bottom. The order
 * is fixed: segment deletions, then vertex deletions, then removal of newly short items, and the
 * nested command is added to history only after all parts have run.
 */
using PartsDesignControl.Command;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PartsDesignControl.Operation
{
    public class OperationDeleteOpenEntity : Operation
    {
        public OperationDeleteOpenEntity()
        {
        }

        public override string GetName()
        {
            return "Delete Open Entity";
        }

        public override Operation NewInstance()
        {
            return new OperationDeleteOpenEntity();
        }
        
        /// <summary>
        /// The args parameter is not read, and both return paths give OneTimeOperation.
        /// </summary>
        public override OperationType Execute(params Object[] args)
        {
            Drawing world = GetWorld();
            Selection selection = world.GetSelection();
            DrawingSettings settings = world.DrawingSettings;



            // Collect selected segments
            var selectedSegments = selection.GetSegments();
            // PointF is a value type, so these positions are copies that stay usable after the
            // vertex objects are altered or removed.
            var selectedVertexPositions = new List<System.Drawing.PointF>();
            foreach (SelectionItem item in selection)
            {
                if (item.IsVertex())
                {
                    Vertex vertex = (Vertex)item.GetItem();
                    selectedVertexPositions.Add(vertex.Position);
                }
            }

            
            // With nothing selected, the method returns before building a command, so no history
            // entry is added.
            if (selectedSegments.Count == 0 && selectedVertexPositions.Count == 0)
            {
                return OperationType.OneTimeOperation;
            }

            // Collect segment endpoint positions from selected EntitySegmentSelectionItems (before commands)
            var segmentPositions = new List<(System.Drawing.PointF start, System.Drawing.PointF end)>();
            // Only EntitySegmentSelectionItem entries contribute endpoint pairs; any other object
            // in the segment list is skipped.
            foreach (object obj in selectedSegments)
            {
                if (obj is EntitySegmentSelectionItem segmentItem)
                {
                    segmentPositions.Add((segmentItem.StartVertex.Position, segmentItem.EndVertex.Position));
                }
            }

            // Remember items that already had fewer than three points before this operation
            var openBefore = new HashSet<DrawingItem>();
            // For a group, its members are checked rather than the group itself, matching the
            // later short-item scan. This lets that scan remove only items that this operation
            // shortened.
            foreach (DrawingItem openItem in world.EditablesList.ToList())
            {
                if (openItem is Group openGroup)
                {
                    foreach (DrawingItem openMember in openGroup.GetEditables())
                    {
                        if (openMember.GetPoints().Count() < 3) openBefore.Add(openMember);
                    }
                }
                else if (openItem.GetPoints().Count() < 3)
                {
                    openBefore.Add(openItem);
                }
            }

            // Each sub-command is executed immediately and then added here, so a single history
            // entry covers the whole deletion.
            NestedCommandCommand nestedCommand = new NestedCommandCommand("Delete Open Entity");

            // Delete segments first (using positions, not references that might become stale)
            foreach (var (startPos, endPos) in segmentPositions)
            {
                // Find entity and segment by position (entity positions haven't changed yet)
                EntitySegment? segment = null;
                // Searches top-level entities and entities inside groups, and stops at the first
                // match. The break inside the member loop exits only that loop, so the check after
                // it is needed to leave the outer loop.
                foreach (DrawingItem item in world.EditablesList.ToList())
                {
                    if (item is Entity entity)
                    {
                        segment = FindSegmentByPosition(entity, startPos, endPos);
                        if (segment != null) break;
                    }
                    else if (item is Group group)
                    {
                        // Handle entities within groups
                        foreach (DrawingItem member in group.GetEditables())
                        {
                            if (member is Entity memberEntity)
                            {
                                segment = FindSegmentByPosition(memberEntity, startPos, endPos);
                                if (segment != null) break;
                            }
                        }
                        if (segment != null) break;
                    }
                }

                if (segment != null)
                {
                    DeleteSegmentCommand deleteSegmentCommand = new DeleteSegmentCommand(
                        world,
                        settings,
                        segment
                    );
                    // Executing now means later lookups search the drawing as it is after this
                    // segment is gone.
                    deleteSegmentCommand.Execute();
                    nestedCommand.AddCommand(deleteSegmentCommand);
                }
            }

            // Collect endpoint positions that are actually in selected segments
            var segmentEndpointPositions = new List<System.Drawing.PointF>();
            // Every endpoint of a selected segment is gathered so that vertices already handled by
            // a segment deletion are not deleted a second time.
            foreach (var (startPos, endPos) in segmentPositions)
            {
                segmentEndpointPositions.Add(startPos);
                segmentEndpointPositions.Add(endPos);
            }

            // Delete vertices that are NOT part of segment deletions (individually selected vertices)
            // Find them fresh after segment deletions to avoid stale references
            if (selectedVertexPositions.Count > 0)
            {
                List<System.Drawing.PointF> verticesToDelete = new List<System.Drawing.PointF>();
                foreach (System.Drawing.PointF pos in selectedVertexPositions)
                {
                    // For example, a selected vertex at (10, 5) with a selected segment from (0,
                    // 0) to (10, 5) is skipped, because its position matches that endpoint within
                    // 0.001.
                    if (!IsPositionInList(pos, segmentEndpointPositions))
                    {
                        verticesToDelete.Add(pos);
                    }
                }

                if (verticesToDelete.Count > 0)
                {
                    ArrayList freshVertices = new ArrayList();
                    foreach (System.Drawing.PointF pos in verticesToDelete)
                    {
                        // Search through all entities and groups in world to find fresh vertex references
                        Vertex? foundVertex = null;
                        
                        // The first item containing a matching vertex wins. A position found in no
                        // entity adds nothing, so freshVertices can hold fewer entries than
                        // verticesToDelete.
                        foreach (DrawingItem item in world.EditablesList.ToList())
                        {
                            if (item is Entity entity)
                            {
                                foundVertex = FindVertexByPosition(entity, pos);
                            }
                            else if (item is Group group)
                            {
                                // Search within group entities
                                foreach (DrawingItem member in group.GetEditables())
                                {
                                    if (member is Entity memberEntity)
                                    {
                                        foundVertex = FindVertexByPosition(memberEntity, pos);
                                        if (foundVertex != null) break;
                                    }
                                }
                            }
                            
                            if (foundVertex != null)
                            {
                                freshVertices.Add(foundVertex);
                                break; // Found it, stop searching
                            }
                        }
                    }

                    if (freshVertices.Count > 0)
                    {
                        // All vertices found are passed to one command, so they are deleted
                        // together instead of one command each.
                        DeleteVertexCommand deleteVertexCommand = new DeleteVertexCommand(
                            world,
                            settings,
                            freshVertices,
                            true
                        );
                        deleteVertexCommand.Execute();
                        nestedCommand.AddCommand(deleteVertexCommand);
                    }
                }
            }

            // Check for items that have fewer than three points left
            // Such items are removed
            Selection shortItems = new Selection();
            // Rescans after the segment and vertex deletions have executed. Group members are
            // checked individually, but a group itself is never added.
            foreach (DrawingItem item in world.EditablesList.ToList())
            {
                if (item is Group group)
                {
                    // Check entities within groups
                    foreach (DrawingItem member in group.GetEditables().ToList())
                    {
                        // For example, an entity that had four points and lost two now has two and
                        // was not in openBefore, so it is removed. A two-point item that existed
                        // before the operation is left as it was.
                        if (member.GetPoints().Count() < 3 && !openBefore.Contains(member))
                        {
                            shortItems.Add(member.GetSelectionItem());
                        }
                    }
                }
                else
                {
                    // Check standalone entities
                    if (item.GetPoints().Count() < 3 && !openBefore.Contains(item))
                    {
                        shortItems.Add(item.GetSelectionItem());
                    }
                }
            }
            if (shortItems.Count() > 0)
            {
                DeleteSelectionCommand deleteSelectionCommand = new DeleteSelectionCommand(world, settings, shortItems);
                deleteSelectionCommand.Execute();
                nestedCommand.AddCommand(deleteSelectionCommand);
            }

            // Added once, after all sub-commands have run. If the selection was not empty but no
            // segment or vertex was found, the nested command is still added with no sub-commands.
            GetHistory().Add(nestedCommand);
            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Uses the same per-axis test as PointsEqual with a tolerance of 0.001. An empty list
        /// returns false.
        /// </summary>
        private bool IsPositionInList(System.Drawing.PointF pos, List<System.Drawing.PointF> positions)
        {
            foreach (System.Drawing.PointF p in positions)
            {
                if (
                    Math.Abs(pos.X - p.X) < 0.001f
                    && Math.Abs(pos.Y - p.Y) < 0.001f
                )
                {
                    return true;
                }
            }
            return false;
        }
        
        
        /// <summary>
        /// Walks the entity's edges from vertex i to vertex (i + 1) % VertexCount, so the last edge
        /// wraps back to the first vertex. With four vertices, i = 3 pairs vertex 3 with vertex 0.
        /// A match in either direction returns a new EntitySegment built from the entity's current
        /// vertex objects. An entity with no vertices yields null.
        /// </summary>
        private EntitySegment? FindSegmentByPosition(
            Entity entity,
            System.Drawing.PointF startPos,
            System.Drawing.PointF endPos
        )
        {
            // Iterate through entity vertices to find segment with matching positions
            for (int i = 0; i < entity.VertexCount; i++)
            {
                Vertex v1 = entity.GetVertexAtPosition(i);
                Vertex v2 = entity.GetVertexAtPosition(
                    (i + 1) % entity.VertexCount
                );

                // Check if this segment matches the position pair (in either direction)
                bool forwardMatch =
                    PointsEqual(v1.Position, startPos, 0.001f)
                    && PointsEqual(v2.Position, endPos, 0.001f);
                bool reverseMatch =
                    PointsEqual(v1.Position, endPos, 0.001f)
                    && PointsEqual(v2.Position, startPos, 0.001f);

                if (forwardMatch || reverseMatch)
                {
                    return new EntitySegment(entity, v1, v2);
                }
            }

            return null;
        }


        /// <summary>
        /// Returns the first vertex in index order that lies within 0.001 of pos on both axes, or
        /// null if none does.
        /// </summary>
        private Vertex? FindVertexByPosition(Entity entity, System.Drawing.PointF pos)
        {
            // Iterate through entity vertices to find one with matching position
            for (int i = 0; i < entity.VertexCount; i++)
            {
                Vertex v = entity.GetVertexAtPosition(i);
                if (PointsEqual(v.Position, pos, 0.001f))
                {
                    return v;
                }
            }

            return null;
        }

        private bool PointsEqual(
            System.Drawing.PointF a,
            System.Drawing.PointF b,
            float tolerance
        )
        {
            // The test is a square box around each point, not a distance, and the comparison is
            // strict. With a tolerance of 0.001, (1.0, 2.0) and (1.0005, 2.0) are equal, while
            // (1.0, 2.0) and (1.002, 2.0) are not.
            return Math.Abs(a.X - b.X) < tolerance
                && Math.Abs(a.Y - b.Y) < tolerance;
        }
    }

}
