/*
 * Code-behind for the visual items control; the constructor loads its XAML and nothing else.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucVisualItems.xaml
    /// </summary>
    public partial class ucVisualItems : UserControl
    {
        public ucVisualItems()
        {
            InitializeComponent();
        }
    }
}
