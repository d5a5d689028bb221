/*
 * Runs the item inspection list screen for the categories passed to the constructor. The
 * constructor builds the collections, subscribes to the detail view model's events, binds the
 * commands and loads lookup lists from SQLite before the first LoadData call. Setting Keyword
 * builds a category-specific WHERE clause and reloads the grid with one row per serial number, the
 * one with the highest Id. HasUnsavedGridData drives two unsaved-change prompts: one used by
 * search that suppresses repeats, and CanNavigateAway, which always prompts. The kit box commands
 * open and close a popup listing the items of one kit box.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
  public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
  {
    public int SelectedDisplayMode { get; set; } = 0;
    private DateFilterModel _dateFilter = new DateFilterModel();
    /// <summary>
    /// Extra date condition for searches; the Keyword setter adds it after an AND, and an empty
    /// string means no date restriction.
    /// </summary>
    private string _dateFilterWhereClause = string.Empty;

    /// <summary>
    /// Together with the next field, this records the last unsaved-changes prompt so
    /// EnsureNoUnsavedChanges can suppress a repeat; MinValue keeps the first check outside the 1.5
    /// second window.
    /// </summary>
    private DateTime _lastUnsavedWarningAt = DateTime.MinValue;
    private string _lastUnsavedWarningAction = string.Empty;

    public int CurrentCategory
    {
      get { return _currentCategory; }
      set { SetProperty(ref _currentCategory, value); }
    }

    /// <summary>
    /// Setting this property runs a search, so any assignment from a binding or from code reloads
    /// the grid.
    /// </summary>
    public string Keyword
    {
      get { return _keyword; }
      set
      {
        // The new text is stored before the unsaved-changes check, so Keyword keeps the typed
        // value even when the reload is refused and the grid is left as it was.
        SetProperty(ref _keyword, value);
        // When the user chooses to stay, or a "search" prompt was shown less than 1.5 seconds ago,
        // the setter returns without clearing or reloading anything.
        if (!EnsureNoUnsavedChanges("search", throttleMessage: true))
        {
          return;
        }

        ItemsCollection.Clear();
        // A date clause "X" becomes " AND X" so it can follow the category clause directly; an
        // empty clause adds nothing.
        string originalWhereClause = string.IsNullOrEmpty(_dateFilterWhereClause) ? string.Empty : $" AND {_dateFilterWhereClause}";

        // Every selected category id goes into the list; for ids 3 and 7 this gives "WHERE
        // CATEGORYID IN (3,7) ".
        string categoryWhereClause = "WHERE CATEGORYID IN (" + string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList()) + ") ";

        // Without a keyword only the subcategory filter can narrow the list, and a
        // SelectedSubCategory of 0 or less means all subcategories.
        if (string.IsNullOrEmpty(value))
        {
          if (SelectedSubCategory > 0)
            categoryWhereClause += "AND SUBCATEGORYID = " + SelectedSubCategory;
        }
        else
        {
          // Doubles single quotes so the text stays inside the SQL string literal; A'B becomes
          // A''B.
          value = value.Replace("'", "''");
          // More than four selected categories is handled as the combined list and filtered by
          // item type. Otherwise only the first selected category picks the searched columns, and
          // a first category that matches none of the branches adds no keyword condition at all.
          if (SelectedCategories.Count > 4) //for other item types
          {
            // ItemTypeID 0 means no item-type restriction; any other id adds an ITEMTYPE equality
            // before the keyword match.
            if (SelectedItemType.ItemTypeID == 0)
              categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR MANUFACTURENAME LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%')";
            else
              categoryWhereClause += "AND ITEMTYPE = " + SelectedItemType.ItemTypeID + " AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR MANUFACTURENAME LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.Slings) // Sling
          {
            // Only this slings branch also applies the subcategory while a keyword is set; 0 means
            // all subcategories.
            if (SelectedSubCategory == 0)
              categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR SAFELOAD LIKE '%" + value + "%'  OR StandardName LIKE '%" + value + "%'  OR ProofLoad LIKE '%" + value + "%'  OR Result LIKE '%" + value + "%'  OR Size LIKE '%" + value + "%' OR TESTCERTNUM LIKE '%" + value + "%')";
            else
              categoryWhereClause += "AND SUBCATEGORYID = " + SelectedSubCategory + " AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR SAFELOAD LIKE '%" + value + "%'  OR StandardName LIKE '%" + value + "%'  OR ProofLoad LIKE '%" + value + "%'  OR Result LIKE '%" + value + "%'  OR Size LIKE '%" + value + "%' OR TESTCERTNUM LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.Shackles) // Shackle
          {
            // Each branch ORs LIKE '%keyword%' over its category's columns, so a match in any one
            // column keeps the row.
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR DEMAGNETISATION LIKE '%" + value + "%'  OR SAFELOAD LIKE '%" + value + "%'  OR StandardName LIKE '%" + value + "%'  OR ProofLoad LIKE '%" + value + "%'  OR Size LIKE '%" + value + "%' OR RESULT LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.WireRopes) // WireRope
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR INSTALLATION LIKE '%" + value + "%' OR ACCEPTCRITERIA LIKE '%" + value + "%' OR RESULT LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.Swings) // Swings
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR DEMAGNETISATION LIKE '%" + value + "%' OR RESULT LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.CrossBar) // Crossbar
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR DEMAGNETISATION LIKE '%" + value + "%' OR RESULT LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.Magnets) // Magnets
          {
            // Magnets do not search CERTID; certificate numbers do not match in this category.
            categoryWhereClause += "AND (SERIALNO LIKE '%" + value + "%'  OR ITEMTYPENAME LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR MANUFACTURENAME LIKE '%" + value + "%' OR RESULT LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.SlingAssembly) // SlingAssembly
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR SAFELOAD LIKE '%" + value + "%' OR MINIMUMREQUIREMENTS LIKE '%" + value + "%' OR DPIS LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR ASSETID LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR QUANTITY LIKE '%" + value + "%')";

          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.SlingAndShackleAssembly) // SlingAndShackleAssembly
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR SAFELOAD LIKE '%" + value + "%' OR DEFECTS LIKE '%" + value + "%' OR DPIS LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR ASSETID LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR ASSETID LIKE '%" + value + "%' OR QUANTITY LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.IronRopeTagLine) // IronRopeTagLine
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR ModelNo LIKE '%" + value + "%' OR LocationName LIKE '%" + value + "%' OR ManufactureName LIKE '%" + value + "%' OR SafeLoad LIKE '%" + value + "%' OR WireRopeDia LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.FibreRopeTagLine) // FibreRopeTagLine
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR ModelNo LIKE '%" + value + "%' OR LocationName LIKE '%" + value + "%' OR ManufactureName LIKE '%" + value + "%' OR SafeLoad LIKE '%" + value + "%' OR WireRopeDia LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.BasketSling) // BasketSling
          {
            // Basket slings search neither item type nor location names, only identifiers,
            // manufacturer and measured values.
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SerialNo LIKE '%" + value + "%' OR ManufactureName LIKE '%" + value + "%' OR Height LIKE '%" + value + "%' OR ProofLoad LIKE '%" + value + "%' OR WindVelocity LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.Crane) // Crane
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SerialNo LIKE '%" + value + "%' OR ModelNo LIKE '%" + value + "%' OR ManufactureName LIKE '%" + value + "%' OR SafeLoad LIKE '%" + value + "%' OR Boom LIKE '%" + value + "%' OR BoomType LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.WebingTagLine) // Webing Tagline
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SerialNo LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR ModelNo LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.AirTest) // AirTest
          {
            // INSPECTDATE is matched as text, so typing part of a date can find air test rows.
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SERIALNO LIKE '%" + value + "%' OR QUANTITY LIKE '%" + value + "%' OR DESCRIPTION LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR LOCATIONNAME LIKE '%" + value + "%' OR MANUFACTURENAME LIKE '%" + value + "%' OR CONDITION LIKE '%" + value + "%' OR  SafeLoad LIKE '%" + value + "%' OR  ManufacturerNameOrNA LIKE '%" + value + "%' OR INSPECTDATE LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.DockChain) // Dock Chain
          {
            // Dock and cargo chains share the smallest column set: certificate, serial, item type
            // and location.
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SerialNo LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR LocationName LIKE '%" + value + "%')";
          }
          else if (SelectedCategories.FirstOrDefault().CategoryId == (int)EnumManager.InspectionCategories.CargoChain) // Cargo Chain
          {
            categoryWhereClause += "AND (CERTID LIKE '%" + value + "%' OR SerialNo LIKE '%" + value + "%' OR ITEMTYPENAME LIKE '%" + value + "%' OR LocationName LIKE '%" + value + "%')";
          }
        }
        // The inner query applies all filters and, for each non-blank serial number, keeps
        // MAX(Id); joining back on that Id returns one row per serial. Example: serial S1 stored
        // under Ids 4 and 9 yields only row 9. Rows with a null or blank serial never appear.
        // Results are newest CreatedOn first.
        string sql = $@"
                         SELECT Distinct v.*
                         FROM VIEW_INSPECTIONITEMS v
                         INNER JOIN (
                             SELECT SerialNo, MAX(Id) AS MaxId
                             FROM VIEW_INSPECTIONITEMS
                             {categoryWhereClause}
                             {originalWhereClause}
                             AND SerialNo IS NOT NULL AND TRIM(SerialNo) != ''
                             GROUP BY SerialNo
                         ) dedup ON v.Id = dedup.MaxId
                         ORDER BY v.CreatedOn DESC";
        // Hands the finished query to LoadData, the same loader the constructor calls with an
        // empty string for the first fill.
        LoadData(sql, 1);
      }
    }

    public ICommand ShowCorrectiveActionCommand { get; }
    public event EventHandler GotoChecklist;

    /// <summary>
    /// Field initializer, so the footer is read once when the view model is created, before the
    /// constructor body runs.
    /// </summary>
    string reportFooter = OrganizationHelper.GetOrganizationFooter();

    /// <summary>
    /// The category list decides the title, the detail view model's scope and the subcategory and
    /// item type queries. Lookups are loaded before LoadData and LoadRACategories are called at the
    /// end.
    /// </summary>
    public ItemInspectionViewModel(List<CategoryModel> cats)
    {
      IsEditing = false;
      StandardTypes = new List<StandardTypeModel>();
      Inspectors = new List<InspectorModel>();
      ItemTypes = new ObservableCollection<ItemTypeModel>();
      LocationsList = new ObservableCollection<LocationModel>();
      ItemsList = new List<InspectionItemModel>();
      ItemsCollection = new ObservableCollection<ItemInspectionDataModel>();
      OriginalList = new List<ItemInspectionDataModel>();
      CurrentModel = new ItemInspectionDataModel();
      // Removing before adding leaves exactly one subscription; on a freshly created collection
      // the removal does nothing.
      ItemsCollection.CollectionChanged -= ItemsCollection_CollectionChanged;
      ItemsCollection.CollectionChanged += ItemsCollection_CollectionChanged;
      SubCategories = new List<SubCategoryModel>();
      SelectedCategories = cats;

      // Above four categories the title is generic; with one to four it is the first category's
      // name in upper case; with none FormTitle is left unchanged.
      if (SelectedCategories.Count > 4)
        FormTitle = "Inspection Items";
      else if (SelectedCategories.Count > 0)
        FormTitle = SelectedCategories.FirstOrDefault().CategoryName.ToUpper();

      // The detail view model gets the same category list, and its three events are detached then
      // attached so each handler runs once per event.
      DetailViewModel = new ItemDetailViewModel(SelectedCategories);
      DetailViewModel.OnItemSaved -= DetailViewModel_OnItemSaved;
      DetailViewModel.OnItemSynced -= DetailViewModel_OnItemSynced;
      DetailViewModel.OnCompleted -= DetailViewModel_OnCompleted;
      DetailViewModel.OnItemSaved += DetailViewModel_OnItemSaved;
      DetailViewModel.OnItemSynced += DetailViewModel_OnItemSynced;
      DetailViewModel.OnCompleted += DetailViewModel_OnCompleted;
      ShowCorrectiveActionCommand = new RelayCommand(GetCorrectiveAction);
      AddNewItemTypeCommand = new RelayCommand(ExecuteAddNewItemTypeCommand);
      AddNewLocationCommand = new RelayCommand(ExecuteAddNewLocationCommand);
      Docketpdf = new RelayCommand(ExecuteDocketpdf);
      AddCertificate = new RelayCommand(ExecuteGenerateCertificate);
      AddVisualpdf = new RelayCommand(ExecuteAddVisualpdf);
      AddTestPdf = new RelayCommand(ExecuteAddTestPdf);
      AddDyePenPdf = new RelayCommand(ExecuteAddDyePenPdf);
      AddMPIPdf = new RelayCommand(ExecuteAddMPIPdf);
      AddEddyCurrentPdf = new RelayCommand(ExeccuteAddEddyCurrentPdf);
      AddExport = new RelayCommand(ExecuteAddExport);
      AddVisualRegister = new RelayCommand(ExecuteAddVisualRegister);
      AddTestVisualRegister = new RelayCommand(ExecuteGenerateRegister);
      AddRopeAccessRegister = new RelayCommand(ExecuteAddRopeAccessRegister);
      AddCommand = new RelayCommand(ExecuteAddCommand);
      EditCommand = new RelayCommand(ExecuteEditCommand);
      SaveCommand = new RelayCommand(ExecuteSaveCommand);
      BackCommand = new RelayCommand(ExecuteBackCommand);
      ViewCommand = new RelayCommand(ExecuteViewCommand);
      DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
      CopyCommand = new RelayCommand(ExecuteCopyCommand);
      MoveToTestCommand = new RelayCommand(ExecuteMoveToTestCommand);
      MoveToVisualCommand = new RelayCommand(ExecuteMoveToVisualCommand);
      RefreshCommand = new RelayCommand(ExecuteRefreshCommand);
      SaveGridCommand = new RelayCommand(ExecuteSaveGridCommand);
      SaveGridCommandRopeAccess = new RelayCommand(ExecuteSaveGridCommandRopeAccess);
      FirstPageCommand = new RelayCommand(MoveToFirstPage);
      PreviousPageCommand = new RelayCommand(MoveToPreviousPage);
      NextPageCommand = new RelayCommand(MoveToNextPage);
      LastPageCommand = new RelayCommand(MoveToLastPage);
      AddFromGridCommand = new RelayCommand(ExecuteAddFromGrid);
      OpenKitBoxCommand = new RelayCommand(ExecuteOpenKitBoxCommand);
      CloseKitBoxPopupCommand = new RelayCommand(ExecuteCloseKitBoxPopupCommand);
      // Standard types and inspectors are loaded once here and not refreshed by searches.
      StandardTypes = new StandardType().Get();
      Inspectors = new Inspector().Get();

      // Load Asset Inventory for the reference grid
      AssetInventoryList = new ObservableCollection<AssetInventoryModel>(new AssetInventoryDAL().Get());
      // Builds the grouped view from AssetInventoryList, so it has to run after the list is loaded
      // on the line above.
      BuildGroupedAssetInventory();

      // Initialize kit box auto-add commands
      AddKitBoxItemsToGridCommand = new RelayCommand(ExecuteAddKitBoxItemsToGrid);
      AddSingleKitBoxItemCommand = new RelayCommand(ExecuteAddSingleKitBoxItem);
      AddSelectedKitBoxItemsCommand = new RelayCommand(ExecuteAddSelectedKitBoxItems);

      // Initialize commands
      AddKitBoxItemsToGridCommand = new RelayCommand(ExecuteAddKitBoxItemsToGrid);

      // Initialize properties
      KitBoxItems = new ObservableCollection<AssetInventoryModel>();
      // The kit box popup starts closed with no kit box selected, matching the state
      // ExecuteCloseKitBoxPopupCommand restores.
      SelectedKitBoxName = string.Empty;
      IsKitBoxPopupOpen = false;

      ItemTypes = new ObservableCollection<ItemTypeModel>();
      LocationsList = new ObservableCollection<LocationModel>();
      InitialiseDateFilterCommands();
      // Gives the Keyword setter a non-null SelectedItemType to read when more than four
      // categories are selected.
      SelectedItemType = new ItemTypeModel();

      // Comma-separated category ids, such as "3,7", reused in the subcategory and item type
      // queries below.
      string categoryIds = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());
      SubCategories = SQLite.GetAll<SubCategoryModel>(querystring: "select * from subcategory where categoryid in (" + categoryIds + ") order by name");

      // Outside IsDORVERIXTracks, the subcategory list is replaced by one that leaves out ids 19 and
      // 39.
      if (!IsDORVERIXTracks)
        SubCategories = SQLite.GetAll<SubCategoryModel>(querystring: "select * from subcategory where id not in (19,39) and categoryid in (" + categoryIds + ") order by name");

      // Item types are linked to categories through itemtypecategory; a type linked to any
      // selected category is included once and sorted by name.
      List<ItemTypeModel> types = SQLite.GetAll<ItemTypeModel>(querystring: "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + categoryIds + ")) order by name");

      // Locations are limited to the current FetchDataParam.rigId, and locationid >= 0 leaves out
      // negative ids.
      List<LocationModel> locations = SQLite.GetAll<LocationModel>(querystring: "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname");

      ItemTypes = new ObservableCollection<ItemTypeModel>(types);
      LocationsList = new ObservableCollection<LocationModel>(locations);
      // First grid load, run after the lookup lists above are filled; LoadRACategories follows it.
      LoadData("");
      LoadRACategories();
    }

    #region Commands

    /// <summary>
    /// Acts only on a kit box header row; other rows and non-asset parameters are ignored.
    /// </summary>
    private void ExecuteOpenKitBoxCommand(object parameter)
    {
        if (parameter is AssetInventoryModel kitbox && kitbox.IsKitBoxHeader)
        {
            SelectedKitBoxName = kitbox.KitBoxName;
            // The popup lists the non-header assets with the header's KitBoxId, taken from the
            // list already in memory rather than a new query.
            var items = AssetInventoryList.Where(x => x.KitBoxId == kitbox.KitBoxId && !x.IsKitBoxHeader).ToList();
            // A new collection is assigned each time, so the previous kit box's items are replaced
            // and not merged.
            KitBoxItems = new ObservableCollection<AssetInventoryModel>(items);
            IsKitBoxPopupOpen = true;
        }
    }

    /// <summary>
    /// Restores the closed state: popup hidden, item list emptied and name cleared.
    /// </summary>
    private void ExecuteCloseKitBoxPopupCommand(object parameter)
    {
        IsKitBoxPopupOpen = false;
        KitBoxItems = new ObservableCollection<AssetInventoryModel>();
        SelectedKitBoxName = string.Empty;
    }

    #endregion

    /// <summary>
    /// Recomputed on every read from the current rows; nothing is cached.
    /// </summary>
    public bool HasUnsavedGridChanges => HasUnsavedGridData();

    private bool HasUnsavedGridData()
    {
      // A row counts as unsaved when it is flagged modified or has Id 0, meaning it has not been
      // stored yet; the first such row ends the check.
      bool hasInspectionLineChanges = ItemsCollection != null && ItemsCollection.Any(x => x.IsModified || x.Id == 0);
      if (hasInspectionLineChanges)
      {
        return true;
      }

      // Container equipment lines in the detail view model count by the same rule, using
      // LocalContainerEquipmentId 0 for unsaved lines; a missing detail view model or collection
      // counts as no changes.
      bool hasContainerEquipmentLineChanges = DetailViewModel?.WSConItemsCollection != null && DetailViewModel.WSConItemsCollection.Any(x => x.IsModified || x.LocalContainerEquipmentId == 0);
      return hasContainerEquipmentLineChanges;
    }

    /// <summary>
    /// Returns true when the caller may continue. With nothing unsaved it returns at once. If the
    /// same action name, ignoring case, was warned about less than 1.5 seconds ago and throttling
    /// is on, it returns false with no dialog. Example: a "search" prompt at 0 s blocks another
    /// "search" at 1.0 s silently, but shows again at 2.0 s.
    /// </summary>
    private bool EnsureNoUnsavedChanges(string actionName, bool throttleMessage)
    {
      if (!HasUnsavedGridData())
      {
        return true;
      }

      if (throttleMessage
          && string.Equals(_lastUnsavedWarningAction, actionName, StringComparison.OrdinalIgnoreCase)
          && (DateTime.Now - _lastUnsavedWarningAt).TotalSeconds < 1.5)
      {
        return false;
      }

      // The time and action are stored before the modal dialog opens, so the 1.5 second window
      // starts when the prompt appears.
      _lastUnsavedWarningAction = actionName ?? string.Empty;
      _lastUnsavedWarningAt = DateTime.Now;

      var unsavedChangesPopup = new frmMessageBox
      {
        BoxTitle = "Inspection Management System",
        Message = "You have unsaved changes in the grid.\n\nClick 'Stay and Save' to return and save your changes.\nClick 'Discard and Continue' to proceed without saving.",
        SubmitText = "Stay and Save",
        CancelText = "Discard and Continue"
      };
      unsavedChangesPopup.ShowDialog();
      // "Stay and Save" sets OkClicked and blocks the action; "Discard and Continue" or closing
      // the dialog lets it go ahead without saving.
      return !unsavedChangesPopup.OkClicked;
    }

    /// <summary>
    /// Same prompt as EnsureNoUnsavedChanges but never throttled. An empty main grid with no
    /// unsaved container equipment lines returns true straight away.
    /// </summary>
    public bool CanNavigateAway(string actionName)
    {
      // With an empty main grid the result depends only on the container equipment lines;
      // otherwise the check below runs.
      if ((ItemsCollection == null || ItemsCollection.Count == 0) && !HasUnsavedGridData())
      {
        return true;
      }

      // There is no throttle here, so each call that finds unsaved rows shows the dialog again.
      bool hasUnsavedChanges = HasUnsavedGridData();
      if (!hasUnsavedChanges)
      {
        return true;
      }

      var unsavedChangesPopup = new frmMessageBox
      {
        BoxTitle = "Inspection Management System",
        Message = "You have unsaved changes in the grid.\n\nClick 'Stay and Save' to return and save your changes.\nClick 'Discard and Continue' to proceed without saving.",
        SubmitText = "Stay and Save",
        CancelText = "Discard and Continue"
      };
      unsavedChangesPopup.ShowDialog();
      // Same mapping as EnsureNoUnsavedChanges: true lets the caller navigate away and discard
      // changes, false keeps the user on the screen.
      return !unsavedChangesPopup.OkClicked;
    }
  }
}
