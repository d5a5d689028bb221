/*
 * Code-behind for a container-items control; the constructor only builds it from its markup
 * through InitializeComponent, and no handlers or state are added in code.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Classes;
using Microsoft.Win32;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucContainerItems.xaml
    /// </summary>
    public partial class ucContainerItems : UserControl
    {
        public ucContainerItems()
        {
            InitializeComponent();
        }
    }
}
