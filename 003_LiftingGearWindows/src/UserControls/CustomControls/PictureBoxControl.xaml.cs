/*
 * Code-behind for a picture box user control; its constructor only loads the layout defined in
 * XAML and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CustomControls
{
    /// <summary>
    /// Interaction logic for PictureBoxControl.xaml
    /// </summary>
    public partial class PictureBoxControl : UserControl
    {
        public PictureBoxControl()
        {
            InitializeComponent();
        }
    }
}
