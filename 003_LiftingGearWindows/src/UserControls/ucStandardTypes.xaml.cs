/*
 * Code-behind for a screen laid out as a Back button with a vertically scrolling list named
 * listItems below it; the markup routes the Loaded event to UserControl_Loaded, and the
 * constructor builds the layout first.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucStandardTypes.xaml
    /// </summary>
    public partial class ucStandardTypes : UserControl
    {
        public ucStandardTypes()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
