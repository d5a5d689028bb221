/*
 * Holds the bindable state of the item inspection screen and the date filter that narrows the rows
 * it loads. Properties raise change notification through SetProperty, and several setters do more
 * work: picking an asset inventory entry adds a new inspection row to the top of ItemsCollection,
 * picking an RA category reloads data, and picking an item type refills ItemsCollection from
 * OriginalList. Applying the date filter first checks the range. It then stores a SQLite WHERE
 * fragment in _dateFilterWhereClause and reloads page 1. LoadDataWithDateFilter reads that field,
 * so the fragment must be built or cleared before it runs.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Computed from Globals.CurrentOrganization on every read. It is true when an organization
        /// exists with an empty or null name, true when its lowercased name is not "solnolor", and
        /// false when there is no current organization. For example, "SOLNOLOR" lowercases to a
        /// match and gives false.
        /// </summary>
        public bool IsDORVERIXTracks
        {
            get
            {
                // The empty-name test comes first, so ToLower is never called on a null
                // Organization.
                if (Globals.CurrentOrganization != null && string.IsNullOrEmpty(Globals.CurrentOrganization.Organization))
                    return true;
                else if (Globals.CurrentOrganization != null)
                    return Globals.CurrentOrganization.Organization.ToLower() != "solnolor";
                else
                    return false;
            }

            set { SetProperty(ref _isDORVERIXTracks, value); }
        }


        public string FormTitle
        {
            get { return _formTitle; }
            set { SetProperty(ref _formTitle, value); }
        }

        public ItemDetailViewModel DetailViewModel
        {
            get { return _detailViewModel; }
            set { SetProperty(ref _detailViewModel, value); }
        }

        public bool ShowLoader
        {
            get { return _showLoader; }
            set { SetProperty(ref _showLoader, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public ObservableCollection<ItemTypeModel> ItemTypes { get; set; }
        public ObservableCollection<DORVERIX.Entities.AssetInventoryModel> AssetInventoryList
        {
            get => _assetInventoryList;
            set
            {
                SetProperty(ref _assetInventoryList, value);
            }
        }

        public ListCollectionView GroupedAssetInventoryList
        {
            get => _groupedAssetInventoryList;
            set => SetProperty(ref _groupedAssetInventoryList, value);
        }

        public AssetInventoryModel SelectedAssetInventory
        {
            get => _selectedAssetInventory;
            set
            {
                // The value is stored before the row is added, and AddRowFromAssetInventory then
                // resets the backing field to null. Kit box header entries are stored but add no
                // row.
                SetProperty(ref _selectedAssetInventory, value);
                if (value != null && !value.IsKitBoxHeader)
                    AddRowFromAssetInventory(value);
            }
        }

        public ObservableCollection<RACategoryModel> RACategories
        {
            get => _raCategories;
            set => SetProperty(ref _raCategories, value);
        }

        public RACategoryModel SelectedRACategory
        {
            get => _selectedRACategory;
            set
            {
                // Reloads only when SetProperty reports a change, so picking the already selected
                // category again does not reload.
                if (SetProperty(ref _selectedRACategory, value))
                {
                    // Reload items based on selected RA category
                    LoadDataByRACategory();
                }
            }
        }


        public bool IsAllKitBoxItemsSelected
        {
            get => _isAllKitBoxItemsSelected;
            set
            {
                // Pushes the same value to IsSelectedForGrid on every kit box item. A null
                // KitBoxItems is skipped and only the flag is stored.
                SetProperty(ref _isAllKitBoxItemsSelected, value);

                if (KitBoxItems != null)
                {
                    foreach (var item in KitBoxItems)
                        item.IsSelectedForGrid = value;
                }
            }
        }


        public ICommand AddSingleKitBoxItemCommand { get; set; }
        public ICommand AddSelectedKitBoxItemsCommand { get; set; }
        public ICommand AddKitBoxItemsToGridCommand { get; set; }

        /// <summary>
        /// Builds one inspection row from an asset. An ItemMaster record with the same
        /// AssetInventoryId is preferred, and the asset itself is used only when none exists. A
        /// duplicate serial shows a message and clears the selection without inserting anything.
        /// </summary>
        private void AddRowFromAssetInventory(AssetInventoryModel asset)
        {
            // LIMIT 1 with FirstOrDefault yields null when the asset has no master record, which
            // selects the fallback branch below.
            var masterRecord = SQLite.GetAll<ItemInspectionDataModel>("", $"SELECT * FROM ItemMaster WHERE AssetInventoryId = {asset.AssetInventoryId} LIMIT 1").FirstOrDefault();
            ItemInspectionDataModel model;

            if (masterRecord != null)
            {
                if (!string.IsNullOrWhiteSpace(masterRecord.SerialNo))
                {
                    // Serials are trimmed and compared ignoring case, so " ab12" matches "AB12 ".
                    // Blank serials are never counted as duplicates, so several rows without a
                    // serial can be added.
                    bool alreadyExists = ItemsCollection.Any(x =>
                        !string.IsNullOrWhiteSpace(x.SerialNo) &&
                        x.SerialNo.Trim().Equals(masterRecord.SerialNo.Trim(), StringComparison.OrdinalIgnoreCase));

                    if (alreadyExists)
                    {
                        new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Item with Serial No '" + masterRecord.SerialNo + "' is already added in the grid.", SubmitText = "OK", CancelText = "" }.ShowDialog();
                        // The backing field is cleared directly and the change is then announced,
                        // so the setter's add logic is not triggered again.
                        _selectedAssetInventory = null;
                        OnPropertyChanged(nameof(SelectedAssetInventory));
                        return;
                    }
                }

                // The master branch copies location, inspector and item type, which the fallback
                // branch leaves at their defaults. Both branches set Id and ItemId to 0,
                // SubCategoryId to 78, JobNo from FetchDataParam.jobNo and IsModified to true.
                model = new ItemInspectionDataModel
                {
                    Id = 0,
                    ItemId = 0,
                    SerialNo = masterRecord.SerialNo,
                    Description = masterRecord.Description,
                    LocationId = masterRecord.LocationId,
                    InspectorId = masterRecord.InspectorId,
                    Condition = masterRecord.Condition,
                    Quantity = masterRecord.Quantity,
                    ItemType = masterRecord.ItemType,
                    AssetInventoryId = masterRecord.AssetInventoryId,
                    AssetManufacturerName = asset.ManufacturerName,
                    SubCategoryId = 78,
                    JobNo = FetchDataParam.jobNo,
                    IsModified = true
                };
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(asset.SerialNumber))
                {
                    bool alreadyExists = ItemsCollection.Any(x =>
                        !string.IsNullOrWhiteSpace(x.SerialNo) &&
                        x.SerialNo.Trim().Equals(asset.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase));

                    if (alreadyExists)
                    {
                        new frmMessageBox { BoxTitle = "Inspection Management System", Message = "Item with Serial No '" + asset.SerialNumber + "' is already added in the grid.", SubmitText = "OK", CancelText = "" }.ShowDialog();
                        _selectedAssetInventory = null;
                        OnPropertyChanged(nameof(SelectedAssetInventory));
                        return;
                    }
                }

                // With no master record, quantity comes from the asset's CurrentQtyStock and the
                // serial from SerialNumber.
                model = new ItemInspectionDataModel
                {
                    Id = 0,
                    ItemId = 0,
                    SerialNo = asset.SerialNumber,
                    Description = asset.Description,
                    AssetInventoryId = asset.AssetInventoryId,
                    Quantity = asset.CurrentQtyStock,
                    Condition = asset.Condition,
                    AssetManufacturerName = asset.ManufacturerName,
                    SubCategoryId = 78,
                    JobNo = FetchDataParam.jobNo,
                    IsModified = true
                };
            }

            // Inserting at index 0 puts the new row at the top. ItemsCollection_CollectionChanged
            // also sees the insert because the setter attached it.
            ItemsCollection.Insert(0, model);
            _selectedAssetInventory = null;
            OnPropertyChanged(nameof(SelectedAssetInventory));
        }

        public bool IsKitBoxPopupOpen
        {
            get => _isKitBoxPopupOpen;
            set => SetProperty(ref _isKitBoxPopupOpen, value);
        }

        public string SelectedKitBoxName
        {
            get => _selectedKitBoxName;
            set => SetProperty(ref _selectedKitBoxName, value);
        }

        public ObservableCollection<AssetInventoryModel> KitBoxItems
        {
            get => _kitBoxItems;
            set => SetProperty(ref _kitBoxItems, value);
        }

        public ObservableCollection<LocationModel> LocationsList { get; set; }
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<InspectorModel> Inspectors { get; set; }
        public List<CategoryModel> SelectedCategories { get; set; }

        public List<SubCategoryModel> SubCategories { get; set; }

        public List<ItemInspectionDataModel> OriginalList
        {
            get { return _originalList; }
            set { SetProperty(ref _originalList, value); }
        }

        public List<InspectionItemModel> ItemsList { get; set; }

        /// <summary>
        /// Each collection assigned (one per page) carries ItemsCollection_CollectionChanged, and the
        /// one it replaces is detached, so a Fail on any page's rows reaches GridItem_OnFailSelected.
        /// </summary>
        public ObservableCollection<ItemInspectionDataModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set
            {
                // The handler is detached from the old collection before SetProperty replaces the
                // field, because the old reference is lost after that.
                if (_itemsCollection != null) _itemsCollection.CollectionChanged -= ItemsCollection_CollectionChanged;
                SetProperty(ref _itemsCollection, value);
                value.CollectionChanged += ItemsCollection_CollectionChanged;
            }
        }

        public ItemInspectionDataModel CurrentModel { get; set; }
        public CorrectiveActionDataModel PendingCorrectiveAction { get; set; }

        public ICommand AddNewItemTypeCommand { get; private set; }
        public ICommand AddNewLocationCommand { get; private set; }
        public ICommand AddNewManufacturerCommand
        {
            // Forwards the detail view model's command and is null while DetailViewModel is null.
            get { return DetailViewModel?.AddNewManufacturerCommand; }
        }

        public ICommand AddNewRAManufacturerCommand
        {
            get { return DetailViewModel?.AddNewRAManufacturerCommand; }
        }
        public PagedData CurrentPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value); }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand MoveToTestCommand { get; set; }
        public ICommand MoveToVisualCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand RefreshCommand { get; set; }

        public ICommand AddExport { get; set; }
        public ICommand AddVisualRegister { get; set; }
        public ICommand AddTestVisualRegister { get; set; }
        public ICommand AddRopeAccessRegister { get; set; }

        public ICommand AddCertificate { get; set; }

        public ICommand AddVisualpdf { get; set; }
        public ICommand AddTestPdf { get; set; }
        public ICommand AddDyePenPdf { get; set; }

        public ICommand AddMPIPdf { get; set; }

        public ICommand AddEddyCurrentPdf { get; set; }
        public ICommand Docketpdf { get; set; }

        public ICommand SaveGridCommand { get; set; }
        public ICommand SaveGridCommandRopeAccess { get; set; }

        public ICommand AddFromGridCommand { get; private set; }


        public ICommand OpenKitBoxCommand { get; set; }       // Opens the popup

        public ICommand CloseKitBoxPopupCommand { get; set; } // Closes the popup
        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;

        public ItemInspectionDataModel NewRowItem
        {
            get => _newRowItem;
            set => SetProperty(ref _newRowItem, value);
        }
        public int SelectedSubCategory { get; set; }

        public ItemTypeModel SelectedItemType
        {
            get
            {
                return _selectedItemType;
            }
            set
            {
                // The grid is cleared on every assignment, even a null one. A null selection or a
                // null OriginalList therefore leaves the grid empty.
                SetProperty(ref _selectedItemType, value);

                ItemsCollection.Clear();

                if (_selectedItemType == null || OriginalList == null)
                    return;

                // When an item is selected, an ItemTypeID of 0 also leaves the grid empty, because
                // no rows are added.
                if (_selectedItemType != null && _selectedItemType.ItemTypeID == 0 && SelectedItemType != null)
                    return;

                // Filter by ItemType
                List<ItemInspectionDataModel> filteredList =
                    OriginalList
                        .Where(x => x.ItemType == _selectedItemType.ItemTypeID)
                        .ToList();

                // Add filtered items
                foreach (var item in filteredList)
                {
                    // Adds the same objects held in OriginalList, one at a time, so each add
                    // raises its own CollectionChanged. For example, ItemTypeID 5 brings back only
                    // rows whose ItemType is 5.
                    ItemsCollection.Add(item);
                }
            }
        }

        private List<LiftingGear_Windows.DataModel.ItemInspectionDataModel> ApplyDateFilterToList(
    List<LiftingGear_Windows.DataModel.ItemInspectionDataModel> source)
        {
            // An inactive filter returns the caller's own list instance. Otherwise a new list
            // holds the items for which DateFilter.Matches accepts InspectDate.
            if (!DateFilter.IsFilterActive)
                return source;

            return source
                .Where(item => DateFilter.Matches(item.InspectDate))
                .ToList();
        }



        #region Date Filter Commands 

        public LiftingGear_Windows.DataModel.DateFilterModel DateFilter
        {
            get => _dateFilter;
            set => SetProperty(ref _dateFilter, value);
        }

        public ICommand ApplyDateFilterCommand { get; private set; }
        public ICommand ClearDateFilterCommand { get; private set; }

        private void InitialiseDateFilterCommands()
        {
            // Both commands ignore their parameter, and each calls a method that ends by reloading
            // page 1.
            ApplyDateFilterCommand = new RelayCommand(_ => ApplyDateFilter());
            ClearDateFilterCommand = new RelayCommand(_ => ClearDateFilter());
        }
        private void ApplyDateFilter()
        {
            // Only the Date parts are compared, so From and To on the same day are accepted
            // whatever their times. The check is skipped when either bound is missing.
            if (DateFilter.DateFrom.HasValue &&
                DateFilter.DateTo.HasValue &&
                DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date)
            {
                new frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            // The fragment is kept in _dateFilterWhereClause, where LoadDataWithDateFilter picks
            // it up, and the reload starts again at page 1.
            _dateFilterWhereClause = BuildDateWhereClause();
            LoadData("", 1);
        }

        private void ClearDateFilter()
        {
            // Resets the model and empties the stored fragment, so queries built afterwards carry
            // no date condition.
            DateFilter.Clear();
            _dateFilterWhereClause = string.Empty;
            LoadData("", 1);
        }

        /// <summary>
        /// Builds a safe SQL WHERE fragment for the Date filter.
        /// Uses SQLite date() function so both date-only and datetime
        /// stored values are handled correctly.
        /// </summary>
        private string BuildDateWhereClause()
        {
            bool hasFrom = DateFilter.DateFrom.HasValue;
            bool hasTo = DateFilter.DateTo.HasValue;

            // With neither bound set, the result is an empty string, which LoadDataWithDateFilter
            // treats as no date condition.
            if (!hasFrom && !hasTo)
                return string.Empty;

            // A missing bound is replaced by the lowest or highest yyyy-MM-dd value, so one
            // BETWEEN form covers open ranges. With only DateTo set, the fragment runs from
            // '0001-01-01' up to that day.
            string fromStr = hasFrom
                             ? DateFilter.DateFrom.Value.ToString("yyyy-MM-dd")
                             : "0001-01-01";

            string toStr = hasTo
                           ? DateFilter.DateTo.Value.ToString("yyyy-MM-dd")
                           : "9999-12-31";

            // BETWEEN includes both ends, so rows on the From day and on the To day both match.
            return "date(InspectDate) BETWEEN '" + fromStr + "' AND '" + toStr + "'";
        }


        private void LoadDataWithDateFilter()
        {
            // Collects the ids of the subcategories that belong to any selected category. For
            // example, if categories 2 and 3 own subcategories 10 and 11, queryparam becomes
            // "10,11".
            var query = SubCategories
                        .Where(x => SelectedCategories.Select(k => k.CategoryId).Contains(x.CategoryId))
                        .Select(y => y.Id)
                        .ToList();
            string queryparam = string.Join(",", query);

            // A positive SelectedSubCategory replaces the category-derived list with that single
            // id, for example "12".
            if (SelectedSubCategory > 0) queryparam = SelectedSubCategory.ToString();

            // " AND " is added only when a fragment exists, so the inner WHERE stays valid without
            // a date filter.
            string dateClause = string.IsNullOrEmpty(_dateFilterWhereClause)
                                    ? string.Empty
                                    : " AND " + _dateFilterWhereClause;

            // The inner query keeps the highest Id for each SerialNo and SubCategoryId pair among
            // non-deleted rows. The date condition is applied before that pick. If an item's
            // newest row falls outside the range but an older one falls inside, the older row is
            // shown. Results are ordered newest CreatedOn first.
            string dupQueryParam = $@"
                SELECT DISTINCT *
                FROM VIEW_INSPECTIONITEMS
                WHERE Id IN (
                    SELECT MAX(Id)
                    FROM VIEW_INSPECTIONITEMS
                    WHERE SUBCATEGORYID IN ({queryparam})
                      AND ISDELETED = 0
                      {dateClause}
                    GROUP BY SerialNo, SubCategoryId
                )
                ORDER BY CreatedOn DESC";

            // Hands the complete SQL to LoadData and starts at page 1.
            LoadData(dupQueryParam, 1);
        }
        #endregion


    }
}
