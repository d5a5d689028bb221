/*
 * Code-behind for the visual check screen, which only loads its XAML layout through
 * InitializeComponent and adds no handlers or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    /// <summary>
    /// Interaction logic for ucVisual.xaml
    /// </summary>
    public partial class ucVisual : UserControl
        {
        public ucVisual()
            {
            InitializeComponent();
            }       
        }
    }
