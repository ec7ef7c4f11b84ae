/*
 * Passes a history change to handlers: its kind (add, undo, redo or clear) and the command
 * concerned, whose description is read on each access.
 */
using System;
using PartsDesignControl.Command;

namespace PartsDesignControl
{
    /// <summary>What happened to the undo history, and with which command.</summary>
    public class HistoryEventArgs : EventArgs
    {
        public enum HistoryType
        {
            Add,
            Undo,
            Redo,
            Clear
        }

        public HistoryEventArgs(ICommand command, HistoryType type)
        {
            Command = command;
            Type = type;
        }

        public ICommand Command { get; }

        public HistoryType Type { get; }

        /// <summary>
        /// Null whenever Command is null.
        /// </summary>
        public string Description => Command?.GetDescription();
    }
}
