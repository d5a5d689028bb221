/*
 * Lets the user pick one or more helicopter types from a list and returns them through
 * SelectedTypes with a true dialog result. Cancel and the title bar close with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DORVERIX.Entities;

namespace LiftingGear_Windows.Views
{
    public partial class frmSelectHelicopterType
    {
        public List<HelicopterTypeModel> SelectedTypes { get; private set; } = new List<HelicopterTypeModel>();

        public frmSelectHelicopterType()
        {
            InitializeComponent();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems is cast item by item, so every list entry must be a
            // HelicopterTypeModel. The property is replaced on each click, so a click with nothing
            // selected leaves it as an empty list.
            SelectedTypes = listTypes.SelectedItems.Cast<HelicopterTypeModel>().ToList();
            if (SelectedTypes.Count == 0)
            {
                new frmMessageBox { Message = "Please select at least one helicopter type.", BoxTitle = "Select Helicopter Detail", SubmitText = "OK" }.ShowDialog();
                return;
            }
            DialogResult = true;
            Close();
        }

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
