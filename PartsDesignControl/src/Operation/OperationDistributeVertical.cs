/*
 * Spreads the current selection vertically: it builds a DistributeCommand of type
 * DistributeVertical over the world, settings and selection, runs it immediately and then adds it
 * to the history. It always ends as a one-time operation, whatever the selection holds.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
  public class OperationDistributeVertical : Operation
  {
    public OperationDistributeVertical() : base()
    {
    }

    public override string GetName()
    {
      return "Distribute Vertical";
    }

    public override Operation NewInstance()
    {
      return new OperationDistributeVertical();
    }

    public override OperationType Execute(params object[] args)
    {
      global::PartsDesignControl.Command.ICommand command = new global::PartsDesignControl.Command.DistributeCommand(GetWorld(), GetSettings(),
          GetWorld().GetSelection(), global::PartsDesignControl.Command.DistributeCommand.DistributeType.DistributeVertical);
      command.Execute();
      GetHistory().Add(command);
      return OperationType.OneTimeOperation;
    }

  }
}
