/*
 * Builds the group only on the first Execute, from the members captured at construction, so redo
 * reuses the same Group object. Execute takes the members out of the drawing, the selection and
 * the colour map and puts the group in their place; Unexecute takes the group out and puts the
 * members back in each of those. The group takes the lowest Zorder among its members.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Makes one group of the selected items: they leave the drawing for the group, which takes
    /// their place (in front of them) and in the selection. Undo takes the group apart again.
    /// </summary>
    public class GroupCommand : ICommand
    {
        private Drawing mWorld;
        private DrawingSettings mSettings;
        private List<SelectionItem> mMembers;
        private Group mGroup;

        public GroupCommand(Drawing world, DrawingSettings settings, Selection s)
        {
            mWorld = world;
            mSettings = settings;
            mMembers = new List<SelectionItem>(s);
        }

        public void Execute()
        {
            if (mGroup == null)
            {
                Selection members = new Selection();
                // Starting from short.MaxValue, the loop keeps the smallest member Zorder; for
                // example, members at 4, 2 and 7 give the group 2.
                short z = short.MaxValue;
                foreach (SelectionItem item in mMembers)
                {
                    members.Add(item, false);
                    if (item.GetItem().Zorder < z)
                        z = item.GetItem().Zorder;
                }
                mGroup = new Group(members);
                mGroup.Zorder = z;
            }
            Colorizer colorizer = mSettings?.GetColorizer();
            Selection selection = mWorld.GetSelection();
            // The group is made editable when any one member was editable, even if the others were
            // not.
            bool wasEditable = false;
            foreach (SelectionItem item in mMembers)
            {
                wasEditable |= item.GetItem().Editable;
                colorizer?.RemoveColor(item);
                selection.Remove(item, false);
                mWorld.Remove(item.GetItem());
            }
            mWorld.Add(mGroup);
            if (wasEditable)
                mWorld.AddEditable(mGroup);
            selection.Add(mGroup.GetSelectionItem(), true);
            colorizer?.SetColor(mGroup.GetSelectionItem(), colorizer.GetSelectedEntityColor());
        }

        public void Unexecute()
        {
            Colorizer colorizer = mSettings?.GetColorizer();
            Selection selection = mWorld.GetSelection();
            // On undo, editability comes from the group itself, so every member is made editable
            // when the group is, whatever each member was before grouping.
            bool wasEditable = mGroup.Editable;
            colorizer?.RemoveColor(mGroup.GetSelectionItem());
            selection.Remove(mGroup.GetSelectionItem(), false);
            mWorld.Remove(mGroup);
            foreach (SelectionItem item in mMembers)
            {
                mWorld.Add(item.GetItem());
                if (wasEditable)
                    mWorld.AddEditable(item.GetItem());
                selection.Add(item, false);
                colorizer?.SetColor(item, colorizer.GetSelectedEntityColor());
            }
            // The selection change is raised once here, after all members have been added back.
            selection.FireSelectionChangedAddManual();
        }

        public string GetDescription()
        {
            return "Group Selection";
        }
    }
}
