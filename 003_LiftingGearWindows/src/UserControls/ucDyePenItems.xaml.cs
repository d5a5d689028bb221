/*
 * Code-behind for the dye-penetrant items view. The constructor only loads the layout declared in
 * the matching XAML file.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDyePenItems.xaml
    /// </summary>
    public partial class ucDyePenItems : UserControl
    {
        public ucDyePenItems()
        {
            // Named XAML elements exist only after this call returns.
            InitializeComponent();
        }

    }
}
