/*
 * Closes the entity in the current selection by building a CloseSelectedEntityCommand from the
 * drawing, settings and selection. The command is recorded in the history and then run. The
 * operation reports itself as one-time, so it ends after this single step instead of staying
 * active as a tool.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation.VertexOps
{
    public class OperationCloseEntity : Operation
    {
        public OperationCloseEntity()
        {

        }

        public override OperationType Execute(params object[] args)
        {
            Selection selection = GetWorld().GetSelection();

            CloseSelectedEntityCommand closeSelectedEntityCommand = new CloseSelectedEntityCommand(GetWorld(),
                                                                                                   GetSettings(),
                                                                                                   selection);
            GetHistory().Add(closeSelectedEntityCommand);
            closeSelectedEntityCommand.Execute();

            return OperationType.OneTimeOperation;
        }
        public override Operation NewInstance() => new OperationCloseEntity();
        public override string GetName() => "Close Entity";
    }
}
