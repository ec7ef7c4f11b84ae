using System;

namespace PartsDesignControl
{
    /// <summary>A change of the control's status, with the text that describes it.</summary>
    public class ChangedArgs : EventArgs
    {
        /// <summary>
        /// Status is set only here and is read-only afterwards.
        /// </summary>
        public ChangedArgs(string status)
        {
            Status = status;
        }

        public string Status { get; }
    }
}
