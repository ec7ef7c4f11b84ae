using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.Command;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Commands
{
    /// <summary>
    /// Command to apply nesting result - implements transaction pattern for live transforms
    /// Each placement is transformed independently using affine matrices
    /// </summary>
    public class ApplyNestingResultCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Execute and Unexecute both act on the drawing and the settings. The result and the job
        /// are only read.
        /// </summary>
        private readonly Drawing mWorld;
        private readonly DrawingSettings mSettings;
        private readonly NestingResult mNestingResult;
        private readonly NestingJob mJob;
        private readonly bool mRemoveOriginals;
        private readonly bool mCreateGroup;
        private readonly double mTopMargin;
        private readonly double mBottomMargin;
        private Group mCreatedGroup;
        private int mNestedEntityCount;
        private int mUnnestedItemCount;
        /// <summary>
        /// Filled by Execute in order of application. Unexecute walks it to reverse each placement
        /// transform.
        /// </summary>
        private readonly List<TransformRecord> mTransformRecords;
        /// <summary>
        /// Every item RemoveNonEssentialItems took out of the drawing, kept so that Unexecute can
        /// add it back.
        /// </summary>
        private readonly List<DrawingItem> mRemovedEntities;
        
        /// <summary>
        /// Gets the count of entities that were actually nested (after filtering out group children)
        /// </summary>
        public int ActualNestedCount => mNestedEntityCount;
        
        /// <summary>
        /// Gets the count of items that fit the sheet but were not nested
        /// </summary>
        public int UnnestedCount => mUnnestedItemCount;

        private float mMaterialLength;
        private float mMaterialWidth;
        
        // Track positions of unnested items so they persist after Show/Hide/Show
        private readonly List<UnnestedMoveRecord> mUnnestedMoveRecords = new();
        /// <summary>
        /// Union of the unnested items' bounds after their moves. It stays Empty when nothing was
        /// moved.
        /// </summary>
        private RectangleF mUnnestedBounds = RectangleF.Empty;

        #endregion

        #region Constructor

        public ApplyNestingResultCommand(
            Drawing world,
            DrawingSettings settings,
            NestingResult nestingResult,
            NestingJob job,
            bool removeOriginals = false,
            bool createGroup = true,
            double topMargin = 0,
            double bottomMargin = 0,
            float materialLength = 0,
            float materialWidth = 0)
        {
            // The four references are required. The flags, margins and material sizes may be left
            // at their defaults.
            mWorld = world ?? throw new ArgumentNullException(nameof(world));
            mSettings = settings ?? throw new ArgumentNullException(nameof(settings));
            mNestingResult = nestingResult ?? throw new ArgumentNullException(nameof(nestingResult));
            mJob = job ?? throw new ArgumentNullException(nameof(job));
            mRemoveOriginals = removeOriginals;
            mCreateGroup = createGroup;
            mTopMargin = topMargin;
            mBottomMargin = bottomMargin;
            mMaterialLength = materialLength;
            mMaterialWidth = materialWidth;
            mTransformRecords = new List<TransformRecord>();
            mRemovedEntities = new List<DrawingItem>();
        }

        #endregion

        /// <summary>
        /// Record of a transformation applied to an entity for undo purposes
        /// </summary>
        private class TransformRecord
        {
            /// <summary>
            /// Exactly one of Entity and Group is set. YMatrix already includes the bottom margin,
            /// so undo moves back by exactly what was applied.
            /// </summary>
            public Entity Entity { get; set; }
            public Group Group { get; set; }
            public float XMatrix { get; set; }
            public float YMatrix { get; set; }
            public float Angle { get; set; }

            /// <summary>
            /// Entity wins if both are set. The result is null if neither is, and Unexecute then
            /// skips the record.
            /// </summary>
            public DrawingItem GetItem() => (DrawingItem)Entity ?? (DrawingItem)Group;
        }

        /// <summary>
        /// Record of a translation applied to an unnested item for undo/serialization purposes
        /// </summary>
        private class UnnestedMoveRecord
        {
            /// <summary>
            /// VectorX and VectorY are the translation that was applied, so undo applies their
            /// negation.
            /// </summary>
            public Entity Entity { get; set; }
            public Group Group { get; set; }
            public float VectorX { get; set; }
            public float VectorY { get; set; }

            public DrawingItem GetItem() => (DrawingItem)Entity ?? (DrawingItem)Group;
        }

        #region ICommand Implementation

        public string GetDescription()
        {
            // The count comes from the engine result, not from ActualNestedCount, so it can differ
            // from the number of items actually moved.
            return $"Apply Nesting Result ({mNestingResult.TotalPartsNested} parts)";
        }

        public void Execute()
        {
            // A redo applies the result afresh: the records of the last application go
            mTransformRecords.Clear();
            mRemovedEntities.Clear();
            mUnnestedMoveRecords.Clear();
            // mUnnestedItemCount needs no reset here; it is overwritten below on every run.
            mNestedEntityCount = 0;

            // BUILD LOOKUP DICTIONARIES ONCE - O(N) time, O(N) space
            // This replaces O(M*N) Linq Where/FirstOrDefault calls in the nested loop
            
            // 1. Standalone parts lookup
            var partLookup = new Dictionary<string, PartQuantity>();
            foreach (var p in mJob.Parts)
            {
                // Indexer assignment means a later part with the same name replaces an earlier
                // one, so only the last such part can be transformed.
                partLookup[p.PartName] = p;
            }

            // 2. Clusters lookup
            var clusterLookup = new Dictionary<int, GroupCluster>();
            foreach (var c in mJob.Clusters)
            {
                // Likewise, a later cluster with the same ClusterId replaces an earlier one.
                clusterLookup[c.ClusterId] = c;
            }

            // Track which items were actually assigned to placements
            var nestedStandaloneNames = new HashSet<string>();
            // These sets turn a second placement for the same name or cluster into a no-op, so
            // each item moves at most once per run.
            var nestedClusterIds = new HashSet<int>();
            var nestedEntities = new List<Entity>();
            var nestedGroupsToKeep = new List<Group>();

            // Apply transforms to each placement - transactional transform tracking
            // The engine returns ABSOLUTE coordinates, not deltas
            // No correction hacking or pre-transform work - engine geometry is authoritative
            foreach (var sheet in mNestingResult.NestedSheets)
            {
                // A sheet without placements contributes nothing and is not an error.
                if (sheet.Placements == null) continue;
                
                foreach (var placement in sheet.Placements)
                {
                    // GUARD 1: Skip placements whose PartName is not numeric or is a group child
                    if (!int.TryParse(placement.PartName, out int clusterId) || GroupCluster.IsClusterChild(clusterId))
                    {
                        continue;
                    }

                    // GUARD 2: Check if cluster ID refers to a group (if not a child)
                    if (clusterLookup.TryGetValue(clusterId, out var cluster))
                    {
                        if (!nestedClusterIds.Contains(clusterId))
                        {
                            TransformGroupInPlace(cluster.Group, placement);
                            nestedClusterIds.Add(clusterId);
                            nestedGroupsToKeep.Add(cluster.Group);
                            
                            // A whole cluster counts as one nested item, the same as one
                            // standalone part.
                            mNestedEntityCount++;
                        }
                    }
                    else if (partLookup.TryGetValue(placement.PartName, out var partQ))
                    {
                        // Only transform if this part was NOT nested with a cluster
                        // And only if we haven't already applied this placement (distinct)
                        if (!nestedStandaloneNames.Contains(placement.PartName))
                        {
                            TransformEntityInPlace(partQ.Entity, placement);
                            nestedStandaloneNames.Add(placement.PartName);
                            nestedEntities.Add(partQ.Entity);
                            
                            mNestedEntityCount++;
                        }
                    }
                }
            }

            // Identify unnested items: parts/clusters NOT in any placement
            var unnestedParts = mJob.Parts.Where(p => !nestedStandaloneNames.Contains(p.PartName)).ToList();
            var unnestedClusters = mJob.Clusters.Where(c => !nestedClusterIds.Contains(c.ClusterId)).ToList();
            int unnestedCount = unnestedParts.Count + unnestedClusters.Count;
            mUnnestedItemCount = unnestedCount; // Store for display to user

            // Reset before the moves, because UpdateUnnestedBounds only grows the rectangle it is
            // given.
            mUnnestedBounds = RectangleF.Empty;
            // Parts must be moved before clusters. MoveUnnestedGroups starts its row after the
            // right edge of any part already below the sheet.
            if (unnestedParts.Count > 0)
            {
                // Pull unnested parts back in from below the sheet
                MoveUnnestedItems(unnestedParts, nestedEntities);
            }

            if (unnestedClusters.Count > 0)
            {
                // Pull unnested clusters back in from below the sheet
                MoveUnnestedGroups(unnestedClusters, nestedEntities, nestedGroupsToKeep);
            }

            // Clearing on empty keeps a rectangle from an earlier run from being shown again.
            if (!mUnnestedBounds.IsEmpty)
            {
                mSettings.SetUnnestedItemsBounds(mUnnestedBounds);
            }
            else
            {
                mSettings.ClearUnnestedItemsBounds();
            }

            // Identify entities to keep
            var unnestedOriginals = unnestedParts.Select(p => p.Entity).Where(e => e != null).ToList();
            // Every cluster's group is protected, placed or not. The unplaced ones were moved
            // below the sheet above.
            var groupsToKeep = mJob.Clusters.Select(c => c.Group).ToList();

            // Remove leftover duplicate parts from the original drawing
            RemoveNonEssentialItems(nestedEntities, unnestedOriginals, groupsToKeep);

            // Clear current selection to prevent issues with internal Deselect/trace calls
            // and Cyotek internal TransformMoveEditable bugs
            mWorld.GetSelection().RemoveAll(true);
        }

        /// <summary>
        /// Rotation about the world origin comes first, then translation to the engine's absolute
        /// position. Swapping the two would swing the translated part around the origin. Example:
        /// X=10, Y=5 and a bottom margin of 0.5 translate by (10, 5.5).
        /// </summary>
        private void TransformEntityInPlace(Entity entity, NestedPartPlacement placement)
        {
            // Engine returns absolute coordinates, not deltas
            // Use matrix transform directly without correction hacking
            float finalAngle = (float)placement.Angle;
            // The bottom margin shifts every placement in y. The recorded value includes it, so
            // undo removes it too.
            float finalY = (float)placement.YMatrix + (float)mBottomMargin;
            
            var record = new TransformRecord
            {
                Entity = entity,
                XMatrix = (float)placement.XMatrix,
                YMatrix = finalY,
                Angle = finalAngle
            };
            // The record is stored before the transform, with the same values the transform uses.
            mTransformRecords.Add(record);

            using (var matrix = new Matrix())
            {
                // A throwaway Selection moves just this item without touching the drawing's own
                // selection.
                Selection tempSelection = new Selection();
                var selItem = entity.GetSelectionItem();
                tempSelection.Add(selItem, true);

                // Angles are in degrees, as Matrix.RotateAt takes them. Anything within 0.001 of
                // zero skips the rotation.
                if (Math.Abs(finalAngle) > 0.001f)
                {
                    matrix.RotateAt(finalAngle, new PointF(0, 0), MatrixOrder.Append);
                    tempSelection.Transform(matrix);
                    // Reset so the translation below is not composed onto the rotation already
                    // applied.
                    matrix.Reset();
                }

                matrix.Translate((float)placement.XMatrix, finalY);
                tempSelection.Transform(matrix);
            }

            // Set material color for nested part
            mSettings.GetColorizer()?.SetColor(entity.GetSelectionItem(), mSettings.GetColorizer()?.GetEntityOutlineColor() ?? Color.Black);
        }

        /// <summary>
        /// Same steps as TransformEntityInPlace, so Unexecute can reverse groups and entities with
        /// one routine.
        /// </summary>
        private void TransformGroupInPlace(Group group, NestedPartPlacement placement)
        {
            // Engine returns absolute coordinates, not deltas
            // Use matrix transform directly without correction hacking
            float finalAngle = (float)placement.Angle;
            float finalY = (float)placement.YMatrix + (float)mBottomMargin;
            
            var record = new TransformRecord
            {
                Entity = null,
                Group = group,
                XMatrix = (float)placement.XMatrix,
                YMatrix = finalY,
                Angle = finalAngle
            };
            mTransformRecords.Add(record);

            using (var matrix = new Matrix())
            {
                Selection tempSelection = new Selection();
                var selItem = group.GetSelectionItem();
                tempSelection.Add(selItem, true);

                if (Math.Abs(finalAngle) > 0.001f)
                {
                    matrix.RotateAt(finalAngle, new PointF(0, 0), MatrixOrder.Append);
                    tempSelection.Transform(matrix);
                    matrix.Reset();
                }

                matrix.Translate((float)placement.XMatrix, finalY);
                tempSelection.Transform(matrix);
            }

            // Set material color for all entities within the nested group
            foreach (var child in group.GetEditables())
            {
                // Only direct children that are entities get the colour; other editables keep
                // theirs.
                if (child is Entity entityChild)
                {
                    mSettings.GetColorizer()?.SetColor(entityChild.GetSelectionItem(), mSettings.GetColorizer()?.GetEntityOutlineColor() ?? Color.Black);
                }
            }
        }

        /// <summary>
        /// Reverse a transform that violates constraints
        /// MUST match the forward transform logic exactly
        /// </summary>
        private void ReverseTransformForOverflow(Entity entity, TransformRecord record)
        {
            // Inverse of the forward order. The forward move is p -> R p + t, so undo subtracts t
            // first, then rotates by -angle.
            using (var matrix = new Matrix())
            {
                Selection tempSelection = new Selection();
                var selItem = entity.GetSelectionItem();
                tempSelection.Add(selItem, true);

                // Reverse the translation
                matrix.Translate(-record.XMatrix, -record.YMatrix);
                tempSelection.Transform(matrix);

                // Reverse the rotation
                matrix.Reset();
                // Same 0.001 threshold as the forward step, so a rotation skipped there is skipped
                // here as well.
                if (Math.Abs(record.Angle) > 0.001f)
                {
                    // Reversing angle: -(Angle)
                    matrix.RotateAt(-record.Angle, new PointF(0, 0), MatrixOrder.Append);
                    tempSelection.Transform(matrix);
                }
            }
        }

        /// <summary>
        /// Reverse a transform that violates constraints for a group.
        /// MUST match the forward transform logic exactly.
        /// </summary>
        private void ReverseTransformForOverflowGroup(Group group, TransformRecord record)
        {
            // Group counterpart of ReverseTransformForOverflow, with the same inverse order and
            // the same threshold.
            using (var matrix = new Matrix())
            {
                Selection tempSelection = new Selection();
                var selItem = group.GetSelectionItem();
                tempSelection.Add(selItem, true);

                // Reverse the translation
                matrix.Translate(-record.XMatrix, -record.YMatrix);
                tempSelection.Transform(matrix);

                // Reverse the rotation
                matrix.Reset();
                if (Math.Abs(record.Angle) > 0.001f)
                {
                    // Reversing angle: -(Angle)
                    matrix.RotateAt(-record.Angle, new PointF(0, 0), MatrixOrder.Append);
                    tempSelection.Transform(matrix);
                }
            }
        }

        /// <summary>
        /// Move unnested items below the sheet so user can see them easily
        /// Stacks them side-by-side below sheet with 5-unit clearance from sheet's bottom edge
        /// </summary>
        private void MoveUnnestedItems(List<PartQuantity> unnestedParts, List<Entity> nestedEntities)
        {
            // Standard width for moving unnested items
            float sheetWidth = (float)(mJob.Sheet?.Width ?? 36.0);
            // Items are placed with their bounding box top at Sheet.Width + 5, or at 41 when there
            // is no sheet. Their left edges start at x=0.
            float panningOffsetX = 0.0f;  // Initial horizontal offset at sheet's left edge
            
            // Position at 5-unit clearance below the sheet's outer bottom border
            float panningOffsetY = sheetWidth + 5.0f;
            
            // Items line up left to right with a 10-unit gap. With widths 4 and 6, they start at
            // x=0, x=14 and then x=30 for the next.
            foreach (var part in unnestedParts)
            {
                // A part without an entity is skipped and takes no slot in the row.
                if (part.Entity != null)
                {
                    var bbox = part.Entity.GetBoundingRectangle();
                    
                    // Calculate delta from current bbox position to target
                    float vectorX = panningOffsetX - bbox.Left;
                    // The delta moves the bbox top-left corner onto the slot. Example: bbox left
                    // 3, slot x 14 gives vectorX = 11.
                    float vectorY = panningOffsetY - bbox.Top;
                    
                    // Track this move so it persists after Show/Hide/Show
                    mUnnestedMoveRecords.Add(new UnnestedMoveRecord
                    {
                        Entity = part.Entity,
                        VectorX = vectorX,
                        VectorY = vectorY
                    });
                    
                    // Apply the vector translation
                    using (var matrix = new Matrix())
                    {
                        Selection tempSelection = new Selection();
                        tempSelection.Add(part.Entity.GetSelectionItem(), true);
                        matrix.Translate(vectorX, vectorY);
                        tempSelection.Transform(matrix);
                    }
                    
                    // Update bounding box coverage
                    var newBounds = part.Entity.GetBoundingRectangle();
                    // Bounds are read after the move, so the union describes where the items now
                    // sit.
                    UpdateUnnestedBounds(newBounds);
                    
                    // Move to next horizontal stacking slot
                    panningOffsetX += bbox.Width + 10.0f;
                    
                    // Set to Material Color so user can see it
                    mSettings.GetColorizer()?.SetColor(part.Entity.GetSelectionItem(), mSettings.GetColorizer()?.GetEntityOutlineColor() ?? Color.Black);
                    
                }
            }
        }

        /// <summary>
        /// Move unnested groups below the sheet so user can see them easily
        /// </summary>
        private void MoveUnnestedGroups(List<GroupCluster> unnestedClusters, List<Entity> nestedEntities, List<Group> nestedGroups)
        {
            // Standard width for moving unnested items
            float sheetWidth = (float)(mJob.Sheet?.Width ?? 36.0);
            // Clusters share the parts' row at the same y. Only their starting x differs.
            float panningOffsetX = 0.0f;  // Initial horizontal offset at sheet's left edge
            
            // Position at 5-unit clearance below the sheet's outer bottom border
            float panningOffsetY = sheetWidth + 5.0f;
            
            // First, count already-moved unnested parts to adjust starting X position
            foreach (var part in mJob.Parts)
            {
                if (part.Entity != null)
                {
                    var bounds = part.Entity.GetBoundingRectangle();
                    // Any part whose top is at or past the sheet-width line counts. That includes
                    // the parts just moved, whose tops sit at width + 5.
                    if (bounds.Top >= sheetWidth)
                    {
                        // Example: a moved part spanning x 14 to 20 makes the first cluster start
                        // at x 30.
                        panningOffsetX = Math.Max(panningOffsetX, bounds.Right + 10f);
                    }
                }
            }
            
            foreach (var cluster in unnestedClusters)
            {
                // A cluster without a group is skipped and takes no slot.
                if (cluster.Group != null)
                {
                    var bbox = cluster.Group.GetBoundingRectangle();
                    
                    // Calculate delta from current bbox position to target
                    float vectorX = panningOffsetX - bbox.Left;
                    // Same top-left alignment as for parts, using the group's bounding box.
                    float vectorY = panningOffsetY - bbox.Top;
                    
                    // Track this move so it persists after Show/Hide/Show
                    mUnnestedMoveRecords.Add(new UnnestedMoveRecord
                    {
                        Group = cluster.Group,
                        VectorX = vectorX,
                        VectorY = vectorY
                    });
                    
                    // Apply the vector translation
                    using (var matrix = new Matrix())
                    {
                        Selection tempSelection = new Selection();
                        tempSelection.Add(cluster.Group.GetSelectionItem(), true);
                        matrix.Translate(vectorX, vectorY);
                        tempSelection.Transform(matrix);
                    }
                    
                    // Update bounding box coverage
                    var newBounds = cluster.Group.GetBoundingRectangle();
                    // Parts and clusters add to one shared union, so the settings get a single
                    // rectangle for the whole row.
                    UpdateUnnestedBounds(newBounds);
                    
                    // Move to next horizontal stacking slot
                    panningOffsetX += bbox.Width + 10.0f;
                    
                    // Set child entities to Material Color so user can see them
                    foreach (var child in cluster.Group.GetEditables())
                    {
                        // As with nested groups, only entity children are coloured.
                        if (child is Entity entityChild)
                        {
                            mSettings.GetColorizer()?.SetColor(entityChild.GetSelectionItem(), mSettings.GetColorizer()?.GetEntityOutlineColor() ?? Color.Black);
                        }
                    }
                    
                }
            }
        }

        private void UpdateUnnestedBounds(RectangleF itemBounds)
        {
            // RectangleF.IsEmpty is true for zero width or zero height. A flat first item is
            // therefore replaced by the next one rather than merged into it.
            if (mUnnestedBounds.IsEmpty)
            {
                mUnnestedBounds = itemBounds;
            }
            else
            {
                float left = Math.Min(mUnnestedBounds.Left, itemBounds.Left);
                float top = Math.Min(mUnnestedBounds.Top, itemBounds.Top);
                float right = Math.Max(mUnnestedBounds.Right, itemBounds.Right);
                float bottom = Math.Max(mUnnestedBounds.Bottom, itemBounds.Bottom);
                // Plain union. For example, (0,41,4,2) and (14,41,6,3) give (0,41,20,3).
                mUnnestedBounds = new RectangleF(left, top, right - left, bottom - top);
            }
        }

        /// <summary>
        /// Remove leftover items that were part of the nested selection but not actually placed
        /// (e.g., due to nesting constraints like overlapping limits or layouts)
        /// 
        /// SELECTIVE REMOVAL: Keep ALL nested items AND ALL protected items (groups, unnested).
        /// Every other item in the drawing is removed.
        /// </summary>
        private void RemoveNonEssentialItems(List<Entity> nestedEntities, List<Entity> unnestedEntities, List<Group> groupsToKeep = null)
        {
            // This will contain all items that should be KEPT
            var itemsToKeep = new HashSet<DrawingItem>();

            // 1. Keep all nested entities (which are now positioned)
            foreach (var entity in nestedEntities)
            {
                // Entities are compared as the drawing items themselves.
                itemsToKeep.Add(entity);
            }

            // 2. Keep all unnested entities (also re-positioned below sheet)
            foreach (var entity in unnestedEntities)
            {
                // Null entries are skipped, so callers may pass lists with gaps.
                if (entity != null)
                {
                    itemsToKeep.Add(entity);
                }
            }

            // 3. Keep all nested groups and their children
            if (groupsToKeep != null)
            {
                // A protected group is kept as one item. Its children are not looked at here.
                foreach (var group in groupsToKeep)
                {
                    if (group != null)
                    {
                        itemsToKeep.Add(group);
                    }
                }
            }

            // 4. First collect all items to delete without modifying the DrawingItemsList
            var itemsToDelete = new List<DrawingItem>();
            // Deleting is done in a second pass, because removing from the list being enumerated
            // would break the loop.
            foreach (var item in mWorld.DrawingItemsList)
            {
                // Entity and Group items are deleted unless protected
                if (item is Entity || item is Group)
                {
                    if (!itemsToKeep.Contains(item))
                    {
                        // Entities and groups survive only when protected. Every other kind of
                        // item is always deleted.
                        itemsToDelete.Add(item);
                    }
                }
                else
                {
                    // Non-Entity/Group items are deleted as well
                    itemsToDelete.Add(item);
                }
            }

            // 5. Now remove the collected items using world.Remove
            foreach (var item in itemsToDelete)
            {
                // Recorded before removal, in removal order, for Unexecute to add back.
                mRemovedEntities.Add(item);
                mWorld.Remove(item);
            }
        }

        public void Unexecute()
        {
            // The unnested-items rectangle belongs only to an applied result, so it goes first.
            mSettings.ClearUnnestedItemsBounds();

            // Restore removed entities
            foreach (var removed in mRemovedEntities)
            {
                // Removed items are added back before any transform is reversed, so the drawing is
                // whole again.
                if (removed != null)
                    mWorld.Add(removed);
            }

            // Restore each transformed entity to its ORIGINAL position
            foreach (var record in mTransformRecords)
            {
                // Same inverse order and 0.001 threshold as ReverseTransformForOverflow, which
                // keeps undo exact for both entities and groups.
                var item = record.GetItem();
                if (item != null)
                {
                    using (var matrix = new Matrix())
                    {
                        Selection tempSelection = new Selection();
                        tempSelection.Add(item.GetSelectionItem(), true);
                        
                        // Reverse the translation
                        matrix.Translate(-record.XMatrix, -record.YMatrix);
                        tempSelection.Transform(matrix);

                        // Reverse the rotation
                        matrix.Reset();
                        if (Math.Abs(record.Angle) > 0.001f)
                        {
                            // Reversing angle: -(Angle)
                            matrix.RotateAt(-record.Angle, new PointF(0, 0), MatrixOrder.Append);
                            tempSelection.Transform(matrix);
                        }
                    }
                }
            }

            // Reverse unnested item translations so they return to their pre-apply positions
            foreach (var moveRecord in mUnnestedMoveRecords)
            {
                // Each unnested move is undone by its negated vector. These were pure
                // translations, so order does not matter.
                var item = moveRecord.GetItem();
                if (item != null)
                {
                    using (var matrix = new Matrix())
                    {
                        Selection tempSelection = new Selection();
                        tempSelection.Add(item.GetSelectionItem(), true);
                        
                        // Reverse the unnested translation
                        matrix.Translate(-moveRecord.VectorX, -moveRecord.VectorY);
                        tempSelection.Transform(matrix);
                    }
                }
            }

            // Remove the material bounding box drawing item
            var boundingBoxDrawingItem = mSettings.GetRegisteredDrawingItem("MaterialBoundingBox");
            // The material bounding box is looked up by name. Nothing happens when none was
            // registered.
            if (boundingBoxDrawingItem != null)
            {
                mWorld.RemoveDrawingItem(boundingBoxDrawingItem);
                // Unregistered after removal, so a later lookup does not return an item no longer
                // in the drawing.
                mSettings.UnregisterDrawingItem("MaterialBoundingBox");
            }

            // Fire nesting restored event so UI buttons are properly updated
            if (mSettings is PartsDesignControl settingsControl)
            {
                // The event fires only when the settings object is the control itself.
                settingsControl.FireNestingUndone();
            }

            // Zoom extents runs last, after every item is back in place.
            mSettings.Execute("Zoom Extents", Array.Empty<object>());
        }
        
        #endregion

        #region Persistence

        /// <summary>
        /// Serialize the nesting placements for redo capability
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            var placementsList = new List<Dictionary<string, object>>();
            foreach (var sheet in mNestingResult.NestedSheets)
            {
                // Every placement from the result is written, including those Execute skipped.
                foreach (var placement in sheet.Placements)
                {
                    placementsList.Add(new Dictionary<string, object>
                    {
                        ["PartId"] = placement.PartId.ToString(),
                        ["PartName"] = placement.PartName,
                        ["X"] = placement.X,
                        ["Y"] = placement.Y,
                        ["Angle"] = placement.Angle,
                        ["IsMirrored"] = placement.IsMirrored
                    });
                }
            }

            // Capture original part IDs so we can find matching entities in the world
            var partIdList = new List<string>();
            foreach (var pq in mJob.Parts)
            {
                // Part ids are written as strings, in the job's order.
                partIdList.Add(pq.PartId.ToString());
            }

            // Deserialize always throws NotSupportedException, so this dictionary cannot be turned
            // back into a command.
            return new Dictionary<string, object>
            {
                ["CommandType"] = "ApplyNestingResultCommand",
                ["Placements"] = placementsList,
                ["PartIds"] = partIdList,
                ["RemoveOriginals"] = mRemoveOriginals,
                ["CreateGroup"] = mCreateGroup,
                ["StrategyUsed"] = mNestingResult.StrategyUsed.ToString()
            };
        }

        /// <summary>
        /// Static factory to reconstruct from serialized data during RestoreUndoHistory
        /// </summary>
        public static ICommand Deserialize(Dictionary<string, object> data, Drawing drawing, DrawingSettings settings)
        {
            // Full reconstruction requires the original NestingResult and NestingJob objects,
            // which are not available from raw data.
            throw new NotSupportedException("ApplyNestingResultCommand cannot be fully deserialized. The nesting result and job state are required.");
        }

        #endregion
    }
}
