/*
 * Holds part of the state behind the helideck and heliport inspection screen: the register list
 * with its All, Helideck and Heliport filter, the open inspection and item, and the item-type and
 * facility-name choices that depend on which inspect kind is selected. Choosing a kind goes
 * through SetInspectType, which raises the radio and label notifications, narrows the item types
 * through category, category-type and item-type-category lookups, and rebuilds the facility names
 * from saved registers. Item types can be identified by a local row Id or an API ItemTypeID, so
 * the matching helpers compare both. Changing the type of an already saved item asks for
 * confirmation and deletes its corrective actions and results, while a flag silences that prompt
 * as a previous selection is restored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using System.Data;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts non-null so CanDownloadRegister can be read before any load; the setter below
        /// moves the CollectionChanged handler whenever the instance is replaced.
        /// </summary>
        private ObservableCollection<HLLItemInspectionModel> _itemsCollection = new ObservableCollection<HLLItemInspectionModel>();
        public ObservableCollection<HLLItemInspectionModel> ItemsCollection
        {
            get => _itemsCollection;
            set
            {
                // Unhook the outgoing collection first, so adds or clears on a discarded list no
                // longer refresh CanDownloadRegister.
                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged -= OnDownloadListChanged;

                SetProperty(ref _itemsCollection, value);

                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged += OnDownloadListChanged;

                // Raised on every swap, including to null or to an empty list, because the count
                // behind the button may change with the new instance, e.g. from three rows to
                // none.
                OnPropertyChanged(nameof(CanDownloadRegister));
            }
        }

        // Enable the download button only when at least one item is loaded in the
        // list.
        public bool CanDownloadRegister => ItemsCollection != null && ItemsCollection.Count > 0;

        /// <summary>
        /// Fires for each add, remove or Clear on the current ItemsCollection; RefreshVisibleItems
        /// clears and then adds one row at a time, so the button state follows every step.
        /// </summary>
        private void OnDownloadListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CanDownloadRegister));
        }

        /// <summary>
        /// Unfiltered result of the last load; RefreshVisibleItems copies a filtered subset of it
        /// into ItemsCollection, so the list filter can change without reloading data.
        /// </summary>
        public List<HLLItemInspectionModel> ItemsList { get; set; }

        private HLLItemInspectionModel _currentModel;
        public HLLItemInspectionModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        private InspectionItemModel _currentItem;
        public InspectionItemModel CurrentItem
        {
            get => _currentItem;
            set
            {
                // Same instance: return early so the handler is not attached a second time and no
                // change is raised.
                if (_currentItem == value) return;

                // Detach before replacing, so edits on a previously opened item stop reaching
                // CurrentItem_PropertyChanged.
                if (_currentItem != null)
                    _currentItem.PropertyChanged -= CurrentItem_PropertyChanged;

                _currentItem = value;

                if (_currentItem != null)
                    _currentItem.PropertyChanged += CurrentItem_PropertyChanged;

                OnPropertyChanged(nameof(CurrentItem));
            }
        }

        private ObservableCollection<InspectionItemPicturesModel> _helideckPictures;
        public ObservableCollection<InspectionItemPicturesModel> HelideckPictures
        {
            get => _helideckPictures;
            set => SetProperty(ref _helideckPictures, value);
        }

        private PhotosDataModel _helideckPhotos;
        public PhotosDataModel HelideckPhotos
        {
            get => _helideckPhotos;
            set => SetProperty(ref _helideckPhotos, value);
        }

        private DateFilterModel _dateFilter;
        public DateFilterModel DateFilter
        {
            get => _dateFilter;
            set => SetProperty(ref _dateFilter, value);
        }

        public bool CanSave
        {
            get => _canSave;
            set => SetProperty(ref _canSave, value);
        }

        private bool _showLoader;
        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        private string _message;
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private string _formTitle;
        public string FormTitle
        {
            get => _formTitle;
            set => SetProperty(ref _formTitle, value);
        }

        // Acts as a lock on the key page fields while the user is adding or
        // editing, so they can't be changed mid-inspection.
        private bool _isEditing;
        /// <summary>
        /// Raises CanEditFacilityName because that property is computed from _isEditing and has no
        /// setter; writing the field directly would leave the bound field showing its old state.
        /// </summary>
        private void SetIsEditing(bool value)
        {
            _isEditing = value;
            OnPropertyChanged(nameof(CanEditFacilityName));
        }

        public bool CanEditFacilityName => !_isEditing;

        /// <summary>
        /// _suppressItemTypePrompt is set by RestoreItemTypeSelection and cleared later by a
        /// dispatcher callback; while it is true, the SelectedItemType setter only syncs matching
        /// values and never shows the confirmation box.
        /// </summary>
        private bool _suppressItemTypePrompt;
        private HelicopterTypeModel _selectedHelicopterType;
        private int _thumbGeneration;
        private frmAddEditItemType _itemTypePopup;
        private frmAddEditLocation _locationPopup;
        private bool _applyingFacility;

        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        private bool _isItemSaved;
        public bool IsItemSaved
        {
            get => _isItemSaved;
            set => SetProperty(ref _isItemSaved, value);
        }

        private InspectionChecklistViewModel _checklistViewModel;
        /// <summary>
        /// Keeps a single ChecklistSaved subscription: the old checklist is unhooked and the new
        /// one hooked, so a save on a replaced checklist no longer runs ChecklistSavedReturnToGrid.
        /// </summary>
        public InspectionChecklistViewModel ChecklistViewModel
        {
            get => _checklistViewModel;
            set
            {
                if (_checklistViewModel == value) return;
                if (_checklistViewModel != null)
                    _checklistViewModel.ChecklistSaved -= ChecklistSavedReturnToGrid;
                _checklistViewModel = value;
                if (_checklistViewModel != null)
                    _checklistViewModel.ChecklistSaved += ChecklistSavedReturnToGrid;
                OnPropertyChanged(nameof(ChecklistViewModel));
            }
        }

        private string _keyword;
        public string Keyword
        {
            get => _keyword;
            set
            {
                // Every keyword change reloads through LoadData with the new text, including an
                // empty or null value.
                SetProperty(ref _keyword, value);
                LoadData(value);
            }
        }

        /// <summary>
        /// Radio-button pair: only a true write acts, and the false write sent to the unchecked
        /// button is ignored, so the kind is set once per click.
        /// </summary>
        public bool IsHelideck
        {
            get => _inspectType == InspectTypeKind.Helideck;
            set { if (value) SetInspectType(InspectTypeKind.Helideck); }
        }
        public bool IsHeliport
        {
            get => _inspectType == InspectTypeKind.Heliport;
            set { if (value) SetInspectType(InspectTypeKind.Heliport); }
        }

        /// <summary>
        /// Three-way list filter backed by _listFilter; as with the inspect type radios, false
        /// writes are ignored.
        /// </summary>
        public bool IsListAll
        {
            get => _listFilter == HelideckListFilter.All;
            set { if (value) SetListFilter(HelideckListFilter.All); }
        }

        public bool IsListHelideck
        {
            get => _listFilter == HelideckListFilter.Helideck;
            set { if (value) SetListFilter(HelideckListFilter.Helideck); }
        }

        public bool IsListHeliport
        {
            get => _listFilter == HelideckListFilter.Heliport;
            set { if (value) SetListFilter(HelideckListFilter.Heliport); }
        }

        private void SetListFilter(HelideckListFilter filter)
        {
            // All three flags are raised because a single filter change flips two radio states at
            // once.
            _listFilter = filter;
            OnPropertyChanged(nameof(IsListAll));
            OnPropertyChanged(nameof(IsListHelideck));
            OnPropertyChanged(nameof(IsListHeliport));
            RefreshVisibleItems();
        }

        private void RefreshVisibleItems()
        {
            // A null ItemsList is treated as empty, so ItemsCollection ends up cleared rather than
            // keeping stale rows.
            var source = ItemsList ?? new List<HLLItemInspectionModel>();
            IEnumerable<HLLItemInspectionModel> filtered = source;

            // All applies no Where at all; Heliport keeps rows whose ListIsHeliport is true and
            // Helideck those where it is false, and both branches drop null entries that All would
            // keep.
            if (_listFilter == HelideckListFilter.Heliport)
                filtered = source.Where(x => x != null && x.ListIsHeliport == true);
            else if (_listFilter == HelideckListFilter.Helideck)
                filtered = source.Where(x => x != null && x.ListIsHeliport == false);

            // The existing instance is cleared and refilled instead of replaced, so bound views
            // and its CollectionChanged hook stay in place; a new collection is made only when it
            // was set to null.
            if (ItemsCollection == null)
                ItemsCollection = new ObservableCollection<HLLItemInspectionModel>();
            else
                ItemsCollection.Clear();

            foreach (var item in filtered)
                ItemsCollection.Add(item);
        }

        /// <summary>
        /// These three texts follow IsHeliport, which is why NotifyInspectTypeLabels raises them
        /// whenever the kind changes.
        /// </summary>
        public string FacilityNameHint => IsHeliport ? "Heliport Name*" : "Helideck Name*";
        public string FacilityNameLabel => IsHeliport ? "Heliport Name" : "Helideck Name";
        public string DValueHint => IsHeliport ? "HELIPORT D Value" : "HELIDECK D Value";

        /// <param name="refreshItemTypes">False while overlaying saved fields on load so the open type isn't cleared.</param>
        private void SetInspectType(InspectTypeKind type, bool refreshItemTypes = true)
        {
            // kindChanged lets the refreshes below clear a selected item type or facility name
            // only when the kind really switched; picking the same kind again keeps them even if
            // they no longer fit.
            bool kindChanged = _inspectType != type;
            _inspectType = type;
            RaiseInspectTypeChanged();
            if (refreshItemTypes)
            {
                ApplyItemTypeFilterForInspectType(clearSelectionIfInvalid: kindChanged);
                RefreshFacilityNames(clearNameIfNotInList: kindChanged);
            }
        }

        /// <summary>
        /// Initial radio default after lists load.
        /// </summary>
        public void EnsureInspectTypeSelected(bool? preferHeliport = null)
        {
            // true or false runs the full SetInspectType; null keeps the current kind and only
            // refreshes notifications and item types, without clearing a selection or rebuilding
            // facility names.
            if (preferHeliport == true)
                SetInspectType(InspectTypeKind.Heliport);
            else if (preferHeliport == false)
                SetInspectType(InspectTypeKind.Helideck);
            else
            {
                RaiseInspectTypeChanged();
                ApplyItemTypeFilterForInspectType(clearSelectionIfInvalid: false);
            }
        }

        private void RaiseInspectTypeChanged()
        {
            OnPropertyChanged(nameof(IsHelideck));
            OnPropertyChanged(nameof(IsHeliport));
            NotifyInspectTypeLabels();
        }

        /// <summary>
        /// Rebuilds ItemTypes from _allItemTypes for the current kind and tries to keep a
        /// selection, first the previously selected type and then the type stored on CurrentItem.
        /// The selection is written to the field rather than through the SelectedItemType setter,
        /// so no confirmation prompt or delete can start from here.
        /// </summary>
        private void ApplyItemTypeFilterForInspectType(bool clearSelectionIfInvalid)
        {
            try
            {
                var all = _allItemTypes ?? new List<ItemTypeModel>();
                var filtered = FilterItemTypesForInspectType(all, _inspectType);
                var previous = SelectedItemType;

                ItemTypes = new ObservableCollection<ItemTypeModel>(filtered);
                OnPropertyChanged(nameof(ItemTypes));

                var match = FindMatchingItemType(ItemTypes, previous);
                if (match == null)
                    match = FindItemTypeInList(ItemTypes, CurrentItem, null);

                // With no match the old selection is kept unless the caller asked to clear it;
                // e.g. switching from Helideck to Heliport while a Helideck-only type is selected
                // empties the selection.
                if (match != null)
                {
                    _selectedItemType = match;
                    OnPropertyChanged(nameof(SelectedItemType));
                }
                else if (clearSelectionIfInvalid)
                {
                    _selectedItemType = null;
                    OnPropertyChanged(nameof(SelectedItemType));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the screen keeps whatever lists had
                // been set before the error.
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ApplyItemTypeFilterForInspectType");
            }
        }

        /// <summary>
        /// Compares ItemTypeID and then Id, each only when the selected value is positive, so a
        /// type whose ids are both 0 never matches anything.
        /// </summary>
        private static ItemTypeModel FindMatchingItemType(IEnumerable<ItemTypeModel> list, ItemTypeModel selected)
        {
            if (list == null || selected == null) return null;
            return list.FirstOrDefault(x =>
                x != null
                && ((selected.ItemTypeID > 0 && x.ItemTypeID == selected.ItemTypeID)
                    || (selected.Id > 0 && x.Id == selected.Id)));
        }

        /// <summary>
        /// Resolve the saved register's list row using local id OR crew/API id (i.LocalItemTypeId vs i.ItemType).
        /// </summary>
        private ItemTypeModel FindItemTypeForItem(InspectionItemModel item)
        {
            if (item == null) return null;
            // Searches every loaded type rather than only the kind-filtered ItemTypes, so a saved
            // item can resolve its type before the inspect kind is settled; ItemTypes is used only
            // when the full list is empty.
            var searchPool = (_allItemTypes != null && _allItemTypes.Count > 0) ? (IEnumerable<ItemTypeModel>)_allItemTypes : ItemTypes;
            return FindItemTypeInList(searchPool, item, null);
        }

        private static ItemTypeModel FindItemTypeInList(
            IEnumerable<ItemTypeModel> source,
            InspectionItemModel item,
            ItemTypeModel hint)
        {
            if (source == null) return null;
            if (item != null)
            {
                // Three tests, since the item's ItemType may hold either kind of id: ItemType
                // against an API ItemTypeID, LocalItemTypeId against a row Id, and ItemType
                // against a row Id. The first row in source order that passes any of them is
                // returned.
                var found = source.FirstOrDefault(x => x != null
                    && ((x.ItemTypeID > 0 && x.ItemTypeID == item.ItemType)
                        || (item.LocalItemTypeId > 0 && x.Id == item.LocalItemTypeId)
                        || (x.Id > 0 && x.Id == item.ItemType)));
                if (found != null)
                    return found;
            }
            // Only when the item yields no match does the hint decide; both calls in this class
            // pass null, so that path then returns null.
            return FindMatchingItemType(source, hint);
        }

        /// <summary>
        /// Infer Heliport vs Helideck for radio buttons when opening an existing register.
        /// Priority: saved register sub-category -> resolved item type kind -> saved Heliport fields.
        /// </summary>
        private bool ResolvePreferHeliportForEdit(
            InspectionItemModel item,
            HLLItemInspectionModel hll,
            ItemTypeModel resolvedType)
        {
            if (item != null)
            {
                // HELIPORT sub-category = 44, HELIDECK = 35.
                if (item.SubCategoryId == 44) return true;
                if (item.SubCategoryId == 35) return false;

                try
                {
                    // Sub-category ids not checked above are resolved by name, testing Heliport
                    // before Helideck, so a name containing both counts as Heliport; a failed
                    // lookup is logged and resolution falls through to the item type.
                    var subCats = new SubCategory().Get() ?? new List<SubCategoryModel>();
                    var match = subCats.FirstOrDefault(s => s != null && s.Id == item.SubCategoryId);
                    if (!string.IsNullOrWhiteSpace(match?.Name))
                    {
                        if (match.Name.IndexOf("Heliport", StringComparison.OrdinalIgnoreCase) >= 0) return true;
                        if (match.Name.IndexOf("Helideck", StringComparison.OrdinalIgnoreCase) >= 0) return false;
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ResolvePreferHeliportForEdit.SubCategory");
                }
            }

            // A type linked to both kinds resolves as Heliport, because that test runs first.
            if (resolvedType != null)
            {
                if (ItemTypeMatchesInspectKind(resolvedType, InspectTypeKind.Heliport)) return true;
                if (ItemTypeMatchesInspectKind(resolvedType, InspectTypeKind.Helideck)) return false;
            }

            // Last resort: any filled Heliport-only field on the inspection marks it as Heliport,
            // and a null inspection gives Helideck.
            return LooksLikeHeliport(hll);
        }

        /// <summary>
        /// Runs the category filter on a one-element list, so a type counts for a kind exactly when
        /// it would be listed for that kind.
        /// </summary>
        private bool ItemTypeMatchesInspectKind(ItemTypeModel itemType, InspectTypeKind kind)
        {
            if (itemType == null) return false;
            var one = new List<ItemTypeModel> { itemType };
            var filtered = FilterItemTypesForInspectType(one, kind);
            return filtered != null && filtered.Count > 0;
        }

        /// <summary>
        /// Show only item types linked (via Item_Type_Category join) to the active Helideck/Heliport category.
        /// </summary>
        private static List<ItemTypeModel> FilterItemTypesForInspectType(List<ItemTypeModel> all, InspectTypeKind kind)
        {
            if (all == null || all.Count == 0) return new List<ItemTypeModel>();

            // Category and category-type names are compared after trimming and ignoring case, e.g.
            // " heliport inspection " matches the Heliport category name.
            string categoryName = kind == InspectTypeKind.Heliport ? "Heliport Inspection" : "Helideck Inspection";
            string categoryTypeName = kind == InspectTypeKind.Heliport ? "Heliport" : "Helideck";

            // The three id sets are rebuilt from fresh Get() results on every call, so
            // ResolvePreferHeliportForEdit, which may test both kinds, repeats these lookups each
            // time.
            var categoryIds = new HashSet<int>((new Category().Get() ?? new List<CategoryModel>())
                .Where(c => c != null && !string.IsNullOrWhiteSpace(c.CategoryName)
                    && string.Equals(c.CategoryName.Trim(), categoryName, StringComparison.OrdinalIgnoreCase))
                .Select(c => c.CategoryId));

            var categoryTypeIds = new HashSet<int>((new CategoryType().Get() ?? new List<CategoryTypeModel>())
                .Where(t => t != null && !string.IsNullOrWhiteSpace(t.CategoryTypeName)
                    && string.Equals(t.CategoryTypeName.Trim(), categoryTypeName, StringComparison.OrdinalIgnoreCase))
                .Select(t => t.CategoryTypeId));

            // Links are kept only for the categories matched above and for positive item type ids.
            var linkedItemTypeIds = new HashSet<int>((new ItemTypeCategory().Get() ?? new List<ItemTypeCategoryModel>())
                .Where(l => l != null && categoryIds.Contains(l.CategoryId) && l.ItemtypeId > 0)
                .Select(l => l.ItemtypeId));

            return all
                .Where(it =>
                {
                    if (it == null) return false;
                    // CRUD ItemType.Id = row id; FK from local Category is usually ItemTypeID (API id).
                    int apiId = it.ItemTypeID > 0 ? it.ItemTypeID : it.Id;
                    int rowId = it.Id;
                    // A type passes if its API id or its row id is among the linked ids, or its
                    // own CategoryTypeId is one of the matched category types; e.g. a type with
                    // ItemTypeID 0 and Id 12 is tested with 12 both times.
                    bool linkedByItemType = (apiId > 0 && linkedItemTypeIds.Contains(apiId))
                        || (rowId > 0 && linkedItemTypeIds.Contains(rowId));
                    bool linkedByCategoryType = it.CategoryTypeId > 0 && categoryTypeIds.Contains(it.CategoryTypeId);
                    return linkedByItemType || linkedByCategoryType;
                })
                .OrderBy(it => it.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private void NotifyInspectTypeLabels()
        {
            OnPropertyChanged(nameof(FacilityNameHint));
            OnPropertyChanged(nameof(FacilityNameLabel));
            OnPropertyChanged(nameof(DValueHint));
        }

        /// <summary>
        /// Facility name dropdown = saved inspections in the inspect queue only, filtered by Helideck vs Heliport sub-category
        /// (sub-category is the authoritative discriminator — not List_Is_Heliport / Heliport_Category).
        /// </summary>
        private void RefreshFacilityNames(bool clearNameIfNotInList)
        {
            // Any failure resolving the sub-category falls back to the fixed ids used in
            // ResolvePreferHeliportForEdit, chosen by the current kind.
            int subCategoryId = 0;
            try { subCategoryId = ResolveHelideckSubCategoryId(); }
            catch { subCategoryId = IsHeliport ? 44 : 35; }

            var registers = new InspectionItem().GetWithoutHelideckInspection(subCategoryId, FetchDataParam.jobNo)
                ?? new List<InspectionItemModel>();

            // Registers without a positive Id or with a blank SerialNo are skipped; names equal
            // after trimming and ignoring case collapse to the highest Id, e.g. "Deck A" with Id 4
            // and "deck a " with Id 9 leave one entry with ItemMasterId 9 and that row's name.
            var names = registers
                .Where(m => m != null && m.Id > 0 && !string.IsNullOrWhiteSpace(m.SerialNo))
                .GroupBy(m => m.SerialNo.Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(g => g.OrderByDescending(m => m.Id).First())
                .OrderBy(m => m.SerialNo)
                .Select(m => new HelideckNameLookup
                {
                    Id = m.SerialNo.Trim(),
                    Name = m.SerialNo.Trim(),
                    ItemMasterId = m.Id
                })
                .ToList();

            // Keep an opened register selectable even before its item is saved (not in the queue yet).
            if (CurrentItem != null && !string.IsNullOrWhiteSpace(CurrentItem.SerialNo))
            {
                var current = CurrentItem.SerialNo.Trim();
                if (!names.Any(x => string.Equals(x.Name, current, StringComparison.OrdinalIgnoreCase)))
                {
                    // Added with ItemMasterId 0 because there is no register in the queue for it
                    // to point at.
                    names.Add(new HelideckNameLookup { Id = current, Name = current, ItemMasterId = 0 });
                    names = names.OrderBy(x => x.Name).ToList();
                }
            }

            Helidecks = new ObservableCollection<HelideckNameLookup>(names);
            OnPropertyChanged(nameof(Helidecks));

            // Only after a real kind change is an open name that the new list does not offer
            // blanked on the item.
            if (clearNameIfNotInList && CurrentItem != null && !string.IsNullOrWhiteSpace(CurrentItem.SerialNo))
            {
                var openName = CurrentItem.SerialNo.Trim();
                bool stillValid = Helidecks.Any(x =>
                    x != null && string.Equals(x.Name, openName, StringComparison.OrdinalIgnoreCase));
                if (!stillValid)
                    CurrentItem.SerialNo = "";
            }
        }

        /// <summary>
        /// Infer Helideck vs Heliport from the saved Heliport-only fields.
        /// </summary>
        private static bool LooksLikeHeliport(HLLItemInspectionModel model)
        {
            if (model == null) return false;
            return !string.IsNullOrWhiteSpace(model.HeliportAIP)
                   || !string.IsNullOrWhiteSpace(model.HeliportMgr)
                   || !string.IsNullOrWhiteSpace(model.MgrTitle)
                   || !string.IsNullOrWhiteSpace(model.DelegatedRep)
                   || !string.IsNullOrWhiteSpace(model.RepTitle)
                   || model.CollocatedAerodrome
                   || model.NightOperations
                   || model.AviationFuel;
        }

        private DateTime? _inspDate;
        public DateTime? InspDate
        {
            get => _inspDate;
            set
            {
                // Only a real change with an open item is copied to the item, as
                // culture-independent year-month-day text; clearing the date writes an empty
                // string.
                if (SetProperty(ref _inspDate, value) && CurrentItem != null)
                {
                    CurrentItem.InspectDate = value.HasValue
                        ? value.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                        : "";
                }
            }
        }

        private ItemTypeModel _selectedItemType;
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType;
            set
            {
                // Sync selection only (RestoreItemTypeSelection suppresses prompts while it rebinds).
                if (_suppressItemTypePrompt)
                {
                    // While suppressed, only a value equal to the current selection or to the open
                    // item's saved type is accepted; anything else, null included, is dropped, so
                    // a rebind replay cannot change the type.
                    if (value != null && (IsSameItemType(value, _selectedItemType) || ItemTypeMatchesCurrent(value))
                        && SetProperty(ref _selectedItemType, value)
                        && CurrentItem != null)
                        ApplyItemTypeSelection(value);
                    return;
                }

                // No open item, or the selection was cleared: store it with no prompt and no
                // change to any item.
                if (value == null || CurrentItem == null)
                {
                    SetProperty(ref _selectedItemType, value);
                    return;
                }

                // ComboBox / rebind replay may set the same type again; do not prompt.
                if (IsSameItemType(value, _selectedItemType) || ItemTypeMatchesCurrent(value))
                {
                    // CurrentItem is known to be non-null here, so the ids are written onto the
                    // item again even when SetProperty reports no change.
                    if (SetProperty(ref _selectedItemType, value) || CurrentItem != null)
                        ApplyItemTypeSelection(value);
                    return;
                }

                // Another new item typed before save — pick from list only; no delete prompt.
                if (CurrentItem.Id <= 0)
                {
                    if (SetProperty(ref _selectedItemType, value))
                        ApplyItemTypeSelection(value);
                    return;
                }

                // Captured before the dialog so a No answer can put the previous type back.
                var previous = _selectedItemType;
                var messageBox = new frmMessageBox
                {
                    Message = "Changing the item type will permanently delete all associated corrective actions and action results. Do you want to continue?",
                    BoxTitle = "Confirm Status Change",
                    SubmitText = "Yes",
                    CancelText = "No"
                };
                // Modal: the setter waits here until the user answers.
                messageBox.ShowDialog();

                if (!messageBox.OkClicked)
                {
                    // Restores through the field and a property change instead of the setter, so
                    // the ComboBox snaps back without raising a second prompt.
                    RestoreItemTypeSelection(previous);
                    return;
                }

                // The new type is set on the item before the deletes, so it is kept even if a
                // delete fails and is only logged.
                if (SetProperty(ref _selectedItemType, value))
                    ApplyItemTypeSelection(value);

                try
                {
                    // Both deletes are keyed by the item's Id and ItemId and share one try, so if
                    // the first throws the second does not run.
                    new DAL.CorrectiveActions().DeleteForItemTypeChange(CurrentItem.Id, CurrentItem.ItemId);
                    new DAL.InspectionResults().DeleteForItemTypeChange(CurrentItem.Id, CurrentItem.ItemId);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.ToString(), "HelideckViewModel.SelectedItemType");
                }

                // The checklist is attached again only after the deletes have run, so it is built
                // from what remains for the item.
                AttachChecklistForCurrentItem(false);
            }
        }

        /// <summary>
        /// Same item type row (by API Id or local Id), even if ComboBox returns a different instance.
        /// </summary>
        private static bool IsSameItemType(ItemTypeModel a, ItemTypeModel b)
        {
            // Either id alone decides; ids of 0 or less never match, so two unsaved types are
            // never treated as the same.
            if (a == null || b == null) return false;
            if (a.Id > 0 && b.Id > 0 && a.Id == b.Id) return true;
            if (a.ItemTypeID > 0 && b.ItemTypeID > 0 && a.ItemTypeID == b.ItemTypeID) return true;
            return false;
        }

        private bool ItemTypeMatchesCurrent(ItemTypeModel value)
        {
            if (value == null || CurrentItem == null) return false;
            // Prefers the API id and falls back to the row id, e.g. ItemTypeID 0 with Id 7 gives
            // 7, which is then compared with both ids stored on the item.
            int vApi = value.ItemTypeID > 0 ? value.ItemTypeID : value.Id;
            if (vApi <= 0) return false;
            if (CurrentItem.ItemType > 0 && vApi == CurrentItem.ItemType) return true;
            if (CurrentItem.LocalItemTypeId > 0
                && (value.Id == CurrentItem.LocalItemTypeId || vApi == CurrentItem.LocalItemTypeId))
                return true;
            return false;
        }

        private void RestoreItemTypeSelection(ItemTypeModel previous)
        {
            // The flag stays set until the dispatcher reaches ContextIdle, after the ComboBox has
            // handled the restored value and any echo write has gone through the quiet branch of
            // the setter.
            _suppressItemTypePrompt = true;
            _selectedItemType = previous;
            OnPropertyChanged(nameof(SelectedItemType));
            Application.Current?.Dispatcher.BeginInvoke(
                new Action(() => { _suppressItemTypePrompt = false; }),
                DispatcherPriority.ContextIdle);
        }

        private void ApplyItemTypeSelection(ItemTypeModel value)
        {
            if (value == null || CurrentItem == null) return;
            // Stores the API id in ItemType and the row id in LocalItemTypeId, each falling back
            // to the other: Id 12 with ItemTypeID 0 gives 12 and 12, Id 0 with ItemTypeID 30 gives
            // 30 and 30, and Id 12 with ItemTypeID 30 gives 30 and 12.
            int id = value.Id > 0 ? value.Id : 0;
            int apiId = value.ItemTypeID > 0 ? value.ItemTypeID : id;
            CurrentItem.ItemType = apiId;
            CurrentItem.LocalItemTypeId = id > 0 ? id : apiId;
        }
    }
}
