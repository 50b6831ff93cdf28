using System.Windows;

namespace Fenvaza.Velox.DialogManager
{
    /// <summary>
    /// Interface <see cref="IDialogManager"/> shows dialogs
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// Shows the window modally and returns once it is closed.
        /// </summary>
        void ShowDialog(Window dialog);

        void ShowQuantificationModeSelectionDialog();
    }
}
