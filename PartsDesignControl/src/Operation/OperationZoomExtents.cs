namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Zooms and moves the view so that the whole drawing fits the window, also when the user zoomed in.
    /// </summary>
    public class OperationZoomExtents : Operation
    {
        public OperationZoomExtents()
        {
        }

        public override string GetName()
        {
            return "Zoom Extents";
        }

        public override Operation NewInstance()
        {
            return new OperationZoomExtents();
        }

        public override OperationType Execute(params object[] args)
        {
            // This works on the current drawing and settings. Nothing in args is read.
            ZoomHelper.ZoomExtents(GetWorld(), GetSettings(), true);
            // Returns OneTimeOperation, as the other single-action operations here do.
            return OperationType.OneTimeOperation;
        }
    }
}
