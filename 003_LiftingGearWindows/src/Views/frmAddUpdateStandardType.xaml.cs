/*
 * Dialog window that closes itself in three ways: the title bar close event, the cancel button,
 * and the OnCompleted event of a StandardTypeViewModel. The view model has to be the DataContext
 * before the window loads, because the subscription is made only in Window_Loaded.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddUpdateStandardType.xaml
    /// </summary>
    public partial class frmAddUpdateStandardType : Window
    {
        public frmAddUpdateStandardType()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If there is no DataContext at load, nothing is subscribed, and completion will not
            // close the window.
            if (this.DataContext != null)
            {
                // A DataContext of any other type throws InvalidCastException on this cast.
                var vm = (StandardTypeViewModel)this.DataContext;
                vm.OnCompleted += Vm_OnCompleted;
            }
        }

        private void Vm_OnCompleted(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs Close on the window's own thread even when OnCompleted is
            // raised from another thread.
            this.Dispatcher.Invoke(() =>
            {
                this.Close();
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
