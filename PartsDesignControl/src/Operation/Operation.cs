/*
 * Abstract base for the drawing tools and actions run by the control. Initialize must run first:
 * it stores the mouse info, the settings, the drawing and the drawing's CommandStack as history,
 * then calls the OnInitialize hook. The protected getters return those stored values. Each input
 * handler that takes only a Drawing passes that drawing's DrawingSettings to the overload taking
 * settings, which is the one subclasses override. Execute reports what kind of run it was through
 * OperationType; the base version does nothing and returns PersistentOperation.
 */
using PartsDesignControl.Command;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    public abstract class Operation
    {
        public enum OperationType
        {
            OneTimeOperation,
            PersistentOperation,
            OneTimeOperationError
        }

        /// <summary>Thrown by Execute when the arguments it needs are missing.</summary>
        public class InvalidOperationParametersException : OperationException
        {
            public InvalidOperationParametersException()
                : base("InvalidOperationParameters", "The operation was not given the parameters it needs.")
            {
            }
        }

        public Operation() { }

        /// <summary>
        /// Returns a fresh, uninitialized operation of the same kind; wrappers such as
        /// KeyboardMovementOperationWrapper use it to copy their inner operation.
        /// </summary>
        public abstract Operation NewInstance();

        public abstract string GetName();

        public virtual void SetErrorText(string t) { mErrorText = t; }

        public virtual String GetErrorText() { return mErrorText; }

        public virtual bool RecordableHistory() { return mRecordableHistory; }

        public virtual void SetRecordableHistory(bool RecordHistory) { mRecordableHistory = RecordHistory; }
        private bool mRecordableHistory = true;
        private string? mErrorText;

        public virtual void SetExecuteParameters(object o) { }

        /// <summary>
        /// Subclasses read their inputs from args; the base ignores them.
        /// </summary>
        public virtual OperationType Execute(params object[] args) { return OperationType.PersistentOperation; }

        /// <summary>
        /// Cancellation is checked once, before Execute runs. Execute then runs synchronously on
        /// the calling thread and its result comes back as an already completed task.
        /// </summary>
        public virtual Task<OperationType> ExecuteAsync(object[] args, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(Execute(args));
        }

        protected void SetVars(MouseDragInfo m, CommandHistory h, DrawingSettings s, Drawing w)
        {
            mMouse = m;
            mHistory = h;
            mWorld = w;
            mSettings = s;
        }

        public virtual string? GetMouseUpCursorName() { return null; }

        public virtual string? GetMouseDownCursorName() { return null; }

        public virtual void Initialize(MouseDragInfo m, Drawing d) { Initialize(m, d.DrawingSettings, d); }

        /// <summary>
        /// The history is always the drawing's CommandStack, while the settings are whatever s was
        /// passed. SetVars runs before OnInitialize so the hook can already use GetHistory,
        /// GetSettings and GetWorld.
        /// </summary>
        public virtual void Initialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            SetVars(m, w.CommandStack, s, w);
            OnInitialize(m, s, w);
        }

        public virtual void Deinitialize() { OnDeinitialize(); }

        public virtual void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w) { }

        public virtual void OnDeinitialize() { }

        public virtual void SetOption(string optionString) { }

        public virtual void MouseDown(Drawing m) { MouseDown(m.DrawingSettings, m); }
        public virtual void MouseMove(Drawing m) { MouseMove(m.DrawingSettings, m); }
        public virtual void MouseUp(Drawing m) { MouseUp(m.DrawingSettings, m); }
        public virtual void MouseDownRuler(Drawing m) { MouseDownRuler(m.DrawingSettings, m); }

        public virtual void MouseDown(DrawingSettings settings, Drawing m) { }
        public virtual void MouseMove(DrawingSettings settings, Drawing m) { }
        public virtual void MouseUp(DrawingSettings settings, Drawing m) { }
        public virtual void MouseDownRuler(DrawingSettings settings, Drawing m) { }

        public virtual Object AdditionalInput(params object[] args) { return null; }


        /// <summary>
        /// Colors are taken off the selected items before RemoveAll empties the selection, since
        /// afterwards there would be nothing left to pass to the colorizer.
        /// </summary>
        public void RemoveSelection(DrawingSettings settings, Drawing m)
        {
            Colorizer? c = settings.GetColorizer();
            if (c != null)
                c.RemoveFromSelection(m.GetSelection());
            m.GetSelection().RemoveAll();
        }

        public virtual void KeyPress(Drawing m, Keys k, Keys modifier) { KeyPress(m.DrawingSettings, m, k, modifier); }
        public virtual void KeyPress(DrawingSettings settings, Drawing m, Keys k, Keys modifier) { }

        public virtual void KeyUp(DrawingSettings settings, Drawing m, Keys k) { }

        public virtual void KeyUp(Drawing d, Keys k) { KeyUp(d.DrawingSettings, d, k); }
        public virtual void OnReactivate() { }
        /// <summary>
        /// KeyboardMovementOperationWrapper checks this and passes Up and Down to the base class
        /// instead of nudging when it returns true.
        /// </summary>
        public virtual bool WantsArrowKeysForRotation() => false;

        protected MouseDragInfo GetMouse() { return mMouse; }
        private MouseDragInfo mMouse;
        private CommandHistory mHistory;
        /// <summary>
        /// Protected so subclasses can read the drawing directly; OperationAlign declares its own
        /// private field of the same name, which hides this one.
        /// </summary>
        protected Drawing mWorld;
        private DrawingSettings mSettings;

        public virtual bool DefaultDisplayControlPoints() { return false; }

        /// <summary>
        /// While recordable history is off, the stored previous name is left unchanged.
        /// </summary>
        public virtual void SetPreviousOperationName(string o) { if (mRecordableHistory) { mPrevOp = o; } }

        protected string GetPreviousOperationName() { return mPrevOp; }

        protected CommandHistory GetHistory() { return mHistory; }

        protected Drawing GetWorld() { return mWorld; }

        protected DrawingSettings GetSettings() { return mSettings; }
        private string mPrevOp;

        public virtual bool NotifyOfExecution => true;

        public virtual bool NotifyOfStatusChange => true;

        // default should be false
        public virtual bool WipeSelection() => false;

        public virtual void HistoryNotify(ICommand c, HistoryEventArgs.HistoryType h) { }
        /// <summary>
        /// Reads the settings stored by Initialize, so calling it before Initialize throws a
        /// NullReferenceException.
        /// </summary>
        public virtual bool ShouldDisplayVerticies() => mSettings.IsDrawingMode(DrawingModes.DisplayVerticies);
    }
}
