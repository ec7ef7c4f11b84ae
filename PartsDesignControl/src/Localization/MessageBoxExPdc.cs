using System.Windows.Forms;

namespace PartsDesignControl.Localization
{
    /// <summary>Message boxes of the control, captioned and worded through PdcLanguageManager by the callers.</summary>
    public static class MessageBoxExPdc
    {
        /// <summary>
        /// Shows a modal box and returns the button the user pressed.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
