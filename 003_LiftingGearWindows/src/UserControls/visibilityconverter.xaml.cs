/*
 * Code-behind for the visibilityconverter user control, which only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for visibilityconverter.xaml
    /// </summary>
    public partial class visibilityconverter : UserControl
    {
        public visibilityconverter()
        {
            InitializeComponent();
        }
    }
}
