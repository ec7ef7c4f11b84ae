/*
 * Holds child commands in a list; Execute runs them first to last and Unexecute last to first, so
 * each child is undone against the state its own Execute produced.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>Several commands as one: executed in the order added, undone in reverse.</summary>
    public class NestedCommandCommand : ICommand
    {
        private readonly List<ICommand> mCommands = new List<ICommand>();
        private readonly string mDescription;

        public NestedCommandCommand()
            : this("Multiple Changes")
        {
        }

        public NestedCommandCommand(string description)
        {
            mDescription = description;
        }

        public int Count => mCommands.Count;

        public void AddCommand(ICommand c)
        {
            // Null commands are dropped, so Count reports only real children; with none added,
            // Execute and Unexecute do nothing.
            if (c != null)
                mCommands.Add(c);
        }

        public void Execute()
        {
            foreach (ICommand c in mCommands)
                c.Execute();
        }

        public void Unexecute()
        {
            for (int i = mCommands.Count - 1; i >= 0; i--)
                mCommands[i].Unexecute();
        }

        public string GetDescription()
        {
            return mDescription;
        }
    }
}
