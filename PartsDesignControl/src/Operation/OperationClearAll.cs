/*
 * Empties the drawing and the selection, then clears the command history; no command is recorded
 * for the clear itself.
 */
using PartsDesignControl;
using System;

namespace PartsDesignControl.Operation
{

    public class OperationClearAll : Operation
    {

        public OperationClearAll()
        {

        }

        override public OperationType Execute(params Object[] args)
        {
            Drawing world = GetWorld();
            world.ClearAll();
            world.GetSelection().RemoveAll();
            GetHistory().Clear();
            return OperationType.OneTimeOperation;
        }

        override public string GetName()
        {
            return "Clear All";
        }

        override public Operation NewInstance()
        {
            return new OperationClearAll();
        }
    }
}
