/*
 * Drags the current selection with the left button and records each drag as a single history
 * command. On initialize, every editable is colored as selected and the drag state is reset.
 * Deinitialize removes that color and zooms to the drawing's extents. A left mouse down arms
 * dragging only when something is editable, and any other button switches to the pointer tool. The
 * first move then creates a MoveCommand anchored at the drag start, later moves update it, and
 * mouse up adds it to the history.
 */
using PartsDesignControl.Command;
using System.Drawing;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Moves the given entity / entities accross the world
    /// </summary>
    public class OperationMoveEntity : Operation
    {
        /// <summary>
        /// Set by a left mouse down with editables present, and cleared on mouse up.
        /// </summary>
        private bool mIsDrag;
        private MoveCommand mCmd;

        #region Operation overrides
        public override string GetName()
        {
            return "Move Entity";
        }

        public override Operation NewInstance()
        {
            return new OperationMoveEntity();
        }

        public override OperationType Execute(params object[] args)
        {
            // Returning persistent keeps the tool active instead of running it once.
            return OperationType.PersistentOperation;
        }

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            mIsDrag = false;
            mCmd = null;

            // Color all selected items
            Colorizer colorizer = s.GetColorizer();
            foreach (DrawingItem di in w.Editables)
            {
                colorizer.SetColor(di.GetSelectionItem(), colorizer.GetSelectedEntityColor());
            }

            base.OnInitialize(m, s, w);
        }

        public override void OnDeinitialize()
        {
            // Stop coloring all selected items
            Colorizer colorizer = GetSettings().GetColorizer();
            Drawing world = GetWorld();
            foreach (DrawingItem di in world.Editables)
            {
                colorizer.RemoveColor(di.GetSelectionItem());
            }

            ZoomHelper.ZoomExtents(world, GetSettings());

            base.OnDeinitialize();
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            if (GetMouse().Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (m.Editables.Count > 0)
                {
                    mIsDrag = true;
                }
            }
            else
            {
                settings.SetCurrentTool("New Pointer");
            }
        }

        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            mIsDrag = false;
            if( mCmd != null )
            {
                // A command exists only if the mouse moved during the drag, so a plain click adds
                // nothing to the history. Clearing it makes the next drag build a new command.
                GetHistory().Add( mCmd );
                mCmd=null;
            }
            base.MouseUp(settings , m );
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo d = GetMouse();

            if (d.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (m.Editables.Count > 0)
                {
                    if (mIsDrag)
                    {
                        if (mCmd == null)
                            mCmd = new MoveCommand(m.GetSelection(), d.StartPoint);
                        mCmd.UpdatePosition(d.CurrentPoint);
                    }
                }
            }
            base.MouseMove(settings, m);
        }

        public override string GetMouseDownCursorName()
        {
            return "resize.ico";
        }

        public override string GetMouseUpCursorName()
        {
            return "resize.ico";
        }
    #endregion
    }
}
