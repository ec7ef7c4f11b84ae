/*
 * Shared base for the align tools. A subclass supplies the comparator, and Execute runs an
 * AlignCommand over the current selection and then records it in the history. With an empty
 * selection nothing is run or recorded, but OneTimeOperation is still returned.
 */
using PartsDesignControl.Command;
using System;

namespace PartsDesignControl.Operation
{
    using AlignComparator = Align.AlignComparator;


    public abstract class OperationAlign : Operation
    {
        public OperationAlign(AlignComparator c)
        {
            this.mAC = c;
        }

        override public void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            // Fills this class's own mWorld, which hides the base field of the same name; Execute
            // reads this one.
            this.mWorld = w;
        }
        override public OperationType Execute(params Object[] args)
        {
            Selection toAlign = this.mWorld.GetSelection();
            if (toAlign.Count() > 0)
            {
                ICommand c = new AlignCommand(toAlign, this.mAC);
                c.Execute();
                GetHistory().Add(c);
            }
            return OperationType.OneTimeOperation;
        }
        private Drawing mWorld;
        private AlignComparator mAC;
    }
}
