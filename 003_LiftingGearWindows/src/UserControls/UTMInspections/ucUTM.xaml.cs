using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucUTM.xaml
    /// </summary>
    public partial class ucUTM : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML and adds no behaviour.
        /// </summary>
        public ucUTM()
        {
            InitializeComponent();
        }
    }
}
