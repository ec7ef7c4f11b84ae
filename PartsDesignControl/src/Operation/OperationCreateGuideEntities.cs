/*
 * Execute runs a CreateGuideEntitiesCommand on the drawing and then records it in the history.
 * InvokeAutoFiltered is a static entry point that first changes the selection so that entities
 * already used as guide sources are left out. It then runs a fresh instance of this operation, and
 * afterwards puts the selection back as it was. Selection changes along the way are made without
 * notifications, and a single change notification is raised at the end if anything was touched.
 */
using PartsDesignControl.Command;
using PartsDesignControl.DrawingItems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PartsDesignControl.Operation
{
    public class OperationCreateGuideEntities : Operation
    {
        public OperationCreateGuideEntities()
        {
        }

        override public string GetName()
        {
            return "Create Guide Entities";
        }

        override public Operation NewInstance()
        {
            return new OperationCreateGuideEntities();
        }

        public override OperationType Execute(params Object[] args)
        {
            ICommand newCmd = new CreateGuideEntitiesCommand(GetWorld(), GetSettings());
            newCmd.Execute();
            GetHistory().Add(newCmd);


            return OperationType.OneTimeOperation;
        }

        public static void InvokeAutoFiltered(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            // When DoesGuideExists reports true, the method returns at once, without changing the
            // selection or creating anything.
            if (w.DrawingItems.DoesGuideExists(w)) return;

            Selection selection = w.GetSelection();
            HashSet<int> existingSourceIds = w.DrawingItems.GetExistingGuideSourceIds();
            List<SelectionItem> itemsToRemove = new List<SelectionItem>();
            List<SelectionItem> itemsToAdd = new List<SelectionItem>();

            // With no existing guide source ids, nothing is filtered and the selection is used as
            // it is.
            if (existingSourceIds.Count > 0)
            {
                foreach (SelectionItem item in selection.GetSnapshot())
                {
                    if (item is EntitySelectionItem entSi && entSi.GetItem() is Entity selectedEntity)
                    {
                        // Entities without an int UniqueId never match, so they stay selected.
                        if (selectedEntity.UniqueId is int id && existingSourceIds.Contains(id))
                        {
                            itemsToRemove.Add(item);
                        }
                    }
                    else if (item is GroupSelectionItem groupSi)
                    {
                        if (groupSi.GetItem() is Group selectedGroup)
                        {
                            List<Entity> nonOverlappingEntities = new List<Entity>();
                            bool hasOverlappingMembers = false;

                            foreach (
                                DrawingItem? member in
                                    selectedGroup.GetEditables()
                                )
                            {
                                if (member is Entity memberEntity)
                                {
                                    if (
                                        memberEntity.UniqueId is int memberId
                                            && existingSourceIds.Contains(memberId)
                                    )
                                    {
                                        hasOverlappingMembers = true;
                                    }
                                    else
                                    {
                                        nonOverlappingEntities.Add(memberEntity);
                                    }
                                }
                            }

                            // A group is swapped out only when at least one member overlaps.
                            // Example: a group of A (id 3, already a source), B and C is removed
                            // from the selection, and B and C are added separately.
                            if (hasOverlappingMembers)
                            {
                                itemsToRemove.Add(item);
                                foreach (Entity entity in nonOverlappingEntities)
                                {
                                    itemsToAdd.Add(entity.GetSelectionItem());
                                }
                            }
                        }
                    }
                }
            }

            foreach (SelectionItem itemToRemove in itemsToRemove)
            {
                selection.Remove(itemToRemove, fire: false);
            }

            List<SelectionItem> itemsForCleanup = new List<SelectionItem>();
            foreach (SelectionItem itemToAdd in itemsToAdd)
            {
                // Only entities not already selected are added and tracked, so the cleanup below
                // never deselects items the user had selected.
                if (!selection.Contains(itemToAdd))
                {
                    selection.Add(itemToAdd, fire: false);
                    itemsForCleanup.Add(itemToAdd);
                }
            }

            try
            {
                OperationCreateGuideEntities createGuideOperation = new OperationCreateGuideEntities();
                // Initialize takes its history from w.CommandStack, so the guide command lands in
                // the drawing's own history.
                createGuideOperation.Initialize(m, s, w);
                createGuideOperation.Execute();
            }
            finally
            {
                // Runs even if Execute throws: temporary additions are removed first, then the
                // removed items are restored, leaving the original membership.
                foreach (SelectionItem itemForCleanup in itemsForCleanup)
                {
                    selection.Remove(itemForCleanup, fire: false);
                }

                foreach (SelectionItem itemToRestore in itemsToRemove)
                {
                    selection.Add(itemToRestore, fire: false);
                }

                // The selection-changed event fires only if the selection was actually altered.
                if (itemsToRemove.Count > 0 || itemsForCleanup.Count > 0)
                {
                    selection.FireSelectionChangedAddManual();
                }
            }
        }
    }

}
