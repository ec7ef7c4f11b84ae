using System;

namespace PartsDesignControl
{
    /// <summary>An operation that was executed by name, and how it ended.</summary>
    public class OperationExecutedArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction.
        /// </summary>
        public OperationExecutedArgs(string operationName, global::PartsDesignControl.Operation.Operation.OperationType result)
        {
            OperationName = operationName;
            Result = result;
        }

        public string OperationName { get; }

        public global::PartsDesignControl.Operation.Operation.OperationType Result { get; }
    }
}
