using PartsDesignControl.Command;
namespace PartsDesignControl.Operation {
    /// <summary>
    /// Operation that straightens selected curved segments without adding vertices
    /// </summary>
    public class OperationStraightenCurve : Operation {
        /// <summary>
        /// Constructor
        /// </summary>
        public OperationStraightenCurve() : base() {}

        /// <summary>
        /// Get the operation name
        /// </summary>
        public override string GetName() {
            return "Straighten Segments";
        }

        /// <summary>
        /// Create a new instance of this operation
        /// </summary>
        public override Operation NewInstance() {
            return new OperationStraightenCurve();
        }

        /// <summary>
        /// Execute the straighten operation - one time operation
        /// </summary>
        public override OperationType Execute(params object[] args) {
            // Create and execute the straighten command
            StraightenCurveCommand command = new StraightenCurveCommand(GetWorld(), GetSettings());
            command.Execute();
            
            // Add to history if changes were made
            if (command.HasChanges) {
                GetHistory().Add(command);
            }
            
            // Clear selection colors before removing selection
            foreach (SelectionItem selItem in GetWorld().GetSelection()) {
                GetSettings().GetColorizer().RemoveColor(selItem);
            }
            
            // Clear selection after straightening since the selection state is no longer relevant
            GetWorld().GetSelection().RemoveAll(true);
            
            return OperationType.OneTimeOperation;
        }
    }
}
