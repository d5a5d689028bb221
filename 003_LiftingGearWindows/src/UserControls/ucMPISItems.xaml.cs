/*
 * Code-behind for a screen with Back, Export and Certificate buttons in one row, a scrolling list
 * named listItems, and a collapsed gridLoading overlay with an indeterminate progress bar covering
 * both rows.
 */
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucMPISItems.xaml
    /// </summary>
    public partial class ucMPISItems : UserControl
    {
        public ucMPISItems()
        {
            InitializeComponent();
        }
    }
}
