/*
 * Code-behind for a screen with a Back button over a vertically scrolling list named listItems.
 * The constructor loads this layout from the markup, which also routes the control's Loaded event
 * to UserControl_Loaded below.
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
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucStandards.xaml
    /// </summary>
    public partial class ucStandards : UserControl
    {
        public ucStandards()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
