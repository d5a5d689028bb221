/*
 * Dialog that lets the user pick one PDF or image file and enter a description. After ShowDialog
 * returns true, the caller reads PDFPath, PDFName and Description, which only this window can set.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmAddPDFs : Window
    {
        public string PDFPath { get; private set; }
        public string PDFName { get; private set; }
        public string Description { get; private set; }

        public frmAddPDFs()
        {
            InitializeComponent();
        }

        private void SelectPDFButton_Click(object sender, RoutedEventArgs e)
        {
            // FilterIndex counts from 1, so 2 opens the picker with the image filter selected
            // rather than the PDF one.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "PDF files (*.pdf)|*.pdf|Image files (*.jpg;*.jpeg;*.png;*.gif;*.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp|All files (*.*)|*.*",
                FilterIndex = 2,
                Multiselect = false
            };

            // Cancelling the file picker keeps any earlier selection.
            if (openFileDialog.ShowDialog() == true)
            {
                PDFPath = openFileDialog.FileName;
                PDFName = Path.GetFileName(PDFPath);
                SelectedPDFTextBlock.Text = "Selected: " + PDFName;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Description is read before the path check, so it is set even when the add is
            // refused.
            Description = DescriptionTextBox.Text;

            if (string.IsNullOrEmpty(PDFPath))
            {
                MessageBox.Show("Please select a Sketch Image/PDF file before proceeding.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Setting DialogResult to true makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
