// Stand-in for the host's UnifiedUI.Theme: a modal window base class with no theme of its own.
using System.Windows;

namespace UnifiedUI.Controls
{
    public class UUIModal : Window
    {
    }
}
