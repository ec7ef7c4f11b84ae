using System.Collections;
using PartsDesignControl.Operation;

namespace PartsDesignControl.Command
{
    /// <summary>Gives items the Zorders worked out by Auto ZOrder (smaller items in front); undo gives back the old ones.</summary>
    public class AutoZorderCommand : ICommand
    {
        private Drawing mWorld;
        private ArrayList mRecords;

        public AutoZorderCommand(Drawing world, ArrayList records)
        {
            mWorld = world;
            mRecords = records;
        }

        public void Execute()
        {
            // Each record holds both the old and the new Zorder, so undo needs no state of its
            // own. A non-record element throws InvalidCastException here.
            foreach (OperationAutoZorder.ZorderRecord r in mRecords)
                r.Entity.setZorder(r.NewZorder);
        }

        public void Unexecute()
        {
            foreach (OperationAutoZorder.ZorderRecord r in mRecords)
                r.Entity.setZorder(r.OldZorder);
        }

        public string GetDescription()
        {
            return "Auto ZOrder";
        }
    }
}
