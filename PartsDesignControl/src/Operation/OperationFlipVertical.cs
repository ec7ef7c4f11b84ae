/*
 * Mirrors the current selection vertically with a FlipCommand, running it immediately and then
 * adding it to the history. With nothing selected no command is made, but the result is still a
 * one-time operation.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
  public class OperationFlipVertical : Operation
  {
    public OperationFlipVertical() : base()
    {
    }

    public override string GetName()
    {
      return "Flip Vertical";
    }

    public override OperationType Execute(params object[] args)
    {
      if (GetWorld().GetSelection().Count() > 0)
      {

        global::PartsDesignControl.Command.ICommand command = new global::PartsDesignControl.Command.FlipCommand(GetWorld(), GetSettings(),
            GetWorld().GetSelection(), global::PartsDesignControl.Command.FlipCommand.FlipType.FlipVertical);
        command.Execute();
        GetHistory().Add(command);

      }
      return OperationType.OneTimeOperation;
    }

    public override Operation NewInstance()
    {
      return new OperationFlipVertical();
    }
  }
}
