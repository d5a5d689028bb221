/*
 * Code-behind for a screen laid out as a Back button above a vertically scrolling list named
 * listItems. The constructor builds that layout from the markup, which also hooks the control's
 * Loaded event to UserControl_Loaded.
 */
using ApiManager.Constants;
using ApiManager.PayLoadModel;
using ApiManager.Services.AccountApiServices;
using ApiManager.Services.APIConfigurations;
using ApiManager.Services.HelidackInspectionServices;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ReportsGenerator;
using System.Windows;
using System.Windows.Controls;
using Ookii.Dialogs.Wpf;
using LiftingGear_Windows.CustomMessageBox;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucItemTypes.xaml
    /// </summary>
    public partial class ucItemTypes : UserControl
    {
        public ucItemTypes()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
