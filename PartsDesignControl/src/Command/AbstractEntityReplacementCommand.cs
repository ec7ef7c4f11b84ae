/*
 * Execute builds the original/replacement pairs only on its first run and reuses them afterwards,
 * so a redo puts back the same replacement objects without calling ProcessEntity again. Unexecute
 * swaps the pairs back in reverse order. Swap moves one entity out and the other in, carrying over
 * the Zorder, the group membership and the editable status, and, when refreshLayers is set, the
 * selection and its highlight colour.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// A command that replaces each selected entity (and each entity of a selected group) by the
    /// entity ProcessEntity makes from it, in the drawing or in its group, at the same place in
    /// the z-order. Undo puts the originals back. With refreshLayers the drawing's selection
    /// follows the replacement.
    /// </summary>
    public abstract class AbstractEntityReplacementCommand : ICommand
    {
        protected Drawing mDrawing;
        protected DrawingSettings mSettings;
        private readonly Selection mSelection;
        private readonly bool mRefreshLayers;
        /// <summary>
        /// Stays null until the first Execute; the pairs are kept in selection order so Unexecute
        /// can walk them backwards.
        /// </summary>
        private List<(Entity Original, Entity Replacement)> mReplacements;

        protected AbstractEntityReplacementCommand(Drawing d, DrawingSettings settings, Selection s, bool refreshLayers = true)
        {
            mDrawing = d;
            mSettings = settings;
            mSelection = s.Clone();
            mRefreshLayers = refreshLayers;
        }

        /// <summary>The entity to put in place of <paramref name="existing"/>, or null to leave it.</summary>
        protected abstract Entity ProcessEntity(Entity existing, DrawingSettings settings);

        public abstract string GetDescription();

        public void Execute()
        {
            if (mReplacements == null)
            {
                mReplacements = new List<(Entity, Entity)>();
                foreach (SelectionItem item in mSelection)
                {
                    foreach (DrawingItem di in item.GetItem().GetEditables())
                    {
                        // Editables that are not entities are skipped and never replaced.
                        if (!(di is Entity existing))
                            continue;
                        Entity replacement = ProcessEntity(existing, mSettings);
                        // A null result, or the same entity handed back, records no pair, so such
                        // entities are left untouched on both execute and undo.
                        if (replacement != null && replacement != existing)
                            mReplacements.Add((existing, replacement));
                    }
                }
            }
            foreach (var (original, replacement) in mReplacements)
                Swap(original, replacement);
        }

        public void Unexecute()
        {
            if (mReplacements == null)
                return;
            // Reverse order restores the entities in the opposite order to the one in which they
            // were replaced.
            for (int i = mReplacements.Count - 1; i >= 0; i--)
                Swap(mReplacements[i].Replacement, mReplacements[i].Original);
        }

        private void Swap(Entity from, Entity to)
        {
            // The Zorder is copied before the entity is inserted, so it enters at the old entity's
            // depth.
            to.Zorder = from.Zorder;
            Group group = GroupHelper.GetGroupContainingEntity(mDrawing, from);
            if (group != null)
            {
                group.Remove(from.GetSelectionItem());
                group.Add(to.GetSelectionItem());
                // The group's transformable list is rebuilt after the membership changes.
                group.RegnerateTransformableList();
            }
            else
            {
                mDrawing.Remove(from);
                mDrawing.Add(to);
            }
            // Editable status moves over only when the outgoing entity had it.
            if (from.Editable)
            {
                mDrawing.RemoveEditable(from);
                mDrawing.AddEditable(to);
            }
            Selection selection = mDrawing.GetSelection();
            // The selection is touched only when refreshing is on and the outgoing entity was
            // selected; otherwise the replacement enters unselected.
            if (mRefreshLayers && selection.Contains(from.GetSelectionItem()))
            {
                Colorizer colorizer = mSettings?.GetColorizer();
                colorizer?.RemoveColor(from.GetSelectionItem());
                // The old highlight is removed and the replacement is selected and given the
                // selected-entity colour.
                selection.Remove(from.GetSelectionItem(), false);
                selection.Add(to.GetSelectionItem(), true);
                colorizer?.SetColor(to.GetSelectionItem(), colorizer.GetSelectedEntityColor());
            }
        }
    }
}
