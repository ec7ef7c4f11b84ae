/*
 * Replaces the selection with everything. It snapshots the current editables, then clears the
 * selection, colors and editables. In edit mode it reselects each snapshotted entity together with
 * its vertices; otherwise it selects every top-level entity in the drawing. Each item picked is
 * made editable, colored as selected and added to the selection.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Select all operation
    /// </summary>
    public class OperationSelectAll : Operation
    {
        #region Methods - Public
        public OperationSelectAll()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            List<DrawingItem> currentEditables = new List<DrawingItem>();

            Drawing world = GetWorld();
            DrawingSettings settings = GetSettings();

            Selection worldSelection = world.GetSelection();

            // Copied before the clear below empties Editables, because edit mode needs the earlier
            // set to know which entities to expand.
            foreach (DrawingItem i in world.Editables)
            {
                currentEditables.Add(i);
            }

            // The null-conditional skips color removal when there is no colorizer; the later steps
            // assume one exists.
            settings.GetColorizer()?.RemoveFromSelection(worldSelection);
            worldSelection.RemoveAll(false);
            world.RemoveAllEditable();

            if (settings.IsDrawingMode(DrawingModes.EditMode))
            {
                SelectAllEditMode(currentEditables);
            }
            else
            {
                SelectAllEntitesInDrawing();
            }
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationSelectAll();
        }

        public override string GetName()
        {
            return "Select All";
        }

        private void SelectAllEditMode(List<DrawingItem> currentEditables)
        {
            foreach (DrawingItem e in currentEditables)
            {
                ProcessEntityAndGroups(e);
            }
        }

        private void ProcessEntityAndGroups(DrawingItem e)
        {
            // The type checks are exact, so subclasses of Entity or Group are ignored. Groups are
            // walked recursively, so entities nested at any depth are expanded.
            if (e.GetType() == typeof(Entity))
            {
                SelectAllVertexSegmentofEntity((Entity)e);
            }
            else if (e.GetType() == typeof(Group))
            {
                foreach (EntitySelectionItem gItem in ((Group)e).GetSelection())
                    ProcessEntityAndGroups(gItem.GetItem());
            }
        }

        private void SelectAllVertexSegmentofEntity(Entity e)
        {
            Drawing world = GetWorld();
            Selection worldSelection = world.GetSelection();
            Colorizer colorizer = GetSettings().GetColorizer();

            world.AddEditables(new DrawingItem[]{e});

            // Only points whose exact type is Vertex are colored and selected.
            foreach (var t in e.GetSelectionItem().GetTransformablePoints())
            {
                if (t.GetType() == typeof(Vertex))
                {
                    SelectionItem vertexOrSegment = ((Vertex)t).GetSelectionItem();
                    colorizer.SetColor(vertexOrSegment, colorizer.GetSelectedEntityColor());
                    worldSelection.Add(vertexOrSegment, false);
                }
            }
            SelectionItem entityitem = e.GetSelectionItem();
            colorizer.SetColor(entityitem, colorizer.GetSelectedEntityColor());
            worldSelection.Add(entityitem, false);
            // Fired once per entity, after its vertices and the entity itself are added.
            worldSelection.FireSelectionChangedAddManual();
        }

        private void SelectAllEntitesInDrawing() {
            Drawing world = GetWorld();
            Selection worldSelection = world.GetSelection();
            Colorizer colorizer = GetSettings().GetColorizer();

            foreach (DrawingItem item in world)
            {
                if (item.IsEntity())
                {
                    world.AddEditables(new DrawingItem[]{item});
                    SelectionItem selItem = item.GetSelectionItem();
                    colorizer.SetColor(selItem, colorizer.GetSelectedEntityColor());
                    worldSelection.Add(selItem, false);
                }

            }
            // Only top-level entities are taken in this mode, so entities inside groups stay
            // unselected.
            worldSelection.FireSelectionChangedAddManual();
        }
        #endregion
    }
}
