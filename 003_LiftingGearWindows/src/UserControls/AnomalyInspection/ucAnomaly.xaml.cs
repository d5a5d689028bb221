/*
 * Code-behind for the anomaly screen, which has a back button and detail and photos tabs. When the
 * control loads, it keeps a typed reference to its data context if that context is an
 * ItemInspectionViewModel; otherwise the field stays null.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomaly.xaml
    /// </summary>
    public partial class ucAnomaly : UserControl
    {
        ItemInspectionViewModel vm;
        public ucAnomaly()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    vm = ((ItemInspectionViewModel)DataContext);
                }
            }
        }
    }
}
