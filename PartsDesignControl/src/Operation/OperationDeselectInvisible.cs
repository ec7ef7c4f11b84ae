/*
 * Removes every editable under the selected items that either is not an entity or is an entity
 * hidden in artwork. Each one is taken out of the drawing's editables, stripped of its color and
 * dropped from the selection. Callers may pass their own ArrayList as args[0]; it is filled in
 * place, and anything already in it is removed as well. No history command is recorded.
 */
using PartsDesignControl.DrawingItems;
using System;
using System.Collections;

namespace PartsDesignControl.Operation
{
    public class OperationDeselectInvisible : Operation
    {
        public OperationDeselectInvisible()
        {
        }

        override public OperationType Execute(params Object[] args)
        {
            ArrayList? toRemove = null;
            if (args.Length >= 1)
            {
                // args[0] must be an ArrayList of DrawingItem; other types make the casts here or
                // below throw.
                toRemove = (ArrayList)args[0];
            }
            else
            {
                toRemove = new ArrayList();
            }

            Drawing world = GetWorld();
            Selection selection = world.GetSelection();

            foreach (Object o in selection)
            {
                SelectionItem si = ((SelectionItem)o);
                DrawingItem item = si.GetItem();
                // GetEditables yields the editable parts of each selected item, so for a group its
                // members are examined rather than the group.
                foreach (DrawingItem d in item.GetEditables())
                {
                    if (d.IsEntity())
                    {
                        Entity e = (Entity)d;
                        if (!e.DisplayInArtwork)
                        {
                            toRemove.Add(e);
                        }
                    }
                    else
                    {
                        toRemove.Add(d);
                    }
                }
            }

            // The colorizer is used without a null check, so settings must provide one.
            Colorizer col = GetSettings().GetColorizer();
            // Removal runs after the foreach above has finished walking the selection, so the
            // selection is not changed while it is being enumerated.
            for (int i = toRemove.Count - 1; i >= 0; i--)
            {
                DrawingItem item = (DrawingItem)toRemove[i];
                world.RemoveEditable(item);
                SelectionItem si = item.GetSelectionItem();
                col.RemoveColor(si);
                selection.Remove(si);
            }

            return OperationType.OneTimeOperation;
        }

        override public Operation NewInstance()
        {
            return new OperationDeselectInvisible();
        }

        override public string GetName()
        {
            return "Deselect Invisible";
        }
    }
}
