/*
 * Keeps executed commands on an undo stack and undone ones on a redo stack; Undo moves the top
 * entry from one to the other, and Redo moves it back. Any newly added command empties the redo
 * stack. Nested startBatch/endBatch calls are counted, and only the outermost pair creates the
 * NestedCommandCommand that collects added commands and is then pushed as one entry.
 */
using System.Collections.Generic;
using PartsDesignControl.Command;

namespace PartsDesignControl
{
    /// <summary>
    /// The undo history: commands that were executed, undone last-first and redone in order.
    /// Between startBatch and endBatch the added commands make one entry, undone as one.
    /// </summary>
    public class CommandHistory
    {
        private readonly Stack<ICommand> mUndo = new Stack<ICommand>();
        private readonly Stack<ICommand> mRedo = new Stack<ICommand>();
        /// <summary>
        /// Non-null only while a batch is open.
        /// </summary>
        private NestedCommandCommand mBatch;
        private int mBatchDepth;

        public event StringEventHandler HistoryChanged;

        /// <summary>Records an executed command; it clears what could be redone.</summary>
        public void Add(ICommand c)
        {
            if (c == null)
                return;
            if (mBatch != null)
                mBatch.AddCommand(c);
            else
                mUndo.Push(c);
            // Runs for batched commands too, and the Add event fires even though the command waits
            // in the open batch.
            mRedo.Clear();
            Fire(c, HistoryEventArgs.HistoryType.Add);
        }

        public void startBatch()
        {
            // Only the call raising the depth from 0 starts a batch, so start, start, end, end
            // pushes one batch on the second end.
            if (mBatchDepth++ == 0)
                mBatch = new NestedCommandCommand("Batch");
        }

        public void endBatch()
        {
            // Unmatched endBatch calls are ignored; inner ones only count down.
            if (mBatchDepth == 0 || --mBatchDepth > 0)
                return;
            NestedCommandCommand batch = mBatch;
            mBatch = null;
            // An empty batch is dropped, so no empty entry reaches the undo stack.
            if (batch.Count > 0)
                mUndo.Push(batch);
        }

        public bool Undo()
        {
            if (mBatch != null)
            {
                // Forcing depth 1 closes the open batch however deeply nested, so it becomes the
                // entry undone below.
                mBatchDepth = 1;
                endBatch();
            }
            if (mUndo.Count == 0)
                return false;
            ICommand c = mUndo.Pop();
            c.Unexecute();
            mRedo.Push(c);
            Fire(c, HistoryEventArgs.HistoryType.Undo);
            return true;
        }

        public bool Redo()
        {
            if (mRedo.Count == 0)
                return false;
            ICommand c = mRedo.Pop();
            c.Execute();
            mUndo.Push(c);
            Fire(c, HistoryEventArgs.HistoryType.Redo);
            return true;
        }

        public void Clear()
        {
            mUndo.Clear();
            mRedo.Clear();
            mBatch = null;
            mBatchDepth = 0;
            Fire(null, HistoryEventArgs.HistoryType.Clear);
        }

        public bool isUndoStackEmpty()
        {
            // An open batch holding commands counts, because Undo closes and pushes it first.
            return mUndo.Count == 0 && (mBatch == null || mBatch.Count == 0);
        }

        public bool isRedoStackEmpty()
        {
            return mRedo.Count == 0;
        }

        private void Fire(ICommand c, HistoryEventArgs.HistoryType t)
        {
            HistoryChanged?.Invoke(this, new HistoryEventArgs(c, t));
        }
    }
}
