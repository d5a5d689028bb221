/*
 * Code-behind for the ultrasonic items control, whose constructor only loads the XAML markup that
 * defines it.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucUltraSonicItems.xaml
    /// </summary>
    public partial class ucUltraSonicItems : UserControl
    {
        public ucUltraSonicItems()
        {
            InitializeComponent();
        }

       
    }
}
