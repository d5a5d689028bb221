using LiftingGear_Windows.ViewModels;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Entry form that WellViewModel.ExecuteAddCommand opens with itself as DataContext; it closes
    /// when the view model reports a finished save.
    /// </summary>
    public partial class frmAddEditWell : Window
    {
        public frmAddEditWell()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((WellViewModel)DataContext).OnCompleted += (s, a) => Dispatcher.Invoke(Close);
        }
    }
}
