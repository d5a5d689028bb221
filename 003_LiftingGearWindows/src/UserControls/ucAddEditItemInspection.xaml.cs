using DORVERIX.Data.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Microsoft.Win32;
using LiftingGear_Windows.ViewModels.VisualInspection;
using System.Windows;
using System.Windows.Controls;
using Zentanor.CodeBlocks.SQLiteManager;
namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAddEditItemInspection.xaml
    /// </summary>
    public partial class ucAddEditItemInspection : UserControl
    {
        public ucAddEditItemInspection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to Loaded in the XAML; it does nothing, so the control needs no setup when it
        /// loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
