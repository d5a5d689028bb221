/*
 * Code-behind for the helidecks view. Everything it shows is laid out in the XAML, which the
 * constructor loads.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucHelidecks.xaml
    /// </summary>
    public partial class ucHelidecks : UserControl
    {

        public ucHelidecks()
        {
            InitializeComponent();
        }
    }
}
