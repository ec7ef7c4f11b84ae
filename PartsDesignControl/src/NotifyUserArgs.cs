using System;

namespace PartsDesignControl
{
    /// <summary>A message for the user, as DrawingSettings.NotifyUser passes it on.</summary>
    public class NotifyUserArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed here, because the properties have no setters.
        /// </summary>
        public NotifyUserArgs(string message, bool isCritical)
        {
            Message = message;
            IsCritical = isCritical;
        }

        public string Message { get; }

        public bool IsCritical { get; }
    }
}
