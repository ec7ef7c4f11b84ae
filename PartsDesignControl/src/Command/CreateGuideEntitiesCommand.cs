/*
 * Adds guide copies of entities to the drawing. Each guide is a clone marked GuideEntity, hidden
 * from artwork, painted in the guide colour and linked back to its source through
 * GuideSourceUniqueId. Execute picks the sources in one of three ways. If the selection holds an
 * entity first, it uses the selected items. Otherwise, in edit mode, it uses every editable when
 * nothing is selected, or the parent entities of the selected vertices and segments. Source ids
 * come from a static counter shared by all instances; SeedFromDrawing lifts it above the drawing's
 * existing ids before any new ones are given out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PartsDesignControl.Command
{
    public class CreateGuideEntitiesCommand : ICommand
    {
        private ArrayList mItems;
        private Drawing mWorld;
        private DrawingSettings mSettings;
        /// <summary>
        /// Shared by every instance; incremented before use, so the first id handed out from the
        /// start value is 10001.
        /// </summary>
        private static int sNextGuideId = 10000;

        public CreateGuideEntitiesCommand(Drawing world, DrawingSettings settings)
        {
            mWorld = world;
            mSettings = settings;
            mItems = new ArrayList();
        }

        public void Execute()
        {
            // Each Execute makes fresh guide clones, so the list is reset to track only this run's
            // guides for Unexecute.
            mItems.Clear();

            // Ensure next guide id is above any existing entity IDs
            SeedFromDrawing(mWorld);

            Selection selection = mWorld.GetSelection();

            // If we are in Entity mode and the user has selected entities,
            // copy only the selected entities (and, for a group, the
            // member entities of any selected group).
            if (selection.Count() > 0 && selection.GetEditables().First().IsEntity())
            {
                foreach (DrawingItem di in selection.GetEditables())
                {
                    CreateEntityGuideinEntityMode(di);
                }
                return;
            }

            // When this branch does not apply either, Execute creates no guides.
            if (mSettings.IsDrawingMode(DrawingModes.EditMode))
            {
                if (selection.Count() == 0)
                {
                    foreach (DrawingItem di in mWorld.EditablesList)
                    {
                        CreateEntityGuideinEntityMode(di);
                    }
                }
                else
                {
                    // The list keeps one guide per entity even when several of its vertices or
                    // segments are selected; items that are neither Vertex nor EntitySegment add
                    // nothing.
                    var affectedEntities = new List<Entity>();
                    foreach (DrawingItem di in selection.GetEditables())
                    {
                        Entity parent = null;

                        if (di is Vertex v)
                        {
                            parent = v.GetParentEntity();
                        }
                        else if (di is EntitySegment seg)
                        {
                            parent = seg.GetEntity();
                        }

                        if (parent != null && !affectedEntities.Contains(parent))
                        {
                            affectedEntities.Add(parent);
                        }
                    }

                    foreach (Entity entity in affectedEntities)
                    {
                        CreateEntityGuideinEntityMode(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a UniqueId to an entity if it doesn't already have one.
        /// Call this before cloning so the source can be matched later.
        /// </summary>
        public static void EnsureUniqueId(Entity entity)
        {
            // An id that is already set is kept, so earlier guides stay linked to the same source.
            if (!entity.UniqueId.HasValue)
                entity.UniqueId = Interlocked.Increment(ref sNextGuideId);
        }

        /// <summary>
        /// Scans all entities in the drawing and makes sure the guide ID
        /// counter is above the highest existing UniqueId.
        /// </summary>
        public static void SeedFromDrawing(Drawing drawing)
        {
            // The floor matches the counter's start value, so a drawing without ids still seeds
            // from 10000.
            int maxId = 10000;
            foreach (DrawingItem di in drawing.DrawingItemsList)
            {
                if (di is Entity e && e.UniqueId.HasValue && e.UniqueId.Value > maxId)
                    maxId = e.UniqueId.Value;
            }

            // Leaves a gap of 1000 above the highest id; with a highest id of 10500 the counter
            // becomes 11500 and the next id is 11501.
            int desired = maxId + 1000;
            int current;
            do
            {
                // The loop only ever raises the counter: it stops as soon as the current value is
                // already at or above desired, and it retries when another thread changes the
                // counter between the read and the compare-exchange.
                current = sNextGuideId;
            } while (desired > current && Interlocked.CompareExchange(ref sNextGuideId, desired, current) != current);
        }

        private void CreateEntityGuideinEntityMode(DrawingItem di)
        {
            if (di is Entity entity)
            {
                // The source needs an id before cloning so the guide can store it in
                // GuideSourceUniqueId.
                EnsureUniqueId(entity);
                Entity guide = (Entity)entity.Clone(mSettings);
                guide.UniqueId = null;
                guide.GuideEntity = true;
                guide.DisplayInArtwork = false;
                guide.GuideSourceUniqueId = entity.UniqueId;
                // When there is no colorizer the whole colour step is skipped; the green fallback
                // applies only when GetGuideEntityColor yields null.
                mSettings.GetColorizer()?.SetColor(guide.GetSelectionItem(),
                    mSettings.GetColorizer()?.GetGuideEntityColor() ?? System.Drawing.Color.Green);
                mWorld.AddDrawingItem(guide);
                mItems.Add(guide);
            }
            else if (di is Group group)
            {
                // Only entities held directly by the group are copied; nested groups and other
                // items are skipped.
                foreach (DrawingItem item in group.GetEditables())
                {
                    if (item is Entity ent)
                    {
                        EnsureUniqueId(ent);
                        Entity guide = (Entity)ent.Clone(mSettings);
                        guide.UniqueId = null;
                        guide.GuideEntity = true;
                        guide.DisplayInArtwork = false;
                        guide.GuideSourceUniqueId = ent.UniqueId;
                        mSettings.GetColorizer()?.SetColor(guide.GetSelectionItem(),
                            mSettings.GetColorizer()?.GetGuideEntityColor() ?? System.Drawing.Color.Green);
                        mWorld.AddDrawingItem(guide);
                        mItems.Add(guide);
                    }
                }
            }
        }

        public string GetDescription()
        {
            return "Create Guide Entities";
        }

        public void Unexecute()
        {
            // Only the guides are removed; the UniqueIds given to source entities remain assigned.
            foreach (DrawingItem item in mItems)
            {
                mWorld.RemoveDrawingItem(item);
            }
        }
    }
}
