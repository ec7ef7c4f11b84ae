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
        PartsDesignControl.Command.ICommand command = new PartsDesignControl.Command.FlipCommand(GetWorld(), GetSettings(),
            GetWorld().GetSelection(), PartsDesignControl.Command.FlipCommand.FlipType.FlipHorizontal);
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
