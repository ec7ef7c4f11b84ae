using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PartsDesignControl.Operation;

namespace PartsDesignControl
{
    /// <summary>
    /// The control's operations by name, and the current tool, which gets the mouse and the keys.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>
        /// Every operation once, by its name: the non-abstract Operation classes with a public parameterless
        /// constructor, each wrapped so that guides can be dragged from the rulers and arrow keys nudge the selection.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Operation.Operation>> sOperations = new Lazy<Dictionary<string, Operation.Operation>>(() =>
        {
            Dictionary<string, Operation.Operation> operations = new Dictionary<string, Operation.Operation>();
            foreach (Type t in typeof(Operation.Operation).Assembly.GetTypes())
            {
                // Abstract types and types without a public parameterless constructor are skipped,
                // because Activator.CreateInstance needs one. Each remaining type gives exactly
                // one prototype.
                if (t.IsAbstract || !t.IsSubclassOf(typeof(Operation.Operation)) || t.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                Operation.Operation op = (Operation.Operation)Activator.CreateInstance(t);
                // Dictionary.Add throws on a duplicate name, so two operations with the same
                // GetName make the first read of sOperations fail. Lazy then rethrows that same
                // exception on every later read.
                operations.Add(op.GetName(), new RulerHandlerOperationWrapper(new KeyboardMovementOperationWrapper(op)));
            }
            return operations;
        });

        /// <summary>
        /// The scaling factor is world units per screen pixel at zoom 1, which is 1/96 of an inch.
        /// </summary>
        private readonly MouseDragInfo mMouse = new MouseDragInfo { ScalingFactor = new PointF(WorldToScreenFactor, WorldToScreenFactor) };
        private Operation.Operation mCurrentTool;
        private string mPreviousTool;

        public event CurrentOperationChangedHandler CurrentOperationChanged;
        public event OperationExecutedHandler OperationExecuted;
        public event ChangedStatusHandler StatusChanged;
        public event DisplayEventHandler LongRunningProcessWarningDisplay;

        /// <summary>A new instance of the operation named <paramref name="name"/>, initialized on this drawing.</summary>
        private Operation.Operation NewOperation(string name)
        {
            if (name == null || !sOperations.Value.TryGetValue(name, out Operation.Operation prototype))
                throw new ArgumentException("No operation is named \"" + name + "\".", nameof(name));
            // The prototype itself never runs; every call gets a fresh instance from NewInstance.
            Operation.Operation op = prototype.NewInstance();
            // This runs before any tool change, so the new operation records the tool that is
            // current now. It records null while the constructor sets the first tool.
            op.SetPreviousOperationName(GetCurrentTool());
            op.Initialize(mMouse, mDrawing);
            return op;
        }

        /// <summary>Runs the operation named <paramref name="Op"/>; one that stays (persistent) becomes the current tool.</summary>
        public void Execute(string Op, params object[] args)
        {
            Operation.Operation op = NewOperation(Op);
            Operation.Operation.OperationType result;
            try
            {
                result = op.Execute(args);
            }
            catch
            {
                // A throwing operation is deinitialized before the exception goes on to the
                // caller. The current tool is left as it was.
                op.Deinitialize();
                throw;
            }
            Finish(op, result);
        }

        /// <summary>Starts the operation's ExecuteAsync and finishes it as Execute does; the host sees the start and end through LongRunningProcessWarningDisplay.</summary>
        public void ExecuteAsync(string op, params object[] args)
        {
            Operation.Operation operation = NewOperation(op);
            // The task is not awaited, so this returns at once. An unknown name still throws here,
            // synchronously. Errors during the run reach the user through NotifyUser, not the
            // caller.
            _ = RunAsync(operation, args);
        }

        private async Task RunAsync(Operation.Operation operation, object[] args)
        {
            LongRunningProcessWarningDisplay?.Invoke(this, new LongRunningProcessWarningDisplayEventArgs(true, operation.GetName()));
            try
            {
                // When this is started on the UI thread, the code after the await resumes there,
                // so Finish touches the control on its own thread.
                Finish(operation, await operation.ExecuteAsync(args));
            }
            catch (Exception e)
            {
                operation.Deinitialize();
                // The exception is not rethrown. Its message goes to the user as critical, and the
                // finally block still reports the end.
                NotifyUser(e.Message, true);
            }
            finally
            {
                LongRunningProcessWarningDisplay?.Invoke(this, new LongRunningProcessWarningDisplayEventArgs(false, operation.GetName()));
            }
        }

        private void Finish(Operation.Operation op, Operation.Operation.OperationType result)
        {
            // A persistent result replaces the current tool. Any other result puts the operation
            // down and hands control back to the tool that was already current.
            if (result == Operation.Operation.OperationType.PersistentOperation)
            {
                MakeCurrentTool(op);
            }
            else
            {
                op.Deinitialize();
                if (op.WipeSelection())
                    op.RemoveSelection(this, mDrawing);
                if (result == Operation.Operation.OperationType.OneTimeOperationError && op.GetErrorText() != null)
                    NotifyUser(op.GetErrorText(), true);
                mCurrentTool.OnReactivate();
            }
            if (op.NotifyOfExecution)
                OperationExecuted?.Invoke(this, new OperationExecutedArgs(op.GetName(), result));
            if (op.NotifyOfStatusChange)
                StatusChanged?.Invoke(this, new ChangedArgs(op.GetName()));
            // This fires after every operation, whether or not the selection changed.
            FireSelectionChangedEvent();
            Invalidate();
        }

        /// <summary>Makes the operation named <paramref name="tool"/> the current tool, without executing it.</summary>
        public void SetCurrentTool(string tool)
        {
            MakeCurrentTool(NewOperation(tool));
            Invalidate();
        }

        public void SetToPreviousTool()
        {
            if (mPreviousTool != null)
                SetCurrentTool(mPreviousTool);
        }

        public string GetCurrentTool()
        {
            return mCurrentTool?.GetName();
        }

        /// <summary>The current tool itself, unwrapped: the host hands it side inputs (AdditionalInput) and sets its callbacks.</summary>
        public Operation.Operation GetCurrentOperation()
        {
            Operation.Operation op = mCurrentTool;
            // Every wrapper layer is peeled off, however many there are.
            while (op is GenericOperationWrapper w)
                op = w.GetUnderlyingOperation();
            return op;
        }

        /// <summary>The old tool is put down (and remembered as the previous one when it records history).</summary>
        private void MakeCurrentTool(Operation.Operation op)
        {
            Operation.Operation old = mCurrentTool;
            // The new tool is already current while the old one is deinitialized.
            mCurrentTool = op;
            if (old != null)
            {
                old.Deinitialize();
                if (old.WipeSelection())
                    old.RemoveSelection(this, mDrawing);
                // Only tools that record history are remembered, so SetToPreviousTool never
                // returns to the others.
                if (old.RecordableHistory())
                    mPreviousTool = old.GetName();
            }
            Cursor = GetToolCursor(op.GetMouseUpCursorName());
            CurrentOperationChanged?.Invoke(this, new CurrentOperationChangedArgs(op.GetName(), old?.GetName()));
        }

        /// <summary>The tools name cursor files (hand32.ICO, resize.ico); the system's cursors stand for them.</summary>
        private static Cursor GetToolCursor(string name)
        {
            if (name == null)
                return Cursors.Default;
            // Any name starting with "resize", in any case, gives SizeAll. Every other non-null
            // name gives Hand.
            return name.StartsWith("resize", StringComparison.OrdinalIgnoreCase) ? Cursors.SizeAll : Cursors.Hand;
        }

        /// <summary>The front-most entity or group under the point, or null.</summary>
        private DrawingItem HitTestItem(PointF p)
        {
            foreach (DrawingItem di in mDrawing)
            {
                SelectionItem si = di.GetSelectionItem();
                // Only entities and groups count, and the first hit in the drawing's order wins.
                if ((si.IsEntity() || si.IsGrouping()) && di.HitTest(p.X, p.Y) != null)
                    return di;
            }
            return null;
        }

        private void UpdateMouse(MouseEventArgs e)
        {
            mMouse.RawCurrentPoint = e.Location;
            mMouse.CurrentPoint = ScreenToWorld(e.Location);
            mMouse.Button = e.Button;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            UpdateMouse(e);
            // Start points are set only here; moves and releases update only the current point.
            mMouse.RawStartPoint = mMouse.RawCurrentPoint;
            mMouse.StartPoint = mMouse.CurrentPoint;
            mMouse.ItemClicked = HitTestItem(mMouse.StartPoint);
            mMouse.ClickedInsideEntity = mMouse.ItemClicked != null;
            mMouse.ClickedItemIsSelected = mMouse.ItemClicked != null && mDrawing.GetSelection().Contains(mMouse.ItemClicked.GetSelectionItem());
            PointF ruler = GetRulerOffset();
            // The rulers lie along the left and top edges. With rulers off the offset is zero, so
            // no press reaches MouseDownRuler.
            if (e.X < ruler.X || e.Y < ruler.Y)
                mCurrentTool.MouseDownRuler(mDrawing);
            else
                mCurrentTool.MouseDown(mDrawing);
            Cursor = GetToolCursor(mCurrentTool.GetMouseDownCursorName());
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            UpdateMouse(e);
            mCurrentTool.MouseMove(mDrawing);
            Invalidate();
            base.OnMouseMove(e);
        }

        /// <summary>The tool still sees the released button during MouseUp.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            UpdateMouse(e);
            mCurrentTool.MouseUp(mDrawing);
            // The button is cleared only after MouseUp, so moves that follow a release carry no
            // button.
            mMouse.Button = MouseButtons.None;
            Cursor = GetToolCursor(mCurrentTool.GetMouseUpCursorName());
            FireSelectionChangedEvent();
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>The wheel zooms about the mouse; the drawing then counts as zoomed in by the user.</summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            PointF before = ScreenToWorld(e.Location);
            // Only the sign of Delta counts, and a Delta of 0 zooms out. Since 1.25 × 0.8 = 1, one
            // notch in and one notch out restore the zoom.
            mZoom *= e.Delta > 0 ? 1.25f : 0.8f;
            PointF after = ScreenToWorld(e.Location);
            // The camera shifts so the world point under the mouse stays under it. For example,
            // before.X 2.0 and after.X 1.6 move the camera 0.4 to the right.
            SetCameraPoint(new PointF(mCameraPoint.X + before.X - after.X, mCameraPoint.Y + before.Y - after.Y));
            SetZoomedIn(true);
            base.OnMouseWheel(e);
        }

        /// <summary>The arrow keys go to the tool too (they nudge the selection).</summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Masking the modifiers lets Shift or Ctrl with an arrow key reach the tool as well.
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            mCurrentTool.KeyPress(mDrawing, e.KeyCode, e.Modifiers);
            Invalidate();
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            mCurrentTool.KeyUp(mDrawing, e.KeyCode);
            Invalidate();
            base.OnKeyUp(e);
        }
    }
}
