/*
 * Code-behind for a screen with Back, Export and Certificate buttons in one row, a scrolling list
 * named listItems, and a collapsed gridLoading overlay with an indeterminate progress bar covering
 * both rows.
 */
using ApiManager.Constants;
using ApiManager.PayLoadModel;
using ApiManager.Services.ClaimApiServices;
using ApiManager.Services.HelidackInspectionServices;
using ApiManager.Services.USerManagement;
using LiftingGear.DataModel;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ReportsGenerator;
using LiftingGear_Windows.Utility;
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucMPISItems.xaml
    /// </summary>
    public partial class ucMPISItems : UserControl
    {
        public ucMPISItems()
        {
            InitializeComponent();
        }
    }
}
