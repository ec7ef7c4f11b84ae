/*
 * Spreads the current selection horizontally: it builds a DistributeCommand of type
 * DistributeHorizontal over the world, settings and selection, executes it at once and then adds
 * it to the history. The operation reports a single completed run even when the selection is
 * empty.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
  public class OperationDistributeHorizontal : Operation
  {
    public OperationDistributeHorizontal() : base()
    {
    }

    public override string GetName()
    {
      return "Distribute Horizontal";
    }

    public override Operation NewInstance()
    {
      return new OperationDistributeHorizontal();
    }

    public override OperationType Execute(params object[] args)
    {
      global::PartsDesignControl.Command.ICommand command = new global::PartsDesignControl.Command.DistributeCommand(GetWorld(), GetSettings(),
          GetWorld().GetSelection(), global::PartsDesignControl.Command.DistributeCommand.DistributeType.DistributeHorizontal);
      command.Execute();
      GetHistory().Add(command);
      return OperationType.OneTimeOperation;
    }

  }
}
