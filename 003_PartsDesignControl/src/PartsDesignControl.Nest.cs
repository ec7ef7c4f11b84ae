using System;

namespace PartsDesignControl
{
    /// <summary>
    /// The control's nesting: the drawing's parts nested on a sheet.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>A nesting applied to the drawing was undone (the host updates its nesting buttons).</summary>
        public event EventHandler NestingUndone;

        public void FireNestingUndone()
        {
            NestingUndone?.Invoke(this, EventArgs.Empty);
        }
    }
}
