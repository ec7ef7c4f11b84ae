/*
 * Mirrors the current selection horizontally with a FlipCommand, which is executed at once and
 * then added to the history. An empty selection creates no command, yet the operation still
 * reports a completed one-time run.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
  public class OperationFlipHorizontal : Operation
  {
    public OperationFlipHorizontal() : base()
    {
    }

    public override string GetName()
    {
      return "Flip Horizontal";
    }

    public override OperationType Execute(params object[] args)
    {
      if (GetWorld().GetSelection().Count() > 0)
      {
        global::PartsDesignControl.Command.ICommand command = new global::PartsDesignControl.Command.FlipCommand(GetWorld(), GetSettings(),
            GetWorld().GetSelection(), global::PartsDesignControl.Command.FlipCommand.FlipType.FlipHorizontal);
        command.Execute();
        GetHistory().Add(command);
      }
      return OperationType.OneTimeOperation;
    }

    public override Operation NewInstance()
    {
      return new OperationFlipHorizontal();
    }

  }
}
