/*
 * Dialog for picking one PNG or JPEG picture, previewing it and giving it a description that
 * starts as the file name. The caller reads ImagePath, PictureName and Description once ShowDialog
 * returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmAddPhotos : Window
    {
        public string ImagePath { get; set; }
        public string PictureName { get; set; }
        public string Description { get; set; }

        public frmAddPhotos()
        {
            InitializeComponent();
        }

        private void SelectImageButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg";
            if (openFileDialog.ShowDialog() == true)
            {
                ImagePath = openFileDialog.FileName;
                PictureName = System.IO.Path.GetFileName(ImagePath);
                // The preview image is loaded from the chosen path as a file URI.
                SelectedImage.Source = new BitmapImage(new System.Uri(ImagePath));

                // Set focus to TextBox and select the file name
                DescriptionTextBox.Text = PictureName;
                DescriptionTextBox.Focus();
                // Selecting all of the prefilled name lets the user replace it just by typing.
                DescriptionTextBox.SelectAll();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ImagePath))
            {
                MessageBox.Show("Please add a picture before continuing.", "Missing Image", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Description is read only after a picture has been chosen, so it stays unset when the
            // check fails.
            Description = DescriptionTextBox.Text;
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set, so ShowDialog returns false to the caller.
            Close();
        }
    }
}
