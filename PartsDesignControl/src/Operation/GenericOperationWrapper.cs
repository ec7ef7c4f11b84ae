/*
 * Forwards every overridden member to the one operation given at construction and returns its
 * results unchanged. This covers the name, setup and teardown, sync and async execution, error
 * text, cursor names, mouse, ruler and key input, history notices and display flags. A subclass
 * overrides single members to handle some calls before or instead of the wrapped operation; any
 * member it leaves alone goes straight through. The wrapped operation is assigned only in the
 * constructor, and GetUnderlyingOperation exposes it.
 */
using PartsDesignControl.Command;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// An operation that stands in for another one: it goes by the other's name and hands every call on
    /// to it. Subclasses catch some of the calls first (keyboard nudges, ruler drags).
    /// </summary>
    public abstract class GenericOperationWrapper : Operation
    {
        /// <summary>
        /// Private and set only by the constructor, so every call below reaches the same operation.
        /// </summary>
        private Operation mOperation;

        public GenericOperationWrapper(Operation underlyingOperation)
        {
            mOperation = underlyingOperation;
        }

        public Operation GetUnderlyingOperation()
        {
            return mOperation;
        }

        public override string GetName() { return mOperation.GetName(); }

        /// <summary>
        /// Calls the wrapped operation's public Initialize rather than its OnInitialize hook, so it
        /// sets itself up with the same drag info, settings and drawing.
        /// </summary>
        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w) { mOperation.Initialize(m, s, w); }

        /// <summary>
        /// Like OnInitialize, goes through the wrapped operation's public Deinitialize.
        /// </summary>
        public override void OnDeinitialize() { mOperation.Deinitialize(); }

        /// <summary>
        /// args is already an object[], so it is handed on as the same array, not wrapped in a new
        /// one-element array.
        /// </summary>
        public override OperationType Execute(params object[] args) { return mOperation.Execute(args); }

        public override Task<OperationType> ExecuteAsync(object[] args, CancellationToken cancellationToken = default)
        {
            // The cancellation token is passed on, so cancelling stops the wrapped operation's own
            // task.
            return mOperation.ExecuteAsync(args, cancellationToken);
        }

        public override string GetErrorText() { return mOperation.GetErrorText(); }

        public override bool RecordableHistory() { return mOperation.RecordableHistory(); }

        public override void SetPreviousOperationName(string o) { mOperation.SetPreviousOperationName(o); }

        public override string? GetMouseUpCursorName() { return mOperation.GetMouseUpCursorName(); }

        public override string? GetMouseDownCursorName() { return mOperation.GetMouseDownCursorName(); }

        public override void MouseDown(DrawingSettings settings, Drawing m) { mOperation.MouseDown(settings, m); }

        public override void MouseMove(DrawingSettings settings, Drawing m) { mOperation.MouseMove(settings, m); }

        public override void MouseUp(DrawingSettings settings, Drawing m) { mOperation.MouseUp(settings, m); }

        public override void MouseDownRuler(DrawingSettings settings, Drawing m) { mOperation.MouseDownRuler(settings, m); }

        public override void KeyPress(DrawingSettings settings, Drawing m, Keys k, Keys modifier) { mOperation.KeyPress(settings, m, k, modifier); }

        public override void KeyUp(DrawingSettings settings, Drawing m, Keys k) { mOperation.KeyUp(settings, m, k); }

        public override object AdditionalInput(params object[] args) { return mOperation.AdditionalInput(args); }

        public override void OnReactivate() { mOperation.OnReactivate(); }

        public override void HistoryNotify(ICommand c, HistoryEventArgs.HistoryType h) { mOperation.HistoryNotify(c, h); }

        public override bool WantsArrowKeysForRotation() { return mOperation.WantsArrowKeysForRotation(); }

        public override bool DefaultDisplayControlPoints() { return mOperation.DefaultDisplayControlPoints(); }

        public override bool ShouldDisplayVerticies() { return mOperation.ShouldDisplayVerticies(); }

        public override bool WipeSelection() { return mOperation.WipeSelection(); }

        /// <summary>
        /// Read from the wrapped operation on each access, never cached here.
        /// </summary>
        public override bool NotifyOfExecution => mOperation.NotifyOfExecution;

        public override bool NotifyOfStatusChange => mOperation.NotifyOfStatusChange;
    }
}
