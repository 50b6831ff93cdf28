/*
 * Code-behind for a WPF user control; its constructor only builds the element tree defined in the
 * matching XAML.
 */
using Fenvaza.Velox.Controls;
using System.Windows.Controls;

namespace Fenvaza.Velox.Controls
{
    /// <summary>
    /// Interaction logic for QuantificationSelectionControl.xaml
    /// </summary>
    public partial class QuantificationSelectionControl : UserControl
    {
        public QuantificationSelectionControl()
        {
            InitializeComponent();
        }
    }
}
