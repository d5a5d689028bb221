/*
 * Code-behind for the corrective actions view. The constructor loads the whole layout from the
 * XAML.
 */
using System.Windows.Controls;
using System.Windows;
using LiftingGear_Windows.Classes;
using System.Windows.Media.Animation;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucCorrectiveActions.xaml
    /// </summary>
    public partial class ucCorrectiveActions : UserControl
    {
        public ucCorrectiveActions()
        {
            // InitializeComponent builds the named XAML controls, so it must run before any of
            // them are used.
            InitializeComponent();
        }

        // EXPORT BUTTON
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            ((CorrectiveActionsViewModel)DataContext).AddExport.Execute(null);
        }
    }
}
