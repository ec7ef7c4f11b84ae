/*
 * Pastes the settings' clipboard buffer into the drawing through a PasteCommand, which is executed
 * and added to history. A null or empty buffer adds nothing, but the view still zooms to the
 * drawing's extents.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Performs the paste operation.
    /// </summary>
    public class OperationPaste : Operation
    {
        #region Methods - Public
        public OperationPaste()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            DrawingSettings settings = GetSettings();
            Selection clipboard = settings.GetClipboardBuffer();
            Drawing world = GetWorld();

            if (clipboard != null && clipboard.Count() > 0)
            {
                PasteCommand cmd = new PasteCommand(settings, world, clipboard);
                cmd.Execute();
                GetHistory().Add(cmd);
            }

            ZoomHelper.ZoomExtents(world, settings);

            // One-time, so the tool finishes after this single call.
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationPaste();
        }

        public override string GetName()
        {
            return "Paste";
        }
        #endregion
    }
}
