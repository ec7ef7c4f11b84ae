namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Changes the drawing level for the selected shape to 'hidden'
    /// </summary>
    public class OperationHide : Operation
    {
        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Hide";
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationHide();
        }

        /// <summary>
        /// OneTimeOperation
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns> OperationType.OneTimeOperation</returns>
        public override OperationType Execute(params object[] args)
        {
            // Order matters: the colorizer drops the selection, then the selection releases its
            // references, and only then are the items removed. With no colorizer, the first step
            // is skipped and the other two still run.
            var w = GetWorld();
            var sel = w.GetSelection();

            // Remove from the selection.
            GetSettings().GetColorizer()?.RemoveFromSelection(sel);

            // Let everyone get rid of their references.
            sel.RemoveAll(true);

            // Actually remove the item from the drawing.
            w.RemoveAllEditable();
            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OperationHide()
        {
        }
    }
}
