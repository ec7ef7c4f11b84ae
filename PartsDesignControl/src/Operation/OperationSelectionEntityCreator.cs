using PartsDesignControl.Command;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Base of the tools that drag out a shape: the rubber band shows the shape's bounds while the left
    /// button is down, and on release the shape is made in those bounds and added to the drawing (undoable).
    /// </summary>
    public abstract class OperationSelectionEntityCreator : OperationSelectionEntity
    {
        public OperationSelectionEntityCreator(SelectionEntityDisplayTypes displayType)
            : base(displayType)
        {
        }

        /// <summary>Makes the shape that fills <paramref name="rect"/>; <paramref name="radius"/> asks for rounded corners.</summary>
        protected abstract Entity CreateEntity(RectangleF rect, bool radius);

        /// <summary>Last changes to a new shape before it is added to the drawing.</summary>
        public abstract void PostProcessEntity(Entity e);

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // Only the left button shows the band. After any other button, MouseUp finds it hidden
            // and returns without making a shape.
            if (GetMouse().Button == MouseButtons.Left)
                SetDisplaySelectionEntity(true);
        }

        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            if (!GetRectangleDisplay())
                return;
            // The rectangle still comes from the mouse points after the band is hidden.
            RectangleF rect = GetSelectionRectangle();
            SetDisplaySelectionEntity(false);
            // A release of another button, or a drag with zero width or height such as a plain
            // click, makes no shape.
            if (GetMouse().Button != MouseButtons.Left || rect.Width <= 0 || rect.Height <= 0)
                return;

            // The session setting for rounded edges decides whether the shape gets rounded
            // corners.
            Entity e = CreateEntity(rect, RoundedRectangleSettings.SessionRadiusEdgesEnabled);
            PostProcessEntity(e);
            // The command is executed before it goes into the history, so undo always finds the
            // shape already in the drawing.
            ICommand c = new AddDrawingItemToDrawingCommand(m, e);
            c.Execute();
            GetHistory().Add(c);
            settings.FireDrawingChanged();
        }
    }
}
