/*
 * Applies one cut-down to the drawing. Execute takes a single float size, wraps a CutDownEntity of
 * that size in a TrailingEdgeSubtractionCommand, runs it and records it as its own undo entry.
 */
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.Command.VariableGeometry.TrailingEdge;

namespace PartsDesignControl.Operation.VariableGeometry
{
    public class OperationVerticalCutDown : Operation
    {
        public OperationVerticalCutDown() : base() { }

        public override string GetName()
        {
            return "Cut Down";
        }

        public override Operation NewInstance()
        {
            return new OperationVerticalCutDown();
        }

        public override Operation.OperationType Execute(params object[] args)
        {
            // Any argument count other than one throws an OperationException carrying the
            // operation name.
            if (args.Length != 1)
            {
                throw new OperationException(GetName(), "Invalid Number of arguments, expect 1");
            }

            float cutSize = (float)args[0];
            // The size is passed on as given, with no offset added.
            Command.ICommand command = new TrailingEdgeSubtractionCommand(
                 GetWorld(), GetSettings(), new CutDownEntity(cutSize, false, 0)
            );
            command.Execute();
            GetHistory().Add(command);

            return Operation.OperationType.OneTimeOperation;
        }
    }
}
