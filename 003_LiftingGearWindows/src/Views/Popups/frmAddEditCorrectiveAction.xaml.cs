/*
 * Code-behind for a WPF window whose constructor only loads the XAML-defined layout through
 * InitializeComponent; this class part defines no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditCorrectiveAction.xaml
    /// </summary>
    public partial class frmAddEditCorrectiveAction : Window
    {
        public frmAddEditCorrectiveAction()
        {
            InitializeComponent();
        }
    }
}
