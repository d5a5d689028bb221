/*
 * Form-bound state for an item inspection screen that covers several inspection kinds
 * (test/visual, MPI, dye penetrant, visual, ultrasonic, eddy current, rejected, quarantine and
 * anomaly visual). Each of these keeps its own record, photo set and lookup lists. Most setters
 * only store the value and raise change notification through SetProperty, but several also have
 * side effects. Choosing a quarantine or anomaly-visual item type reloads the standards list, and
 * for quarantine also the manufacturer list. The manufacturer and item-type list setters fill zero
 * IDs with the local Id. The MPI, dye-penetrant and eddy-current record setters replace a "None"
 * comment on accepted results. CurrentItem moves its OnFailSelected subscription and can load
 * equipment. For the test/visual form, LoadStandardsForItemType fills the cached standards list,
 * which UpdateStandardList then reduces according to ShowAllStandards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.enums;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Engines;
using Zentanor.CodeBlocks;
using System.Net.Http;
using System.Windows;
using RestSharp;


namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Selecting an item type for the quarantine form reloads its manufacturers and standards
        /// and adjusts CurrentQuarantineItem so its standard belongs to the new type.
        /// </summary>
        public ItemTypeModel SelectedItemTypeQuarantine
        {
            get => _selectedItemTypeQuarantine;
            set
            {
                SetProperty(ref _selectedItemTypeQuarantine, value);

                // Null or non-positive type IDs only store the selection, so the lists and the
                // current record are left as they were. Inside this branch ItemTypeID is positive,
                // so the ternaries below always pick ItemTypeID rather than Id.
                if (value != null && value.ItemTypeID > 0)
                {
                    // Manufacturers linked by server ID are matched through manufacturerid, and
                    // rows that exist only locally (ManufactureId 0) are matched through
                    // LocalManId. ManufactureName is built as name plus address in parentheses. An
                    // empty address gives a name ending in "()", which the loop at the end of this
                    // setter removes.
                    string query = $@"
            SELECT ManufactureId, 
                   manufacturename || '(' || address || ')' AS ManufactureName, 
                   Address, 
                   ItemtypeId, 
                   SyncId, 
                   IsUpdated, 
                   IsDeleted, 
                   Id 
            FROM manufacturer 
            WHERE (ManufactureId != 0 AND ManufactureId IN 
                     (SELECT manufacturerid 
                      FROM item_type_manufacturer 
                      WHERE itemtypeid = {value.ItemTypeID}))
                  OR (ManufactureId = 0 AND Id IN 
                      (SELECT LocalManId 
                       FROM item_type_manufacturer 
                       WHERE itemtypeid = '{value.ItemTypeID}'))
            GROUP BY manufacturename, address";

                    // Despite the variable's name, this holds ManufacturerModel rows read from the
                    // local SQLite database by the query above.
                    var allStandards = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<ManufacturerModel>("", query);


                    // Standards for the type are ordered newest first by CreatedOn, so First()
                    // further down picks the most recently created one.
                    List<StandardModel> afterUpdate = new Standards().Get(new StandardModel { ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID }).OrderByDescending(x=>x.CreatedOn).ToList();
                    StandardsQuarantine = afterUpdate.ToList();


                    // When the record's item type differs from the selected one, its manufacturer
                    // and standard are cleared first.
                    if (CurrentQuarantineItem != null && value.ItemTypeID != CurrentQuarantineItem.ItemType)
                    {
                        CurrentQuarantineItem.ManufacturerId = 0;
                        CurrentQuarantineItem.StandardId = 0;
                    }

                    // A standard is only defaulted when one exists. Example: the record has type 5
                    // and the user picks 7, so the block above clears both IDs to 0 and this one
                    // sets StandardId to the newest type-7 standard. If type 7 has no standards,
                    // StandardId stays 0.
                    if (StandardsQuarantine.Any() && CurrentQuarantineItem != null && (CurrentQuarantineItem.StandardId == 0||CurrentQuarantineItem.ItemType != value.ItemTypeID))
                    {
                        CurrentQuarantineItem.StandardId = StandardsQuarantine.First().StandardID;
                    }


                    // The SQL groups by name and address, but two rows can still yield the same
                    // display name, so only the first row per ManufactureName is kept.
                    ManufacturersListQuarantine = allStandards.GroupBy(m => m.ManufactureName)
                                                               .Select(g => g.First()).ToList();

                    // Remove "()" from ManufactureName
                    foreach (var item in ManufacturersListQuarantine)
                    {
                        // Example: name "Name" with an empty address arrives as "Name()" and
                        // leaves as "Name". Entries are changed in place inside the list just
                        // assigned.
                        if (!string.IsNullOrEmpty(item.ManufactureName) && item.ManufactureName.Contains("()"))
                            item.ManufactureName = item.ManufactureName.Replace("()", "").Trim();
                    }
                }

            }
        }

        /// <summary>
        /// Selecting an item type for the anomaly-visual form only reloads its standards, sorted
        /// alphabetically by Name. No current record is touched, unlike the quarantine setter.
        /// </summary>
        public ItemTypeModel SelectedItemTypeAnomalyVisual
        {
            get => _selectedItemTypeAnomalyVisual;
            set
            {
                SetProperty(ref _selectedItemTypeAnomalyVisual, value);

                if (value != null && value.ItemTypeID > 0)
                {
                    List<StandardModel> afterUpdate = new Standards().Get(new StandardModel { ItemtypeID = value.ItemTypeID == 0 ? value.Id : value.ItemTypeID });
                    StandardsAnomalyVisual = afterUpdate.OrderBy(x => x.Name).ToList();
                }
            }
        }
        
        /// <summary>
        /// itemType must not be null because it is dereferenced at once. When ItemTypeID is 0 its
        /// Id is used instead, which covers item types that exist only locally. The cached list
        /// must be filled before UpdateStandardList runs, since that method only reads the cache.
        /// </summary>
        private void LoadStandardsForItemType(ItemTypeModel itemType)
        {
            // Load all standards for the selected item type
            _allStandardsListTestVisual = new Standards().Get(new StandardModel
            {
                ItemtypeID = itemType.ItemTypeID == 0 ? itemType.Id : itemType.ItemTypeID
            }).OrderByDescending(x=>x.CreatedOn).ToList();

            // Determine what to show based on the flag
            UpdateStandardList(itemType);
        }
        /// <summary>
        /// Reads _allStandardsListTestVisual and, unless ShowAllStandards is set, reads and writes
        /// CurrentTestVisualItem, so both must be non-null. StandardsTestVisual always receives a
        /// new list, so the bound property sees a fresh reference.
        /// </summary>
        private void UpdateStandardList(ItemTypeModel itemType)
        {

            // This placeholder is replaced in both branches below before it is read.
            StandardModel standardModel = new StandardModel();

            if (ShowAllStandards)
            {
                StandardsTestVisual = new List<StandardModel>(_allStandardsListTestVisual);
            }
            else
            {
                // Send only one standard: either the one already selected or the first in the list
                if (CurrentTestVisualItem.StandardId == 0 || (itemType != null && itemType.ItemTypeID != CurrentTestVisualItem.ItemType))
                {
                    // Taken when the record has no standard yet, or when the record's type differs
                    // from itemType. A null itemType skips the type check.
                    standardModel = _allStandardsListTestVisual.FirstOrDefault(); // First standard of the selected item type
                }
                else
                {
                    // Find the standard that matches the CurrentTestVisualItem's StandardId
                    standardModel = _allStandardsListTestVisual.Where(x => x.StandardID == CurrentTestVisualItem.StandardId).FirstOrDefault();
                }

                // A null result means the cache is empty, or the record's StandardId is not among
                // the standards of this type. In that case the record is cleared rather than
                // keeping a standard from another type.
                if (standardModel != null)
                {
                    StandardsTestVisual = new List<StandardModel> { standardModel };

                    // StandardId is written only when it differs, so an unchanged selection causes
                    // no extra assignment.
                    if (CurrentTestVisualItem.StandardId != standardModel.StandardID)
                    {
                        CurrentTestVisualItem.StandardId = standardModel.StandardID;
                    }


                }
                else
                {
                    StandardsTestVisual = new List<StandardModel>(); // Empty if no match is found
                    CurrentTestVisualItem.StandardId = 0;
                }
            }
        }

        /// <summary>
        /// Assigning null is ignored: no notification is raised and the previous list stays.
        /// Entries without a server ID get their local Id as ManufactureId, changing the caller's
        /// objects in place. Example: ManufactureId 0 and Id 12 becomes ManufactureId 12.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListVisual
        {
            set
            {
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        if (item.ManufactureId == 0)
                        {
                            item.ManufactureId = item.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListVisual, value);
                }
            }
            get => _manufacturersListVisual;
        }

        /// <summary>
        /// Same normalisation as ManufacturersListVisual, kept in a separate list for the
        /// ultrasonic form.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListUltraSonic
        {
            set
            {
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        if (item.ManufactureId == 0)
                        {
                            item.ManufactureId = item.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListUltraSonic, value);
                }
            }
            get => _manufacturersListUltraSonic;
        }
        /// <summary>
        /// Item types without a server ItemTypeID take their local Id, in place, and null
        /// assignments are ignored.
        /// </summary>
        public List<ItemTypeModel> ItemTypesVisual
        {
            set
            {

                if (value != null)
                {
                    foreach (var item in value)
                    {
                        if (item.ItemTypeID == 0)
                        {
                            item.ItemTypeID = item.Id;
                        }
                    }

                    SetProperty(ref _itemTypesVisual, value);
                }
            }
            get => _itemTypesVisual;
        }

        /// <summary>
        /// Same normalisation as ItemTypesVisual, kept in a separate list for the ultrasonic form.
        /// </summary>
        public List<ItemTypeModel> ItemTypesUltraSonic
        {
            set
            {

                if (value != null)
                {
                    foreach (var item in value)
                    {
                        if (item.ItemTypeID == 0)
                        {
                            item.ItemTypeID = item.Id;
                        }
                    }

                    SetProperty(ref _itemTypesUltraSonic, value);
                }
            }
            get => _itemTypesUltraSonic;

        }

        public List<StandardModel> StandardsVisual
        {
            set => SetProperty(ref _standardsVisual, value);
            get => _standardsVisual;
        }

        public List<InspectionUnitModel> InspectionUnitsVisual
        {
            set => SetProperty(ref _inspectionUnitsVisual, value);
            get => _inspectionUnitsVisual;
        }

        public int CurrentCategory
        {
            set => SetProperty(ref _currentCategory, value);
            get => _currentCategory;
        }
        public int CurrentSubCategory
        {
            set => SetProperty(ref _currentSubCategory, value);
            get => _currentSubCategory;
        }

        /// <summary>
        /// The getter never reads _isDORVERIXTracks. Assigning this property stores the value and
        /// raises notification, but the value returned is always recomputed from
        /// Globals.CurrentOrganization, which must be non-null.
        /// </summary>
        public bool IsDORVERIXTracks
        {
            get
            {
                // An empty or missing organization name counts as DORVERIXTracks. Otherwise the name is
                // compared case-insensitively through ToLower.
                if (string.IsNullOrEmpty(Globals.CurrentOrganization.Organization)) return true;
                else
                {
                    // Only an organization name that lowercases to exactly "solnolor" yields
                    // false. "SolNolor" matches, while any other name, or one with surrounding
                    // spaces, yields true.
                    return Globals.CurrentOrganization.Organization.ToLower() != "solnolor";
                }
            }
            set => SetProperty(ref _isDORVERIXTracks, value);
        }


        /// <summary>
        /// Derived from IsDORVERIXTracks and raises no change notification of its own.
        /// </summary>
        public bool IsNotDORVERIXTracks
        {
            get { return !IsDORVERIXTracks; }
        }

        public bool CanSave
        {
            set => SetProperty(ref _canSave, value);
            get => _canSave;
        }

        public List<string> MPIDetectionMediaList
        {
            set => SetProperty(ref _mpiDetectionMediaList, value);
            get => _mpiDetectionMediaList;
        }

        public List<string> MPITechniqueList
        {
            set => SetProperty(ref _mpiTechniqueList, value);
            get => _mpiTechniqueList;
        }

        public List<string> MPICurrentList
        {
            set => SetProperty(ref _mpiCurrentList, value);
            get => _mpiCurrentList;
        }

        public List<string> MPIStrengths
        {
            set => SetProperty(ref _mpiStrengths, value);
            get => _mpiStrengths;
        }

        public List<string> MPITypes
        {
            set => SetProperty(ref _mpiTypes, value);
            get => _mpiTypes;
        }

        public List<string> YesNoOptions
        {
            set => SetProperty(ref _yesNoOptions, value);
            get => _yesNoOptions;
        }

        public List<string> Results
        {
            set => SetProperty(ref _results, value);
            get => _results;
        }

        public List<string> Statuses
        {
            set => SetProperty(ref _statuses, value);
            get => _statuses;
        }

        public List<string> Criterias
        {
            set => SetProperty(ref _criterias, value);
            get => _criterias;
        }

        public List<string> ItemValidity
        {
            set => SetProperty(ref _itemValidity, value);
            get => _itemValidity;
        }

        public List<string> DetectionMediaList
        {
            set => SetProperty(ref _detectionMediaList, value);
            get => _detectionMediaList;
        }

        public List<string> TechniqueList
        {
            set => SetProperty(ref _techniqueList, value);
            get => _techniqueList;
        }

        public string DisplayMode
        {
            set => SetProperty(ref _displayMode, value);
            get => _displayMode;
        }

        public bool IsLoadTestSelected
        {
            set => SetProperty(ref _isLoadTestSelected, value);
            get => _isLoadTestSelected;
        }

        public bool IsVisualSelected
        {
            set => SetProperty(ref _isVisualSelected, value);
            get => _isVisualSelected;
        }

        /// <summary>
        /// A plain auto-property, so assigning it raises no change notification, as with Inspectors
        /// and SelectedCategories.
        /// </summary>
        public CorrectiveActionDataModel PendingCorrectiveAction { get; set; }


        public List<InspectorModel> Inspectors { get; set; }

        /// <summary>
        /// value must not be null, because its Id is read right after it is stored.
        /// </summary>
        public ItemInspectionDataModel CurrentTestVisualItem
        {
            set
            {
                SetProperty(ref _currentTestVisualItem, value);

                // Only new, unsaved records (Id 0) take the report type from the selected
                // reporting office. Saved records keep their own.
                if (_currentTestVisualItem.Id == 0 && SelectedReportingOffice != null)
                {
                    _currentTestVisualItem.ReportType = SelectedReportingOffice.ReportType;
                }
            }
            get => _currentTestVisualItem;
        }

        public ItemInspectionDataModel CurrentMpiItem
        {
            set
            {
                SetProperty(ref _currentMpiItem, value);

                // The comparisons are exact and case-sensitive: only a Result of "Accepted" with
                // Comments exactly "None" is replaced by the standard wording. value must not be
                // null.
                if (value.Result == "Accepted")
                {
                    if (value.Comments == "None")
                        value.Comments = "No relevant surface indications were observed at the time of inspection";
                }
            }
            get => _currentMpiItem;
        }

        public ItemInspectionDataModel CurrentDyePenItem
        {
            set
            {
                SetProperty(ref _currentDyePenItem, value);

                // Same rule as the MPI record, but with dye-penetrant wording about
                // open-to-surface indications.
                if (value.Result == "Accepted")
                {
                    if (value.Comments == "None")
                        value.Comments = "The above-mentioned item was inspected and no relevant open to surface indications were observed at the time of inspection";
                }

            }
            get => _currentDyePenItem;
        }

        public ItemInspectionDataModel CurrentVisualItem
        {
            set
            {
                SetProperty(ref _currentVisualItem, value);
            }
            get => _currentVisualItem;
        }

        public ItemInspectionDataModel CurrentUltraSonicItem
        {
            set
            {
                SetProperty(ref _currentUltraSonicItem, value);
            }
            get => _currentUltraSonicItem;
        }


        public ItemInspectionDataModel CurrentEddyItem
        {
            set
            {
                SetProperty(ref _currentEddyItem, value);

                // Same exact-match rule and wording as the MPI record.
                if (value.Result == "Accepted")
                {
                    if (value.Comments == "None")
                        value.Comments = "No relevant surface indications were observed at the time of inspection";
                }
            }
            get => _currentEddyItem;
        }
        public ItemInspectionDataModel CurrentRejectedItem
        {
            set
            {
                SetProperty(ref _currentRejectedItem, value);

            }
            get => _currentRejectedItem;
        }

        public ItemInspectionDataModel CurrentQuarantineItem
        {
            // Written directly by the SelectedItemTypeQuarantine setter, which may reset
            // ManufacturerId and StandardId on the instance held here.
            set => SetProperty(ref _currentQuarantineItem, value);
            get => _currentQuarantineItem;
        }

        public LocationModel SelectedLocation
        {
            set
            {
                // A location without a server ID (LocationId 0) is swapped for the instance in
                // LocationsList with the same LocalInternalLocationId, so the selected object is
                // the list's own reference. LocationsList must be non-null in that case. Without a
                // match the given object is kept.
                if (value != null && value.LocationId == 0)
                {
                    var reference = LocationsList.FirstOrDefault(loc => loc.LocalInternalLocationId == value.LocalInternalLocationId);
                    if (reference != null)
                    {
                        value = reference;
                    }
                }
                SetProperty(ref _selectedLocation, value);
            }
            get => _selectedLocation;
        }

        public ObservableCollection<InspectionItemPicturesModel> AnomalyPhotos
        {
            set => SetProperty(ref _anomalyPhotos, value);
            get => _anomalyPhotos;
        }

        public List<CategoryModel> SelectedCategories { get; set; }

        /// <summary>
        /// Each inspection kind has its own PhotosDataModel and backing field, so photos added on
        /// one form do not show up on another.
        /// </summary>
        public PhotosDataModel Photos { set => SetProperty(ref _photos, value); get => _photos; }
        public PhotosDataModel TestVisualPhotos { set => SetProperty(ref _photosTestVisual, value); get => _photosTestVisual; }
        public PhotosDataModel MpiPhotos { set => SetProperty(ref _photosMpi, value); get => _photosMpi; }
        public PhotosDataModel DyePenPhotos { set => SetProperty(ref _photosDyePen, value); get => _photosDyePen; }
        public PhotosDataModel VisualPhotos { set => SetProperty(ref _visualPhotos, value); get => _visualPhotos; }
        public PhotosDataModel UltraSonicPhotos { set => SetProperty(ref _ultraSonicPhotos, value); get => _ultraSonicPhotos; }
        public PhotosDataModel EddyCurrentPhotos { set => SetProperty(ref _photosEddyCurrent, value); get => _photosEddyCurrent; }
        public PhotosDataModel RejectedPhotos { set => SetProperty(ref _photosRejected, value); get => _photosRejected; }
        public PhotosDataModel QuarantinePhotos { set => SetProperty(ref _photosQuarantine, value); get => _photosQuarantine; }
        public PhotosDataModel AnomalyVisualPhotos { set => SetProperty(ref _photosAnomalyVisual, value); get => _photosAnomalyVisual; }

        public ObservableCollection<CraneLiftingMediaModel> CraneItemCollections { set => SetProperty(ref _craneItemCollection, value); get => _craneItemCollection; }
        public ItemInspectionDataModel CurrentItem
        {
            get => _currentItem;
            set
            {
                // 1) Unhook from previous instance (prevents duplicate subscriptions)
                if (_currentItem != null)
                {
                    _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                }

                // 2) Assign new reference
                _currentItem = value;

                // 3) Subscribe once
                if (_currentItem != null)
                {
                    // Removing before adding also guards the case where the same instance was
                    // already subscribed from elsewhere, so the handler runs once per event.
                    _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                    _currentItem.OnFailSelected += CurrentItem_OnFailSelected;
                }
  

                // Raised on every assignment, including when the same reference is assigned again.
                OnPropertyChanged(nameof(CurrentItem));

                // Equipment is loaded only when CurrentCategory is 1051 and the item has a
                // positive ItemId or Id. For a null item, both null-conditional comparisons are
                // false, so nothing loads.
                if (CurrentCategory == 1051 && (_currentItem?.ItemId > 0 || _currentItem?.Id > 0))
                    LoadEquipmentForCurrentItem();
            }
        }

        /// <summary>
        /// Assigning CurrentItem first subscribes to the item and may load its equipment. The
        /// handler is then called directly with the item as sender, as if the item had raised
        /// OnFailSelected.
        /// </summary>
        public void OpenCorrectiveActionForItem(ItemInspectionDataModel item)
        {
            CurrentItem = item;
            CurrentItem_OnFailSelected(item, EventArgs.Empty);

        }

        public WorkMode Mode { get; set; }


        public ICommand SaveCommand { get; set; }
        public ICommand SaveCommand2 { get; set; }
        public ICommand MoveToTestCommand { get; set; }
        public ICommand MoveToVisualCommand { get; set; }
        public ICommand InsepctionUnitAddCommand { get; set; }
        public ICommand AddNewItemTypeCommand { get; set; }
        public ICommand AddNewManufacturerCommand { get; set; }
        public ICommand AddNewRAManufacturerCommand { get; set; }
        public ICommand AddNewSuspectAreaCommand { get; set; }
        public ICommand AddNewStandardTypeCommand { get; set; }
        public ICommand AddNewLocationCommand { get; set; }
        public ICommand GridSaveCommand { get; set; }
        public ICommand RemovePicCommand { get; set; }
        public ICommand RemoveCranePicCommand { get; set; }
        public ICommand InsepctionUnitEddyCurrentAddCommand { get; set; }
        public ICommand InsepctionUnitUFIAddCommand { get; set; }
        public ICommand AddNewSOPCommand { get; set; }
        /// <summary>
        /// Get-only command properties like this one can only be assigned in a constructor or
        /// initializer, unlike the settable ones above.
        /// </summary>
        public ICommand ShowCorrectiveActionCommand { get; }

        public ICommand SaveAndCreateCACCommand { get; set; }
        public ICommand RemoveUTAssetCommand { get; }
        public ICommand RemoveTransducerAssetCommand { get; }

        public ICommand AddNewUTAssetCommand { get; set; }
        public ICommand AddNewTransducerAssetCommand { get; set; }
        public ICommand AddNewAssetCommand { get; set; }

        public ICommand AddConRowCommand { get; }
        public ICommand DeleteConRowCommand { get; }

        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;

        public event EventHandler OnCompleted;
    }
}
