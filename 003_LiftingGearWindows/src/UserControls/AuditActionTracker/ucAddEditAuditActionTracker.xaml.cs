/*
 * Code-behind for the audit action form, which also works with the CorrectiveActionsViewModel
 * type. It sends image clicks to SelectPicture and dropped files to DropPictures, with the image's
 * Tag as an int.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.AuditActionTracker
{
    /// <summary>
    /// Interaction logic for ucAddEditAuditActionTracker.xaml
    /// </summary>
    public partial class ucAddEditAuditActionTracker : UserControl
    {
        public ucAddEditAuditActionTracker()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                CorrectiveActionsViewModel vm = (CorrectiveActionsViewModel)this.DataContext;
                // Convert.ToInt32 throws if the Tag is not numeric, so every clickable image needs
                // an integer Tag.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Drops that carry no file list, such as dragged text, are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(img.Tag);
                CorrectiveActionsViewModel vm = (CorrectiveActionsViewModel)this.DataContext;
                vm.DropPictures(tag, files);
            }
        }
    }
}
