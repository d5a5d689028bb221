/*
 * Code-behind for the corrective action form. It routes picture clicks and file drops to the
 * CorrectiveActionsViewModel in its DataContext. Each image's Tag is converted to an int and
 * passed with the call, so SelectPicture or DropPictures knows which picture box was used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.CorrectiveActions
{
    /// <summary>
    /// Interaction logic for ucAddEditCorrectiveActions.xaml
    /// </summary>
    public partial class ucAddEditCorrectiveActions : UserControl
    {
        public ucAddEditCorrectiveActions()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                CorrectiveActionsViewModel vm = (CorrectiveActionsViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only file drops are handled, and all dropped paths are handed to the view model
                // in a single call.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(img.Tag);
                CorrectiveActionsViewModel vm = (CorrectiveActionsViewModel)this.DataContext;
                vm.DropPictures(tag, files);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
