/*
 * Code-behind for a window bound to an ItemTypeViewModel. Its Cancel button and title bar close
 * event both close it without setting a dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditItemType.xaml
    /// </summary>
    public partial class frmAddEditItemType
    {

        public frmAddEditItemType()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // The DataContext must be an ItemTypeViewModel, or this cast throws when the
                // window loads.
                var ivm = ((ItemTypeViewModel)DataContext);
                // The checks are nested in this order so a null CurrentModel is never
                // dereferenced. An ItemTypeID of 0 or below fails the inner test.
                if (ivm.CurrentModel != null)
                {
                    if (ivm.CurrentModel.ItemTypeID > 0)
                    {

                    }
                }
            }

        }
        private void OnCompleted(object sender, EventArgs e)
        {

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void lbCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
