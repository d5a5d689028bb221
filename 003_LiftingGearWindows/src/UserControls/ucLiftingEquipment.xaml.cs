/*
 * Code-behind for a screen with a Back button, a scrolling list named listItems, and a loading
 * overlay, gridLoading, that spans both rows and stays collapsed until made visible; the
 * constructor builds all of it from the markup.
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
    /// Interaction logic for ucLiftingEquipment.xaml
    /// </summary>
    public partial class ucLiftingEquipment : UserControl
    {
        public ucLiftingEquipment()
        {
            InitializeComponent();
        }   
    }
}
