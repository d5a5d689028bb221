/*
 * Saves a new inspection unit from form input. It checks in order that a serial number is entered,
 * that it is not already used, and that a category is selected, stopping at the first failure with
 * a message. It then inserts the unit locally, syncs it to the server, and raises OnCompleted with
 * the saved model.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class InspectionUnitViewModel : BaseViewModel
    {
        #region Poperties
        /// <summary>
        /// Raised only after a successful insert and sync call, with the saved model as the sender.
        /// </summary>
        public event EventHandler OnCompleted;

        private InspectionUnitModel _currentModel;
        private CategoryModel _selectedCategory;

        public CategoryModel SelectedCategory
        {
            get { return _selectedCategory; }
            set { SetProperty(ref _selectedCategory, value); }
        }

        public InspectionUnitModel CurrentModel
        {
            get { return _currentModel; }
            set { SetProperty(ref _currentModel, value); }
        }

        public ICommand SaveCommand { get; set; }
        #endregion Properties

        #region Constructor

        // Access InspectionUnit data access layer object
        InspectionUnit db = new InspectionUnit();

        public InspectionUnitViewModel()
        {
            // Starts with an empty model so the form's bindings have an object to write into.
            CurrentModel = new InspectionUnitModel();
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
        }

        #endregion Consructor

        #region ICommands

        private void ExecuteSaveCommand(Object obj)
        {
            // 1) Validation
            if (string.IsNullOrEmpty(CurrentModel.UnitSerialNumber))
            {
                // Only a null or empty serial is rejected; a whitespace-only serial passes on to
                // the duplicate check.
                MessageBox.Show("Please Enter Unit Serial Number");
                return;
            }

            // 2) Check Inspection Unit already exists
            bool exists = db.CheckIfInspectionUnitExists(CurrentModel.UnitSerialNumber);
            // A duplicate serial shows the dialog and stops the save whichever button is pressed.
            if (exists)
            {
                // Show Alert
                frmMessageBox msg = new frmMessageBox
                {
                    Message = "This Unit Serial Number is already exist, please try other one",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };

                msg.ShowDialog();
                return;
            }

            // 3) Save Inspection Unit
            if (SelectedCategory == null)
            {
                MessageBox.Show("Please Select Category");
                return;
            }
            // The selected category's id is copied onto the model just before the insert.
            CurrentModel.CategoryId = SelectedCategory.CategoryId;

            // A result below 1 counts as failure, and the sync is then skipped.
            if (db.InsertUpdate(CurrentModel) < 1)
            {
                MessageBox.Show("Inspection Unit could not be added at this time. Please Check Log File for more detail");
                return;
            }

            // Sync to server
            db.Sync(new List<InspectionUnitModel> { CurrentModel });

            OnCompleted?.Invoke(CurrentModel, null);
        }

        #endregion ICommands
    }
}
