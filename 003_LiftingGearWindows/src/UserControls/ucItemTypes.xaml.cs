/*
 * Code-behind for a screen laid out as a Back button above a vertically scrolling list named
 * listItems. The constructor builds that layout from the markup, which also hooks the control's
 * Loaded event to UserControl_Loaded.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucItemTypes.xaml
    /// </summary>
    public partial class ucItemTypes : UserControl
    {
        public ucItemTypes()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
