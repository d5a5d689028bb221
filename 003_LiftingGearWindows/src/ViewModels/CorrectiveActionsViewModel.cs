/*
 * A WPF view model behind the corrective-action list, its add and edit forms, a pop-up for
 * creating inspection items, a PDF register export and an AI wording assistant. LoadData reads
 * actions, pictures, items, item types, categories and sub-categories from local storage on a
 * worker task. It joins them into CorrectiveActionDataModel rows, which the UI thread then
 * publishes as OriginalList and ItemsCollection, and Keyword filters OriginalList back into
 * ItemsCollection. In the editor, setting SelectedCategory, SelectedAuditCategory or
 * SelectedItemType reloads the list below it, and setting SelectedItem writes into CurrentModel,
 * so the order of these assignments matters. Saves and deletes write to local storage first, try
 * to sync, report online or offline success, and then reload the list. The AI requests use a
 * shared version counter so that a cancelled or superseded answer is dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ApiManager.Requests;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using DORVERIX.Entities;
using Microsoft.Win32;
using Zentanor.CodeBlocks.SQLiteManager;
using System.Drawing.Imaging;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Holds one CurrentModel at a time, which the add, edit and delete commands replace. Worker
    /// tasks read it after the UI thread sets it. Several events are raised from worker threads, so
    /// their handlers must marshal to the dispatcher themselves.
    /// </summary>
    public class CorrectiveActionsViewModel : BaseViewModel
    {
        public int CurrentCategory { get => _currentCategory; set => SetProperty(ref _currentCategory, value); }
        public int CurrentSubCategory { get => _currentSubCategory; set => SetProperty(ref _currentSubCategory, value); }

        /// <summary>
        /// The value comes from the current organization, not from the backing field. An empty or
        /// missing organization name gives true. Any name that, after ToLower, differs from the
        /// literal gives true. The literal in any casing gives false.
        /// </summary>
        public bool IsDORVERIXTracks
        {
            get => !string.IsNullOrEmpty(Globals.CurrentOrganization.Organization)
                ? Globals.CurrentOrganization.Organization.ToLower() != "solnolor"
                : true;
            // The setter only stores the value and raises the change notification; a binding that
            // re-reads the property still gets the computed result.
            set => SetProperty(ref _isDORVERIXTracks, value);
        }
        /// <summary>
        /// Filled once in the constructor with every category, whatever its type.
        /// </summary>
        public List<CategoryModel> SelectedCategories { get; set; }
        /// <summary>
        /// Holds the open add-item dialog. The Closed handler sets it back to null, so the next
        /// command builds a fresh form.
        /// </summary>
        private frmAddEditInspectionItem AddEditForm;
        private frmAddEditItemInspection_Corrective AddEditFormITCorrective;
        private ProgressBar progressBar;

        /// <summary>
        /// Backing fields for the selection chain category → item type → item. Each public setter
        /// below reloads the next list down.
        /// </summary>
        private CategoryTypeModel _selectedCategory;
        private ItemTypeModel _selectedItemType;
        private InspectionItemModel _selectedItem;
        private List<CategoryTypeModel> _categories;
        private List<SubCategoryModel> _subCategories;
        private List<CategoryModel> _auditCategories;
        private List<ItemTypeModel> _itemTypes;
        private List<InspectionItemModel> _items;

        /// <summary>
        /// One entry per criticality, each with its own selection flag and colours. It is the
        /// severity picker's state, and the save commands read IsSelected from it to decide the
        /// severity.
        /// </summary>
        private ObservableCollection<CriticalityDataModel> _criticalities;
        /// <summary>
        /// LoadData's worker reads this list to attach a Severity to each row, so it must be filled
        /// before LoadData runs.
        /// </summary>
        public ObservableCollection<CriticalityDataModel> CriticalityList { get => _criticalities; set => SetProperty(ref _criticalities, value); }
        private string _keyword;
        /// <summary>
        /// The collection the grid binds to. Its setter moves the CollectionChanged hook so that
        /// CanDownloadRegister keeps up with adds and removes.
        /// </summary>
        private ObservableCollection<CorrectiveActionDataModel> _itemsCollection;
        private bool _showLoader;
        private string _message;
        private bool _showItemSelection;
        public bool ShowItemSelection { get => _showItemSelection; set => SetProperty(ref _showItemSelection, value); }
        private List<LocationModel> _locations;
        public bool ShowLoader { get => _showLoader; set => SetProperty(ref _showLoader, value); }
        public string Message { get => _message; set => SetProperty(ref _message, value); }
        /// <summary>
        /// The inspection item being built in the add-item pop-up. The add commands replace it with
        /// a new instance before showing the form.
        /// </summary>
        private ItemInspectionDataModel _currentItem2;
        private bool _canSave;
        private int _currentCategory;
        private int _currentSubCategory;
        private bool _isDORVERIXTracks;
        /// <summary>
        /// LoadData reads this filter on its worker, so a changed range only shows after the next
        /// reload.
        /// </summary>
        public DateFilterModel DateFilter { get => _dateFilter; set => SetProperty(ref _dateFilter, value); }
        private DateFilterModel _dateFilter;
        /// <summary>
        /// Used by the helideck and heliport editor. Choosing a category type reloads ItemTypes for
        /// that type, and null leaves ItemTypes as they were.
        /// </summary>
        public CategoryTypeModel SelectedCategory
        {
            get => _selectedCategory;

            set
            {
                SetProperty(ref _selectedCategory, value);
                if (_selectedCategory != null)
                {
                    int categoryTypeId = _selectedCategory.CategoryTypeId;
                    // The Get call filters by CategoryTypeId, so the list holds every item type
                    // registered under the chosen category type.
                    ItemTypes = new ItemType().Get(new ItemTypeModel() { CategoryTypeId = categoryTypeId });
                }
            }
        }
        private CategoryModel _selectedAuditCategory;

        /// <summary>
        /// Used by the audit editor. Only a category with a positive CategoryId reloads ItemTypes;
        /// null or a non-positive id leaves the list unchanged.
        /// </summary>
        public CategoryModel SelectedAuditCategory
        {
            get => _selectedAuditCategory;
            set
            {
                SetProperty(ref _selectedAuditCategory, value);
                if (_selectedAuditCategory != null && _selectedAuditCategory.CategoryId > 0)
                {
                    // The category type found here is used only as an existence check. If the
                    // category's type no longer exists, ItemTypes are not reloaded.
                    CategoryTypeModel auditCategoryType = new CategoryType().Get(null).FirstOrDefault(x => x.CategoryTypeId == _selectedAuditCategory.CategoryTypeId);
                    if (auditCategoryType != null)
                    {
                        // Item types are linked to categories through itemtypecategory. With
                        // CategoryId 5 the subquery reads "categoryid in (5)" and returns the item
                        // types mapped to category 5, ordered by name.
                        ItemTypes = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + SelectedAuditCategory.CategoryId.ToString() + ")) order by name");
                    }
                }
            }
        }

        /// <summary>
        /// Choosing an item type rebuilds Items and picks an item in it, and that choice flows into
        /// CurrentModel.Item through the SelectedItem setter. Null empties Items.
        /// </summary>
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType;
            set
            {
                SetProperty(ref _selectedItemType, value);
                if (_selectedItemType != null)
                {
                    // Loads every inspection item whose ItemType equals the chosen type id,
                    // deleted ones included. The branches below decide which of them stay.
                    var items = new InspectionItem().Get(new InspectionItemModel { ItemType = _selectedItemType.ItemTypeID });
                    List<InspectionItemModel> filteredItems;
                    // In edit mode the item already linked to the action must stay selectable, so
                    // the list is not filtered. The linked item is matched by server id or local
                    // id together with its serial number.
                    if (IsEditMode && CurrentModel?.Item != null)
                    {
                        filteredItems = items;
                        SelectedItem = Items.FirstOrDefault(i =>
                            (i.ItemId == CurrentModel.Item.ItemId ||
                              i.Id == CurrentModel.Item.ItemId)
                            && i.SerialNo == CurrentModel.Item.SerialNo);
                        if (SelectedItem != null)
                        {
                            // The matched instance replaces CurrentModel.Item, so later saves read
                            // ids from the list's own object.
                            CurrentModel.Item = SelectedItem;
                        }
                    }
                    else
                    {
                        // A null result from Get is treated as no actions at all, so no item is
                        // excluded.
                        var actions = new CorrectiveActions().Get(null) ?? new List<CorrectiveActionsModel>();
                        // In add mode, deleted items are dropped, and so is every item that
                        // already has a non-deleted corrective action. BelongsToInspectionItem
                        // compares the action's local and server item ids with the item's local Id
                        // and server ItemId.
                        filteredItems = items
                            .Where(item => item != null
                                           && item.IsDeleted != 1
                                           && !actions.Any(ca => ca != null
                                               && ca.IsDeleted != 1
                                               && CorrectiveActions.BelongsToInspectionItem(
                                                   ca.LocalItemId, ca.ItemID, item.Id, item.ItemId)))
                            .ToList();
                    }
                    Items = filteredItems;

                    // In add mode, or when there is no linked item, the item matching
                    // CurrentModel's item is preferred, then the first in the list. An empty list
                    // leaves SelectedItem null.
                    if (!IsEditMode || CurrentModel?.Item == null)
                    {
                        SelectedItem = Items.FirstOrDefault(i =>
                            i.ItemId == CurrentModel?.Item?.ItemId
                            || i.Id == CurrentModel?.Item?.ItemId)
                            ?? Items.FirstOrDefault();
                    }
                }
                else
                {
                    Items = new List<InspectionItemModel>();
                }
            }
        }

        /// <summary>
        /// Setting a sub-category reloads ItemTypes from its parent CategoryId through
        /// LoadItemTypes.
        /// </summary>
        public SubCategoryModel SelectedSubCategory
        {
            get => _selectedSubCategory;
            set
            {
                SetProperty(ref _selectedSubCategory, value);
                if (_selectedSubCategory != null)
                {
                    LoadItemTypes(_selectedSubCategory.CategoryId);
                }
            }
        }

        /// <summary>
        /// The selected item is copied into CurrentModel.Item only when CurrentModel already has an
        /// Item.
        /// </summary>
        public InspectionItemModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                if (_selectedItem != null)
                {
                    if (CurrentModel?.Item != null)
                    {
                        // An item not yet synced has ItemId 0. It is stored as a stub whose ItemId
                        // holds the local Id: Id 3 with ItemId 0 becomes a stub with ItemId 3 and
                        // Id 0, and ExecuteSaveCommand2 decodes that form.
                        CurrentModel.Item = (_selectedItem.ItemId != 0) ? _selectedItem : new InspectionItemModel { ItemId = _selectedItem.Id };
                    }
                }

            }
        }

        public List<LocationModel> LocationsList { get => _locations; set => SetProperty(ref _locations, value); }

        /// <summary>
        /// Typing filters OriginalList, the full loaded set, so removing characters brings rows
        /// back.
        /// </summary>
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                SetProperty(ref _keyword, value);
                // A row stays when its item type name, serial number, observation, severity name
                // or status name contains the keyword, ignoring case. "crack" keeps a row whose
                // observation reads "Cracked weld". An empty keyword is contained in every string,
                // so it restores every row.
                List<CorrectiveActionDataModel> li = OriginalList.Where(x => !(!x.ItemType.Name.ToLower().Contains(value.ToLower()) && !x.Item.SerialNo.ToLower().Contains(value.ToLower()) && !x.CorActionModel.Observation.ToLower().Contains(value.ToLower()) && !x.Severity.CriticalityName.ToLower().Contains(value.ToLower()))
                || x.CorActionStatus.Name.ToLower().Contains(value.ToLower()))
                    .ToList();
                // Assigning through the ItemsCollection setter moves the CollectionChanged hook
                // and re-announces CanDownloadRegister.
                ItemsCollection = CommonMethods.ConvertList(li);
            }
        }

        public bool CanSave
        {
            get
            {
                return _canSave;
            }
            set
            {
                SetProperty(ref _canSave, value);
            }
        }
        /// <summary>
        /// Bound by the add-item forms. It is read and validated by ExecuteSaveInspectionCommand.
        /// </summary>
        public ItemInspectionDataModel CurrentItem2
        {
            get
            {
                return _currentItem2;
            }
            set
            {
                SetProperty(ref _currentItem2, value);
            }
        }
        public List<CategoryTypeModel> Categories { get => _categories; set => SetProperty(ref _categories, value); }
        public List<SubCategoryModel> SubCategories { get => _subCategories; set => SetProperty(ref _subCategories, value); }
        public List<CategoryModel> AuditCategories { get => _auditCategories; set => SetProperty(ref _auditCategories, value); }
        public List<ItemTypeModel> ItemTypes { get => _itemTypes; set => SetProperty(ref _itemTypes, value); }
        public List<InspectionItemModel> Items { get => _items; set => SetProperty(ref _items, value); }

        public List<CorrectiveActionStatusModel> CorActionStatusList { get; set; }
        public List<CorrectiveActionsModel> ItemsList { get; set; }
        /// <summary>
        /// The unfiltered rows from the last LoadData. Keyword filters from it, the export checks
        /// it for emptiness, and delete removes rows from it.
        /// </summary>
        public List<CorrectiveActionDataModel> OriginalList { get; set; }
        /// <summary>
        /// Computed on each read; the ItemsCollection setter and OnDownloadListChanged raise its
        /// notification.
        /// </summary>
        public bool CanDownloadRegister => ItemsCollection != null && ItemsCollection.Count > 0;
        public ObservableCollection<CorrectiveActionDataModel> ItemsCollection
        {
            get
            {
                return _itemsCollection;
            }
            set
            {
                // Unhooking first means a replaced collection no longer raises CanDownloadRegister
                // when it changes later.
                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged -= OnDownloadListChanged;
                SetProperty(ref _itemsCollection, value);
                if (_itemsCollection != null)
                    _itemsCollection.CollectionChanged += OnDownloadListChanged;
                // Raised on every assignment, because the count can change even when the new
                // collection is the same size type.
                OnPropertyChanged(nameof(CanDownloadRegister));
            }
        }

        /// <summary>
        /// Forwards every add, remove or reset of the visible list as a CanDownloadRegister change.
        /// </summary>
        private void OnDownloadListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CanDownloadRegister));
        }

        /// <summary>
        /// The action being added, edited or deleted. The SelectedItem setter, SelectSeverity and
        /// the picture methods all write into this instance.
        /// </summary>
        public CorrectiveActionDataModel CurrentModel { get; set; }
        public ICommand AddNewInspectionItemCommand { get; private set; }
        public ICommand AddNewInspectionItemCorrectiveCommand { get; private set; }
        public ICommand AddCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand EditCommand2 { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveCommand2 { get; set; }
        public ICommand SaveInspectionCommand { get; set; }
        public ICommand CloseFormCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand CriticalCommand { get; set; }
        public ICommand RemovePicCommand { get; set; }
        public ICommand AddNewItemTypeCommand { get; set; }
        public ICommand ApplyDateFilterCommand { get; private set; }
        public ICommand ClearDateFilterCommand { get; private set; }

        public ICommand AddExport { get; set; }

        private bool _isEditMode;
        private SubCategoryModel _selectedSubCategory;
        /// <summary>
        /// The private setter lets only the add and edit commands switch modes. SetProperty's
        /// result gates the extra notification, so CanEditItemSerial is re-announced only on a real
        /// change.
        /// </summary>
        public bool IsEditMode
        {
            get => _isEditMode;
            private set
            {
                if (SetProperty(ref _isEditMode, value))
                    OnPropertyChanged(nameof(CanEditItemSerial));
            }
        }

        /// <summary>True when adding a new inspection item; part number should always be enabled then.</summary>
        public bool CanEditItemSerial => !IsEditMode;

        public bool IsDraftMode { get; set; }
        /// <summary>
        /// Filled with the inspectors assigned to the current job number, sorted by name.
        /// </summary>
        public List<InspectorModel> Inspectors { get; set; }

        /// <summary>
        /// OnSaved, OnSynced and OnBackPressed are also raised with null sender from the save and
        /// delete tasks. OnSaved in ExecuteSaveCommand2 and in delete, and OnSynced in the save and
        /// delete tasks, run on a worker thread.
        /// </summary>
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnDeleteClick;
        public event EventHandler OnSaved;
        public event EventHandler OnSynced;
        public event EventHandler OnBackPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        /// <summary>
        /// Replaced with a new pop-up each time ExecuteAddNewItemTypeCommand opens one, because a
        /// closed WPF window cannot be shown again.
        /// </summary>
        private frmNewItemTypePopupForAudit ItemTypePopup = new frmNewItemTypePopupForAudit();
        public event EventHandler OnCompleted;
        // The audit tracker hands on the Audit category type; 0 lists every action.
        private readonly int _categoryTypeId;
        /// <summary>
        /// The order of steps matters. DateFilter, CriticalityList and CorActionStatusList must all
        /// exist before LoadData starts, because its worker reads them.
        /// </summary>
        public CorrectiveActionsViewModel(int categoryTypeId = 0)
        {
            _categoryTypeId = categoryTypeId;
            // Going through the setter with an empty model triggers no item-type reload, since
            // only a positive CategoryId does.
            SelectedAuditCategory = new CategoryModel();
            SelectedCategories = new Category().Get(null);
            Inspectors = new List<InspectorModel>();
            LocationsList = new List<LocationModel>();
            CurrentModel = new CorrectiveActionDataModel();
            CurrentItem2 = new ItemInspectionDataModel();
            ItemsList = new List<CorrectiveActionsModel>();
            OriginalList = new List<CorrectiveActionDataModel>();
            ItemsCollection = new ObservableCollection<CorrectiveActionDataModel>();
            CorActionStatusList = new List<CorrectiveActionStatusModel>();
            CriticalityList = new ObservableCollection<CriticalityDataModel>();
            ShowItemSelection = true;

            AddNewInspectionItemCommand = new RelayCommand(ExecuteAddNewInspectionItemCommand);
            AddNewInspectionItemCorrectiveCommand = new RelayCommand(ExecuteAddNewInspectionItemCorrectiveCommand);
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            EditCommand2 = new RelayCommand(ExecuteEditCommand2);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            SaveCommand2 = new RelayCommand(ExecuteSaveCommand2);
            SaveInspectionCommand = new RelayCommand(ExecuteSaveInspectionCommand);
            CloseFormCommand = new RelayCommand(ExecuteCloseCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            CriticalCommand = new RelayCommand(ExecuteCriticalCommand);
            RemovePicCommand = new RelayCommand(ExecuteRemovePicCommand);
            ImproveWithAiCommand = new RelayCommand(ExecuteImproveWithAi);
            AcceptAiCommand = new RelayCommand(ExecuteAcceptAi);
            CancelAiCommand = new RelayCommand(ExecuteCancelAi);
            RegenerateAiCommand = new RelayCommand(ExecuteRegenerateAi);

            AddExport = new RelayCommand(ExecuteAddExport);
            AddNewItemTypeCommand = new RelayCommand(ExecuteAddNewItemTypeCommand);

            ApplyDateFilterCommand = new RelayCommand(ExecuteApplyDateFilter);
            ClearDateFilterCommand = new RelayCommand(ExecuteClearDateFilter);
            DateFilter = new DateFilterModel();

            // Each criticality gets an entry, with its colour code in upper case and a text colour
            // resolved from that code.
            List<CriticalityModel> cri = new Criticality().Get(null);
            cri.ForEach(x =>
            {
                CriticalityDataModel criticity = new CriticalityDataModel();
                criticity.Severity = x;
                criticity.IsSelected = false;
                criticity.ColorCode = x.ColorCode?.ToUpper();
                criticity.TextColor = CorrectiveActionDataModel.ResolveTextColor(criticity.ColorCode);
                CriticalityList.Add(criticity);
            });

            // Right after the entries are built, every colour is overwritten with the gray
            // resource, so no severity looks chosen until SelectSeverity restores one.
            ResetCriticality();
            // Only category types whose trimmed name is Helideck or Heliport, in any case, are
            // offered. A null result from Get gives an empty list.
            Categories = new CategoryType().Get(null)
                         ?.Where(t =>
                                 t != null &&
                                 !string.IsNullOrWhiteSpace(t.CategoryTypeName) &&
                                 (t.CategoryTypeName.Trim().Equals("Helideck", StringComparison.OrdinalIgnoreCase) ||
                                  t.CategoryTypeName.Trim().Equals("Heliport", StringComparison.OrdinalIgnoreCase)))
                         .ToList() ?? new List<CategoryTypeModel>();

            // This lookup of "Audit" is exact and case-sensitive, unlike the Helideck and Heliport
            // filter. Without that type, AuditCategories stays null.
            CategoryTypeModel auditCategoryType = new CategoryType().Get(null).FirstOrDefault(x => x.CategoryTypeName == "Audit");
            if (auditCategoryType != null)
            {
                int auditCategoryTypeId = auditCategoryType.CategoryTypeId;
                AuditCategories = new Category().Get(null).Where(x => x.CategoryTypeId == auditCategoryTypeId).ToList();
            }
            CorActionStatusList = new CorrectiveActionStatus().Get(null);
            LoadData();
            Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            // Only inspectors linked to FetchDataParam.jobNo through JobInspector survive the
            // filter. A job with no assignments leaves the list empty.
            List<JobInspectorModel> jobinspector = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            List<int> jins = jobinspector.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
            // Starts as every inspection item, unfiltered. The first item-type choice replaces it.
            Items = new InspectionItem().Get(null);
            LocationsList = new Locations().GetByRig(null);
            LoadSubCategories();
        }
        /// <summary>
        /// Keeps the sub-categories whose parent category belongs to the "Audit" category type.
        /// Without that type, SubCategories is left as it was.
        /// </summary>
        private void LoadSubCategories()
        {
            CategoryTypeModel corrective = new CategoryType().Get(null).FirstOrDefault(ct => ct.CategoryTypeName == "Audit");
            if (corrective != null)
            {
                int auditCategoryTypeId = corrective.CategoryTypeId;
                SubCategories = new SubCategory().Get(null).Where(sc =>
                    new Category().Get(null).Any(cat => cat.CategoryId == sc.CategoryId && cat.CategoryTypeId == auditCategoryTypeId)
                ).ToList();
            }
        }

        /// <summary>
        /// Does nothing while SelectedAuditCategory is null. Otherwise it loads the item types
        /// mapped to the categoryId passed in, which need not be the audit category's own id.
        /// </summary>
        private void LoadItemTypes(int categoryId)
        {
            if (SelectedAuditCategory != null)
            {
                ItemTypes = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + categoryId.ToString() + ")) order by name");
            }
        }
        /// <summary>
        /// Builds a three-column header: rig, job and client ids on the left, the bordered title in
        /// the middle and today's date as dd/MM/yyyy on the right, then a blank full-width row. It
        /// is drawn once at an absolute position, so it appears only on the page that is current
        /// when it is called.
        /// </summary>
        private void SetHeader(PdfWriter writer, Document doc, string title)
        {
            // The rig, job and client values come from the stored fetch session, not from the rows
            // being exported.
            FetchDataDetails fetchdetails = new FetchDataDetailsSession().GetDetail();
            PdfPTable headerTable = new PdfPTable(3);
            headerTable.DefaultCell.Border = 0;
            PdfPTable infoSubTable = new PdfPTable(1);
            infoSubTable.DefaultCell.Border = 0;
            Font font = new Font(Font.HELVETICA, 8, Font.NORMAL, BaseColor.Black);
            PdfPCell rigIdCell = new PdfPCell(new Phrase("RigID:" + fetchdetails.Rig, font)) { HorizontalAlignment = Element.ALIGN_LEFT, Border = 0 };
            infoSubTable.AddCell(rigIdCell);
            PdfPCell jobIdCell = new PdfPCell(new Phrase("JobID:" + fetchdetails.JobNo, font)) { HorizontalAlignment = Element.ALIGN_LEFT, Border = 0 };
            infoSubTable.AddCell(jobIdCell);
            PdfPCell clientIdCell = new PdfPCell(new Phrase("ClientID:" + fetchdetails.Client, font)) { HorizontalAlignment = Element.ALIGN_LEFT, Border = 0 };
            infoSubTable.AddCell(clientIdCell);
            PdfPCell infoCell = new PdfPCell(infoSubTable) { Border = 0 };
            headerTable.AddCell(infoCell);
            PdfPCell titleCell = new PdfPCell();
            titleCell.HorizontalAlignment = Element.ALIGN_CENTER;
            titleCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            titleCell.BorderColor = BaseColor.Black;
            titleCell.BorderWidth = 1.5f;
            Phrase titlePhrase = new Phrase(title, new Font(Font.HELVETICA, 16, Font.BOLD, BaseColor.Black));
            titleCell.Phrase = titlePhrase;
            headerTable.AddCell(titleCell);
            PdfPTable dateSubTable = new PdfPTable(1);
            dateSubTable.DefaultCell.Border = 0;
            PdfPCell dateCell = new PdfPCell(new Phrase("DATE: " + DateTime.Now.ToString("dd/MM/yyyy"), font)) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = 0 };
            dateSubTable.AddCell(dateCell);
            PdfPCell dateSubTableCell = new PdfPCell(dateSubTable) { Border = 0 };
            headerTable.AddCell(dateSubTableCell);
            PdfPCell emptyCell = new PdfPCell(new Phrase(" ")) { Border = 0, Colspan = 3 };
            headerTable.AddCell(emptyCell);
            // Tables written with WriteSelectedRows need TotalWidth set before TotalHeight can be
            // measured. The width here is the space between the side margins.
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The y position is the table's top edge. On A4 (842 pt high) with a 72 pt top margin
            // and a 40 pt table, the top sits at 810 and the bottom at 770, which is where the
            // body text begins.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);
        }
        #region Watermark

        /// <summary>  
        /// To add a watermark to generated pdf by instantiating this class as writer event.  
        /// </summary>  
        public class CustomWatermarkEventHandler : PdfPageEventHelper
        {
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                base.OnEndPage(writer, document);
                // DirectContentUnder draws behind the page content, so the mark never hides table
                // text.
                PdfContentByte cb = writer.DirectContentUnder;
                Font font = new Font(Font.HELVETICA, 100, Font.NORMAL, BaseColor.LightGray);
                Phrase phrase = new Phrase("DRAFT", font);
                float pageWidth = document.PageSize.Width;
                float pageHeight = document.PageSize.Height;
                float length = 100f;
                float x = pageWidth / 2;
                float y = pageHeight / 2;
                float rotation = 45f;
                // The phrase is centred on the page midpoint and turned 45 degrees, giving a
                // diagonal light-gray mark of 100 pt text.
                ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, phrase, x, y, rotation);
            }
        }
        #endregion Watermark

        /// <summary>
        /// Writes the visible rows (ItemsCollection, which a keyword may have narrowed) to a PDF
        /// chosen by the user. The PDF is built on a worker task while a progress window runs.
        /// </summary>
        private void ExecuteAddExport(object obj)
        {
            // The emptiness check uses OriginalList. With a keyword that hides every row, the
            // check passes and the PDF holds only the header row.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }



            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                frmProgressBar progressBar = new frmProgressBar() { Progress = 0 };
                progressBar.Show();
                progressBar.Start();
                Task.Factory.StartNew(() =>
                {
                    // A4 with 36 pt side margins and 72 pt top and bottom margins. The top margin
                    // leaves the space SetHeader draws into.
                    Document doc = new Document(PageSize.A4, 36, 36, 72, 72);
                    try
                    {

                        // FileMode.Create overwrites any existing file at the chosen path.
                        PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(saveFileDialog.FileName, FileMode.Create));
                        writer.PageEvent = new CustomWatermarkEventHandler(); // this method is use for generated watermark  
                        doc.Open();
                        string title = "Corrective Action Report";
                        SetHeader(writer, doc, title);

                        // Create a table with 6 columns to match the displayed data
                        PdfPTable table = new PdfPTable(6);
                        table.WidthPercentage = 100;
                        // The widths are relative. Out of a total of 87, the picture column gets
                        // 12/87 ≈ 13.8% and each text column 15/87 ≈ 17.2% of the page width.
                        float[] widths = new float[] { 12f, 15f, 15f, 15f, 15f, 15f };
                        table.SetWidths(widths);

                        // Add headers
                        Font boldFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                        PdfPCell cell = new PdfPCell(new Phrase("Picture", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("Item Type", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("Ref #", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("Observation", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("Severity", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;

                        table.AddCell(cell);
                        cell = new PdfPCell(new Phrase("Status", boldFont));
                        cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);


                        // The count and the percentage are only used inside the loop, so an empty
                        // list never reaches the division.
                        int totalItems = ItemsCollection.Count;
                        int processedItems = 0;
                        Font cellFont = new Font(Font.HELVETICA, 9, Font.NORMAL);

                        foreach (var model in ItemsCollection)
                        {
                            processedItems++;
                            // LoadData always sets ThumbnailPath, either to the first picture's
                            // thumbnail or to the bundled notfound image. Every branch adds
                            // exactly one cell, so each row keeps its six columns aligned.
                            string imgPath = model.ThumbnailPath;
                            if (imgPath != null)
                            {
                                try
                                {
                                    iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(imgPath);
                                    // ScaleToFit keeps the aspect ratio inside a 50×50 pt box.
                                    img.ScaleToFit(50, 50);
                                    PdfPCell imgCell = new PdfPCell(img);
                                    imgCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                                    imgCell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                                    imgCell.Padding = 5;
                                    table.AddCell(imgCell);
                                }
                                catch
                                {
                                    // A thumbnail that cannot be loaded, such as a missing file or
                                    // an unreachable URL, becomes a text cell instead of stopping
                                    // the export.
                                    table.AddCell(new Phrase("Image Error", cellFont));
                                }
                            }
                            else
                            {
                                table.AddCell(new Phrase("No Image", cellFont));
                            }
                            table.AddCell(new Phrase(model.ItemType.Name, cellFont));
                            table.AddCell(new Phrase(model.Item.SerialNo, cellFont));
                            table.AddCell(new Phrase(model.CorActionModel.Observation, cellFont));
                            table.AddCell(new Phrase(model.Severity.CriticalityName, cellFont));
                            table.AddCell(new Phrase(model.CorActionStatus.Name, cellFont));

                            // Integer percentage: after 3 of 8 rows, 300 / 8 gives 37.
                            int progress = (processedItems * 100) / totalItems;
                            // The progress window belongs to the UI thread, so the update is
                            // marshalled there and the worker waits for it.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = progress;
                            });
                        }

                        doc.Add(table);

                        doc.Close();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox frmbox1 = new frmMessageBox()
                            {
                                Message = "PDF created successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            frmbox1.ShowDialog();
                            // After the user closes the confirmation, the saved file is opened
                            // with the program the shell associates with it.
                            System.Diagnostics.Process.Start(saveFileDialog.FileName);
                        });

                    }
                    catch (Exception ex)
                    {
                        // Any failure while building the file closes the progress window and shows
                        // the exception message. The finally block then closes the document.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            MessageBox.Show($"Error while exporting data: {ex.Message}", "Error");
                        });
                    }
                    finally
                    {
                        // Closing the document also ends the file stream opened by the writer. It
                        // runs even when the export fails, unless an earlier Close already did so.
                        doc.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Opens a pop-up for creating an item type under the chosen audit category. After it
        /// completes, the category's item types are reloaded so the new one can be picked.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // Because CategoryId can be null, the first test covers both a missing category and a
            // category with no id. The second covers id 0.
            if (SelectedAuditCategory?.CategoryId == null || SelectedAuditCategory.CategoryId == 0)
            {
                frmMessageBox frmbox = new frmMessageBox()
                {
                    Message = "Please select a valid category first",
                    Title = "Adding New ItemType",
                    SubmitText = "OK",
                    CancelText = "Cancel",
                };
                frmbox.ShowDialog();
            }
            else
            {
                ItemTypePopup = new frmNewItemTypePopupForAudit();
                var viewmodel = new ItemTypeViewModel(new CategoryModel()
                {
                    CategoryId = SelectedAuditCategory.CategoryId
                });
                // The handler may be raised from any thread, so all of its work is dispatched to
                // the UI thread.
                viewmodel.OnCompleted += (sender, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {

                        // The pop-up is closed only if it is still loaded, so completing after the
                        // user closed it does nothing to the window.
                        if (ItemTypePopup != null && ItemTypePopup.IsLoaded)
                        {
                            ItemTypePopup.Close();
                        }

                        // A null sender is the signal that creating the item type failed.
                        if (sender == null)
                        {
                            frmMessageBox frmbox = new frmMessageBox()
                            {
                                Message = "Process Not Completed Successfully",
                                Title = "Adding New ItemType",
                                SubmitText = "OK",
                                CancelText = "Cancel",
                            };
                            frmbox.ShowDialog();
                        }
                        else
                        {
                            int categoryId = Convert.ToInt32(SelectedAuditCategory.CategoryId);
                            string query = $"SELECT * FROM itemtype WHERE itemtypeid IN (SELECT itemtypeid FROM itemtypecategory WHERE categoryid = {categoryId}) ORDER BY name";
                            ItemTypes = SQLite.GetAll<ItemTypeModel>("", query);
                        }
                    });
                };
                ItemTypePopup.DataContext = viewmodel;
                // ShowDialog blocks until the pop-up closes, so the OnCompleted handler has
                // already run by the time this method returns.
                ItemTypePopup.ShowDialog();
            }
        }
        /// <summary>
        /// Removes one of the four picture slots. It resolves the slot, asks for confirmation,
        /// drops the picture from the list and deletes it from storage, then redraws all four
        /// slots.
        /// </summary>
        private void ExecuteRemovePicCommand(object obj)
        {
            if (CurrentModel?.CorActionPictures == null) return;

            var slot = ResolveCorrectivePictureSlot(obj);
            // Slot numbers are 1-based and must point at an existing picture. Slot 3 with only two
            // pictures returns here.
            if (slot < 1 || slot > CurrentModel.CorActionPictures.Count) return;
            if (!CommonMethods.ConfirmDeletePicture()) return;

            var removed = CurrentModel.CorActionPictures[slot - 1];
            // Removing from the list shifts later pictures down. With three pictures, removing
            // slot 2 leaves [p1, p3], and the rebind shows p3 in Pic2.
            CurrentModel.CorActionPictures.RemoveAt(slot - 1);

            try
            {
                // Only pictures already stored (Id > 0) are deleted from storage. A picture added
                // in this session is dropped from the list only.
                if (removed != null && removed.Id > 0)
                {
                    bool remoteDeleted = false;
                    // The remote delete is tried only for pictures that have a server id, and only
                    // when a connection check passes. A count above zero counts as success.
                    if (removed.CarPicId > 0 && InternetChecker.CheckForInternetConnection())
                    {
                        var ok = new CorrectiveActionsPictures().DeleteSync(new List<CorrectiveActionsPicturesModel> { removed });
                        remoteDeleted = ok > 0;
                    }

                    // If the remote delete was not done or reported nothing, the row is deleted
                    // locally by its local Id instead.
                    if (!remoteDeleted)
                        new CorrectiveActionsPictures().Delete(removed.Id);
                }
            }
            catch (Exception ex)
            {
                // Storage errors are only logged. The picture stays removed from the list and the
                // slots are redrawn anyway.
                CommonMethods.LogError(ex.ToString(), "CorrectiveActionsViewModel.ExecuteRemovePicCommand", false);
            }

            BindCorrectivePictureSlots(CurrentModel);
        }

        /// <summary>
        /// Maps a command parameter to slot 1–4. It accepts a number, or text such as "2", or the
        /// BitmapImage currently shown in a slot, matched by reference. Anything else gives 0,
        /// which the caller rejects.
        /// </summary>
        private int ResolveCorrectivePictureSlot(object obj)
        {
            if (obj == null || CurrentModel == null) return 0;

            if (int.TryParse(Convert.ToString(obj), out var numericSlot) && numericSlot >= 1 && numericSlot <= 4)
                return numericSlot;

            if (obj is BitmapImage bitmap)
            {
                if (ReferenceEquals(bitmap, CurrentModel.Pic1)) return 1;
                if (ReferenceEquals(bitmap, CurrentModel.Pic2)) return 2;
                if (ReferenceEquals(bitmap, CurrentModel.Pic3)) return 3;
                if (ReferenceEquals(bitmap, CurrentModel.Pic4)) return 4;
            }

            return 0;
        }

        /// <summary>
        /// Redraws Pic1–Pic4 from the order of CorActionPictures. Slots past the end of the list
        /// get the image that CommonMethods.GetBitmapImage returns for an empty path.
        /// </summary>
        private void BindCorrectivePictureSlots(CorrectiveActionDataModel model)
        {
            if (model == null) return;
            // A null list is replaced with an empty one, so later code can add to it.
            if (model.CorActionPictures == null)
                model.CorActionPictures = new List<CorrectiveActionsPicturesModel>();

            for (int i = 0; i < 4; i++)
            {
                var image = i < model.CorActionPictures.Count
                    ? LoadCorrectivePicture(model.CorActionPictures[i])
                    : CommonMethods.GetBitmapImage("", false);

                switch (i)
                {
                    case 0: model.Pic1 = image; break;
                    case 1: model.Pic2 = image; break;
                    case 2: model.Pic3 = image; break;
                    case 3: model.Pic4 = image; break;
                }
            }
        }

        /// <summary>
        /// Tries sources in order: the full local picture if its file exists, then the thumbnail
        /// URL, then the picture path as a URL. If none works it falls back to the empty-path
        /// image.
        /// </summary>
        private BitmapImage LoadCorrectivePicture(CorrectiveActionsPicturesModel picture)
        {
            if (picture == null)
                return CommonMethods.GetBitmapImage("", false);

            if (!string.IsNullOrWhiteSpace(picture.PicturePath) && File.Exists(picture.PicturePath))
                return CommonMethods.GetBitmapImage(picture.PicturePath, false);

            // IsURLValid sends a synchronous HEAD request, so each of these checks waits on the
            // network before the next one runs.
            if (!string.IsNullOrWhiteSpace(picture.ThumbnailPath) && IsURLValid(picture.ThumbnailPath))
                return CommonMethods.GetBitmapImage(picture.ThumbnailPath, false);

            if (!string.IsNullOrWhiteSpace(picture.PicturePath) && IsURLValid(picture.PicturePath))
                return CommonMethods.GetBitmapImage(picture.PicturePath, false);

            return CommonMethods.GetBitmapImage("", false);
        }
        /// <summary>
        /// The sender must be a CriticalityModel. Any other object makes the cast throw.
        /// </summary>
        private void OnSeverityChanged(object sender, EventArgs e)
        {
            CriticalityModel val = (CriticalityModel)sender;
            SelectSeverity(val);
        }


        /// <summary>
        /// Returns true only when a HEAD request gets a 200 answer. An HTTP error status makes
        /// GetResponse throw a WebException, which gives false.
        /// </summary>
        public bool IsURLValid(string uriToImage)
        {
            try
            {
                // A local file path gives a non-HTTP request, so the cast to HttpWebRequest throws
                // and the result is false. A string that cannot be parsed as a URI also ends in
                // the catch and gives false.
                var request = (HttpWebRequest)WebRequest.Create(uriToImage);
                request.Method = "HEAD";

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (WebException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the list at once, then rebuilds every row on a worker task. The UI thread
        /// receives the result later, so callers that reload and then navigate see the rows arrive
        /// afterwards.
        /// </summary>
        private void LoadData()
        {
            ShowLoader = true;
            Message = "Please Wait while System is Loading Data ....";
            ItemsCollection = new ObservableCollection<CorrectiveActionDataModel>();
            OriginalList = new List<CorrectiveActionDataModel>();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    var correctiveActions = new CorrectiveActions().Get(null);
                    // Pictures are grouped by their server action id (CarID), so a row finds its
                    // pictures with one dictionary lookup.
                    var pictures = new CorrectiveActionsPictures().Get(null).GroupBy(p => p.CarID).ToDictionary(g => g.Key, g => g.ToList());
                    // Synced items are keyed by server ItemId and unsynced ones by their negated
                    // local Id: ItemId 40 gives key 40, while Id 7 with ItemId 0 gives key -7. Two
                    // items with the same key make ToDictionary throw, which ends in the catch
                    // below with no rows shown.
                    var itemsCollection = new InspectionItem().Get(null).ToDictionary(i => i.ItemId == 0 ? -i.Id : i.ItemId);
                    var itemTypesCollection = new ItemType().Get(null).ToDictionary(t => t.ItemTypeID);
                    var categoriesCollection = new Category().Get(null).ToDictionary(c => c.CategoryId);
                    var subCategoriesCollection = new SubCategory().Get(null).ToDictionary(s => s.Id);
                    var categoryTypesCollection = new CategoryType().Get(null).ToDictionary(ct => ct.CategoryTypeId);

                    var models = new List<CorrectiveActionDataModel>();

                    foreach (var car in correctiveActions)
                    {
                        // Null actions and soft-deleted actions (IsDeleted 1) are skipped.
                        if (car == null || car.IsDeleted == 1)
                            continue;

                        var model = new CorrectiveActionDataModel { CorActionModel = car };

                        if (pictures.TryGetValue(car.carID, out var pics))
                        {
                            model.CorActionPictures = pics;
                            // The presence flags follow the count: two pictures set Pic1Present
                            // and Pic2Present, and leave Pic3Present false.
                            model.Pic1Present = pics.Count >= 1;
                            model.Pic2Present = pics.Count >= 2;
                            model.Pic3Present = pics.Count >= 3;
                            model.ThumbnailPath = pics.FirstOrDefault()?.ThumbnailPath ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png");
                        }
                        else
                        {
                            model.CorActionPictures = new List<CorrectiveActionsPicturesModel>(); // set empty list
                            model.ThumbnailPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png");
                        }

                        // An action not yet synced has carID 0. Its thumbnail is taken from the
                        // local picture table by the action's local Id, but only when that file
                        // exists on disk.
                        if (car.carID == 0)
                        {
                            var localImagePath = GetLocalImagePath(car.Id);
                            if (!string.IsNullOrEmpty(localImagePath) && File.Exists(localImagePath))
                                model.ThumbnailPath = localImagePath;
                        }

                        // ItemID 0 means the action points at an item not yet synced. The local
                        // item id is read from the action's own row and negated to find the
                        // dictionary key: LocalItemId 7 looks up -7.
                        if (car.ItemID == 0)
                        {
                            var localItemId = GetLocalItemId(car.Id);
                            var lookupKey = -localItemId;
                            if (localItemId > 0 && itemsCollection.TryGetValue(lookupKey, out var item))
                            {
                                model.Item = item;
                                if (itemTypesCollection.TryGetValue(item.ItemType, out var itemType))
                                {
                                    model.ItemType = itemType;
                                    // The serial number is re-read from ItemMaster rows that are
                                    // unsynced (SyncId 0) or locally updated. That way a serial
                                    // changed in this session shows in the row.
                                    model.Item.SerialNo = GetItemTypeIdById(localItemId).SerialNo;
                                    if (categoryTypesCollection.TryGetValue(itemType.CategoryTypeId, out var categoryType))
                                        model.CategoryType = categoryType;
                                }
                                if (subCategoriesCollection.TryGetValue(item.SubCategoryId, out var subCategory))
                                {
                                    if (categoriesCollection.TryGetValue(subCategory.CategoryId, out var category))
                                        model.Category = category;
                                }
                            }
                        }
                        else
                        {
                            // Synced actions find their item directly by server ItemId. The item
                            // type, category type and category are then filled where each lookup
                            // succeeds, and left null otherwise.
                            if (itemsCollection.TryGetValue(car.ItemID, out var item))
                            {
                                model.Item = item;
                                if (itemTypesCollection.TryGetValue(item.ItemType, out var itemType))
                                    model.ItemType = itemType;
                                if (model.ItemType != null && categoryTypesCollection.TryGetValue(model.ItemType.CategoryTypeId, out var categoryType))
                                    model.CategoryType = categoryType;
                                if (subCategoriesCollection.TryGetValue(item.SubCategoryId, out var subCategory))
                                {
                                    if (categoriesCollection.TryGetValue(subCategory.CategoryId, out var category))
                                        model.Category = category;
                                }
                            }
                        }

                        // Severity stays null when no criticality entry matches the action's
                        // CriticalityId. Status works the same way against CorActionStatusList.
                        model.Severity = CriticalityList.Where(x => x.Severity != null && x.Severity.CriticalityId == car.CriticalityId).Select(x => x.Severity).FirstOrDefault();
                        model.RefreshTextColor();
                        model.CorActionStatus = CorActionStatusList.Where(x => x.Id == car.Status).FirstOrDefault();
                        models.Add(model);
                    }

                    // With a category type passed to the constructor, only rows whose category has
                    // that type remain. Rows with no resolved category are dropped. A value of 0
                    // keeps everything.
                    if (_categoryTypeId > 0)
                        models = models.Where(m => m.Category?.CategoryTypeId == _categoryTypeId).ToList();

                    // Apply date filter if active
                    if (DateFilter != null && DateFilter.IsFilterActive)
                    {
                        models = models.Where(m => DateFilter.Matches(m.CorActionModel.ActiveSince.ToString())).ToList();
                    }

                    OriginalList = models;
                    // BeginInvoke queues the update without waiting. Replacing ItemsCollection on
                    // the UI thread is what lets the grid rebind.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ItemsCollection = new ObservableCollection<CorrectiveActionDataModel>(models);
                        OriginalList = ItemsCollection.ToList();
                        ShowLoader = false;
                    }));
                }
                catch (Exception ex)
                {
                    // On failure the loader is hidden and the exception text is shown in Message.
                    // The previously cleared lists stay empty.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ShowLoader = false;
                        Message = $"Failed to load data: {ex.Message}";
                    }));
                }
            });
        }

        /// <summary>
        /// Returns the PicturePath of the first picture row linked to the given local action id. A
        /// NULL column comes back as DBNull, whose ToString is an empty string. Errors are written
        /// to the console and give an empty string.
        /// </summary>
        private string GetLocalImagePath(int carId)
        {
            try
            {
                using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    connection.Open();
                    var query = "SELECT PicturePath FROM Corrective_Actions_Pictures WHERE LocalCarId = @LocalCarId";
                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@LocalCarId", carId);
                        var result = command.ExecuteScalar();
                        if (result != null)
                        {
                            return result.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching local image path: " + ex.Message);
            }

            return string.Empty;
        }
        /// <summary>
        /// Reads LocalItemId from the action row with the given local Id. A missing row gives 0.
        /// Exceptions are not caught here, so they surface in LoadData's catch.
        /// </summary>
        public int GetLocalItemId(int carID)
        {
            int localItemId = 0;
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT LocalItemId FROM Corrective_Actions WHERE Id = @Id", connection))
                {
                    command.Parameters.AddWithValue("@Id", carID);
                    var result = command.ExecuteScalar();
                    if (result != null)
                    {
                        localItemId = Convert.ToInt32(result);
                    }
                }
            }
            return localItemId;
        }
        /// <summary>
        /// Reads the item type and serial number of a local item, but only if it is unsynced
        /// (SyncId 0) or marked updated. Otherwise the result keeps ItemTypeResult's default
        /// values.
        /// </summary>
        public ItemTypeResult GetItemTypeIdById(int id)
        {
            ItemTypeResult result = new ItemTypeResult();
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                // SQLite's IS compares like = but also treats NULL safely, so a NULL SyncId does
                // not match 0.
                var query = "SELECT ItemType, SerialNo FROM ItemMaster WHERE Id = @Id AND (SyncId IS 0 OR IsUpdated = 1)";
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Id", id);
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result.ItemTypeId = reader.GetInt32(0);
                            result.SerialNo = reader.GetString(1);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Clears every selection and paints every entry with the GrayColor resource. FindResource
        /// throws if that resource is missing.
        /// </summary>
        private void ResetCriticality()
        {
            foreach (CriticalityDataModel m in CriticalityList)
            {
                m.IsSelected = false;
                m.ColorCode = Application.Current.FindResource("GrayColor").ToString();
            }
        }

        /// <summary>
        /// The command parameter must be a CriticalityModel. SelectSeverity then does the work.
        /// </summary>
        private void ExecuteCriticalCommand(object obj)
        {
            CriticalityModel cri = (CriticalityModel)obj;
            SelectSeverity(cri);
        }

        /// <summary>
        /// Single choice: every entry is reset, then only the entry with the same CriticalityId is
        /// selected and gets its own colour back. Its severity and text colour are copied onto
        /// CurrentModel.
        /// </summary>
        public void SelectSeverity(CriticalityModel obj)
        {
            // Null returns before the reset, so the current choice stays. An id that matches no
            // entry leaves every entry reset, and the save commands then refuse to save.
            if (obj == null) return;

            ResetCriticality();
            CriticalityDataModel m = CriticalityList.Where(x => x.Severity != null && x.Severity.CriticalityId == obj.CriticalityId).FirstOrDefault();
            if (m != null)
            {
                m.IsSelected = true;
                m.ColorCode = m.Severity.ColorCode?.ToUpper();
                m.TextColor = CorrectiveActionDataModel.ResolveTextColor(m.ColorCode);
                if (CurrentModel != null)
                {
                    CurrentModel.Severity = m.Severity;
                    CurrentModel.TextColor = m.TextColor;
                }
            }
        }
        /// <summary>
        /// Starts a new action dated now. IsEditMode is cleared first so the item-type setter
        /// filters out items that already have actions.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            IsEditMode = false;
            CurrentModel = new CorrectiveActionDataModel();
            CurrentModel.CorActionModel.ActiveSince = DateTime.Now;
            SelectedCategory = null;
            SelectedAuditCategory = null;
            // Clearing the item type also empties Items through its setter.
            SelectedItemType = null;
            if (SelectedItemType != null && SelectedAuditCategory != null)
            {
                SelectedItemType = null;
                SelectedAuditCategory = null;
            }
            ResetCriticality();
            // The view opens its editor when this event fires.
            OnAddEditPressed?.Invoke(this, null);
        }

        /// <summary>
        /// Opens the add-item dialog used from the helideck and audit editors. A category of either
        /// kind must be chosen first. Inspectors and locations are refreshed before the form opens.
        /// </summary>
        private void ExecuteAddNewInspectionItemCommand(object obj)
        {
            if (SelectedAuditCategory != null || SelectedCategory != null)
            {
                Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
                List<JobInspectorModel> jobinspector = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
                List<int> jins = jobinspector.Select(x => x.InspectorId).ToList();
                Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
                LocationsList = new Locations().GetByRig(null);

                // Only one dialog exists at a time; a second request focuses the open one.
                // ShowDialog blocks, so OnAddEditPressed fires only after the dialog has closed.
                if (AddEditForm == null)
                {
                    AddEditForm = new frmAddEditInspectionItem();
                    AddEditForm.Closed += (s, e) => AddEditForm = null;
                    AddEditForm.DataContext = this;
                    CurrentItem2 = new ItemInspectionDataModel();
                    AddEditForm.ShowDialog();
                    OnAddEditPressed?.Invoke(this, null);
                }
                else
                {
                    AddEditForm.Focus();
                }
            }
            else
            {
                frmMessageBox frmbox = new frmMessageBox()
                {
                    Message = "Please select category first",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel",
                };
                frmbox.ShowDialog();
            }

        }

        /// <summary>
        /// Same as the command above, for the corrective form variant. It needs SelectedCategory
        /// specifically, and it refreshes SubCategories first.
        /// </summary>
        private void ExecuteAddNewInspectionItemCorrectiveCommand(object obj)
        {
            if (SelectedCategory != null)
            {
                LoadSubCategories();
                Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
                List<JobInspectorModel> jobinspector = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
                List<int> jins = jobinspector.Select(x => x.InspectorId).ToList();
                Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
                LocationsList = new Locations().GetByRig(null);

                if (AddEditFormITCorrective == null)
                {
                    AddEditFormITCorrective = new frmAddEditItemInspection_Corrective();
                    AddEditFormITCorrective.Closed += (s, e) => AddEditFormITCorrective = null;
                    AddEditFormITCorrective.DataContext = this;
                    CurrentItem2 = new ItemInspectionDataModel();
                    AddEditFormITCorrective.ShowDialog();
                    OnAddEditPressed?.Invoke(this, null);
                }
                else
                {
                    AddEditFormITCorrective.Focus();
                }
            }
            else
            {
                frmMessageBox frmbox = new frmMessageBox()
                {
                    Message = "Please select category first",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel",
                };
                frmbox.ShowDialog();
            }

        }

        /// <summary>
        /// Saves the action from the helideck and heliport editor. It checks the inputs in a fixed
        /// order, writes the action and its changed pictures locally, tries to sync, and reports
        /// the outcome. It then reloads the list and raises OnBackPressed.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            // Treated as existing only when the item has both a server ItemId and a local Id.
            // CurrentModel.Item must not be null here.
            bool isExistingCorrectiveAction = CurrentModel.Item.ItemId > 0 && CurrentModel.Item.Id > 0;
            if (CriticalityList.Where(x => x.IsSelected).Count() == 0)
            {
                MessageBox.Show("Please Select Severity Level");
                return;
            }
            else
            {
                // For a new action whose item is in sub-category 78 or 17, the chosen severity id
                // is copied onto the record first. For 78 the method then stops after the message
                // and OnSaved, without writing anything to storage.
                if (!isExistingCorrectiveAction && (CurrentModel.Item.SubCategoryId == 78 || CurrentModel.Item.SubCategoryId == 17))
                {
                    CurrentModel.Severity = CriticalityList.First(x => x.IsSelected).Severity;
                    SaveDraftCorrectiveAction();
                    if (CurrentModel.Item.SubCategoryId == 78)
                    {
                        ShowAssociateItemMessage();
                        OnSaved?.Invoke(this, EventArgs.Empty);
                        return;
                    }
                }

                // The count check above guarantees at least one selected entry, so FirstOrDefault
                // cannot return null here.
                CurrentModel.Severity = CriticalityList.Where(x => x.IsSelected).FirstOrDefault().Severity;
                var action = CurrentModel.CorActionModel;
                action.CriticalityId = CurrentModel.Severity.CriticalityId;
                action.ItemID = CurrentModel.Item.ItemId;
                action.LocalItemId = CurrentModel.Item.Id;
                action.JobNo = FetchDataParam.jobNo;

                // Both ids being 0 means no item was picked. The checks then run in order: item,
                // severity id, observation, status. The first failure shows its message and stops.
                if (action.ItemID == 0 && action.LocalItemId == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select Item First",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }

                if (action.CriticalityId == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select One of the Severity Options",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                if (string.IsNullOrEmpty(action.Observation))
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Enter Observation",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                if (action.Status == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select Status Also",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                // The progress window is created on the UI thread before the worker starts. Every
                // worker branch closes it through the dispatcher.
                var progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // A result above zero counts as a local save. Pictures are saved only
                        // after it succeeds, because they need the action's local Id.
                        if (new CorrectiveActions().InsertUpdate(CurrentModel.CorActionModel) > 0)
                        {
                            foreach (CorrectiveActionsPicturesModel pic in CurrentModel.CorActionPictures)
                            {
                                // Only pictures changed in this session (IsUpdated 1) are written.
                                // Each is linked to the action's local Id as it stands after
                                // InsertUpdate.
                                if (pic.IsUpdated == 1)
                                {
                                    pic.LocalCarId = CurrentModel.CorActionModel.Id;
                                    int result = new CorrectiveActionsPictures().InsertUpdate(pic);
                                }
                            }
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                OnSaved?.Invoke(null, null);
                                progressBar.Progress = 50;
                            });

                            // Syncs only this action. A result of 0 is reported to the user as
                            // offline, even though the local save has succeeded.
                            if (new CorrectiveActions().Sync(new List<CorrectiveActionsModel>() { CurrentModel.CorActionModel }) > 0)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Progress = 100;
                                });
                                // The pictures sent are whatever GetUnsync returns for the
                                // pictures table, so pictures of other actions are sent in the
                                // same call.
                                var picturesList = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
                                if (picturesList.Count > 0)
                                {
                                    foreach (var pic in picturesList)
                                    {
                                        // Each picture's SyncId is set to its local Id as text
                                        // before the call, so the sync can refer back to the local
                                        // row.
                                        pic.SyncId = pic.Id.ToString();
                                    }
                                    var count = new CorrectiveActionsPictures().Sync(picturesList);
                                }
                                // Pauses the worker thread for one second before OnSynced, which
                                // is raised on that same worker thread.
                                System.Threading.Thread.Sleep(1000);
                                OnSynced?.Invoke(null, null);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    frmMessageBox frmbox = new frmMessageBox()
                                    {
                                        Message = "Corrective Action Saved and Synced Successfully.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel",
                                    };
                                    frmbox.ShowDialog();
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    frmMessageBox frmbox = new frmMessageBox()
                                    {
                                        Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel",
                                    };
                                    frmbox.ShowDialog();
                                });
                            }
                        }
                        else
                        {
                            // A failed local write shows the same offline message as a failed
                            // sync.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmbox = new frmMessageBox()
                                {
                                    Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel",
                                };
                                frmbox.ShowDialog();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox frmbox = new frmMessageBox()
                            {
                                Message = ex.Message,
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel",
                            };
                            frmbox.ShowDialog();
                        });
                    }
                    finally
                    {
                        // Runs after every outcome, including exceptions. The reload and
                        // OnBackPressed run on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            LoadData();
                            OnBackPressed?.Invoke(null, null);
                        });
                    }
                });
            }
        }


        /// <summary>
        /// Copies the chosen severity id onto the record. It writes nothing to storage.
        /// </summary>
        private void SaveDraftCorrectiveAction()
        {
            if (CurrentModel.Severity != null)
            {
                CurrentModel.CorActionModel.CriticalityId = CurrentModel.Severity.CriticalityId;
            }

        }

        // Call this method once the save is complete.
        private void ShowAssociateItemMessage()
        {
            frmMessageBox frmbox = new frmMessageBox()
            {
                Message = "Click on Save button to associate added corrective action with Item",
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = "Cancel",
            };
            frmbox.ShowDialog();

        }

        /// <summary>
        /// Saves the action from the audit editor. It follows the same steps as ExecuteSaveCommand
        /// without the sub-category special cases. It decodes the item stub form, clears the
        /// prompt-result link, and raises OnSaved on the worker thread.
        /// </summary>
        private void ExecuteSaveCommand2(object obj)
        {
            if (CriticalityList.Where(x => x.IsSelected).Count() == 0)
            {
                MessageBox.Show("Please Select Severity Level");
                return;
            }
            else
            {
                CurrentModel.Severity = CriticalityList.Where(x => x.IsSelected).FirstOrDefault().Severity;
                var action = CurrentModel.CorActionModel;
                action.CriticalityId = CurrentModel.Severity.CriticalityId;
                // A synced item gives both ids: ItemId 12 and Id 3 store ItemID 12 and LocalItemId 3.
                // The stub of an unsynced item carries its local Id in ItemId, so ItemId 3 and Id 0
                // store LocalItemId 3, and ItemID keeps whatever value the action already had.
                action.ItemID = CurrentModel.Item.Id > 0 ? CurrentModel.Item.ItemId : action.ItemID;
                action.LocalItemId = CurrentModel.Item.Id > 0 ? CurrentModel.Item.Id : CurrentModel.Item.ItemId;
                // Every save from this command stores the action with no prompt-result link, also
                // when editing.
                action.InspectionPromptResultId = null;
                action.JobNo = FetchDataParam.jobNo;

                // A stub with ItemId 0 and Id 0, or no selection at all, leaves both ids 0 and
                // stops here.
                if (action.ItemID == 0 && action.LocalItemId == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select Item First",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }

                if (action.CriticalityId == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select One of the Severity Options",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                if (string.IsNullOrEmpty(action.Observation))
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Enter Observation",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                if (action.Status == 0)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Please Select Status Also",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                    return;
                }
                var progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (new CorrectiveActions().InsertUpdate(CurrentModel.CorActionModel) > 0)
                        {
                            foreach (CorrectiveActionsPicturesModel pic in CurrentModel.CorActionPictures)
                            {
                                if (pic.IsUpdated == 1)
                                {
                                    pic.LocalCarId = CurrentModel.CorActionModel.Id;
                                    int result = new CorrectiveActionsPictures().InsertUpdate(pic);
                                }
                            }
                            // Unlike ExecuteSaveCommand, OnSaved is raised directly on the worker
                            // thread here.
                            OnSaved?.Invoke(null, null);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 50;
                            });

                            if (new CorrectiveActions().Sync(new List<CorrectiveActionsModel>() { CurrentModel.CorActionModel }) > 0)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Progress = 100;
                                });
                                var picturesList = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
                                if (picturesList.Count > 0)
                                {
                                    foreach (var pic in picturesList)
                                    {
                                        pic.SyncId = pic.Id.ToString();
                                    }
                                    var count = new CorrectiveActionsPictures().Sync(picturesList);
                                }
                                System.Threading.Thread.Sleep(1000);
                                OnSynced?.Invoke(null, null);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    frmMessageBox frmbox = new frmMessageBox()
                                    {
                                        Message = "Corrective Action Saved and Synced Successfully.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel",
                                    };
                                    frmbox.ShowDialog();
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    frmMessageBox frmbox = new frmMessageBox()
                                    {
                                        Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel",
                                    };
                                    frmbox.ShowDialog();
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmbox = new frmMessageBox()
                                {
                                    Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel",
                                };
                                frmbox.ShowDialog();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox frmbox = new frmMessageBox()
                            {
                                Message = ex.Message,
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel",
                            };
                            frmbox.ShowDialog();
                        });
                    }
                    finally
                    {
                        // Always reloads and navigates back on the UI thread, whether the save
                        // worked, went offline or threw.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            LoadData();
                            OnBackPressed?.Invoke(null, null);
                        });
                    }
                });
            }
        }


        /// <summary>
        /// Validates and saves a new or edited inspection item from the add-item pop-up. It then
        /// syncs the item, closes the form and re-selects the item type, so the new item shows up
        /// in Items.
        /// </summary>
        private void ExecuteSaveInspectionCommand(object obj)
        {
            InspectionItem db = new InspectionItem();
            if (SelectedCategory == null && SelectedAuditCategory == null)
            {
                ShowMessageBox("Please Select Category");
            }
            else if (SelectedItemType == null)
            {
                ShowMessageBox("Please Select Item Type");
            }
            else
            {
                // The sub-category is derived, not chosen. It is the first sub-category of the
                // first category of the selected category type. Type 4 with categories 10 and 11
                // gives category 10, and sub-categories 30 and 31 of 10 give 30. If either list is
                // empty the result is 0.
                int subCategoryId = 0;
                if (SelectedCategory != null || SelectedAuditCategory != null)
                {
                    int categoryTypeId = 0;
                    if (SelectedCategory != null)
                    {
                        categoryTypeId = SelectedCategory.CategoryTypeId;
                    }
                    else
                    {
                        // This branch is reached only with an audit category set. Its nullable
                        // CategoryTypeId must have a value, or .Value throws.
                        categoryTypeId = SelectedAuditCategory.CategoryTypeId.Value;
                    }

                    int categoryId = new Category().Get(null)
                                    .Where(cat => cat.CategoryTypeId == categoryTypeId)
                                    .Select(cat => cat.CategoryId)
                                    .FirstOrDefault();

                    int subId = new SubCategory().Get(null)
                                .Where(sc => sc.CategoryId == categoryId)
                                .Select(sc => sc.Id)
                                .FirstOrDefault();

                    subCategoryId = subId;
                }
                CurrentItem2.SubCategoryId = subCategoryId;
                CurrentItem2.ItemType = SelectedItemType.ItemTypeID;
                if (SelectedCategory != null)
                {
                    CurrentItem2.CategoryTypeId = SelectedCategory.CategoryTypeId;
                }
                else
                {
                    CurrentItem2.CategoryTypeId = SelectedAuditCategory.CategoryTypeId.Value;
                }

                // The checks run in order: serial number, item type, location, inspector. The
                // first failure shows its message and nothing is saved.
                if (string.IsNullOrEmpty(CurrentItem2.SerialNo))
                {
                    ShowMessageBox("Please Enter Serial Number");
                }
                else if (CurrentItem2.ItemType == 0)
                {
                    ShowMessageBox("Please Select Item Type");
                }
                else if (CurrentItem2.LocationId == 0)
                {
                    ShowMessageBox("Please Select Location");
                }
                else if (CurrentItem2.InspectorId == 0)
                {
                    ShowMessageBox("Please Select Inspector");
                }
                else
                {
                    // Check for duplicate serial number when adding new item
                    if (!(CurrentItem2.Id > 0))
                    {
                        if (db.IsExists(CurrentItem2.SerialNo, CurrentItem2.SubCategoryId))
                        {
                            ShowMessageBox("This serial number already exists. Please provide a unique serial number.");
                            return;
                        }
                    }
                    else
                    {
                        // When editing, check if serial number changed and if new number conflicts with another item
                        var existingItem = db.Get(new InspectionItemModel { Id = CurrentItem2.Id }).FirstOrDefault();
                        // An edit checks for duplicates only when the serial number changed.
                        // Saving an unchanged serial never clashes with the item itself.
                        if (existingItem != null && existingItem.SerialNo != CurrentItem2.SerialNo)
                        {
                            if (db.IsExists(CurrentItem2.SerialNo, CurrentItem2.SubCategoryId))
                            {
                                ShowMessageBox("This serial number already exists. Please provide a unique serial number.");
                                return;
                            }
                        }
                    }

                    CurrentItem2.JobNo = FetchDataParam.jobNo;

                    var progressBar = new frmProgressBar();
                    progressBar.Progress = 0;
                    progressBar.Show();
                    progressBar.Start();

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // CommonMethods.CopyTo turns the form model into the
                            // InspectionItemModel that InsertUpdate and Sync accept.
                            var itemModel = CommonMethods.CopyTo<InspectionItemModel>(CurrentItem2);

                            if (db.InsertUpdate(itemModel) > 0)
                            {
                                int syncCount = db.Sync(new List<InspectionItemModel>() { itemModel }, true);

                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    // A sync count of at least 1 means the item reached the
                                    // server. Otherwise it stays local, and the message asks for a
                                    // later sync.
                                    ShowMessageBox(syncCount >= 1 ? "Item Saved and Synced Successfully." : "Item not Synced. Please Sync Later");
                                    CloseAddEditForm();
                                    // The boxed true passed as sender tells listeners the item was
                                    // saved.
                                    OnCompleted?.Invoke(true, null);
                                    // Setting null and then the same type makes each step raise a
                                    // change for the bound list. The second assignment reruns the
                                    // setter, which reloads Items from storage so that the new
                                    // item appears.
                                    var type = SelectedItemType;
                                    SelectedItemType = null;
                                    SelectedItemType = type;
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();
                                    ShowMessageBox("Process Failed. Try Again Later");
                                    CloseAddEditForm();
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                ShowMessageBox(ex.Message);
                            });
                        }
                        finally
                        {
                            // Runs after success, failure or an exception alike.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LoadData();
                                OnBackPressed?.Invoke(null, null);
                            });
                        }
                    });
                }
            }
        }

        private void ExecuteCloseCommand(object obj)
        {
            CloseAddEditForm();
        }

        private void ShowMessageBox(string message)
        {
            frmMessageBox frmbox = new frmMessageBox()
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok, Got It",
                CancelText = ""
            };
            frmbox.ShowDialog();
        }

        /// <summary>
        /// Closes whichever add-item form is open, trying AddEditForm first. Each form's Closed
        /// handler then clears its own field.
        /// </summary>
        private void CloseAddEditForm()
        {
            if (AddEditForm != null)
            {
                AddEditForm.Close();
            }
            else if (AddEditFormITCorrective != null)
            {
                AddEditFormITCorrective.Close();
            }
        }
        /// <summary>
        /// Opens an action in the helideck editor. IsEditMode is set first, so the item-type setter
        /// keeps all items and re-selects the linked one.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            IsEditMode = true;
            CurrentModel = (CorrectiveActionDataModel)obj;
            LoadItems();
            // CurrentModel.Category must not be null here. A null CategoryTypeId compares as 0.
            // The SelectedCategory setter then reloads ItemTypes.
            SelectedCategory = Categories.FirstOrDefault(ct => ct.CategoryTypeId == CurrentModel.Category.CategoryTypeId.GetValueOrDefault());
            SelectedItemType = CurrentModel.ItemType;
            // Items now holds the items of the chosen type. SingleOrDefault throws if two of them
            // share both an id and a serial number.
            SelectedItem = Items.Where(item =>
                (item.ItemId == CurrentModel.Item?.ItemId || item.Id == CurrentModel.Item?.Id) &&
                item.SerialNo == CurrentModel.Item?.SerialNo
               ).SingleOrDefault();
            if (SelectedItem != null)
            {
                CurrentModel.Item = SelectedItem;
            }
            // Passing the row's severity lights up the matching entry and copies it back onto
            // CurrentModel.
            SelectSeverity(CurrentModel.Severity);
            FetchCorrectiveActionImages(CurrentModel);

            OnAddEditPressed?.Invoke(this, null);

        }


        /// <summary>
        /// Opens an action in the audit editor. Items is reloaded only when the row has no resolved
        /// item, and SelectedAuditCategory is used in place of SelectedCategory.
        /// </summary>
        private void ExecuteEditCommand2(object obj)
        {
            IsEditMode = true;
            CurrentModel = obj as CorrectiveActionDataModel;
            if (CurrentModel.Item == null)
            {
                LoadItems();
            }
            SelectedAuditCategory = CurrentModel.Category;
            SelectedItemType = CurrentModel.ItemType;
            SelectedItem = Items.Where(item =>
                (item.ItemId == CurrentModel.Item?.ItemId || item.Id == CurrentModel.Item?.Id) &&
                item.SerialNo == CurrentModel.Item?.SerialNo
               ).SingleOrDefault();
            if (SelectedItem != null)
            {
                CurrentModel.Item = SelectedItem;
            }
            SelectSeverity(CurrentModel.Severity);
            FetchCorrectiveActionImages(CurrentModel);

            OnAddEditPressed?.Invoke(this, null);

        }
        private void LoadItems()
        {
            Items = new InspectionItem().Get(null);
        }
        /// <summary>
        /// Reloads the action's pictures from storage into Pic1–Pic4. Unsynced actions are matched
        /// by local action id and synced ones by server id. Unused slots are filled by
        /// SetImagePlaceholders.
        /// </summary>
        private void FetchCorrectiveActionImages(CorrectiveActionDataModel model)
        {
            // Fetching corrective action images
            if (model.CorActionModel.carID == 0)
            {
                model.CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel() { CarID = 0, LocalCarId = model.CorActionModel.Id });
            }
            else
            {
                model.CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel() { CarID = model.CorActionModel.carID });
            }

            for (int i = 0; i < model.CorActionPictures.Count; i++)
            {
                var picture = model.CorActionPictures[i];
                string imgUrl = picture.ThumbnailPath;
                // A thumbnail that is blank or fails IsURLValid is shown as the bundled notfound
                // image. A local file path also fails that check.
                if (string.IsNullOrEmpty(imgUrl) || !IsURLValid(imgUrl))
                {
                    imgUrl = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png"); // Placeholder image
                }

                // Invoke runs synchronously, so the lambda reads the current i before the loop
                // moves on. A fifth picture or later matches no case and is not shown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(imgUrl, UriKind.RelativeOrAbsolute);
                    image.EndInit();
                    switch (i)
                    {
                        case 0:
                            model.Pic1 = image;
                            model.Pic1Present = true;
                            break;
                        case 1:
                            model.Pic2 = image;
                            model.Pic2Present = true;
                            break;
                        case 2:
                            model.Pic3 = image;
                            model.Pic3Present = true;
                            break;
                        case 3:
                            model.Pic4 = image;
                            break;
                    }
                });
            }
            SetImagePlaceholders(model);
        }

        /// <summary>
        /// Fills the slots after the last picture with the notfound image. One picture gives
        /// placeholders in slots 2, 3 and 4; four or more pictures leave nothing to fill.
        /// </summary>
        private void SetImagePlaceholders(CorrectiveActionDataModel model)
        {
            if (model.CorActionPictures.Count < 4)
            {
                for (int i = model.CorActionPictures.Count; i < 4; i++)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png"), UriKind.RelativeOrAbsolute);
                        image.EndInit();
                        switch (i)
                        {
                            case 0: model.Pic1 = image; break;
                            case 1: model.Pic2 = image; break;
                            case 2: model.Pic3 = image; break;
                            case 3: model.Pic4 = image; break;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Deletes an action after confirmation. The local delete comes first, then the remote
        /// delete by server id, then the row is removed from both lists.
        /// </summary>
        private void ExecuteDeleteCommand(object obj)
        {
            if (obj == null) return;
            frmMessageBox confirmBox = new frmMessageBox()
            {
                Message = "Sure to Delete this Corrective Action With pictures?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This",
            };
            confirmBox.ShowDialog();

            // Without the OK button the method returns before CurrentModel changes.
            if (!confirmBox.OkClicked)
            {
                return;
            }

            CurrentModel = (CorrectiveActionDataModel)obj;
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true; // Enable indeterminate state
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Step 1: Local Delete
                    if (new CorrectiveActions().Delete(CurrentModel.CorActionModel) > 0)
                    {
                        // Raised on the worker thread with the deleted record as sender.
                        OnSaved?.Invoke(CurrentModel.CorActionModel, null);

                        // Step 2: Remote Delete
                        var itemToDelete = new DeletedItem
                        {
                            Id = CurrentModel.CorActionModel.carID,
                        };

                        // The remote delete sends the action's server id (carID) wrapped in a
                        // DeletedItem. A count above zero counts as synced.
                        int syncResult = new CorrectiveActions().SyncDelete(new List<DeletedItem> { itemToDelete });
                        if (syncResult > 0)
                        {
                            OnSynced?.Invoke(CurrentModel.CorActionModel, null);

                            // after both Local and Remote Delete
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmbox = new frmMessageBox()
                                {
                                    Message = "Corrective Action Deleted and Synced Successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel",
                                };
                                frmbox.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();
                                frmMessageBox frmbox = new frmMessageBox()
                                {
                                    Message = "Record deleted locally.\n Please sync changes to the server when an internet connection is available. ",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel",
                                };
                                frmbox.ShowDialog();
                            });
                        }

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The row is removed on the UI thread because the bound
                            // ObservableCollection must only change there. It is removed after
                            // either message, so it happens whether or not the remote delete
                            // worked. It leaves OriginalList too, so a search doesn't bring it back.
                            OriginalList.Remove(CurrentModel);
                            ItemsCollection.Remove(CurrentModel);
                        });
                    }
                    else
                    {
                        // Handle local delete failure
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox frmbox = new frmMessageBox()
                            {
                                Message = "Process Failed. Try Again Later",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel",
                            };
                            frmbox.ShowDialog();

                        });
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        frmMessageBox frmbox = new frmMessageBox()
                        {
                            Message = ex.Message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel",
                        };
                        frmbox.ShowDialog();
                    });
                }
            });
        }


        /// <summary>
        /// Clears the category and item-type selections (which empties Items), reloads the list and
        /// navigates back.
        /// </summary>
        private void ExecuteBackCommand(object obj)
        {
            SelectedCategory = null;
            SelectedItemType = null;
            LoadData();
            OnBackPressed?.Invoke(this, null);
        }
        /// <summary>
        /// Caps the value at 100 before showing it, so 130 displays as 100.
        /// </summary>
        private void UpdateProgress(frmProgressBar progressBar, int progress)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (progress > 100)
                    progress = 100;
                progressBar.Progress = progress;
            });
        }

        /// <summary>
        /// Lets the user pick an image for slot 1–4. It makes a 200×200 PNG thumbnail next to the
        /// source file, shows the image, and records the picture as changed so the next save writes
        /// it.
        /// </summary>
        public void SelectPicture(int index)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";
                dialog.ShowDialog();
                // A cancelled dialog leaves FileName empty, so nothing changes.
                if (!string.IsNullOrEmpty(dialog.FileName))
                {
                    // ChangeExtension with null drops the extension: C:\pics\rig.jpg gives
                    // C:\pics\rig_thumb.png. An existing thumbnail is reused as it is.
                    string thumbpath = Path.ChangeExtension(dialog.FileName, null) + "_thumb.png";
                    if (!File.Exists(thumbpath))
                    {
                        using (var bmp = new System.Drawing.Bitmap(dialog.FileName))
                        using (var thumb = CommonMethods.resizeImage(bmp, new System.Windows.Size(200, 200)))
                            thumb.Save(thumbpath, ImageFormat.Png);
                    }
                    if (index == 1)
                    {
                        CurrentModel.Pic1 = CommonMethods.GetBitmapImage(dialog.FileName, false);
                        // If the list already has a picture at that position, that entry is
                        // updated in place; otherwise a new entry is appended, carrying the
                        // action's server id. Slots 2–4 follow the same rule.
                        if (CurrentModel.CorActionPictures.Count > 0)
                        {
                            CorrectiveActionsPicturesModel pic = CurrentModel.CorActionPictures[0];
                            pic.PicturePath = dialog.FileName;
                            pic.ThumbnailPath = thumbpath;
                            pic.IsUpdated = 1;
                        }
                        else
                        {
                            CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel()
                            {
                                PicturePath = dialog.FileName,
                                CarID = CurrentModel.CorActionModel.carID,
                                ThumbnailPath = thumbpath,
                                IsUpdated = 1,
                            });
                        }
                    }
                    if (index == 2)
                    {
                        CurrentModel.Pic2 = CommonMethods.GetBitmapImage(dialog.FileName, false);
                        if (CurrentModel.CorActionPictures.Count > 1)
                        {
                            CorrectiveActionsPicturesModel pic = CurrentModel.CorActionPictures[1];
                            pic.PicturePath = dialog.FileName;
                            pic.ThumbnailPath = thumbpath;
                            pic.IsUpdated = 1;
                        }
                        else
                        {
                            CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel()
                            {
                                PicturePath = dialog.FileName,
                                CarID = CurrentModel.CorActionModel.carID,
                                ThumbnailPath = thumbpath,
                                IsUpdated = 1,
                            });
                        }

                    }
                    if (index == 3)
                    {
                        CurrentModel.Pic3 = CommonMethods.GetBitmapImage(dialog.FileName, false);
                        if (CurrentModel.CorActionPictures.Count > 2)
                        {
                            CorrectiveActionsPicturesModel pic = CurrentModel.CorActionPictures[2];
                            pic.PicturePath = dialog.FileName;
                            pic.ThumbnailPath = thumbpath;
                            pic.IsUpdated = 1;
                        }
                        else
                        {
                            CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel()
                            {
                                PicturePath = dialog.FileName,
                                CarID = CurrentModel.CorActionModel.carID,
                                ThumbnailPath = thumbpath,
                                IsUpdated = 1,
                            });
                        }
                    }
                    if (index == 4)
                    {
                        CurrentModel.Pic4 = CommonMethods.GetBitmapImage(dialog.FileName, false);
                        if (CurrentModel.CorActionPictures.Count > 3)
                        {
                            CorrectiveActionsPicturesModel pic = CurrentModel.CorActionPictures[3];
                            pic.PicturePath = dialog.FileName;
                            pic.ThumbnailPath = thumbpath;
                            pic.IsUpdated = 1;
                        }
                        else
                        {
                            CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel()
                            {
                                PicturePath = dialog.FileName,
                                CarID = CurrentModel.CorActionModel.carID,
                                ThumbnailPath = thumbpath,
                                IsUpdated = 1,
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills consecutive slots from the drop target up to slot 4 and ignores extra files. Three
        /// files dropped on slot 2 fill slots 2, 3 and 4; five files on slot 1 fill the first four.
        /// </summary>
        public void DropPictures(int index, string[] files)
        {
            if (index == 1)
            {
                AddPhoto(1, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(2, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(3, files[2]);
                }
                if (files.Length > 3)
                {
                    AddPhoto(4, files[3]);
                }
            }
            else if (index == 2)
            {
                AddPhoto(2, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(3, files[1]);
                }
                if (files.Length > 2)
                {
                    AddPhoto(4, files[2]);
                }
            }
            else if (index == 3)
            {
                AddPhoto(3, files[0]);
                if (files.Length > 1)
                {
                    AddPhoto(4, files[1]);
                }
            }
            else if (index == 4)
            {
                AddPhoto(4, files[0]);
            }
        }

        /// <summary>
        /// Adds one dropped file to a slot. It follows the same thumbnail and list rules as
        /// SelectPicture, but failures are logged, not swallowed.
        /// </summary>
        private void AddPhoto(int index, string filePath)
        {
            var image = CommonMethods.GetBitmapImage(filePath, false);
            var thumbsPath = Environment.CurrentDirectory + "\\Photos\\thumbs\\";
            if (!Directory.Exists(thumbsPath)) Directory.CreateDirectory(thumbsPath);
            // The thumbnail is written next to the source file as name_thumb.png, and only if one
            // does not exist yet.
            string thumbpath = Path.ChangeExtension(filePath, null) + "_thumb.png";
            if (!File.Exists(thumbpath))
            {
                try
                {
                    using (var bmp = new System.Drawing.Bitmap(filePath))
                    using (var thumb = CommonMethods.resizeImage(bmp, new System.Windows.Size(200, 200)))
                        thumb.Save(thumbpath, ImageFormat.Png);
                }
                catch (ArgumentException ex)
                {
                    CommonMethods.LogError(ex.ToString(), "CorrectiveActionsViewModel.AddPhoto");
                    return;
                }
            }

            // With index 3 and three or more pictures, the third entry is updated; with fewer, a
            // new entry is appended.
            if (CurrentModel.CorActionPictures.Count > (index - 1))
            {
                var p = CurrentModel.CorActionPictures[(index - 1)];
                p.PicturePath = filePath;
                p.ThumbnailPath = thumbpath;
                p.IsUpdated = 1;
            }
            else
            {
                CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel()
                {
                    PicturePath = filePath,
                    CarID = CurrentModel.CorActionModel.carID,
                    ThumbnailPath = thumbpath,
                    IsUpdated = 1,
                });
            }

            if (index == 1)
                CurrentModel.Pic1 = image;
            else if (index == 2)
                CurrentModel.Pic2 = image;
            else if (index == 3)
                CurrentModel.Pic3 = image;
            else if (index == 4)
                CurrentModel.Pic4 = image;
        }

        /// <summary>
        /// Compares dates only, ignoring times. A range from the 10th to the 9th is refused, and a
        /// one-day range is allowed. A valid range triggers a reload that applies the filter.
        /// </summary>
        private void ExecuteApplyDateFilter(object obj)
        {
            if (DateFilter.DateFrom.HasValue && DateFilter.DateTo.HasValue &&
                DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date)
            {
                new frmMessageBox()
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }
            LoadData();
        }

        /// <summary>
        /// Clears the range and reloads, so all rows come back.
        /// </summary>
        private void ExecuteClearDateFilter(object obj)
        {
            DateFilter.Clear();
            LoadData();
        }

        public ICommand ImproveWithAiCommand { get; set; }
        public ICommand AcceptAiCommand { get; set; }
        public ICommand CancelAiCommand { get; set; }
        public ICommand RegenerateAiCommand { get; set; }

        public bool IsAiAssistantOpen { get => _isAiAssistantOpen; set => SetProperty(ref _isAiAssistantOpen, value); }
        public bool IsAiBusy { get => _isAiBusy; set => SetProperty(ref _isAiBusy, value); }
        public bool ShowAiObservation { get => _showAiObservation; set => SetProperty(ref _showAiObservation, value); }
        public bool ShowAiRecommended { get => _showAiRecommended; set => SetProperty(ref _showAiRecommended, value); }
        public bool ShowAiResults { get => _showAiResults; set => SetProperty(ref _showAiResults, value); }
        public bool ShowAiError { get => _showAiError; set => SetProperty(ref _showAiError, value); }
        public bool ShowAiSuggestionNotes { get => _showAiSuggestionNotes; set => SetProperty(ref _showAiSuggestionNotes, value); }
        public bool ShowAiPreviewNote { get => _showAiPreviewNote; set => SetProperty(ref _showAiPreviewNote, value); }
        public bool CanApplyAi { get => _canApplyAi; set => SetProperty(ref _canApplyAi, value); }
        public bool CanRegenerateAi { get => _canRegenerateAi; set => SetProperty(ref _canRegenerateAi, value); }
        public string AiOriginalObservation { get => _aiOriginalObservation; set => SetProperty(ref _aiOriginalObservation, value); }
        public string AiSuggestedObservation { get => _aiSuggestedObservation; set => SetProperty(ref _aiSuggestedObservation, value); }
        public string AiOriginalRecommended { get => _aiOriginalRecommended; set => SetProperty(ref _aiOriginalRecommended, value); }
        public string AiSuggestedRecommended { get => _aiSuggestedRecommended; set => SetProperty(ref _aiSuggestedRecommended, value); }
        public string AiErrorMessage { get => _aiErrorMessage; set => SetProperty(ref _aiErrorMessage, value); }
        public string AiPreviewNote { get => _aiPreviewNote; set => SetProperty(ref _aiPreviewNote, value); }
        /// <summary>
        /// Each AI request takes the next number, and Cancel also raises it. A result whose number
        /// no longer matches is dropped: request 3 started, Cancel moves the counter to 4, and the
        /// reply to 3 is ignored.
        /// </summary>
        private int _aiRequestVersion;
        /// <summary>
        /// Stops a second assistant dialog from opening while one is shown.
        /// </summary>
        private bool _aiDialogOpen;
        private bool _isAiAssistantOpen;
        private bool _isAiBusy;
        private bool _showAiObservation;
        private bool _showAiRecommended;
        private bool _showAiResults;
        private bool _showAiError;
        private bool _showAiSuggestionNotes;
        private bool _showAiPreviewNote;
        private bool _canApplyAi;
        private bool _canRegenerateAi;
        private string _aiOriginalObservation = string.Empty;
        private string _aiSuggestedObservation = string.Empty;
        private string _aiOriginalRecommended = string.Empty;
        private string _aiSuggestedRecommended = string.Empty;
        private string _aiErrorMessage = string.Empty;
        private string _aiPreviewNote = string.Empty;

        /// <summary>
        /// Asks the AI service for better wording of the current observation and recommended
        /// actions. Being async void, it must catch its own exceptions, because an exception
        /// escaping it would reach the dispatcher unhandled.
        /// </summary>
        private async void ExecuteImproveWithAi(object obj)
        {
            try
            {
                // A request already in flight blocks a second one.
                if (IsAiBusy)
                    return;

                CorrectiveActionsModel model = CurrentModel?.CorActionModel;
                if (model == null)
                {
                    ShowAiMessage("Open a corrective action before using Improve with AI.");
                    return;
                }

                string observation = (model.Observation ?? string.Empty).Trim();
                string recommended = (model.RecomendedActions ?? string.Empty).Trim();
                if (!CanRequestAi(observation, recommended))
                    return;

                // Without any network interface up, the request is queued on the record, not sent.
                if (!HasNetwork())
                {
                    QueueOfflineAiRequest(model, observation, recommended);
                    return;
                }

                await RequestSuggestionAsync(model, observation, recommended, regenerating: false);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "CorrectiveActionsViewModel.ExecuteImproveWithAi", false);
                IsAiBusy = false;
                ShowAiMessage(AiFindingClient.FriendlyError(ex));
            }
        }

        public void RegenerateFromDialog()
        {
            ExecuteRegenerateAi(null);
        }

        /// <summary>
        /// Sends the texts captured in AiOriginalObservation and AiOriginalRecommended, not the
        /// current fields, so every regeneration starts from the same input.
        /// </summary>
        private async void ExecuteRegenerateAi(object obj)
        {
            try
            {
                if (IsAiBusy || CurrentModel?.CorActionModel == null)
                    return;

                CorrectiveActionsModel model = CurrentModel.CorActionModel;
                string observation = AiOriginalObservation ?? string.Empty;
                string recommended = AiOriginalRecommended ?? string.Empty;
                if (!CanRequestAi(observation, recommended))
                    return;

                if (!HasNetwork())
                {
                    // Going offline here also closes the assistant before queuing the request.
                    IsAiAssistantOpen = false;
                    QueueOfflineAiRequest(model, observation, recommended);
                    return;
                }

                await RequestSuggestionAsync(model, observation, recommended, regenerating: true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "CorrectiveActionsViewModel.ExecuteRegenerateAi", false);
                IsAiBusy = false;
                ShowAiMessage(AiFindingClient.FriendlyError(ex));
            }
        }

        /// <summary>
        /// Raising the version makes the running request's result be ignored; the request itself is
        /// not stopped. The flags then close the assistant.
        /// </summary>
        private void ExecuteCancelAi(object obj)
        {
            _aiRequestVersion++;
            IsAiBusy = false;
            CanApplyAi = false;
            CanRegenerateAi = false;
            IsAiAssistantOpen = false;
        }

        private void ExecuteAcceptAi(object obj)
        {
            ApplyAiSuggestion();
        }

        /// <summary>
        /// Copies the suggested texts onto the action. It only applies fields shown in the panel
        /// and not blank, and clears the pending AI flag.
        /// </summary>
        public void ApplyAiSuggestion()
        {
            if (!CanApplyAi || CurrentModel?.CorActionModel == null)
                return;

            CorrectiveActionsModel model = CurrentModel.CorActionModel;
            if (ShowAiObservation && !string.IsNullOrWhiteSpace(AiSuggestedObservation))
                model.Observation = AiSuggestedObservation.Trim();
            if (ShowAiRecommended && !string.IsNullOrWhiteSpace(AiSuggestedRecommended))
                model.RecomendedActions = AiSuggestedRecommended.Trim();

            model.AiImproveRequested = 0;
            // Only an action that already exists locally (Id > 0) has the accepted wording written
            // at once. A new action keeps it in memory until it is saved.
            if (model.Id > 0)
                new CorrectiveActions().SaveAcceptedAiWording(model);

            IsAiAssistantOpen = false;
        }

        /// <summary>
        /// Runs one suggestion request with a progress window. It drops the result if the version
        /// has changed. Connectivity failures are queued and other failures are shown as messages.
        /// A usable answer fills the panel and then opens the dialog.
        /// </summary>
        private async Task RequestSuggestionAsync(CorrectiveActionsModel model, string observation, string recommended, bool regenerating)
        {
            int version = ++_aiRequestVersion;
            IsAiBusy = true;
            CanApplyAi = false;
            CanRegenerateAi = false;
            ShowAiPreviewNote = false;
            AiPreviewNote = string.Empty;

            frmProgressBar progressBar = new frmProgressBar
            {
                IsIndeterminate = true,
                StatusText = regenerating ? "Regenerating wording..." : "Improving wording...",
                IsCancelVisible = false,
                ShowInternetWarning = false
            };
            progressBar.Show();
            progressBar.Start();

            bool ready = false;
            try
            {
                var request = BuildImproveRequest(observation, recommended);
                // The client call runs on a pool thread. The await resumes on the UI thread, so
                // the properties below are set there.
                AiSuggestResult suggestResult = await Task.Run(() => new AiFindingClient().TrySuggest(request));
                // Returning here still runs the finally block, which closes the progress window
                // but leaves the busy flags to the newer request.
                if (version != _aiRequestVersion)
                    return;

                if (suggestResult == null || !suggestResult.Succeeded)
                {
                    IsAiAssistantOpen = false;
                    // A failure marked as connectivity is queued like an offline request. Any
                    // other failure shows the service's message, or a fallback text when it gave
                    // none.
                    if (suggestResult != null && suggestResult.IsConnectivityFailure)
                    {
                        QueueOfflineAiRequest(model, observation, recommended);
                        return;
                    }

                    string message = suggestResult != null && !string.IsNullOrWhiteSpace(suggestResult.ErrorMessage)
                        ? suggestResult.ErrorMessage
                        : "AI wording could not be loaded. Your text is unchanged.";
                    ShowAiMessage(message);
                    return;
                }

                // The second argument tells ReadWording whether recommended actions were sent, so
                // it knows which parts to expect.
                AiWording wording = new AiFindingClient().ReadWording(suggestResult.Response, recommended.Length > 0);
                if (wording == null || !wording.HasSuggestion)
                {
                    ShowAiMessage("The AI service did not return improved wording. Your text is unchanged.");
                    return;
                }

                PrepareAiPanel(observation, recommended);
                ShowSuggestion(observation, recommended, wording);
                // The service's disclaimer, if any, is shown as a preview note. A blank one stays
                // hidden.
                AiPreviewNote = wording.Disclaimer ?? string.Empty;
                ShowAiPreviewNote = !string.IsNullOrWhiteSpace(AiPreviewNote);
                ready = true;
            }
            catch (Exception ex)
            {
                if (version != _aiRequestVersion)
                    return;

                CommonMethods.LogError(ex.Message, "CorrectiveActionsViewModel.RequestSuggestionAsync", false);
                IsAiAssistantOpen = false;
                if (AiFindingClient.IsConnectivityFailure(ex))
                {
                    QueueOfflineAiRequest(model, observation, recommended);
                    return;
                }

                ShowAiMessage(AiFindingClient.FriendlyError(ex));
            }
            finally
            {
                // Runs on every path, including early returns. The busy flag is cleared and
                // Regenerate enabled only when this request is still the current one.
                CloseAiProgress(progressBar);
                if (version == _aiRequestVersion)
                {
                    IsAiBusy = false;
                    CanRegenerateAi = true;
                }
            }

            // The dialog opens only after the finally block, so the progress window has already
            // closed.
            if (ready && version == _aiRequestVersion)
                PresentAiDialog();
        }

        /// <summary>
        /// Shows the assistant modally over the best available owner. Closing it always clears the
        /// guard flag and the open state.
        /// </summary>
        private void PresentAiDialog()
        {
            if (_aiDialogOpen)
                return;

            _aiDialogOpen = true;
            try
            {
                frmAiAssistant view = new frmAiAssistant
                {
                    DataContext = this
                };

                Window owner = FindAiDialogOwner();
                if (owner != null)
                    view.Owner = owner;

                view.ShowDialog();
            }
            finally
            {
                _aiDialogOpen = false;
                IsAiAssistantOpen = false;
            }
        }

        /// <summary>
        /// Prefers the active visible window, skipping progress and assistant windows. Failing that
        /// it takes the last visible one found, and then MainWindow.
        /// </summary>
        private static Window FindAiDialogOwner()
        {
            if (Application.Current == null)
                return null;

            Window visibleFallback = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window == null || !window.IsVisible)
                    continue;
                if (window is frmProgressBar || window is frmAiAssistant)
                    continue;

                if (window.IsActive)
                    return window;

                visibleFallback = window;
            }

            return visibleFallback ?? Application.Current.MainWindow;
        }

        /// <summary>
        /// Errors while closing the progress window are logged, so they never hide the AI result.
        /// </summary>
        private static void CloseAiProgress(frmProgressBar progressBar)
        {
            if (progressBar == null)
                return;

            try
            {
                progressBar.Close();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "CorrectiveActionsViewModel.CloseAiProgress", false);
            }
        }

        /// <summary>
        /// Checks inputs in order: some text, then an observation, then a resolvable item type
        /// name. "" with "x" gives "Enter Observation first"; both empty gives the first message.
        /// </summary>
        private bool CanRequestAi(string observation, string recommended)
        {
            if (observation.Length == 0 && recommended.Length == 0)
            {
                ShowAiMessage("Enter Observation or Recommended Actions first, then try again.");
                return false;
            }

            if (observation.Length == 0)
            {
                ShowAiMessage("Enter Observation first, then try again.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(ResolveItemTypeName()))
            {
                ShowAiMessage("Select the item first. Improve with AI needs the item type.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the panel and stores the sent texts as the originals that Regenerate resends.
        /// Each section shows only if its text was sent.
        /// </summary>
        private void PrepareAiPanel(string observation, string recommended)
        {
            IsAiBusy = false;
            CanApplyAi = false;
            CanRegenerateAi = false;
            ShowAiError = false;
            ShowAiResults = false;
            ShowAiSuggestionNotes = false;
            AiErrorMessage = string.Empty;
            AiOriginalObservation = observation;
            AiOriginalRecommended = recommended;
            AiSuggestedObservation = string.Empty;
            AiSuggestedRecommended = string.Empty;
            ShowAiObservation = observation.Length > 0;
            ShowAiRecommended = recommended.Length > 0;
            IsAiAssistantOpen = true;
        }

        /// <summary>
        /// Fills the suggested texts. A section the service left blank falls back to the original
        /// text, so applying it leaves that field unchanged.
        /// </summary>
        private void ShowSuggestion(string observation, string recommended, AiWording wording)
        {
            wording = wording ?? new AiWording();
            bool hasObservation = observation.Length > 0;
            bool hasRecommended = recommended.Length > 0;

            if (!wording.HasSuggestion)
            {
                ShowAiError = true;
                AiErrorMessage = "The AI service did not return improved wording. Try Regenerate.";
                ShowAiResults = false;
                ShowAiSuggestionNotes = false;
                CanApplyAi = false;
                return;
            }

            AiSuggestedObservation = hasObservation && !string.IsNullOrWhiteSpace(wording.Observation)
                ? wording.Observation
                : observation;
            AiSuggestedRecommended = hasRecommended && !string.IsNullOrWhiteSpace(wording.RecomendedActions)
                ? wording.RecomendedActions
                : recommended;
            ShowAiError = false;
            ShowAiResults = true;
            ShowAiSuggestionNotes = true;
            CanApplyAi = true;
        }

        /// <summary>
        /// Writes the trimmed texts back onto the record and marks it for AI improvement through
        /// MarkAiImproveRequested. The message differs for records not yet saved (Id 0), which must
        /// be saved first.
        /// </summary>
        private void QueueOfflineAiRequest(CorrectiveActionsModel model, string observation, string recommended)
        {
            model.Observation = observation;
            model.RecomendedActions = recommended;

            new CorrectiveActions().MarkAiImproveRequested(model);

            string message = model.Id > 0
                ? "No internet. Marked for AI improvement. When online, press Sync first, then Fetch. Do not Fetch before Sync or the request is lost."
                : "No internet. Marked for AI improvement. Press SAVE, then when online press Sync first, then Fetch. Do not Fetch before Sync or the request is lost.";
            ShowAiMessage(message);
        }

        /// <summary>
        /// Trims and caps each field: 200 characters for item type and standard name, 4000 for
        /// observation and recommended actions.
        /// </summary>
        private ImproveFindingRequest BuildImproveRequest(string observation, string recommended)
        {
            return new ImproveFindingRequest
            {
                ItemType = Limit(ResolveItemTypeName(), 200),
                StandardName = Limit(ResolveStandardName(), 200),
                Observation = Limit(observation, 4000),
                RecommendedAction = Limit(recommended, 4000)
            };
        }

        /// <summary>
        /// Tries the selected item type's name, then the row's item type name. Next it tries a
        /// stored lookup by id, taken from the selected type, the row's type or the item's type in
        /// that order. Empty means no type could be found.
        /// </summary>
        private string ResolveItemTypeName()
        {
            if (!string.IsNullOrWhiteSpace(SelectedItemType?.Name))
                return SelectedItemType.Name.Trim();
            if (!string.IsNullOrWhiteSpace(CurrentModel?.ItemType?.Name))
                return CurrentModel.ItemType.Name.Trim();

            int itemTypeId = SelectedItemType?.ItemTypeID ?? 0;
            if (itemTypeId <= 0)
                itemTypeId = CurrentModel?.ItemType?.ItemTypeID ?? 0;
            if (itemTypeId <= 0)
                itemTypeId = CurrentModel?.Item?.ItemType ?? 0;
            if (itemTypeId <= 0)
                return string.Empty;

            ItemTypeModel model = new ItemType()
                .Get(new ItemTypeModel { ItemTypeID = itemTypeId })
                ?.FirstOrDefault(t => t != null && t.ItemTypeID == itemTypeId && !string.IsNullOrWhiteSpace(t.Name));
            return model?.Name.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Looks for a standard by the item's StandardId, matching either StandardID or Id. Next it
        /// tries a named standard for the item type flagged CurrentInspection, then any named
        /// standard for that type. Otherwise it returns empty.
        /// </summary>
        private string ResolveStandardName()
        {
            int standardId = CurrentModel?.Item?.StandardId ?? 0;
            int itemTypeId = SelectedItemType?.ItemTypeID ?? 0;
            if (itemTypeId <= 0)
                itemTypeId = CurrentModel?.ItemType?.ItemTypeID ?? 0;
            if (itemTypeId <= 0)
                itemTypeId = CurrentModel?.Item?.ItemType ?? 0;

            var standards = new Standards().Get(null) ?? new List<StandardModel>();
            StandardModel model = null;

            if (standardId > 0)
                model = standards.FirstOrDefault(s => s != null && (s.StandardID == standardId || s.Id == standardId));
            if (model == null && itemTypeId > 0)
                model = standards.FirstOrDefault(s => s != null && s.ItemtypeID == itemTypeId && s.CurrentInspection && !string.IsNullOrWhiteSpace(s.Name));
            if (model == null && itemTypeId > 0)
                model = standards.FirstOrDefault(s => s != null && s.ItemtypeID == itemTypeId && !string.IsNullOrWhiteSpace(s.Name));

            return model?.Name != null && !string.IsNullOrWhiteSpace(model.Name)
                ? model.Name.Trim()
                : string.Empty;
        }

        /// <summary>
        /// Null or empty gives an empty string. Trimming happens before measuring, so a
        /// 4005-character text after trimming is cut to its first 4000 characters.
        /// </summary>
        private static string Limit(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            value = value.Trim();
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Reports only whether some network interface is up, not whether the service can be
        /// reached. That is why RequestSuggestionAsync also handles connectivity failures.
        /// </summary>
        private static bool HasNetwork()
        {
            try
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a modal message and returns once the user closes it.
        /// </summary>
        private void ShowAiMessage(string message)
        {
            new frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = "Close"
            }.ShowDialog();
        }

        /// <summary>
        /// Static, so one dictionary is shared by every instance of this view model.
        /// </summary>
        static Dictionary<Guid, CorrectiveActionDataModel> TempDrafts = new Dictionary<Guid, CorrectiveActionDataModel>();
        /// <summary>
        /// Does the same as the inline handler in ExecuteAddNewItemTypeCommand: it closes the
        /// pop-up, treats a null sender as failure, and otherwise reloads the audit category's item
        /// types.
        /// </summary>
        private void OnItemTypeAdded(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {

                if (ItemTypePopup != null && ItemTypePopup.IsLoaded)
                {
                    ItemTypePopup.Close();
                }

                if (sender == null)
                {
                    frmMessageBox frmbox = new frmMessageBox()
                    {
                        Message = "Process Not Completed Successfully",
                        Title = "Adding New ItemType",
                        SubmitText = "OK",
                        CancelText = "Cancel",
                    };
                    frmbox.ShowDialog();
                }
                else
                {
                    int categoryId = Convert.ToInt32(SelectedAuditCategory.CategoryId);
                    string query = $"SELECT * FROM itemtype WHERE itemtypeid IN (SELECT itemtypeid FROM itemtypecategory WHERE categoryid = {categoryId}) ORDER BY name";
                    ItemTypes = SQLite.GetAll<ItemTypeModel>("", query);
                }
            });
        }
    }
}
