using System.Drawing.Imaging;
using PartsDesignControl.Command;
using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Executes a command. This is used to abstract commands into the
    /// rest of the PartsDesignControl code (File>Save As for example) to keep
    /// a clean interface between PartsDesignerControl and PartsDesignControl. This operation can be used to run one off commands that
    /// don't rely on a mouse down/mouse up.
    /// </summary>
    public class OperationExecuteCommand : Operation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OperationExecuteCommand()
        {
        }

        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Execute Command";
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationExecuteCommand();
        }

        /// <summary>
        /// Execute the command.
        /// Args[0] = The command
        /// </summary>
        /// <param name="args">Arguments described above</param>
        /// <returns> OperationType.OneTimeOperation</returns>
        public override OperationType Execute(params object[] args)
        {
            // An empty args array throws here. A non-ICommand in args[0] throws
            // InvalidCastException at the cast below.
            if (args.Length < 1)
            {
                throw new InvalidOperationParametersException();
            }

            ICommand c = (ICommand)args[0];
            // The command runs before it is recorded, so a command that throws never reaches the
            // history.
            c.Execute();
            GetHistory().Add(c);
            return OperationType.OneTimeOperation;
        }
    }
}
