/*
 * Code-behind for a screen with a Back button over a vertically scrolling list named listItems.
 * The constructor loads this layout from the markup, which also routes the control's Loaded event
 * to UserControl_Loaded below.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucStandards.xaml
    /// </summary>
    public partial class ucStandards : UserControl
    {
        public ucStandards()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
