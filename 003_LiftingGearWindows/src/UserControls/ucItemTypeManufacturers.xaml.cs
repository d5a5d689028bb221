/*
 * Code-behind for the item type manufacturers view. Its layout and content are declared in the
 * XAML that the constructor loads.
 */
using LiftingGear_Windows.ViewModels;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucItemTypeManufacturers.xaml
    /// </summary>
    public partial class ucItemTypeManufacturers : UserControl
    {
        public ucItemTypeManufacturers()
        {
            InitializeComponent();
        }
    }
}
