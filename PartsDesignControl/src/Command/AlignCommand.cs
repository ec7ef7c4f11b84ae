/*
 * The selection's bounding rectangle is fixed when the command is built, so execute and undo both
 * measure against the same bounds. Move asks the comparator for a delta for each item and
 * translates that item's points, skipping any point the comparator has already recorded as moved,
 * so a point shared by several items moves only once. Unexecute inverts the comparator, moves, and
 * then inverts it back, which leaves it in the forward state for a redo.
 */
using System.Drawing.Drawing2D;
using PartsDesignControl.Operation.Align;

namespace PartsDesignControl.Command
{
    /// <summary>Lines the selected items up against the selection's bounds as the comparator says; each point moves once.</summary>
    public class AlignCommand : ICommand
    {
        private Selection mSelection;
        private AlignComparator mComparator;

        public AlignCommand(Selection s, AlignComparator comparator)
        {
            mSelection = s.Clone();
            mComparator = comparator;
            mComparator.SetBoundingRectangle(mSelection.GetBoundingRectangle());
        }

        public void Execute()
        {
            Move();
        }

        public void Unexecute()
        {
            mComparator.Inverse();
            Move();
            mComparator.Inverse();
        }

        public string GetDescription()
        {
            return "Align Selection";
        }

        private void Move()
        {
            // Clears the record of moved points so that each Move starts fresh.
            mComparator.ClearTransformed();
            foreach (SelectionItem item in mSelection)
            {
                mComparator.SetSelectionItem(item);
                var delta = mComparator.GetDelta();
                using (Matrix m = new Matrix())
                {
                    m.Translate(delta.X, delta.Y);
                    foreach (ITransformable t in item.GetTransformablePoints())
                    {
                        if (mComparator.IsTransformed(t))
                            continue;
                        t.Transform(m, TransformType.StandardTransform);
                        mComparator.AddTransformed(t);
                    }
                }
            }
        }
    }
}
