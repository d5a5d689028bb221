/*
 * Code-behind for the derrick items view. Its whole layout is defined in the XAML, which the
 * constructor loads.
 */
using LiftingGear_Windows.ViewModels;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDerrickItems.xaml
    /// </summary>
    public partial class ucDerrickItems : UserControl
    {

        public ucDerrickItems()
        {
            InitializeComponent();
        }
    }
}
