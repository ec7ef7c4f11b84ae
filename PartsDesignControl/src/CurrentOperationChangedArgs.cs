using System;

namespace PartsDesignControl
{
    /// <summary>The tool that became current, by operation name, and the one before it.</summary>
    public class CurrentOperationChangedArgs : EventArgs
    {
        public CurrentOperationChangedArgs(string operationName, string previousOperationName)
        {
            // Both names are stored exactly as given.
            OperationName = operationName;
            PreviousOperationName = previousOperationName;
        }

        public string OperationName { get; }

        public string PreviousOperationName { get; }
    }
}
