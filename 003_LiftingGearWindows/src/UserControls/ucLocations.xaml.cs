/*
 * Code-behind for a screen holding a Back button over a vertically scrolling list named listItems;
 * the constructor creates these named elements from the markup, so they can only be used after
 * InitializeComponent has run.
 */
using ApiManager.Constants;
using ApiManager.PayLoadModel;
using ApiManager.Services.AccountApiServices;
using ApiManager.Services.APIConfigurations;
using ApiManager.Services.HelidackInspectionServices;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ReportsGenerator;
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.CustomMessageBox;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucLocations.xaml
    /// </summary>
    public partial class ucLocations : UserControl
    {
        public ucLocations()
        {
            InitializeComponent();
        }
    }
}
