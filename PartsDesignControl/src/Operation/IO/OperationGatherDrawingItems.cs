/*
 * Collects the entity drawing items of the world into an ArrayList supplied by the caller, as a
 * one-time operation that asks for no execution notice.
 */
using System.Collections;

namespace PartsDesignControl.Operation.IO
{
    public class OperationGatherDrawingItems : Operation
    {
        public OperationGatherDrawingItems() : base()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationGatherDrawingItems();
        }

        public override string GetName()
        {
            return "Gather Drawing Items";
        }

        public override OperationType Execute(params object[] args)
        {
            if (args.Length < 1)
                throw new Operation.InvalidOperationParametersException();

            // args[0] must be an ArrayList; items are appended, so its existing contents stay and
            // passing the same list twice adds the entities again.
            ArrayList retval = (ArrayList)args[0];

            foreach (DrawingItem di in GetWorld())
                if (di.IsEntity())
                    retval.Add(di);

            return OperationType.OneTimeOperation;
        }

        public override bool NotifyOfExecution
        {
            get
            {
                return false;
            }
        }
    }
}
