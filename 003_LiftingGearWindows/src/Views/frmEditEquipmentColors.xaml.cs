/*
 * Window that is closed by its cancel button and can be dragged across the screen by pressing the
 * left mouse button on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmEditEquipmentColors.xaml
    /// </summary>
    public partial class frmEditEquipmentColors : Window
    {
        public frmEditEquipmentColors()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The base handler runs first. DragMove throws InvalidOperationException unless the
            // left button is down, so the button state is checked before calling it.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }
    }
}
