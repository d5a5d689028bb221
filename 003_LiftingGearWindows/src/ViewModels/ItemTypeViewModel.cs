/*
 * Lists, searches and pages item types, and adds or edits one in a modal form whose save writes it
 * locally, stores its category links and then tries to sync it. The constructor loads categories,
 * category types and every item type with its linked categories into OriginalList. ApplyPagination
 * filters OriginalList by Keyword and copies one page into ItemsCollection. The Keyword,
 * CurrentPage and PageSize setters and the page commands all end in ApplyPagination. The Add and
 * Edit commands fill PopupModel and SelectedCategories and open the form with this object as its
 * data context; its save commands read that same shared state.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace LiftingGear_Windows.ViewModels
{
    public class ItemTypeViewModel: BaseViewModel
    {
        /// <summary>
        /// Replaced by a new form on every Add or Edit and closed by the save commands, so it
        /// always refers to the dialog opened last.
        /// </summary>
        private frmAddEditItemType AddEditForm = new frmAddEditItemType();

        /// <summary>
        /// Full unfiltered list that ApplyPagination reads from; saves must update this list,
        /// because entries added only to ItemsCollection are lost at the next ApplyPagination.
        /// </summary>
        private List<ItemTypeDataModel> OriginalList = new List<ItemTypeDataModel>();

        /// <summary>
        /// Holds only the current page, because ApplyPagination clears it and refills it from
        /// OriginalList.
        /// </summary>
        private ObservableCollection<ItemTypeDataModel> _itemsCollection;

        /// <summary>
        /// One checkbox entry per category, matched to categories by ID; the entries with
        /// IsSelected set become the item type's category links when a save runs.
        /// </summary>
        private List<MultipleChoiceItem> _selectedCategories;
        public List<MultipleChoiceItem> SelectedCategories
        {
            get { return _selectedCategories; }
            set { SetProperty(ref _selectedCategories, value); }
        }

        public List<CategoryModel> CategoryList { get; set; }

        public List<CategoryTypeModel> CategoryTypeList { get; set; }

        /// <summary>
        /// Narrowed by loadAuditCategories to the single type named "Audit" when one exists;
        /// otherwise it holds all category types.
        /// </summary>
        public List<CategoryTypeModel> CategoryTypeListForAudit { get; set; }

        public List<ItemTypeModel> ItemTypeList { get; set; }

        private ItemTypePopupModel _popupModel;

        public ObservableCollection<ItemTypeDataModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value); }
        }

        /// <summary>
        /// Model the Add and Edit commands set; ExecuteSaveCommand falls back to it when the popup
        /// name is blank and reads its ItemTypeID to choose between update and duplicate handling.
        /// </summary>
        public ItemTypeModel CurrentModel { get; set; }

        /// <summary>
        /// The form edits PopupModel.ItemType, and both save commands read from it.
        /// </summary>
        public ItemTypePopupModel PopupModel { get; set; }

        /// <summary>
        /// Data access object for item types, used for reads, InsertUpdate, Sync, the name lookup
        /// and the maximum ItemTypeID.
        /// </summary>
        private ItemType db;

        private Manufacturer ManuDb;

        public ICommand AddCommand { get; private set; }

        public ICommand EditCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand BackCommand { get; set; }

        public ICommand PopupSaveCommand { get; set; }

        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }

        /// <summary>
        /// Raised after a save; the sender is the saved model, or null when the popup save's local
        /// write fails.
        /// </summary>
        public event EventHandler OnCompleted;

        public event EventHandler OnBackPressed;

        /// <summary>
        /// Moves to page 1; the CurrentPage setter then calls ApplyPagination.
        /// </summary>
        private void ExecuteFirstPageCommand(object obj)
        {
            if (CurrentPage > 1)
            {
                CurrentPage = 1;
            }
        }

        private void ExecutePreviousPageCommand(object obj)
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        /// <summary>
        /// Page changes stay within 1..TotalPages; with 3 pages, Next on page 3 does nothing.
        /// </summary>
        private void ExecuteNextPageCommand(object obj)
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage++;
            }
        }

        private void ExecuteLastPageCommand(object obj)
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage = TotalPages;
            }
        }

        /// <summary>
        /// Derives the current page from OriginalList and Keyword and writes TotalItems,
        /// TotalPages, the Has flags and ItemsCollection.
        /// </summary>
        private void ApplyPagination()
        {
            // Filter list by keyword on Name or CategoryTypeName (case-insensitive)
            List<ItemTypeDataModel> filtered = string.IsNullOrEmpty(Keyword)
                ? OriginalList
                : OriginalList
                    .Where(x => (x.ItemType?.Name ?? string.Empty).ToLower().Contains(Keyword.ToLower())
                          || (x.CategoryType?.CategoryTypeName ?? string.Empty).ToLower().Contains(Keyword.ToLower()))
                    .GroupBy(x => x.ItemType?.Name?.ToLower() ?? string.Empty)
                    .Select(g => g.First())
                    .ToList();

            // With 250 matches and a PageSize of 100, TotalPages is ceil(2.5) = 3. When there are
            // no matches it is 0 and the clamp below leaves CurrentPage unchanged.
            TotalItems = filtered.Count;
            TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

            // Setting CurrentPage here re-enters ApplyPagination through its setter. For example,
            // if CurrentPage is 3 and the filter leaves 1 page, the nested call renders page 1,
            // then this call goes on and renders page 1 again.
            if (CurrentPage > TotalPages && TotalPages > 0)
                CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0)
                CurrentPage = 1;

            // When TotalPages is 0, both flags come out false, because CurrentPage is at least 1.
            HasPreviousPage = (CurrentPage > 1);
            HasNextPage = (CurrentPage < TotalPages);

            // Page 3 with a PageSize of 100 skips 200 and takes up to 100, so 250 matches give 50
            // rows.
            int skip = (CurrentPage - 1) * PageSize;
            List<ItemTypeDataModel> paged = filtered.Skip(skip).Take(PageSize).ToList();

            // The existing collection is refilled in place instead of replaced, so the
            // ItemsCollection property setter does not fire here.
            ItemsCollection.Clear();
            foreach (ItemTypeDataModel item in paged)
            {
                ItemsCollection.Add(item);
            }
        }
        private string _keyword;
        /// <summary>
        /// A new keyword always restarts at page 1. If CurrentPage was already 1, the setter does
        /// not fire, so the explicit ApplyPagination call below is what refreshes the list.
        /// </summary>
        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);
                CurrentPage = 1;
                ApplyPagination();
            }
        }
        private int _currentPage = 1;

        private int _pageSize = 100;
        private int _totalPages = 0;
        private int _totalItems = 0;
        private bool _hasNextPage = false;
        private bool _hasPreviousPage = false;

        /// <summary>
        /// Only a real change triggers ApplyPagination, because SetProperty returns true only then;
        /// this is what stops the clamp inside ApplyPagination from recursing endlessly.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }
        /// <summary>
        /// A changed size resets to page 1 and repaginates; ApplyPagination may run twice here,
        /// through CurrentPage and then directly.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (SetProperty(ref _pageSize, value))
                {
                    CurrentPage = 1;
                    ApplyPagination();
                }
            }
        }
        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }
        public int TotalItems
        {
            get => _totalItems;
            set => SetProperty(ref _totalItems, value);
        }
        public bool HasNextPage
        {
            get => _hasNextPage;
            set => SetProperty(ref _hasNextPage, value);
        }
        public bool HasPreviousPage
        {
            get => _hasPreviousPage;
            set => SetProperty(ref _hasPreviousPage, value);
        }

        /// <summary>
        /// Builds all lists from the local data layer. The optional category pre-selects that
        /// category's checkbox and presets CurrentModel's category type to the type that category
        /// belongs to.
        /// </summary>
        public ItemTypeViewModel(CategoryModel cat = null)
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);

            SaveCommand = new RelayCommand(ExecuteSaveCommand);

            PopupSaveCommand = new RelayCommand(ExecutePopupSaveCommand);

            BackCommand = new RelayCommand(ExecuteBackCommand);

            EditCommand = new RelayCommand(ExecuteEditCommand);

            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);

            db = new ItemType();

            CategoryList = new List<CategoryModel>();

            CategoryTypeList = new List<CategoryTypeModel>();
            CategoryTypeListForAudit = new List<CategoryTypeModel>();

            ItemTypeList = new List<ItemTypeModel>();

            ItemsCollection = new ObservableCollection<ItemTypeDataModel>();

            CurrentModel = new ItemTypeModel();

            PopupModel = new ItemTypePopupModel();

            CategoryList = new Category().Get(null);

            // Every category starts unselected; only the category passed in is then ticked.
            SelectedCategories = CategoryList.Select(c => new MultipleChoiceItem
            {
                ID = c.CategoryId,
                ChoiceName = c.CategoryName,
                IsSelected = false
            }).ToList();
            if (cat != null)
            {
                var selectedCategory = SelectedCategories
                    .FirstOrDefault(x => x.ID == cat.CategoryId);
                if (selectedCategory != null)
                    selectedCategory.IsSelected = true;
            }

            // ✅ Load category types
            CategoryTypeList = new CategoryType().Get(null);

            // ✅ Select category if exists
            if (cat != null && CategoryTypeList != null && CategoryTypeList.Count > 0)
            {
                // The type is set only when cat's CategoryTypeId matches a loaded type, so
                // CurrentModel.CategoryTypeId stays at its default otherwise.
                var foundType = CategoryTypeList.FirstOrDefault(x => x.CategoryTypeId == cat.CategoryTypeId);
                if (foundType != null)
                {
                    CurrentModel.CategoryTypeId = foundType.CategoryTypeId;
                }
            }

            // Rows are built in name order, and each row runs its own ItemTypeCategory query for
            // its linked categories.
            ItemTypeList = db.Get(null);

            ItemTypeList = ItemTypeList.OrderBy(x => x.Name).ToList();

            foreach (ItemTypeModel item in ItemTypeList)
            {
                ItemsCollection.Add(new ItemTypeDataModel
                {
                    ItemType = item,
                    CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == item.CategoryTypeId).FirstOrDefault(),
                    Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel()
                    {
                        ItemtypeId = item.ItemTypeID
                    })
                });
            }

            // OriginalList is captured before loadAuditCategories adds to ItemsCollection.
            // ApplyPagination then rebuilds ItemsCollection from OriginalList, so the rows shown
            // are the ones paired with CategoryTypeList.
            OriginalList = ItemsCollection.ToList();
            loadAuditCategories();
            ApplyPagination();
        }

        /// <summary>
        /// Loads the category types a second time and keeps only "Audit" when that exact,
        /// case-sensitive name exists. It then appends a row for every item type to
        /// ItemsCollection, pairing each with a type from that narrowed list, or null when the
        /// item's type is not in it.
        /// </summary>
        public void loadAuditCategories()
        {
            CategoryTypeListForAudit = new CategoryType().Get(null);

            // ✅ Find category where category name is "Audit"
            var category = new CategoryType().Get(null)
                .FirstOrDefault(x => x.CategoryTypeName == "Audit");

            // When no type is named "Audit", the full list from the first query is kept.
            if (category != null)
            {
                CategoryTypeListForAudit = new List<CategoryTypeModel>() { category };
            }

            ItemTypeList = db.Get(null);
            ItemTypeList = ItemTypeList.OrderBy(x => x.Name).ToList();

            foreach (ItemTypeModel item in ItemTypeList)
            {
                ItemsCollection.Add(new ItemTypeDataModel
                {
                    ItemType = item,
                    CategoryType = CategoryTypeListForAudit.Where(x => x.CategoryTypeId == item.CategoryTypeId).FirstOrDefault(),
                    Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel()
                    {
                        ItemtypeId = item.ItemTypeID
                    })
                });
            }
        }

        /// <summary>
        /// Saves the popup on the calling thread: it validates, writes locally, adds the selected
        /// category links, syncs, reports the result, and updates the cached rows. Category type is
        /// checked before name, the reverse of ExecuteSaveCommand.
        /// </summary>
        private void ExecutePopupSaveCommand(object obj)
        {
            if (PopupModel.ItemType.CategoryTypeId <= 0)
            {
                MessageBox.Show("Please Select Category Type");
                return;
            }

            if (string.IsNullOrEmpty(PopupModel.ItemType.Name))
            {
                MessageBox.Show("Please Enter Item Type Name");
                return;
            }

            // Despite the name, this holds the selected checkbox entries themselves; their IDs are
            // extracted for the request below.
            var selectedCategoryIds = SelectedCategories
                                        .Where(x => x.IsSelected)
                                        .ToList();

            frmSyncProgress progressBar = new frmSyncProgress();

            progressBar.Show();

            // A result of 0 means the local write failed. That skips links and sync, and the
            // progress window is closed in the else branch.
            int result = db.InsertUpdate(PopupModel.ItemType);

            if (result > 0)
            {
                // A record without a SyncId gets its local Id as text and is written a second time
                // to store it.
                if (string.IsNullOrEmpty(PopupModel.ItemType.SyncId))
                {
                    PopupModel.ItemType.SyncId = PopupModel.ItemType.Id.ToString();
                    db.InsertUpdate(PopupModel.ItemType);
                }

                // Each link is written with ItemtypeCategoryId 0 under ItemTypeID, or the local Id
                // when ItemTypeID is 0, and earlier links are not removed here.
                foreach (MultipleChoiceItem item in selectedCategoryIds)
                {
                    ItemTypeCategoryModel model = new ItemTypeCategoryModel()
                    {
                        CategoryId = item.ID,
                        ItemtypeId = PopupModel.ItemType.ItemTypeID == 0 ? PopupModel.ItemType.Id : PopupModel.ItemType.ItemTypeID,
                        ItemtypeCategoryId = 0,
                        LocalItemTypeId = PopupModel.ItemType.Id
                    };

                    new ItemTypeCategory().InsertUpdate(model);
                }

                // The sync request is built after the local writes, so it takes the local Id they
                // produced as its SyncId, all selected category IDs and the logged-in user as ModifiedBy.
                ApiManager.Requests.ItemTypeRequestModel itm = PopupModel.ItemType.CopyTo<ApiManager.Requests.ItemTypeRequestModel>();
                itm.SyncId = PopupModel.ItemType.Id;
                itm.CategoryId = selectedCategoryIds.Select(x => x.ID).ToList();
                itm.ModifiedBy = GetLoginParameter.UserId;

                // The Sync result is added to the local one. For example, 1 for the write plus 1
                // for the sync gives 2 and the success message; a sync result of 0 leaves 1 and
                // the offline message.
                result = result + db.Sync(new List<ApiManager.Requests.ItemTypeRequestModel>() { itm });

                // On the UI thread this runs at once. The message boxes are modal, so the
                // collection update below waits until the user dismisses them.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();

                    if (result >= 2)
                    {
                        frmMessageBox Message = new frmMessageBox()
                        {
                            Message = "Item Type Saved and Synced Successfully",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        };

                        Message.ShowDialog();

                        AddEditForm.Close();
                    }
                    else
                    {
                        frmMessageBox Message = new frmMessageBox()
                        {
                            Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };

                        Message.ShowDialog();
                        AddEditForm.Close();
                    }
                });

                // ✅ Update collections safely
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // An item with ItemTypeID 0 is reloaded by local Id and appended to
                    // OriginalList only; the ApplyPagination at the end then shows it.
                    if (PopupModel.ItemType.ItemTypeID == 0)
                    {
                        var item = new ItemType()
                            .Get(new ItemTypeModel { Id = PopupModel.ItemType.Id })
                            .FirstOrDefault();

                        var newDataModel = new ItemTypeDataModel
                        {
                            ItemType = item,
                            CategoryType = CategoryTypeList
                                .FirstOrDefault(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId),
                            Categories = new ItemTypeCategory().Get(
                                new ItemTypeCategoryModel
                                {
                                    ItemtypeId = item.ItemTypeID
                                })
                        };

                        OriginalList.Add(newDataModel);
                    }
                    else
                    {
                        // For an existing ID, only CategoryType and Categories are refreshed, in
                        // both the visible row and its OriginalList twin.
                        var existingItemType = ItemsCollection
                            .FirstOrDefault(x => x.ItemType.ItemTypeID == PopupModel.ItemType.ItemTypeID);
                        if (existingItemType != null)
                        {
                            existingItemType.CategoryType =
                                CategoryTypeList.FirstOrDefault(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId);
                            existingItemType.Categories = new ItemTypeCategory().Get(
                                new ItemTypeCategoryModel
                                {
                                    ItemtypeId = PopupModel.ItemType.ItemTypeID
                                });

                            // Also update OriginalList
                            var origItem = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == PopupModel.ItemType.ItemTypeID);
                            if (origItem != null)
                            {
                                origItem.CategoryType = existingItemType.CategoryType;
                                origItem.Categories = existingItemType.Categories;
                            }
                        }
                    }

                    ApplyPagination(); // Refilter after update
                });

                // The sender is the model just saved.
                OnCompleted?.Invoke(PopupModel.ItemType, null);
            }
            else
            {
                // Failure closes the progress window without a message, and subscribers get a null
                // sender.
                progressBar.Close();
                OnCompleted?.Invoke(null, null);
            }
        }

        /// <summary>
        /// The parameter must be an ItemTypeDataModel row, since the cast throws on any other type.
        /// </summary>
        private void ExecuteEditCommand(Object obj)
        {
            ItemTypeDataModel model = (ItemTypeDataModel)obj;
            // CurrentModel and PopupModel.ItemType become the row's own ItemType object, so edits
            // made in the form change that row's model directly.
            CurrentModel = model.ItemType;

            // Ticks each checkbox whose category ID appears among the row's linked categories and
            // unticks the others, so no tick is carried over from an earlier edit.
            foreach (var item in SelectedCategories)
            {
                item.IsSelected = model.Categories.Where(x => x.CategoryId == item.ID).Count() > 0;
            }

            PopupModel.ItemType = model.ItemType;
            PopupModel.ItemType.IsNew = false;
            // ShowDialog blocks until the form closes, which the save commands do through
            // AddEditForm.
            AddEditForm = new frmAddEditItemType();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Resets the checkboxes and models for a new item type, then opens the form modally.
        /// </summary>
        private void ExecuteAddCommand(Object obj)
        {
            // The existing list is cleared and refilled in place rather than replaced, so the
            // SelectedCategories setter does not run.
            SelectedCategories.Clear();

            foreach (CategoryModel item in CategoryList)
            {
                SelectedCategories.Add(new MultipleChoiceItem()
                {
                    ID = item.CategoryId,
                    ChoiceName = item.CategoryName,
                    IsSelected = false
                });
            }

            // Both models are marked IsNew; the popup's model is the one the save commands write.
            CurrentModel = new ItemTypeModel();

            PopupModel = new ItemTypePopupModel();
            CurrentModel.IsNew = true;
            PopupModel.ItemType.IsNew = true;
            AddEditForm = new frmAddEditItemType();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Validates on the UI thread, resolves duplicates by name, and then does the local writes,
        /// category links, sync and list refresh in a background task. UI work inside that task
        /// goes through the Dispatcher.
        /// </summary>
        private void ExecuteSaveCommand(Object obj)
        {
            // These are captured before the task starts, so later checkbox changes do not affect
            // this save.
            var selectedCategoryIds = SelectedCategories
                                        .Where(x => x.IsSelected)
                                        .ToList();

            var selctedCategory = SelectedCategories
                                        .Where(x => x.IsSelected)
                                        .FirstOrDefault();

            // If the popup name is blank but CurrentModel has one, the popup adopts CurrentModel
            // so the edit still has a name.
            if (string.IsNullOrWhiteSpace(PopupModel.ItemType.Name) && !string.IsNullOrEmpty(CurrentModel.Name))
            {
                PopupModel.ItemType = CurrentModel;
            }

            // Only null or empty fails here; a name made only of spaces passes this check.
            if (string.IsNullOrEmpty(PopupModel.ItemType.Name))
            {
                frmMessageBox Message = new frmMessageBox()
                {
                    Message = "Please Enter Item Type Name",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };

                Message.ShowDialog();
                return;
            }

            // A CategoryTypeId of zero or less means no type was chosen.
            if (PopupModel.ItemType.CategoryTypeId <= 0)
            {
                frmMessageBox Message = new frmMessageBox()
                {
                    Message = "Please Select Category Type",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };

                Message.ShowDialog();
                return;
            }

            // 1. Check for duplicate before insert
            var existing = db.GetExistingItemType(PopupModel.ItemType.Name);

            // If editing (ItemTypeID > 0), always use the passed name and ID
            if (existing != null && existing.Id > 0 && CurrentModel.ItemTypeID > 0 && existing.Id == PopupModel.ItemType.Id)
            {
                // Update mode: set the model to update the expected row
                PopupModel.ItemType.ItemTypeID = existing.ItemTypeID;
                // While editing (CurrentModel.ItemTypeID > 0), the edited row found by name lends
                // its ItemTypeID, Id, SyncId, CreatedBy and IsNew, so InsertUpdate updates that row
                // instead of adding a new one. Another row of that name is a duplicate below.
                PopupModel.ItemType.Id = existing.Id;
                PopupModel.ItemType.SyncId = existing.SyncId;
                PopupModel.ItemType.CreatedBy = existing.CreatedBy;
                PopupModel.ItemType.IsNew = existing.IsNew;
            }
            else if (existing != null && existing.Id > 0 && existing.ItemTypeID > 0)
            {
                // Prevent new duplicate smart
                frmMessageBox duplicateBox = new frmMessageBox()
                {
                    Message = $"Item type ‘{PopupModel.ItemType.Name}’ already exists. Please select it from the dropdown.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                // Reached only when not editing and the found row already has an ItemTypeID; a
                // match whose ItemTypeID is 0 falls through and is saved.
                duplicateBox.ShowDialog();
                return;
            }


            // The progress window is shown on the UI thread and closed from inside the task
            // through the Dispatcher.
            frmSyncProgress progressBar = new frmSyncProgress();

            progressBar.Show();

            // Everything below runs on a worker thread and reads PopupModel, CurrentModel and
            // OriginalList directly.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // A result of 0 goes to the else branch at the end: an error message, and the form
                // closes without a sync.
                int result = db.InsertUpdate(PopupModel.ItemType);

                if (result > 0)
                {
                    // A SyncId that is empty or "0" takes the local Id. A zero ItemTypeID takes
                    // the current maximum plus one (41 gives 42), and the record is written again
                    // so both values are stored.
                    if (string.IsNullOrEmpty(PopupModel.ItemType.SyncId) || PopupModel.ItemType.SyncId == "0")
                    {
                        PopupModel.ItemType.SyncId = PopupModel.ItemType.Id.ToString();
                        PopupModel.ItemType.ItemTypeID = PopupModel.ItemType.ItemTypeID == 0 ? GetItemTypeIDMax() + 1 : PopupModel.ItemType.ItemTypeID;

                        db.InsertUpdate(PopupModel.ItemType);
                    }

                    // Stays empty unless a cached row is found, so every link then gets
                    // ItemtypeCategoryId 0.
                    List<ItemTypeCategoryModel> existingCategories = new List<ItemTypeCategoryModel>();

                    // With a positive ItemTypeID, all existing links for that ID are deleted
                    // first, so only the currently selected categories remain linked after the
                    // loop.
                    if (PopupModel.ItemType.ItemTypeID > 0)
                    {
                        new ItemTypeCategory().DeleteAll(PopupModel.ItemType.ItemTypeID);

                        var it = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == PopupModel.ItemType.ItemTypeID);

                        if (it != null)
                            existingCategories = it.Categories;
                    }

                    foreach (MultipleChoiceItem item in selectedCategoryIds)
                    {
                        // The link uses ItemTypeID, or the local Id when ItemTypeID is 0. A
                        // previous link with the same category and CurrentModel's ItemTypeID keeps
                        // its ItemtypeCategoryId; otherwise the ID is 0.
                        ItemTypeCategoryModel model = new ItemTypeCategoryModel()
                        {
                            CategoryId = item.ID,
                            ItemtypeId = PopupModel.ItemType.ItemTypeID == 0 ? PopupModel.ItemType.Id : PopupModel.ItemType.ItemTypeID,
                            ItemtypeCategoryId = existingCategories
                                                    .FirstOrDefault(x => x.CategoryId == item.ID && x.ItemtypeId == CurrentModel.ItemTypeID)?.ItemtypeCategoryId ?? 0,
                            LocalItemTypeId = PopupModel.ItemType.Id
                        };

                        new ItemTypeCategory().InsertUpdate(model);
                    }

                    // The request is built after the local writes, so its SyncId is the local Id
                    // those writes produced.
                    ApiManager.Requests.ItemTypeRequestModel itm = PopupModel.ItemType.CopyTo<ApiManager.Requests.ItemTypeRequestModel>();
                    itm.SyncId = PopupModel.ItemType.Id;
                    itm.CategoryId = selectedCategoryIds.Select(x => x.ID).ToList();

                    // The result is the local result plus the Sync result, and 2 or more means
                    // success. For example, 1 + 1 = 2 gives the synced message, while 1 + 0 gives
                    // the offline one.
                    result = result + db.Sync(new List<ApiManager.Requests.ItemTypeRequestModel>() { itm });

                    // Invoke blocks the worker until the modal message box is dismissed and the
                    // form is closed.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        if (result >= 2)
                        {
                            frmMessageBox Message = new frmMessageBox()
                            {
                                Message = "Item Type Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };

                            Message.ShowDialog();

                            AddEditForm.Close();
                        }
                        else
                        {
                            frmMessageBox Message = new frmMessageBox()
                            {
                                Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            };

                            Message.ShowDialog();
                            AddEditForm.Close();
                        }
                    });

                    // ✅ Update collections safely
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Both branches reload the saved row by local Id, then update the matching
                        // row by ItemTypeID or add it, in ItemsCollection and OriginalList.
                        if (PopupModel.ItemType.ItemTypeID == 0)
                        {
                            var it = new ItemType()
                                .Get(new ItemTypeModel { Id = PopupModel.ItemType.Id })
                                .FirstOrDefault();

                            var newDataModel = new ItemTypeDataModel
                            {
                                ItemType = it,
                                CategoryType = CategoryTypeList
                                .FirstOrDefault(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId),
                                Categories = new ItemTypeCategory().Get(
                                    new ItemTypeCategoryModel
                                    {
                                        ItemtypeId = it.ItemTypeID
                                    })
                            };

                            // Only add if not already in the collection
                            var exists = ItemsCollection.FirstOrDefault(x => x.ItemType.ItemTypeID == it.ItemTypeID);
                            // Both lists share newDataModel when both are added, and matching
                            // entries are updated field by field, so the same ID is never appended
                            // twice.
                            if (exists != null)
                            {
                                exists.CategoryType = newDataModel.CategoryType;
                                exists.Categories = newDataModel.Categories;
                                exists.ItemType = newDataModel.ItemType;
                            }
                            else
                            {
                                ItemsCollection.Add(newDataModel);
                            }

                            // Add to OriginalList if not already present
                            var origExists = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == it.ItemTypeID);
                            // OriginalList is the list that matters, because ApplyPagination
                            // rebuilds ItemsCollection from it.
                            if (origExists == null)
                            {
                                OriginalList.Add(newDataModel);
                            }
                            else
                            {
                                // Update fields just in case
                                origExists.ItemType = newDataModel.ItemType;
                                origExists.CategoryType = newDataModel.CategoryType;
                                origExists.Categories = newDataModel.Categories;
                            }
                        }
                        else if (PopupModel.ItemType.Id > 0)
                        {
                            var it = new ItemType()
                                .Get(new ItemTypeModel { Id = PopupModel.ItemType.Id })
                                .FirstOrDefault();

                            var newData = new ItemTypeDataModel
                            {
                                ItemType = it,
                                CategoryType = CategoryTypeList
                                .FirstOrDefault(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId),
                                Categories = new ItemTypeCategory().Get(
                                    new ItemTypeCategoryModel
                                    {
                                        ItemtypeId = it.ItemTypeID
                                    })
                            };

                            // Update in ItemsCollection
                            var existingInItems = ItemsCollection.FirstOrDefault(x => x.ItemType.ItemTypeID == it.ItemTypeID);
                            if (existingInItems != null)
                            {
                                existingInItems.CategoryType = newData.CategoryType;
                                existingInItems.Categories = newData.Categories;
                                existingInItems.ItemType = newData.ItemType;
                            }
                            else
                            {
                                ItemsCollection.Add(newData);
                            }

                            // Update in OriginalList
                            var existingInOriginal = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == it.ItemTypeID);
                            if (existingInOriginal != null)
                            {
                                existingInOriginal.CategoryType = newData.CategoryType;
                                existingInOriginal.Categories = newData.Categories;
                                existingInOriginal.ItemType = newData.ItemType;
                            }
                            else
                            {
                                OriginalList.Add(newData);
                            }
                        }

                        // Runs last so the refreshed OriginalList decides what the visible page
                        // shows.
                        ApplyPagination(); // Refilter after update
                    });

                    // PopupModel.ItemType is reset before OnCompleted fires, so subscribers
                    // receive this new empty model as the sender, not the saved one.
                    PopupModel.ItemType = new ItemTypeModel();

                    // This event is raised on the worker thread, not the UI thread.
                    OnCompleted?.Invoke(PopupModel.ItemType, null);
                }
                else
                {
                    // Failure feedback runs on the UI thread; the form closes after the modal
                    // message is dismissed.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        frmMessageBox Message = new frmMessageBox()
                        {
                            Message = "Item Type Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        };

                        Message.ShowDialog();
                        AddEditForm.Close();
                    });
                }
            });
        }

        /// <summary>
        /// Used only when a new record needs an ItemTypeID; the caller adds 1 to the maximum it
        /// returns.
        /// </summary>
        private int GetItemTypeIDMax()
        {
            return db.GetMaxItemTypeID();
        }

        /// <summary>
        /// Returns the first item type whose Name and CategoryTypeId equal the arguments, or null
        /// when none does. The Name of the returned model is the argument passed in, not a value
        /// read from the row.
        /// </summary>
        public ItemTypeModel GetExistingItemType(string itemTypeName, int categoryTypeId)
        {
            // The connection, command and reader are each disposed by their using block, even when
            // the method returns from inside.
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(@" 

            SELECT it.ItemTypeID, it.Id, it.SyncId, it.CategoryTypeId 

            FROM ItemType it 

            WHERE it.Name = @Name 

              AND it.CategoryTypeId = @CategoryTypeId 

            LIMIT 1", conn))
                {
                    // Both values are bound as parameters, so the name text is never put into the
                    // SQL itself.
                    cmd.Parameters.AddWithValue("@Name", itemTypeName);

                    cmd.Parameters.AddWithValue("@CategoryTypeId", categoryTypeId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // LIMIT 1 means at most one row, so a single Read decides between a match
                        // and null.
                        if (reader.Read())
                        {
                            return new ItemTypeModel()
                            {
                                ItemTypeID = reader.GetInt32(0),

                                Id = reader.GetInt32(1),

                                SyncId = reader.IsDBNull(2) ? null : reader.GetString(2),

                                CategoryTypeId = reader.GetInt32(3),

                                Name = itemTypeName
                            };
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only raises OnBackPressed with no sender; any navigation is left to the subscriber.
        /// </summary>
        private void ExecuteBackCommand(Object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
    }
}
