/*
 * Backs a WPF screen that lists the manufacturers linked to one chosen item type, filters them by
 * keyword and shows them a page at a time, and drives a modal form for adding or editing a
 * manufacturer with several item types. Choosing SelectedItemTypeForView reloads OriginalList from
 * SQLite. ApplyPagination then filters that cache and refills ItemsCollection, and the page, page
 * size and keyword setters all route back through it. The add and edit commands load CurrentModel
 * and SelectedItemTypes and open the form bound to this same object. The form's SaveCommand checks
 * for duplicates, writes the manufacturer and its item type links locally on a background task,
 * tries an online sync and merges the result back into OriginalList on the UI thread, while
 * RemoveItemType deletes a single link the same way.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;


namespace LiftingGear_Windows.ViewModels
{
    public class ItemTypeManufacturerViewModel : BaseViewModel
    {
        ObservableCollection<ItemTypeManufacturerDataModel> _itemsCollection;
        ItemTypeManufacturerDataModel _currentModel;
        CategoryTypeModel _selectedCategoryType;
        ItemTypeModel _selectedItemType;
        ItemTypeModel _selectedItemTypeForView;
        ObservableCollection<ItemTypeModel> _selectedItemTypes;
        List<ItemTypeModel> _itemTypes;
        string _keyword;
        /// <summary>
        /// Replaced by a fresh form on every add or edit; the save closes whichever instance is
        /// current, so this field points at the open dialog while SaveCommand runs.
        /// </summary>
        Views.frmAddEditManufacturer AddEditForm = new Views.frmAddEditManufacturer();

        public CategoryTypeModel SelectedCategoryType
        {
            get { return _selectedCategoryType; }
            set
            {
                SetProperty(ref _selectedCategoryType, value, "SelectedCategoryType");
                // Reloads ItemTypes with only that category's types, sorted by name, so the picker
                // offers types from one category.
                if (value != null)
                {
                    var lst = new DAL.ItemType().Get(new DORVERIX.Entities.ItemTypeModel { CategoryTypeId = value.CategoryTypeId });
                    ItemTypes = lst.OrderBy(x => x.Name).ToList();
                }
            }
        }
        public List<CategoryTypeModel> CategoryTypes { get; set; }
        public ItemTypeModel SelectedItemType
        {
            get { return _selectedItemType; }
            set
            {
                SetProperty(ref _selectedItemType, value, "SelectedItemType");
                // Acts as an add-picker: each non-null choice is appended to SelectedItemTypes
                // unless an entry with the same Id is already there, so picking a type twice
                // leaves one entry; setting null only clears the selection.
                if (_selectedItemType != null)
                {
                    if (SelectedItemTypes.Count(x => x.Id == _selectedItemType.Id) == 0)
                        SelectedItemTypes.Add(_selectedItemType);
                }
            }
        }
        public ItemTypeModel SelectedItemTypeForView
        {
            get { return _selectedItemTypeForView; }
            set
            {
                SetProperty(ref _selectedItemTypeForView, value, "SelectedItemTypeForView");
                // Every change, including to null, reloads the manufacturer list from the database
                // for the new type.
                LoadData();
            }
        }
        public ObservableCollection<ItemTypeModel> SelectedItemTypes
        {
            get { return _selectedItemTypes; }
            set { SetProperty(ref _selectedItemTypes, value, "SelectedItemTypes"); }
        }
        public List<ItemTypeModel> ItemTypes
        {
            get { return _itemTypes; }
            set { SetProperty(ref _itemTypes, value, "ItemTypes"); }
        }
        public List<ItemTypeModel> AllItemTypes { get; set; }
        /// <summary>
        /// Unfiltered cache of every manufacturer row for the viewed item type; ApplyPagination
        /// filters and slices it, and save and remove patch it in place instead of reloading.
        /// </summary>
        public List<ItemTypeManufacturerDataModel> OriginalList { get; set; }
        /// <summary>
        /// Holds the links of the last manufacturer LoadData processed; the save path takes its
        /// first entry for the saved manufacturer as the link of a newly added row.
        /// </summary>
        public List<ItemTypeManufacturerModel> ItemsList { get; set; }
        public ObservableCollection<ItemTypeManufacturerDataModel> ItemsCollection {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value, "ItemsCollection"); }
        }
        public ItemTypeManufacturerDataModel CurrentModel {
            get { return _currentModel; }
            set { SetProperty(ref _currentModel, value, "CurrentModel"); }
        }

        /// <summary>
        /// One shared instance used for the max-id lookup and the second save of a never-synced
        /// manufacturer; other calls create their own DAL.Manufacturer.
        /// </summary>
        DAL.Manufacturer ManuDb;

        #region Events
        public event EventHandler OnBackPressed;
        public event EventHandler OnCompleted;
        #endregion

        /// <summary>
        /// Loads categories and all item types once. When an item type is passed in, the category
        /// list is narrowed to that type's category, which is selected so ItemTypes holds only its
        /// types, the type is preselected into SelectedItemTypes and isPopup is set.
        /// SelectedItemTypeForView is still null at the end, so the closing LoadData only empties
        /// the lists.
        /// </summary>
        public ItemTypeManufacturerViewModel(ItemTypeModel _itemType = null)
        {
            ItemsList = new List<ItemTypeManufacturerModel>();
            ItemsCollection = new ObservableCollection<ItemTypeManufacturerDataModel>();
            CurrentModel = new ItemTypeManufacturerDataModel();
            SelectedItemTypes = new ObservableCollection<ItemTypeModel>();
            CategoryTypes = new List<CategoryTypeModel>();
            OriginalList = new List<ItemTypeManufacturerDataModel>();
            isPopup = false;
            ManuDb = new DAL.Manufacturer();

            AddCommand = new Classes.RelayCommand(ExecuteAddCommand);
            EditCommand = new Classes.RelayCommand(ExecuteEditCommand);
            SaveCommand = new Classes.RelayCommand(ExecuteSaveCommand);
            BackCommand = new Classes.RelayCommand(ExecuteBackCommand);

            // Initialize pagination commands
            FirstPageCommand = new Classes.RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new Classes.RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new Classes.RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new Classes.RelayCommand(ExecuteLastPageCommand);

            CategoryTypes = new DAL.CategoryType().Get(null);
            AllItemTypes = new List<ItemTypeModel>();
            AllItemTypes = new DAL.ItemType().Get(null).OrderBy(x => x.Name).ToList();
            // ItemTypes starts as a copy of all types, sorted by name, so the picker works before
            // any category is chosen; the category setter later replaces it.
            ItemTypes = LiftingGear_Windows.Classes.CommonMethods.CopyToList<ItemTypeModel>(AllItemTypes);

            if (_itemType != null)
            {
                CategoryTypes = CategoryTypes.Where(x => x.CategoryTypeId == _itemType.CategoryTypeId).ToList();
                SelectedCategoryType = CategoryTypes.FirstOrDefault();
                SelectedItemType = _itemType;
                isPopup = true;
            }
            LoadData();
        }

        #region Pagination Commands
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        #endregion

        #region Pagination Methods
        /// <summary>
        /// Each navigation command moves CurrentPage only within 1 to TotalPages and lets the
        /// CurrentPage setter re-page; with TotalPages at 0 the next and last commands do nothing.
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
        /// Filters OriginalList by Keyword, recomputes the page counters and copies one page into
        /// ItemsCollection. The keyword match ignores case and hits on manufacturer name, address
        /// or any linked item type name, with null fields and null item types treated as empty
        /// text. With a null or empty cache it zeroes the counters and flags and returns without
        /// touching the collection, which LoadData has already cleared.
        /// </summary>
        private void ApplyPagination()
        {
            if (OriginalList == null || !OriginalList.Any())
            {
                TotalItems = 0;
                TotalPages = 0;
                HasPreviousPage = false;
                HasNextPage = false;
                return;
            }

            // Apply filter
            var filteredList = string.IsNullOrEmpty(Keyword)
                ? OriginalList
                : OriginalList.Where(x =>
                    (x.Manufacturer?.ManufactureName ?? string.Empty).ToLower().Contains(Keyword.ToLower()) ||
                    (x.Manufacturer?.Address ?? string.Empty).ToLower().Contains(Keyword.ToLower()) ||
                    (x.ItemTypes?.Any(it => (it?.Name ?? string.Empty).ToLower().Contains(Keyword.ToLower())) ?? false))
                .ToList();

            // Update pagination properties
            TotalItems = filteredList.Count;
            // Rounds up so a partial page counts: 250 rows at PageSize 100 give 2.5, so 3 pages,
            // and 0 rows give 0 pages. The clamp below assigns through the CurrentPage setter,
            // which re-enters this method for the corrected page; for example, on page 5 when a
            // keyword leaves 120 rows, TotalPages becomes 2 and the page drops to 2.
            TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

            // Ensure current page is valid
            if (CurrentPage > TotalPages && TotalPages > 0) CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0) CurrentPage = 1;

            // Update navigation flags
            HasPreviousPage = CurrentPage > 1;
            HasNextPage = CurrentPage < TotalPages;

            // Apply pagination
            int startIndex = (CurrentPage - 1) * PageSize;
            // Page 3 of 250 rows starts at index 200 and takes the remaining 50; a start past the
            // end, as when nothing matches while on a later page, yields an empty page.
            var paginatedList = filteredList.Skip(startIndex).Take(PageSize).ToList();

                // ItemsCollection is cleared and refilled rather than replaced, so the bound view
                // keeps the same collection instance.
                ItemsCollection.Clear();
                foreach (var item in paginatedList)
                {
                    ItemsCollection.Add(item);
                }
        }
        #endregion

        /// <summary>
        /// Rebuilds OriginalList for SelectedItemTypeForView: it selects the manufacturers with a
        /// link to that type, then fetches all links of each one, across every item type, and looks
        /// each linked type up so the row shows the full set. With no type chosen it only clears
        /// the cache and the view.
        /// </summary>
        void LoadData()
        {
            ItemsCollection.Clear();
            OriginalList.Clear();
            if (SelectedItemTypeForView == null)
            {
                ApplyPagination();
                return;
            }

            string manufacturerQuery = $"SELECT * FROM manufacturer WHERE manufactureid IN (SELECT manufacturerid FROM Item_Type_Manufacturer WHERE itemtypeid = {SelectedItemTypeForView.ItemTypeID})";
            var manufacturers = SQLite.GetAll<ManufacturerModel>("Manufacturer", manufacturerQuery);

            foreach (var manufacturer in manufacturers)
            {
                var model = new ItemTypeManufacturerDataModel { Manufacturer = manufacturer };
                model.ItemTypes = new List<ItemTypeModel>();

                // Overwritten per manufacturer, so after the loop ItemsList holds the last
                // manufacturer's links.
                ItemsList = new DAL.ItemTypeManufacturer().Get(new ItemTypeManufacturerModel { ManufacturerId = manufacturer.ManufactureId });

                foreach (var mdl in ItemsList)
                {
                    // Each pass overwrites ItemTypeManufacturer, leaving the row with its last
                    // link; a link whose type lookup finds nothing adds a null entry to ItemTypes.
                    model.ItemTypeManufacturer = mdl;
                    model.ItemTypes.Add(new DAL.ItemType().Get(new ItemTypeModel { ItemTypeID = mdl.ItemTypeId }).FirstOrDefault());
                }
                OriginalList.Add(model);
            }
            ApplyPagination();
        }

        /// <summary>
        /// Unlinks the item type whose ItemTypeID is id from the manufacturer in CurrentModel. The
        /// entry leaves SelectedItemTypes at once on the UI thread, and an id not found there does
        /// nothing. The database delete runs on a background task, and only when it reports rows
        /// deleted does the cached row lose that type and the view get re-paged.
        /// </summary>
        public void RemoveItemType(int id)
        {
            // Captured before the task starts, so the background delete uses this manufacturer
            // even if CurrentModel is replaced meanwhile.
            int manid = CurrentModel.Manufacturer.ManufactureId;
            var item = SelectedItemTypes.FirstOrDefault(x => x.ItemTypeID == id);
            if (item == null) return;
            SelectedItemTypes.Remove(item);
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                int result = new DAL.ItemTypeManufacturer().Delete(id, manid);
                if (result > 0)
                {
                    // The cache update and ApplyPagination, which changes ItemsCollection that the
                    // view binds to, are marshalled back to the UI thread; Invoke blocks the task
                    // until they finish.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var model = OriginalList.FirstOrDefault(x => x.Manufacturer.ManufactureId == manid);
                        if (model != null)
                        {
                            var it = model.ItemTypes.FirstOrDefault(x => x.ItemTypeID == id);
                            if (it != null)
                            {
                                model.ItemTypes.Remove(it);
                            }
                            // The cached row is swapped for a new instance holding the same
                            // manufacturer, the trimmed type list and the same link.
                            int idx = OriginalList.IndexOf(model);
                            OriginalList[idx] = new ItemTypeManufacturerDataModel
                            {
                                Manufacturer = model.Manufacturer,
                                ItemTypes = model.ItemTypes,
                                ItemTypeManufacturer = model.ItemTypeManufacturer
                            };
                        }
                           ApplyPagination();
                    });
                }
            });
        }

        /// <summary>
        /// obj is the row's ItemTypeManufacturerDataModel. CurrentModel becomes that same instance,
        /// not a copy, so edits made in the form change the cached row directly. IsNew false makes
        /// the duplicate check exclude this manufacturer's own id. SelectedItemTypes is refilled
        /// with the row's current types before the modal form opens on this view model.
        /// </summary>
        void ExecuteEditCommand(object obj)
        {
            SelectedItemTypes.Clear();
            CurrentModel = ((ItemTypeManufacturerDataModel)obj);
            CurrentModel.Manufacturer.IsNew = false;
            foreach (var model in CurrentModel.ItemTypes)
            {
                SelectedItemTypes.Add(model);
            }
            AddEditForm = new frmAddEditManufacturer();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Needs a viewed item type with Id above 0; otherwise only a notice is shown. It selects
        /// that type's category, which reloads ItemTypes, clears SelectedItemTypes and then seeds
        /// it with the viewed type through the SelectedItemType setter, so a new manufacturer
        /// starts linked to that type.
        /// </summary>
        void ExecuteAddCommand(object obj)
        {
            if (SelectedItemTypeForView != null && SelectedItemTypeForView.Id > 0)
            {
                SelectedCategoryType = CategoryTypes.Where(x => x.CategoryTypeId == SelectedItemTypeForView.CategoryTypeId).FirstOrDefault();
                SelectedItemTypes.Clear();
                SelectedItemType = SelectedItemTypeForView;
                CurrentModel = new ItemTypeManufacturerDataModel();
                // IsNew true makes the duplicate check exclude nothing and makes the save look for
                // an existing manufacturer with the same name to reuse.
                CurrentModel.Manufacturer.IsNew = true;
               
                AddEditForm = new frmAddEditManufacturer();
                AddEditForm.DataContext = this;
                AddEditForm.ShowDialog();
            }
            else
            {
                var MsgBox = new frmMessageBox();
                MsgBox.Message = "Please Select Item Type";
                MsgBox.SubmitText="Ok, Got It";
                MsgBox.ShowDialog();
            }
        }
        /// <summary>
        /// Returns true when a manufacturer with the same name, compared case-insensitively after
        /// trimming the input, is already linked to itemTypeId; an input of " Acme " matches a
        /// stored "ACME". When editing, excludeManufacturerId leaves the manufacturer's own row
        /// out, so saving it unchanged is not counted as a duplicate. The connection and command
        /// are disposed on return.
        /// </summary>
        public bool CheckIfExists(String manufactureName, int itemTypeId, int? excludeManufacturerId = null)
        {
            string query = @" 
        SELECT COUNT(1)  
        FROM Manufacturer 
        WHERE LOWER(ManufactureName) = @ManufactureName  
        AND EXISTS ( 
            SELECT 1  
            FROM Item_Type_Manufacturer  
            WHERE Item_Type_Manufacturer.ItemTypeId = @ItemTypeId  
            AND Item_Type_Manufacturer.ManufacturerId = Manufacturer.ManufactureId 
        )";

            // The exclusion clause is appended only when an id is given, and its parameter is
            // bound under the same condition, so the two stay in step.
            if (excludeManufacturerId.HasValue)
            {
                query += " AND Manufacturer.ManufactureId != @ExcludeId";
            }

            using (var conn = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ManufactureName", manufactureName.Trim().ToLower());
                    cmd.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    if (excludeManufacturerId.HasValue)
                        cmd.Parameters.AddWithValue("@ExcludeId", excludeManufacturerId.Value);

                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Validates the input, then rejects a name already used for any selected type. It saves on
        /// a background task while a progress window shows: it writes the manufacturer, gives a
        /// never-synced one its sync and manufacturer ids and writes it again, inserts links for
        /// types the row did not already have and calls Sync. It finally reports and merges the
        /// result into OriginalList on the UI thread before raising OnCompleted with true or false
        /// as sender.
        /// </summary>
        void ExecuteSaveCommand(object obj)
        {
            if (SelectedItemTypes.Count <= 0)
            {
                MessageBox.Show("Please Select At least One Item Type");
            }
            else if (string.IsNullOrEmpty(CurrentModel.Manufacturer.ManufactureName))
            {
                MessageBox.Show("Please Enter Manufacturer Name");
            }
            else
            {
                // Stops at the first selected type where the name is taken, after the user
                // dismisses the notice; nothing has been written yet.
                foreach (var itemType in SelectedItemTypes)
                {
                    int? excludeManufacturerId = CurrentModel.Manufacturer.IsNew ? (int?)null : CurrentModel.Manufacturer.ManufactureId;
                    bool existsForThisItemType = CheckIfExists(CurrentModel.Manufacturer.ManufactureName, itemType.ItemTypeID, excludeManufacturerId);
                    if (existsForThisItemType)
                    {
                        frmMessageBox messageBox = new frmMessageBox
                        {
                            Message = "Manufacturer is already exist against this item type",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        };

                        messageBox.ShowDialog();

                        return;
                    }
                }

                // A new entry whose name GetExistingManufacturer finds takes over that record's
                // identity and sync fields, so the save updates it and adds links instead of
                // creating a second manufacturer.
                if (CurrentModel.Manufacturer.IsNew)
                {
                    var existingManufacturer = new DAL.Manufacturer().GetExistingManufacturer(CurrentModel.Manufacturer.ManufactureName);
                    if (existingManufacturer != null)
                    {
                        CurrentModel.Manufacturer.ManufactureId = existingManufacturer.ManufactureId;
                        CurrentModel.Manufacturer.Id = existingManufacturer.Id;
                        // ItemtypeId is taken from SelectedItemType, the last picked type, not
                        // from every type in SelectedItemTypes.
                        CurrentModel.Manufacturer.ItemtypeId = SelectedItemType.ItemTypeID;
                        CurrentModel.Manufacturer.Address = existingManufacturer.Address;
                        CurrentModel.Manufacturer.SyncId = existingManufacturer.SyncId;
                        CurrentModel.Manufacturer.IsUpdated = existingManufacturer.IsUpdated;
                        CurrentModel.Manufacturer.IsDeleted = existingManufacturer.IsDeleted;
                        CurrentModel.Manufacturer.IsNew = existingManufacturer.IsNew;
                    }
                }
                var progressBar = new frmSyncProgress();
                progressBar.Show();
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    int result = new DAL.Manufacturer().InsertUpdate((CurrentModel.Manufacturer));
                    if (result > 0)
                    {
                        // An empty or "0" SyncId marks a record never synced. SyncId then takes
                        // the local Id, ManufactureId becomes one past the current maximum (42
                        // when the maximum is 41), and the record is saved again with IsNew true.
                        if (string.IsNullOrEmpty(CurrentModel.Manufacturer.SyncId) || CurrentModel.Manufacturer.SyncId == "0")
                        {
                            CurrentModel.Manufacturer.SyncId = CurrentModel.Manufacturer.Id.ToString();
                            CurrentModel.Manufacturer.ManufactureId = GetManufactureIDMax() + 1;
                            CurrentModel.Manufacturer.IsNew = true;
                            ManuDb.InsertUpdate((CurrentModel.Manufacturer));
                        }
                        // The request carries the local Id as SyncId and every selected type in
                        // ItemTypeIdList, but its ItemTypeManufacturer list gets only the links
                        // inserted in this save.
                        var model = LiftingGear_Windows.Classes.CommonMethods.CopyTo<ApiManager.Requests.ManufacturerRequestModel>(CurrentModel.Manufacturer);
                        model.SyncId = CurrentModel.Manufacturer.Id;
                        model.ItemTypeIdList = SelectedItemTypes.Select(x => x.ItemTypeID).ToList();
                        model.ItemTypeManufacturer = new List<ApiManager.Requests.ItemTypeManufacturerRequest>();
                        foreach (var itemType in SelectedItemTypes)
                        {
                            // Types the row already had are skipped, so an edit adds only new
                            // links and never re-inserts existing ones; when ItemTypes is null
                            // nothing is skipped.
                            if (CurrentModel.ItemTypes?.Any(x => x.ItemTypeID == itemType.ItemTypeID) == true)
                            {
                                continue;
                            }

                            var itemTypeManufacturer = new DORVERIX.Entities.ItemTypeManufacturerModel
                            {
                                ItemTypeId = itemType.ItemTypeID,
                                LocalManId = CurrentModel.Manufacturer.Id,
                                LocalItemTypeId = itemType.Id,
                                ManufacturerId = CurrentModel.Manufacturer.ManufactureId,
                                SyncId = model.SyncId.ToString()
                            };

                            // A link that fails to insert is left out of the request but does not
                            // stop the save.
                            var insertResult = new DAL.ItemTypeManufacturer().InsertUpdate(itemTypeManufacturer);
                            if (insertResult > 0)
                            {
                                model.ItemTypeManufacturer.Add(new ApiManager.Requests.ItemTypeManufacturerRequest
                                {
                                    ItemTypeManufactureId = itemTypeManufacturer.ItemTypeManufactureId,
                                    ManufactureId = CurrentModel.Manufacturer.ManufactureId,
                                    ItemTypeId = itemType.ItemTypeID,
                                    ItemTypeName = itemType.Name,
                                    ManufactureName = CurrentModel.Manufacturer.ManufactureName
                                });
                            }
                        }
                        // The total picks the message: a save count of 1 plus a Sync count of 1
                        // gives 2 and the success text, while a save of 1 with a Sync of 0 stays
                        // at 1 and gives the offline text.
                        result = result + new DAL.Manufacturer().Sync(new List<ApiManager.Requests.ManufacturerRequestModel> { model });
                        // The saved manufacturer and a list copy of the selected types are taken
                        // for the UI-thread update; CurrentModel is replaced with an empty model
                        // after that update returns.
                        var savedManufacturer = CurrentModel.Manufacturer;
                        var savedItemTypes = SelectedItemTypes.ToList();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            string msg = result >= 2
                            ? "Item Types Manufacturer Saved and Synced Successfully"
                            : "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                            var msgBox = new Views.frmMessageBox();
                            msgBox.Message = msg;
                            msgBox.BoxTitle = "Inspection Management System";
                            msgBox.SubmitText = "Ok";
                            msgBox.CancelText = "Cancel";
                            msgBox.ShowDialog();
                            AddEditForm.Close();
                            // A row with the same ManufactureId is updated in place, so editing or
                            // reusing an existing manufacturer adds no second row; otherwise the
                            // row is appended. Its link is ItemsList's first entry for this
                            // manufacturer, or an empty model when there is none.
                            var newModel = new ItemTypeManufacturerDataModel { Manufacturer = savedManufacturer, ItemTypes = savedItemTypes, ItemTypeManufacturer = ItemsList?.FirstOrDefault(x => x.ManufacturerId == savedManufacturer.ManufactureId) ?? new DORVERIX.Entities.ItemTypeManufacturerModel() };
                            var existingItem = OriginalList.FirstOrDefault(x => x.Manufacturer.ManufactureId == savedManufacturer.ManufactureId);
                            if (existingItem != null)
                            {
                                existingItem.ItemTypes = newModel.ItemTypes;
                                existingItem.Manufacturer = newModel.Manufacturer;
                            }
                            else
                            {
                                OriginalList.Add(newModel);
                            }

                            ApplyPagination(); // Refresh pagination after adding new item
                        });

                        // Runs after the blocking Invoke, so the form has already closed; the next
                        // add or edit starts from a blank model.
                        CurrentModel = new ItemTypeManufacturerDataModel();
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        // A save count of 0 or less skips the links and the sync entirely; the
                        // user is told, and the form closes.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            var msgBox = new Views.frmMessageBox();
                            msgBox.Message = "Manufacturer Not Saved Properly. Try Again Later";
                            msgBox.BoxTitle = "Inspection Management System";
                            msgBox.SubmitText = "Ok";
                            msgBox.CancelText = "Cancel";
                            msgBox.ShowDialog();
                            AddEditForm.Close();
                        });
                        OnCompleted?.Invoke(false, null);
                    }
                });
            }
        }
        /// <summary>
        /// Reads the highest manufacturer id from the database; the save uses one more than it for
        /// a never-synced record.
        /// </summary>
        int GetManufactureIDMax()
        {
            return ManuDb.GetMaxManufacturerID();
        }

        /// <summary>
        /// Raises OnBackPressed with null sender and arguments, only when a handler is attached.
        /// </summary>
        void ExecuteBackCommand(object obj)
        {
            if (OnBackPressed != null)
                OnBackPressed(null, null);
        }

        #region ICommand Members
        public ICommand AddCommand
        {
            get;
            private set;
        }
        public ICommand EditCommand
        {
            get;
            set;
        }
        public ICommand SaveCommand
        {
            get;
            set;
        }
        public ICommand BackCommand
        {
            get;
            set;
        }
        // Pagination Properties
        private int _currentPage = 1;
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Re-pages only when SetProperty reports a change, so assigning the current page
                // again does no work.
                if (SetProperty(ref _currentPage, value, "CurrentPage"))
                {
                    ApplyPagination();
                }
            }
        }

        private int _pageSize = 100;
        public int PageSize
        {
            get => _pageSize;
            set
            {
                // A new size returns to page 1 and re-pages; ApplyPagination can run twice, once
                // more through the CurrentPage setter when the page changes.
                if (SetProperty(ref _pageSize, value, "PageSize"))
                {
                    CurrentPage = 1;
                    ApplyPagination();
                }
            }
        }

        private int _totalPages = 0;
        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value, "TotalPages");
        }

        private int _totalItems = 0;
        public int TotalItems
        {
            get => _totalItems;
            set => SetProperty(ref _totalItems, value, "TotalItems");
        }

        private bool _hasNextPage = false;
        public bool HasNextPage
        {
            get => _hasNextPage;
            set => SetProperty(ref _hasNextPage, value, "HasNextPage");
        }

        private bool _hasPreviousPage = false;
        public bool HasPreviousPage
        {
            get => _hasPreviousPage;
            set => SetProperty(ref _hasPreviousPage, value, "HasPreviousPage");
        }

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty(ref _keyword, value, "Keyword");
                // Returns to page 1 for each new search text; the explicit ApplyPagination call
                // applies the filter even when already on page 1, where setting CurrentPage
                // changes nothing.
                CurrentPage = 1; // Reset to first page on search
                ApplyPagination();
            }
        }

        #endregion
        /// <summary>
        /// Set true only by the constructor, when it receives an item type.
        /// </summary>
        public bool isPopup { get; set; }
    }
}
