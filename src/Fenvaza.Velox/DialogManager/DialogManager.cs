/*
 * Shows WPF dialogs by running each call on the application's dispatcher with Invoke. A caller on
 * a worker thread therefore blocks until the modal dialog closes.
 */
using System.Windows;

namespace Fenvaza.Velox.DialogManager
{
    /// <summary>
    /// Class <see cref="DialogManager"/> implements <see cref="IDialogManager"/>
    /// </summary>
    public class DialogManager : IDialogManager
    {
        public void ShowDialog(Window dialog)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => dialog.ShowDialog());
        }

        public void ShowQuantificationModeSelectionDialog()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Setting Owner to the main window keeps the dialog modal over it. Each call
                // builds a new view model, so no state carries over between openings.
                var dialog = new Controls.QuantificationSelectionDialog()
                {
                    DataContext = new Controls.QuantificationSelectionViewModel(),
                    Owner = System.Windows.Application.Current.MainWindow
                };
                dialog.ShowDialog();
            });
        }
    }
}
