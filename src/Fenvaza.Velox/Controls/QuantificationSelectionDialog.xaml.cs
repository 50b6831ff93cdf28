using System.Windows;
using System.Windows.Controls;
using UnifiedUI.Controls;

namespace Fenvaza.Velox.Controls
{
    /// <summary>
    /// Interaction logic for QuantificationSelectionDialog.xaml
    /// </summary>
    public partial class QuantificationSelectionDialog : UUIModal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuantificationSelectionDialog"/> class.
        /// </summary>
        public QuantificationSelectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any button wired to this handler closes the modal, which lets the blocking ShowDialog
        /// call in DialogManager return.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
