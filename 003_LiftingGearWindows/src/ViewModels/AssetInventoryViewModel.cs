/*
 * Backs a form that adds an asset to the local inventory as either a Lifting or an NDT item,
 * chosen once at construction. The constructor seeds a new model with the category text and the
 * current job number, then loads the equipment types so a caller can pre-select one by name.
 * Choosing a type writes its id into the model. SaveCommand checks the name, the serial number and
 * that the serial is unique, resolves the category id by name, stores the model, syncs it and
 * raises OnCompleted; each failed check shows a message box instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.ViewModels
{
    public class AssetInventoryViewModel : BaseViewModel
    {
        private AssetInventoryModel _currentModel;
        private RAEquipTypeModel _selectedEquipmentType;
        private List<RAEquipTypeModel> _equipmentTypes;
        /// <summary>
        /// Set only in the constructor; it drives the category text, CategoryDisplay and IsNDT.
        /// </summary>
        private readonly bool _isLifting;

        public bool IsNDT => !_isLifting;

        public AssetInventoryModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        public List<RAEquipTypeModel> EquipmentTypes
        {
            get => _equipmentTypes;
            set => SetProperty(ref _equipmentTypes, value);
        }

        public RAEquipTypeModel SelectedEquipmentType
        {
            get => _selectedEquipmentType;
            set 
            { 
                SetProperty(ref _selectedEquipmentType, value);
                // The setter writes the chosen type's id into the model, so CurrentModel must
                // already exist; a null selection leaves the model's earlier type id in place.
                if (value != null) CurrentModel.RAEquipTypeId = value.RAEquipTypeId;
            }
        }

        public string CategoryDisplay => _isLifting ? "Lifting" : "NDT"; 

        public ICommand SaveCommand { get; }

        public event EventHandler OnCompleted;

        public AssetInventoryViewModel(bool isLifting = true)
        {
            _isLifting = isLifting;
            // The model is created before anything can set SelectedEquipmentType, because that
            // setter writes into it.
            CurrentModel = new AssetInventoryModel
            {
                Category = _isLifting ? "Lifting" : "NDT",
                IsNew = true,
                JobNo = FetchDataParam.jobNo
            };

            
            
            LoadEquipmentTypes();
            
            SaveCommand = new RelayCommand(ExecuteSave);

        }

        public void PreSelectEquipmentType(string name)
        {
            if (EquipmentTypes == null) return;

            // The name match ignores case, so "shackle" finds "Shackle"; with no match the
            // selection becomes null and the model keeps its earlier type id.
            SelectedEquipmentType = EquipmentTypes.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            
        }

        

        private void LoadEquipmentTypes()
        {
            // Load from local DB (RAEquipType)
            var allTypes = SQLite.GetAll<RAEquipTypeModel>("RAEquipType", null);
            // Sorted by name, which sets the order shown in the combo box.
            EquipmentTypes = allTypes.OrderBy(x => x.Name).ToList();
        }

        private void ExecuteSave(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.AssetName))
            {
                new frmMessageBox { Message = "Please enter an Asset Name.", BoxTitle = "Validation", SubmitText = "OK", CancelText = "" }.ShowDialog();
                return;
            }
            if (string.IsNullOrWhiteSpace(CurrentModel.SerialNumber))
            {
                new frmMessageBox { Message = "Please enter Serial Number.", BoxTitle = "Validation", SubmitText = "OK", CancelText = "" }.ShowDialog();
                return;
            }

            // Check for unique Serial Number (Case-insensitive, excluding self update)
            var existingAsset = SQLite.GetAll<AssetInventoryModel>("AssetInventory", null)
                .FirstOrDefault(x => x.SerialNumber.Equals(CurrentModel.SerialNumber, StringComparison.OrdinalIgnoreCase) && x.Id != CurrentModel.Id);
            
            // The check reads every stored asset. Because the row with the same Id is skipped, an
            // edit can keep its own serial, while a new "ab-1" still clashes with a stored "AB-1".
            if (existingAsset != null)
            {
                new frmMessageBox { Message = "This Serial Number already exists.", BoxTitle = "Duplicate Serial Number", SubmitText = "OK", CancelText = "" }.ShowDialog();
                return;
            }
            

            // Ensure Category ID is correct based on what user selected (ignore the one from Row Equip Type as potentially false)
            string targetCategoryName = _isLifting ? "Lifting" : "NDT";
            // The id is looked up by name in RACategory on each save. If no row matches,
            // RACategoryId keeps whatever value it had, but the Category text is still set below.
            var cat = SQLite.GetAll<RACategoryModel>("RACategory", null)
                            .FirstOrDefault(x => x.Name.Equals(targetCategoryName, StringComparison.OrdinalIgnoreCase));
            
            if (cat != null)
            {
                CurrentModel.RACategoryId = cat.RACategoryId;
            }
            CurrentModel.Category = targetCategoryName; // Also ensure string is correct

            // Ensure RAEquipType is set from ComboBox selection
            if (SelectedEquipmentType != null)
            {
                CurrentModel.RAEquipTypeId = SelectedEquipmentType.RAEquipTypeId;
            }

            var dal = new AssetInventoryDAL();
            // A result above zero counts as success. Zero or less shows the error box and neither
            // syncs nor raises OnCompleted.
            int result = dal.InsertUpdate(CurrentModel);
            
            if (result > 0)
            {
                // Sync to Server
                dal.Sync(new System.Collections.Generic.List<AssetInventoryModel> { CurrentModel });
                // The saved model is passed as the sender, so handlers can read the asset from
                // there.
                OnCompleted?.Invoke(CurrentModel, EventArgs.Empty);
            }
            else
            {
                new frmMessageBox { Message = "Asset could not be saved. Please check the log file.", BoxTitle = "Error", SubmitText = "OK", CancelText = "" }.ShowDialog();
            }
        }
    }
}
