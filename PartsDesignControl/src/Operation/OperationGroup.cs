using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Groups the selected shapes.
    /// </summary>
    public class OperationGroup : Operation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OperationGroup()
        {
        }

        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Group";
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationGroup();
        }

        /// <summary>
        /// Executes the operation
        /// </summary>
        /// <param name="args"> arguments (unused)</param>
        public override OperationType Execute(params object[] args)
        {
            var w = GetWorld();
            var s = w.GetSelection();

            // Grouping needs at least two selected items. With zero or one, nothing runs and
            // nothing enters history, yet the method still reports OneTimeOperation.
            if (s.Count() > 1)
            {
                var set = GetSettings();
                ICommand c = new GroupCommand(w, set, s);
                // Executed first, then added to history so it can be undone.
                c.Execute();
                GetHistory().Add(c);
            }

            return OperationType.OneTimeOperation;
        }
    }
}
