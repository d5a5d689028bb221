/*
 * Collects one helicopter type from the user and hands it back through Result and DialogResult.
 * Save first checks that the type name is filled in. It then builds a model from the trimmed text
 * boxes and closes with true. Cancel and the title bar close with false, leaving Result null.
 */
using System;
using System.Windows;
using DORVERIX.Entities;

namespace LiftingGear_Windows.Views
{
    public partial class frmAddEditHelicopterType
    {
        public HelicopterTypeModel Result { get; private set; }

        public frmAddEditHelicopterType()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtTypeName.Text))
            {
                // An empty or whitespace-only name blocks the save and keeps the window open with
                // Result unchanged.
                new frmMessageBox { Message = "TYPE is required.", BoxTitle = "Add Helicopter Detail", SubmitText = "OK" }.ShowDialog();
                return;
            }

            // Optional fields stay strings, and blank ones become null; for example "  " gives
            // null and " 3.5 " gives "3.5". The record is marked as updated and not yet synced.
            Result = new HelicopterTypeModel
            {
                TypeName = txtTypeName.Text.Trim(),
                HDValue = NullIfBlank(txtHDValue.Text),
                HD33 = NullIfBlank(txtHD33.Text),
                HD12 = NullIfBlank(txtHD12.Text),
                HD05 = NullIfBlank(txtHD05.Text),
                MinimumTValue = NullIfBlank(txtMinT.Text),
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                IsUpdated = true,
                IsSynced = false
            };
            DialogResult = true;
            Close();
        }

        private static string NullIfBlank(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
