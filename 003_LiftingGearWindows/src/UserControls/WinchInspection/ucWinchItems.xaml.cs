/*
 * Code-behind for the winch items list control; all it does is load its XAML markup.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucWinchItems.xaml
    /// </summary>
    public partial class ucWinchItems : UserControl
    {
        public ucWinchItems()
        {
            InitializeComponent();
        }
    }
}
