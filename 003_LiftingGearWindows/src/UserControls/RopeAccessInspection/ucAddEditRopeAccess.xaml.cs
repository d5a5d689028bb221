/*
 * Code-behind for a rope access add/edit control that only builds its XAML-defined content; the
 * Loaded handler does nothing, so behaviour comes from markup and bindings.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.RopeAccessInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditRopeAccess.xaml
    /// </summary>
    public partial class ucAddEditRopeAccess : System.Windows.Controls.UserControl
    {
        public ucAddEditRopeAccess()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
