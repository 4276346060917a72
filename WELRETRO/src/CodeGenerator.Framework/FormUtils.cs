using System.Windows.Forms;

namespace CodeGenerator.Framework
{
    /// <summary>
    /// Message boxes and key checks shared by the package's dialogs.
    /// </summary>
    public static class FormUtils
    {
        /// <summary>
        /// Shows an error message over the owner window.
        /// </summary>
        public static void ShowError(IWin32Window owner, string message, string caption)
        {
            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows an information message over the owner window.
        /// </summary>
        public static void ShowInfo(IWin32Window owner, string message, string caption)
        {
            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Suppresses a key that cannot be part of a dotted name such as "Shop.Orders": letters,
        /// digits and underscores make up the parts, and a dot may follow a part but not start the
        /// name or follow another dot. Editing keys and shortcuts pass.
        /// </summary>
        /// <param name="e">The key pressed.</param>
        /// <param name="text">The text before the key.</param>
        public static void ValidateName(KeyEventArgs e, string text)
        {
            Keys key = e.KeyCode;
            bool valid;

            if (e.Control || e.Alt)
                valid = true;
            else if (key >= Keys.A && key <= Keys.Z)
                valid = true;
            else if ((key >= Keys.D0 && key <= Keys.D9) || (key >= Keys.NumPad0 && key <= Keys.NumPad9))
                valid = !e.Shift && text.Length > 0;
            else if (key == Keys.OemMinus)
                valid = e.Shift;
            else if (key == Keys.OemPeriod || key == Keys.Decimal)
                valid = !e.Shift && text.Length > 0 && !text.EndsWith(".");
            else
                valid = key == Keys.Back || key == Keys.Delete || key == Keys.Left || key == Keys.Right
                    || key == Keys.Home || key == Keys.End || key == Keys.Insert || key == Keys.Tab
                    || key == Keys.Enter || key == Keys.Escape || key == Keys.ShiftKey;

            e.SuppressKeyPress = !valid;
        }
    }
}
