using PartsDesignControl;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Cuts the selection through CutSelectionCommand, which goes into history ahead of its Execute
    /// call.
    /// </summary>
    public class OperationCut : Operation
    {
        public OperationCut()
        {

        }

        override public string GetName()
        {
            return "Cut";
        }

        override public Operation NewInstance()
        {
            return new OperationCut();
        }

        override public OperationType Execute(params object[] args)
        {
            CutSelectionCommand c = new CutSelectionCommand(GetWorld(), GetSettings());
            GetHistory().Add(c);
            c.Execute();
            return OperationType.OneTimeOperation;
        }
    }

}
