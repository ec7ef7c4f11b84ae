using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Command;

// Add type alias to disambiguate PreciseScaleCommand
using VariableGeometryPreciseScaleCommand = PartsDesignControl.Command.VariableGeometry.PreciseScaleCommand;

namespace PartsDesignControl.Operation {
    /// <summary>
    /// Provides precise scaling operations for selected items through a unified interface.
    /// Supports both standard scaling (replacing items) and keep-original scaling (creating guides).
    /// </summary>
    public class OperationPreciseScale : Operation {

        /// <summary>
        /// Inner class to encapsulate validation results for better code organization
        /// </summary>
        private class ValidationResult
        {
            public bool IsValid { get; }
            public string ErrorMessage { get; }

            public ValidationResult(bool isValid, string errorMessage)
            {
                IsValid = isValid;
                ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// operation name
        /// </summary>
        /// <returns></returns>
        public override string GetName() {
            return "Scale";
        }

        /// <summary>
        /// return newinstance
        /// </summary>
        /// <returns>returns a new instance of the object</returns>
        public override Operation NewInstance() {
            return new OperationPreciseScale();
        }

        /// <summary>
        /// Executes the precise scaling operation with the specified width value
        /// </summary>
        /// <param name="args">Expected arguments: [double width, string unit, bool keepOriginal]</param>
        /// <returns>Operation result indicating success or failure</returns>
        public override OperationType Execute(params object[] args) {
            try {
                // Step 1: Auto-ungroup and select specific item BEFORE any other operations
                // This ensures the user's selection is preserved throughout the process
                AutoUngroupAndSelectSpecificItem();
                
                // Step 2: Validate parameters
                if (args == null || args.Length < 3) {
                    GetSettings().NotifyUser("Invalid parameters for precise scaling.", true);
                    return OperationType.OneTimeOperationError;
                }

                // These casts throw on the wrong type, such as an int in place of a double. The
                // catch below turns that into a message to the user.
                double value = (double)args[0];
                string unit = (string)args[1];
                bool keepOriginal = args.Length > 2 ? (bool)args[2] : false;

                // Step 3: Validate selection state
                Selection selection = GetWorld().GetSelection();
                // Rejects an empty selection, items with no drawing item, and items whose bounds
                // have zero width or height, such as a horizontal line.
                ValidationResult v = ValidateSelection(selection);
                if (!v.IsValid) {
                    GetSettings().NotifyUser(v.ErrorMessage, true);
                    return OperationType.OneTimeOperationError;
                }

                // Step 4: Execute scaling based on mode
                if (keepOriginal) {
                    ProcessKeepOriginalMode(selection, value, unit);
                } else {
                    ProcessNormalMode(selection, value, unit);
                }

                // Step 5: Notify drawing the changed
                GetSettings().FireDrawingChanged();
                
                return OperationType.OneTimeOperation;
            } catch (Exception e) {
                GetSettings().NotifyUser($"Precise scaling failed: {e.Message}", true);
                return OperationType.OneTimeOperationError;
            }
        }


        /// <summary>
        /// Process keep original size mode - Create guide entities first, then scale
        /// </summary>
        private void ProcessKeepOriginalMode(Selection selection, double value, string unit) {
            // Step 1: Create guide entities from current selection BEFORE scaling
            CreateGuideEntitiesFromSelection(selection);
            
            // Step 2: Get the selected entities for scaling
            List<Entity> selectedEntities = new List<Entity>();
            // Guides were already taken from this selection, so they hold the shape from before
            // scaling. Only direct entities are scaled here, because groups were dissolved earlier
            // unless that ungroup failed.
            foreach (SelectionItem selectionItem in selection) {
                if (selectionItem.IsEntity()) {
                    Entity entity = (Entity)selectionItem.GetItem();
                    selectedEntities.Add(entity);
                }
            }
            
            // Step 3: Create scaled entities (but don't replace original yet)
            List<Entity> scaledEntities = new List<Entity>();
            foreach (Entity entity in selectedEntities) {
                // Returns null when scaling fails, and that entity is skipped. Each result is
                // added to the world here, and the command below is recorded without its Execute
                // being called.
                Entity scaledEntity = EntityHelper.CreateScaledEntity(entity, (float)value, unit, GetWorld(), GetSettings());
                if (scaledEntity != null) {
                    GetWorld().Add(scaledEntity);
                    // If no entity scales, no command is recorded, the originals keep their colour
                    // and the selection is not cleared.
                    scaledEntities.Add(scaledEntity);
                }
            }
            
            // Step 4: Create a command to handle keep original scaling properly
            if (scaledEntities.Count > 0) {
                // Create a special command that keeps original visible
                KeepOriginalScaleCommand cmd = new KeepOriginalScaleCommand(
                    GetWorld(),
                    GetSettings(),
                    selectedEntities,
                    scaledEntities,
                    (float)value,
                    unit);

                // Ensure original entities use the outline color
                foreach (Entity originalEntity in selectedEntities) {
                    // The originals stay in the drawing in the outline colour. The command also
                    // restores this colour on undo.
                    GetSettings().GetColorizer().SetColor(originalEntity.GetSelectionItem(), GetSettings().GetColorizer().GetEntityOutlineColor());
                }

                // Add command to history
                GetWorld().CommandStack.Add(cmd);
                
                // CRITICAL: Clear selection after keep original operation to prevent unwanted selection of new scaled entities
                GetWorld().GetSelection().RemoveAll(true);
            }
        }




        /// <summary>
        /// Process normal scaling mode - Replace original with scaled
        /// </summary>
        private void ProcessNormalMode(Selection selection, double value, string unit) {
            // Create guide entities first
            CreateGuideEntitiesFromSelection(selection);
            
            // Guides were created just above, so they keep the shape from before this command
            // changes the selection.
            VariableGeometryPreciseScaleCommand scaleCommand = new VariableGeometryPreciseScaleCommand(
                GetWorld(),
                GetSettings(),
                selection,
                (float)value,
                unit);
            // The command runs here and is then recorded. The ungroup command uses the same
            // run-then-add order.
            scaleCommand.Execute();
            GetWorld().CommandStack.Add(scaleCommand);
            
            // CRITICAL: Clear selection after scaling to prevent unwanted selection of scaled entities
            // This prevents the issue where scaled entities get automatically selected after scaling
            GetWorld().GetSelection().RemoveAll(true);
        }


        /// <summary>
        /// Cleans up existing guide entities that might conflict with new guides
        /// </summary>
        private bool CleanupExistingGuideEntities(Selection selection) {
            // Returns true only when every selected entity, including members of selected groups,
            // has a guide at its exact bounds. An empty selection or any exception gives false, so
            // new guides get created.
            try {
                // Collect guide entities to remove
                // DO NOT remove original entities or any entities not marked as GuideEntity
                List<Entity> entitiesToRemove = new List<Entity>();
                // Keyed by bounds, so two selected entities with identical bounds share one key
                // and the later replaces the earlier. entityProcessed still holds both, so the
                // earlier is never marked and the method returns false.
                Dictionary<RectangleF, Entity> selectedBounds = new Dictionary<RectangleF, Entity>();
                Dictionary<Entity, bool> entityProcessed = new Dictionary<Entity, bool>();
                
                // Get bounds of selected entities (these are the originals, not guides):
                foreach (SelectionItem selItem in selection) {
                    if (selItem.IsEntity()) {
                        Entity selectedEntity = (Entity)selItem.GetItem();
                        RectangleF bounds = selectedEntity.GetBoundingRectangle();
                        selectedBounds[bounds] = selectedEntity;
                        entityProcessed[selectedEntity] = false;
                    } else if (selItem.IsGrouping()) {
                        Group group = (Group)selItem.GetItem();
                        foreach (DrawingItem item in group.GetEditables()) {
                            if (item is Entity entity) {
                                RectangleF bounds = entity.GetBoundingRectangle();
                                selectedBounds[bounds] = entity;
                                entityProcessed[entity] = false;
                            }
                        }
                    }
                }
                
                // Find existing guide entities that might be problematic
                // ONLY check entities that are explicitly marked as GuideEntity
                foreach (var item in GetWorld().DrawingItems) {
                    // Only guides are considered, so originals and other entities are never
                    // removed here.
                    if (item is Entity existingEntity && existingEntity.GuideEntity) {
                        RectangleF existingBounds = existingEntity.GetBoundingRectangle();
                        
                        foreach (var selected in selectedBounds) {
                            RectangleF originalBounds = selected.Key;
                            Entity originalEntity = selected.Value;
                            
                                                    // Check if this guide is at the same position AND SIZE as the original entity
                        bool isSamePosition = Math.Abs(originalBounds.X - existingBounds.X) < 0.001f &&
                                             Math.Abs(originalBounds.Y - existingBounds.Y) < 0.001f &&
                                             Math.Abs(originalBounds.Width - existingBounds.Width) < 0.001f &&
                                             Math.Abs(originalBounds.Height - existingBounds.Height) < 0.001f;
                            
                            // A match within 0.001 on X, Y, width and height marks that original
                            // as covered, and the guide is kept.
                            if (isSamePosition) {
                                // A guide already exists at the exact position and size of this original entity
                                entityProcessed[originalEntity] = true;
                                // Do NOT break here - continue checking other original entities
                            } else {
                                // Check for overlapping guide entities that might cause the "stuck guide" issue
                                RectangleF expandedBounds = new RectangleF(
                                    originalBounds.X - 0.1f, 
                                    originalBounds.Y - 0.1f,
                                    originalBounds.Width + 0.2f, 
                                    originalBounds.Height + 0.2f);
                                    
                                // Otherwise a guide that touches the original's bounds, grown by
                                // 0.1 on every side, is removed. For example, (10,10,5,5) becomes
                                // (9.9,9.9,5.2,5.2). After the break, later originals are not
                                // compared against a guide already queued for removal.
                                if (expandedBounds.IntersectsWith(existingBounds)) {
                                    // This is a nearby guide entity that might conflict
                                    if (!entitiesToRemove.Contains(existingEntity)) {
                                        entitiesToRemove.Add(existingEntity);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // Remove the conflicting guide entities
                // DO NOT remove original entities or any entities not marked as GuideEntity
                foreach (Entity guideToRemove in entitiesToRemove) {
                    // Each guide is removed from the world and its colour entry dropped, so no
                    // colour is kept for an item that is gone.
                    GetWorld().RemoveDrawingItem(guideToRemove);
                    GetSettings().GetColorizer().RemoveColor(guideToRemove.GetSelectionItem());
                }
                
            // Check if all original entities have been processed (exist at same positions)
            if (entityProcessed.Count > 0 && entityProcessed.Values.All(processed => processed)) {
                // All original entities have guides at the same positions, cleanup successful
                return true;
            }
            
            // We've cleaned up some duplicates, but haven't confirmed all entities are covered
            return false;
        }
        catch (Exception) {
            return false;
        }
    }
        
        /// <summary>
        /// Creates guide entities from the currently selected entities before resizing
        /// </summary>
        private void CreateGuideEntitiesFromSelection(Selection selection) {
            // Any failure is swallowed so scaling still goes ahead. Guides added before the
            // failure stay in the world.
            try {
                // Remove any existing guide entities that might conflict
                bool allCoveredByExisting = CleanupExistingGuideEntities(selection);
                
                // When this is false, a guide is created for every selected entity, including
                // those whose exactly matching guide was kept by the cleanup.
                if (allCoveredByExisting) {
                    // Every original entity has a guide at the same position, no need to create more
                    return;
                }
                
                // Create guide entities for each selected entity that doesn't have one
                foreach (SelectionItem selItem in selection) {
                    if (selItem.IsEntity()) {
                        Entity entity = (Entity)selItem.GetItem();
                        
                        // Make sure original has a stable unique id that we can link to
                        CreateGuideEntitiesCommand.EnsureUniqueId(entity);
                        
                        // Create a clone to use as guide
                        Entity guideEntity = (Entity)entity.Clone(GetSettings());
                        // The clone would otherwise carry the source's id. The link back is kept
                        // in GuideSourceUniqueId instead, which is why the source id is ensured
                        // first.
                        guideEntity.UniqueId = null; // Remove ID to avoid conflicts
                        guideEntity.GuideEntity = true;
                        // Guides are kept out of the artwork output.
                        guideEntity.DisplayInArtwork = false;
                        guideEntity.GuideSourceUniqueId = entity.UniqueId;
                        
                        // Set guide color using the proper colorizer settings
                        GetSettings().GetColorizer().SetColor(guideEntity.GetSelectionItem(), GetSettings().GetColorizer().GetGuideEntityColor());
                        
                        // Add to world
                        GetWorld().AddDrawingItem(guideEntity);
                    }
                    else if (selItem.IsGrouping()) {
                        Group group = (Group)selItem.GetItem();
                        foreach (DrawingItem item in group.GetEditables()) {
                            if (item is Entity entity) {
                                CreateGuideEntitiesCommand.EnsureUniqueId(entity);

                                // Create a clone to use as guide
                                Entity guideEntity = (Entity)entity.Clone(GetSettings());
                                // Same steps as for a single entity, applied to each entity in the
                                // group.
                                guideEntity.UniqueId = null; // Remove ID to avoid conflicts
                                guideEntity.GuideEntity = true;
                                guideEntity.DisplayInArtwork = false;
                                guideEntity.GuideSourceUniqueId = entity.UniqueId;
                                
                                // Set guide color using the proper colorizer settings
                                GetSettings().GetColorizer().SetColor(guideEntity.GetSelectionItem(), GetSettings().GetColorizer().GetGuideEntityColor());
                                
                                // Add to world
                                GetWorld().AddDrawingItem(guideEntity);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
                // If guide creation fails, continue with scaling anyway
                // We don't want to break the scaling operation if guide creation has issues
            }
        }

        /// <summary>
        /// Validates the current selection to ensure it's valid for precise scaling.
        /// </summary>
        /// <param name="selection">The selection to validate</param>
        /// <returns>A result telling whether the selection is valid for scaling, with an error message if not</returns>
        private ValidationResult ValidateSelection(Selection selection) {
            if (selection == null || selection.Count() == 0) {
                return new ValidationResult(false, "No items selected. Please select one or more geometric items to scale.");
            }

            // Check if all selected items are scalable (not empty or invalid geometry)
            foreach (SelectionItem item in selection) {
                DrawingItem drawingItem = item.GetItem();
                if (drawingItem == null) {
                    return new ValidationResult(false, "Selection contains invalid items. Please select valid geometric objects.");
                }

                // Check if item has valid geometry
                try {
                    // Any exception from reading bounds counts as invalid geometry and is not
                    // rethrown.
                    RectangleF bounds = drawingItem.GetBoundingRectangle();
                    if (bounds.Width <= 0 || bounds.Height <= 0) {
                        return new ValidationResult(false, "Selected items must have positive dimensions to be scaled.");
                    }
                }
                catch {
                    return new ValidationResult(false, "Unable to determine bounds for selected items. Please select scalable geometric objects.");
                }
            }
            return new ValidationResult(true, null);
        }

        #region Mouse Event Stubs
        /// <summary>
        /// Mouse down event - not used for this operation but required by base class
        /// </summary>
        public override void MouseDown(DrawingSettings settings, Drawing m) {
            // Precise scaling is executed via dialog, not mouse interaction
        }

        /// <summary>
        /// Mouse move event - not used for this operation but required by base class
        /// </summary>
        public override void MouseMove(DrawingSettings settings, Drawing m) {
            // Precise scaling is executed via dialog, not mouse interaction
        }

        /// <summary>
        /// Mouse up event - not used for this operation but required by base class
        /// </summary>
        public override void MouseUp(DrawingSettings settings, Drawing m) {
            // Precise scaling is executed via dialog, not mouse interaction
        }
        #endregion

        /// <summary>
        /// Indicates whether the selection should be wiped after executing precise scaling.
        /// Using false to maintain selection for keep-original operations.
        /// </summary>
        /// <returns>False to preserve selection (needed for keep-original mode)</returns>
        public override bool WipeSelection() {
            // Both scaling modes clear the selection themselves after they run.
            return false;
        }



        /// <summary>
        /// Automatically ungroups grouped items and selects the specific item from the original selection
        /// </summary>
        private void AutoUngroupAndSelectSpecificItem()
        {
            // Does nothing unless a group is selected. Errors are swallowed, so scaling carries on
            // with whatever selection exists, possibly after a partial ungroup.
            try
            {
                Selection currentSelection = GetWorld().GetSelection();
                
                // Step 1: Identify all groups that need to be ungrouped
                List<Group> groupsToUngroup = new List<Group>();
                // Group members are collected before ungrouping so they can be reselected once the
                // groups are gone.
                List<SelectionItem> allSelectedItems = new List<SelectionItem>();
                
                foreach (SelectionItem selectionItem in currentSelection)
                {
                    if (selectionItem.IsGrouping())
                    {
                        Group group = (Group)selectionItem.GetItem();
                        groupsToUngroup.Add(group);
                        
                        // Collect all items from the group
                        foreach (SelectionItem groupItem in group.GetSelection())
                        {
                            allSelectedItems.Add(groupItem);
                        }
                    }
                    else
                    {
                        allSelectedItems.Add(selectionItem);
                    }
                }
                
                // Step 2: Ungroup all groups if any exist
                if (groupsToUngroup.Count > 0)
                {
                    // Create and execute ungroup command for all groups
                    UnGroupCommand ungroupCommand = new UnGroupCommand(GetWorld(), GetSettings());
                    foreach (Group group in groupsToUngroup)
                    {
                        ungroupCommand.AddGrouping(group);
                    }
                    ungroupCommand.Execute();
                    GetWorld().CommandStack.Add(ungroupCommand);
                    
                    // Step 3: Clear selection and select the specific item
                    Selection newSelection = GetWorld().GetSelection();
                    // The selection is rebuilt from the collected items: the former group members
                    // plus the items that were selected directly.
                    newSelection.RemoveAll(true);
                    
                    // Step 4: Select all items collected from the original selection
                    foreach (SelectionItem itemToSelect in allSelectedItems)
                    {
                        newSelection.Add(itemToSelect, true);
                    }
                    
                    // Step 5: Notify that drawing changed
                    GetSettings().FireDrawingChanged();
                }
            }
            catch
            {
                // Silently handle any errors to avoid disrupting the main operation
            }
        }

        /// <summary>
        /// Helper class for keep original scaling that properly handles command tracking
        /// </summary>
        private class KeepOriginalScaleCommand : Command.ICommand {
            private readonly Drawing mDrawing;
            private readonly DrawingSettings mSettings;
            private readonly List<Entity> mOriginalEntities;
            private readonly List<Entity> mScaledEntities;
            private readonly float mValue;
            private readonly string mUnit;
            private readonly Dictionary<Entity, Color> mOriginalColors;
            
            public KeepOriginalScaleCommand(Drawing drawing, DrawingSettings settings, List<Entity> originalEntities, List<Entity> scaledEntities, float value, string unit) {
                mDrawing = drawing;
                mSettings = settings;
                // The lists are copied, so later changes to the caller's lists do not affect undo
                // or redo.
                mOriginalEntities = new List<Entity>(originalEntities);
                mScaledEntities = new List<Entity>(scaledEntities);
                mValue = value;
                mUnit = unit;
                
                // Store original colors to restore them on undo
                mOriginalColors = new Dictionary<Entity, Color>();
                foreach (Entity entity in originalEntities) {
                    // Records the outline colour, not each entity's current colour, so undo sets
                    // the originals to the outline colour.
                    mOriginalColors[entity] = mSettings.GetColorizer().GetEntityOutlineColor();
                }
            }
            
            public string GetDescription() {
                return $"Scale (Keep Original) {mValue:F2} {mUnit}";
            }
            
            public void Execute() {
                // Step 1: Make scaled entities visible
                foreach (Entity scaledEntity in mScaledEntities) {
                    // ProcessKeepOriginalMode adds the scaled entities itself and never calls this
                    // method, so it runs only when invoked through the command stack.
                    mDrawing.Add(scaledEntity);
                }
                
                // Step 2: Set original entities to proper outline color (they should already be this)
                foreach (Entity originalEntity in mOriginalEntities) {
                    mSettings.GetColorizer().SetColor(originalEntity.GetSelectionItem(), mSettings.GetColorizer().GetEntityOutlineColor());
                }
                
                // Step 3: Clear selection to prevent issues
                mDrawing.GetSelection().RemoveAll(true);
                
                // Step 4: Fire change notification and redraw
                mSettings.FireDrawingChanged();
                mSettings.Invalidate();
            }
            
            public void Unexecute() {
                // Step 1: Remove the scaled entities from drawing
                foreach (Entity scaledEntity in mScaledEntities) {
                    // Takes each scaled entity out of its group or the drawing, then out of the
                    // drawing items, and drops its colour.
                    EntityHelper.RemoveFromDrawing(scaledEntity, mDrawing, mSettings);
                }
                
                // Step 2: Restore original entities to their proper colors
                foreach (Entity originalEntity in mOriginalEntities) {
                    if (mOriginalColors.ContainsKey(originalEntity)) {
                        mSettings.GetColorizer().SetColor(originalEntity.GetSelectionItem(), mOriginalColors[originalEntity]);
                    }
                }
                
                // Step 3: Clear selection to prevent issues
                mDrawing.GetSelection().RemoveAll(true);
                
                // Step 4: Fire change notification and redraw
                mSettings.FireDrawingChanged();
                mSettings.Invalidate();
            }
        }

        /// <summary>
        /// Helper class for creating scaled entities without major code duplication
        /// </summary>
        private static class EntityHelper {
            public static Entity CreateScaledEntity(Entity entity, float value, string unit, Drawing drawing, DrawingSettings settings) {
                try {
                    // The temporary selection exists only to construct the command, which is never
                    // executed or recorded.
                    Selection tempSelection = new Selection();
                    tempSelection.Add(entity.GetSelectionItem(), true);
                    VariableGeometryPreciseScaleCommand tempCommand = new VariableGeometryPreciseScaleCommand(
                        drawing, settings, tempSelection, value, unit);
                    // Uses reflection on a non-public method named ProcessEntity. If it is renamed
                    // or its signature changes, the lookup or call fails, null comes back and the
                    // caller silently skips the entity.
                    var method = typeof(VariableGeometryPreciseScaleCommand).GetMethod("ProcessEntity", 
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    return method?.Invoke(tempCommand, new object[] { entity, settings }) as Entity;
                }
                catch {
                    return null;
                }
            }
            
            public static void RemoveFromDrawing(Entity entity, Drawing drawing, DrawingSettings settings) {
                // Any failure is swallowed, and steps already done before it are not rolled back.
                try {
                    Group containingGroup = GroupHelper.GetGroupContainingEntity(drawing, entity);
                    if (containingGroup != null) {
                        containingGroup.Remove(entity.GetSelectionItem());
                    } else {
                        drawing.Remove(entity);
                    }
                    drawing.RemoveDrawingItem(entity);
                    settings.GetColorizer().RemoveColor(entity.GetSelectionItem());
                }
                catch {
                }
            }
        }

    }
}
