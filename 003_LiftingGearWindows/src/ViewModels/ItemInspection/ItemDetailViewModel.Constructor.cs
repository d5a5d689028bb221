/*
 * Sets up the item inspection detail screen: it holds fixed crane media groupings, reusable popup
 * views and data-access objects, and a constructor that fills every list the screen binds to. The
 * constructor first creates empty collections and relay commands. It then reads all categories
 * once and, for each inspection category name, loads the matching item types from SQLite and the
 * sorted inspection units. Next it merges distinct values already stored in ITEMMASTER with fixed
 * defaults, builds fixed option lists, keeps only the inspectors assigned to the job in the shared
 * FetchDataParam.jobNo, and loads locations, asset inventories and suspect areas. A separate
 * handler opens corrective action for an item whose category or condition allows it, and closes
 * that screen when it reports back or saved.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DORVERIX.Entities;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Flag kept with the asset loading code; it starts false, so nothing is treated as loading
        /// when the view model is created.
        /// </summary>
        private bool _isLoadingAssets = false;
        /// <summary>
        /// Media groups for the first crane item type: one group with four hoist rope and chain
        /// entries, each group pairing a MediaType title with its list of media names.
        /// </summary>
        List<LiftingGear_Windows.Models.MediaTypeModel> itemType1Medias = new List<Models.MediaTypeModel>
        {
            new Models.MediaTypeModel {
                MediaType = "Crane Lifting Media",
                Medias = new List<string> { "Hoist Wire Rope (A)", "Hoist Wire Rope (B)", "Hoist Load Chain (A)", "Hoist Load Chain (B)" }
            }
        };
        /// <summary>
        /// Media groups for the second crane item type: a wire rope group of five rope descriptions
        /// plus a hook block group of three entries.
        /// </summary>
        List<LiftingGear_Windows.Models.MediaTypeModel> itemType2Medias = new List<Models.MediaTypeModel>
        {
            new Models.MediaTypeModel {
                MediaType = "Crane Wire Ropes",
                Medias = new List<string> { "Main Hoist Rope Description", "Auxiliary Hoist Rope Description", "Boom Hoist Rope Description", "Stabiliser Lines Description", "Boom Wire Rope Pendants Description" }
            },
            new Models.MediaTypeModel {
                MediaType = "Crane Hook Blocks",
                Medias = new List<string> { "Main Hoist Hook Block", "Auxiliary Hoist Hook Block", "Hook Block Lifting Accessories" }
            }
        };
        /// <summary>
        /// Media groups for the third crane item type: its hook block group matches the second
        /// type's, but its wire rope group has three entries, including tugger winch rope instead
        /// of boom ropes and stabiliser lines.
        /// </summary>
        List<LiftingGear_Windows.Models.MediaTypeModel> itemType3Medias = new List<Models.MediaTypeModel>
        {
            new Models.MediaTypeModel {
                MediaType = "Crane Wire Ropes",
                Medias = new List<string> { "Main Hoist Rope Description", "Auxiliary Hoist Rope Description", "Tugger Winch Wire Rope(s)" }
            },
            new Models.MediaTypeModel {
                MediaType = "Crane Hook Blocks",
                Medias = new List<string> { "Main Hoist Hook Block", "Auxiliary Hoist Hook Block", "Hook Block Lifting Accessories" }
            }
        };

        /// <summary>
        /// Starts as an empty LocationModel rather than null, so code reading the selected location
        /// before the user picks one gets an object with default values.
        /// </summary>
        LocationModel _selectedLocation = new LocationModel();

        /// <summary>
        /// Starts false; it records whether corrective action should open after a save, so a plain
        /// save does not open it.
        /// </summary>
        bool _openCAAfterSave = false;

        // Popup section

        Views.frmAddEditItemType ItemTypePopup = new Views.frmAddEditItemType();
        /// <summary>
        /// Each popup view is created once, together with the view model, and reused every time its
        /// add or edit command runs instead of being built per click.
        /// </summary>
        Views.frmAddUpdateStandards standardPopup = new Views.frmAddUpdateStandards();
        Views.frmAddNewSOP sopPopup = new Views.frmAddNewSOP();
        Views.Popups.frmNewManufacturerPopup manufPopup = new Views.Popups.frmNewManufacturerPopup();
        Views.Popups.frmAddNewSuspectAreaPopup susAreaPopup = new Views.Popups.frmAddNewSuspectAreaPopup();
        Views.frmAddEditLocation locationPopup = new Views.frmAddEditLocation();

        /// <summary>
        /// Data-access objects for manufacturers and item types; the constructor assigns fresh
        /// instances to both again before anything else uses them.
        /// </summary>
        DAL.Manufacturer manuDB = new DAL.Manufacturer();
        DAL.ItemType ITDB = new DAL.ItemType();

        public ItemDetailViewModel(List<CategoryModel> cats)
        {
            // Every bound collection is given an empty instance before any data is loaded, so a
            // binding or a later call never sees null while loading is still in progress.
            AnomalyPhotos = new ObservableCollection<InspectionItemPicturesModel>();
            Photos = new DataModel.PhotosDataModel();
            manuDB = new DAL.Manufacturer();
            ITDB = new DAL.ItemType();
            CurrentItem = new DataModel.ItemInspectionDataModel();
            Manufacturers = new List<ManufacturerModel>();
            SuspectAreas = new List<SuspectAreaModel>();
            ManufacturersListTestVisual = new List<ManufacturerModel>();
            ManufacturersListMPI = new List<ManufacturerModel>();
            ManufacturersListEddyCurrent = new List<ManufacturerModel>();
            ManufacturersListDyePen = new List<ManufacturerModel>();
            ManufacturersListVisual = new List<ManufacturerModel>();
            ManufacturersListUltraSonic = new List<ManufacturerModel>();
            ManufacturersListRejected = new List<ManufacturerModel>();
            ManufacturersListQuarantine = new List<ManufacturerModel>();
            StandardsTestVisual = new List<StandardModel>();
            StandardsContainer = new List<StandardModel>();
            SOPs = new List<SOPModel>();
            StandardsMPI = new List<StandardModel>();
            StandardsEddyCurrent = new List<StandardModel>();
            StandardsRopeAccess = new List<StandardModel>();
            StandardsDyePen = new List<StandardModel>();
            StandardsVisual = new List<StandardModel>();
            StandardsUltraSonic = new List<StandardModel>();
            StandardsAnomalyVisual = new List<StandardModel>();
            StandardsRejected = new List<StandardModel>();
            StandardsQuarantine = new List<StandardModel>();
            Inspectors = new List<InspectorModel>();
            ItemTypesTestVisual = new List<ItemTypeModel>();
            // ItemTypes and LocationsList are ObservableCollections, so the view sees items being
            // added or removed; the other lists are plain Lists that the view only picks up when
            // the whole list is replaced.
            ItemTypes = new ObservableCollection<ItemTypeModel>();

            LocationsList = new ObservableCollection<LocationModel>();

            ItemTypesMPI = new List<ItemTypeModel>();
            ItemTypesDyePen = new List<ItemTypeModel>();
            ItemTypesVisual = new List<ItemTypeModel>();
            ItemTypesUltraSonic = new List<ItemTypeModel>();
            ItemTypesEddyCurrent = new List<ItemTypeModel>();
            ItemTypesRejected = new List<ItemTypeModel>();
            ItemTypesQuarantine = new List<ItemTypeModel>();
            ItemTypesAnomalyVisual = new List<ItemTypeModel>();
            // Each Selected item type starts as an empty ItemTypeModel, not null, so bindings on
            // its members have an object to read before the user makes a choice.
            SelectedItemTypeAnomalyVisual = new ItemTypeModel();
            SelectedItemTypeTestVisual = new ItemTypeModel();
            SelectedItemTypeMPI = new ItemTypeModel();
            SelectedItemTypeEddyCurrent = new ItemTypeModel();
            SelectedItemTypeDyePen = new ItemTypeModel();
            SelectedVisualItemType = new ItemTypeModel();
            SelectedUltraSonicItemType = new ItemTypeModel();
            SelectedItemTypeRejected = new ItemTypeModel();
            SelectedItemTypeQuarantine = new ItemTypeModel();

            InspectionUnitsTestVisual = new List<InspectionUnitModel>();
            InspectionUnitsMPI = new List<InspectionUnitModel>();
            InspectionUnitsDyePen = new List<InspectionUnitModel>();
            InspectionUnitsEddyCurrent = new List<InspectionUnitModel>();
            InspectionUnitsRejected = new List<InspectionUnitModel>();
            InspectionUnitsQuarantine = new List<InspectionUnitModel>();
            InspectionUnitsVisual = new List<InspectionUnitModel>();
            InspectionUnitsUltraSonic = new List<InspectionUnitModel>();

            // Saving is enabled from the start; each command below forwards its command parameter
            // to the named handler.
            CanSave = true;
            SaveCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteSaveCommand);
            SaveCommand2 = new LiftingGear_Windows.Classes.RelayCommand(ExecuteSaveCommand2);
            GridSaveCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteCraneMediaSaveCommand);

            MoveToTestCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteMoveToTestCommand);
            MoveToVisualCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteMoveToVisualCommand);
            InsepctionUnitAddCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteInsepctionUnitAddCommand);
            AddNewItemTypeCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewItemTypeCommand);
            AddNewManufacturerCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewManufacturerCommand);
            AddNewRAManufacturerCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddRANewManufacturerCommand);
            AddNewSuspectAreaCommand= new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewSuspectAreaCommand);
            SaveAndCreateCACCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteSaveAndCreateCACommand);
            AddNewSOPCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewSOPCommand);
            AddNewStandardTypeCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewStandardTypeCommand);
            AddNewLocationCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewLocationCommand);
            RemovePicCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteRemovePicCommand);
            RemoveCranePicCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteRemoveCranePicCommand);
            InsepctionUnitEddyCurrentAddCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteInsepctionUnitEddyCurrentAddCommand);
            InsepctionUnitUFIAddCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteInsepctionUnitUFIAddCommand);
            ShowCorrectiveActionCommand = new LiftingGear_Windows.Classes.RelayCommand(GetCorrectiveAction);

            // The command parameter is cast with as, so a parameter that is not an
            // AssetInventoryModel reaches the remove handler as null.
            RemoveUTAssetCommand = new LiftingGear_Windows.Classes.RelayCommand(o => ExecuteRemoveUTAsset(o as AssetInventoryModel));
            RemoveTransducerAssetCommand = new LiftingGear_Windows.Classes.RelayCommand(o => ExecuteRemoveTransducerAsset(o as AssetInventoryModel));
            
            // Both add commands ignore their parameter and pass a fixed type string, letting one
            // handler serve both UT and transducer assets.
            AddNewUTAssetCommand = new LiftingGear_Windows.Classes.RelayCommand(_ => ExecuteAddNewNDTAsset("UT"));
            AddNewTransducerAssetCommand = new LiftingGear_Windows.Classes.RelayCommand(_ => ExecuteAddNewNDTAsset("Transducer"));
            AddConRowCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddConRow);
            DeleteConRowCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteDeleteConRow);
            AddNewAssetCommand = new LiftingGear_Windows.Classes.RelayCommand(ExecuteAddNewAsset);
            
            // The categories passed in by the caller are kept as SelectedCategories; the full
            // category list is read once here and reused for every group below.
            SelectedCategories = cats;
            var all = new DAL.Category().Get(null);

            // Category names are trimmed and then compared exactly, including case. The matching
            // ids are joined into a comma list, for example "3,5" when two categories match, and
            // put straight into the SQL IN clause, which returns the ordered item types linked to
            // those categories through itemtypecategory.
            string catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Test & Visual Items" || y.CategoryName.Trim() == "Load Test").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesTestVisual = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            // The test-and-visual group covers two category names, so both its item types and its
            // inspection units combine them.
            InspectionUnitsTestVisual = GetSortedUnits(all, new string[] { "Test & Visual Items", "Load Test" });

            // The same id-list-then-query pattern repeats for each inspection category. catIds is
            // reused, and each group overwrites its value before building its query.
            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "MPI Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesMPI = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsMPI = GetSortedUnits(all, new string[] { "MPI Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Dye pen Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesDyePen = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsDyePen = GetSortedUnits(all, new string[] { "Dye pen Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Visual Inspection Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesVisual = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsVisual = GetSortedUnits(all, new string[] { "Visual Inspection Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "ULTRASONIC FLAW INSPECTION").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraSonic = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsUltraSonic = GetSortedUnits(all, new string[] { "ULTRASONIC FLAW INSPECTION" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Eddy Current Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesEddyCurrent = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsEddyCurrent = GetSortedUnits(all, new string[] { "Eddy Current Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Quarantine Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesQuarantine = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsQuarantine = GetSortedUnits(all, new string[] { "Quarantine Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Rejected Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesRejected = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");
            InspectionUnitsRejected = GetSortedUnits(all, new string[] { "Rejected Items" });

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Anomaly Visual Inspection").ToList().Select(x => x.CategoryId).ToList());
            // Anomaly visual inspection gets item types only; no inspection unit list is built for
            // it here.
            ItemTypesAnomalyVisual = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name");

            catIds = string.Join(",", all.Where(y => y.CategoryName.Trim() == "Rope Access Inspection").ToList().Select(x => x.CategoryId).ToList());
            // Rope access item types go into ItemTypes, which is rebuilt as an
            // ObservableCollection from the query result rather than assigned as a List.
            ItemTypes = new ObservableCollection<ItemTypeModel>(SQLiteManager.SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catIds + ")) order by name"));

            Results = new List<string>();
            // The drop-down lists start from distinct non-empty values already saved in
            // ITEMMASTER, so values entered before appear again as choices.
            Results = SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT RESULT FROM ITEMMASTER WHERE RESULT != ''");

            ItemValidity = new List<string>();
            ItemValidity = SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT ItemValidity FROM ITEMMASTER WHERE ItemValidity != ''");

            Statuses = new List<string>();
            Statuses = SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT Status FROM ITEMMASTER WHERE Status != ''");

            Criterias = new List<string>();
            // AcceptCriteria values are taken only from rows whose Status and AcceptCriteria are
            // both non-empty.
            Criterias = SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT AcceptCriteria FROM ITEMMASTER WHERE Status != '' AND AcceptCriteria !=''");

            // Fixed defaults are added only when missing, so the lists never hold duplicates, and
            // defaults come after the stored values. Example: stored results ["Rejected","Pass"]
            // become ["Rejected","Pass","Accepted","Approved","Not Approved","Quarantine"].
            if (!Results.Contains("Accepted"))
                Results.Add("Accepted");

            if (!Results.Contains("Rejected"))
                Results.Add("Rejected");

            if (!Results.Contains("Approved"))
                Results.Add("Approved");

            if (!Results.Contains("Not Approved"))
                Results.Add("Not Approved");

            if (!Results.Contains("Quarantine"))
                Results.Add("Quarantine");

            // The same add-if-missing rule gives Statuses its four fixed status choices, appended
            // after any stored statuses.
            if (!Statuses.Contains("Ok"))
                Statuses.Add("Ok");

            if (!Statuses.Contains("Not Ok"))
                Statuses.Add("Not Ok");

            if (!Statuses.Contains("Satisfactory"))
                Statuses.Add("Satisfactory");

            if (!Statuses.Contains("Not Satisfactory"))
                Statuses.Add("Not Satisfactory");

            // The validity defaults are written exactly as shown; a stored value that differs only
            // in case or spacing does not count as present, so both would appear.
            if (!ItemValidity.Contains("UNLIMITED"))
                ItemValidity.Add("UNLIMITED");

            if (!ItemValidity.Contains("Five (5) years"))
                ItemValidity.Add("Five (5) years");

            if (!ItemValidity.Contains("Ten (10) years"))
                ItemValidity.Add("Ten (10) years");

            // Option lists that do not depend on the database are built in a fixed order, and that
            // order is the order the choices are listed in.
            DetectionMediaList = new List<string>();
            DetectionMediaList.Add("Solvent Removable");
            DetectionMediaList.Add("Water Washable");
            DetectionMediaList.Add("Post Emulsifying");
            DetectionMediaList.Add("Wet");
            DetectionMediaList.Add("Dry");

            TechniqueList = new List<string>();
            TechniqueList.Add("Colour contrast");
            TechniqueList.Add("Fluorescent");

            MPIDetectionMediaList = new List<string>();
            MPIDetectionMediaList.Add("Wet");
            MPIDetectionMediaList.Add("Dry");
            MPIDetectionMediaList.Add("Color contrast");
            MPIDetectionMediaList.Add("Fluorescent");

            MPITechniqueList = new List<string>();
            MPITechniqueList.Add("Yoke");
            MPITechniqueList.Add("Coil");
            MPITechniqueList.Add("Central conductor");

            MPICurrentList = new List<string>();
            MPICurrentList.Add("AC");
            MPICurrentList.Add("DC");
            MPICurrentList.Add("Permanent magnet");

            MPIStrengths = new List<string>();
            MPIStrengths.Add("Pie Gauge");
            MPIStrengths.Add("Castrol strip");

            // MPITypes starts empty, and nothing is added to it here.
            MPITypes = new List<string>();

            YesNoOptions = new List<string>();
            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");

            // Inspectors are sorted by name and then narrowed to the ids linked to the current
            // job. Where keeps the order, so the result stays sorted. An inspector not assigned to
            // the job is dropped even if it exists in the inspector table.
            Inspectors = new LiftingGear_Windows.DAL.Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            // The job number comes from the shared static FetchDataParam.jobNo, so it must be set
            // before this view model is created, or the inspector and office lookups run for the
            // wrong job.
            var jis = new LiftingGear_Windows.DAL.JobInspector().Get(new JobInspectorModel { JobNo = Models.FetchDataParam.jobNo });
            var jins = jis.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();

            LoadOfficeNameFromJobNo(Models.FetchDataParam.jobNo);

            // Locations, asset inventories and suspect areas load last, after all collections and
            // commands already exist.
            ReloadLocations();
            LoadNDTAssetInventories();
            LoadAssetInventories();
            SuspectAreas = new DAL.SuspectedAreas().Get(null);
        }

        /// <summary>
        /// Handler for ShowCorrectiveActionCommand: its parameter must be the inspection item row,
        /// and anything else makes the handler return without doing anything.
        /// </summary>
        void GetCorrectiveAction(object sender)
        {
            var item = sender as DataModel.ItemInspectionDataModel;
            if (item == null) return;
            // Corrective action is allowed for category id 7 in every case, and for other
            // categories only when Condition is null, empty or "Fail". Example: category 3 with
            // "Pass" returns here, while category 3 with "Fail" or category 7 with "Pass" goes on.
            if (item.CategoryId != 7 && !string.IsNullOrEmpty(item.Condition) && item.Condition != "Fail") return;

            // Setting false before true makes the flag change from false to true even when it was
            // already true.
            item.IsCorrectivePopupOpen = false;
            item.IsCorrectivePopupOpen = true;

            OpenCorrectiveActionForItem(item);

            CAViewModel.OnBackPressed -= (a, b) => CloseAllPopups();
            CAViewModel.OnSaved -= (a, b) => CloseAllPopups();

            // Going back or saving on the corrective action view model closes the corrective
            // action screen through CloseAllPopups.
            CAViewModel.OnBackPressed += (a, b) => CloseAllPopups();
            CAViewModel.OnSaved += (a, b) => CloseAllPopups();
        }

        /// <summary>
        /// Closes the corrective action popup when it is still open.
        /// </summary>
        void CloseAllPopups()
        {
            // The check skips Close when the screen was never created or is no longer visible.
            if (corActionScreen != null && corActionScreen.IsVisible)
                corActionScreen.Close();
        }



    }
}
