/*
 * Holds the bindable state of the item inspection screen as one part of a partial view model:
 * draft and loader flags, paging counters, a grid validation hint, lookup collections and the
 * selected inspection tab. Most of the logic is in the SelectedTabIndex setter. It maps the tab to
 * a process category on DetailViewModel and reads any saved, non-deleted record for CurrentModel's
 * serial number and that category from the SQLite view. It then fills DetailViewModel's item for
 * that category. With no saved record, that item is a copy of CurrentModel with cleared ids and,
 * for some categories, preset technique values. With a saved record, the record and up to four of
 * its photos replace the copy.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data.SQLite;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using System.Windows.Media.Effects;
using LiftingGear_Windows.DataModel;
using System.Threading;
using LiftingGear_Windows.enums;
using LiftingGear_Windows.ViewModels.ItemInspection;

using LiftingGear_Windows.Views.Popups;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Private Properties

        private bool _enableDraft;
        private bool _showLoader;
        private string _message;
        private ObservableCollection<ItemInspectionDataModel> _itemsCollection;
        private ItemDetailViewModel _detailViewModel;
        private InspectionChecklistViewModel _checklistViewModel;
        private string _formTitle;
        private bool _isDORVERIXTracks;
        private PagedData _currentPage;
        private List<ItemInspectionDataModel> _originalList;
        private int _firstIndex;
        private int _lastIndex;
        /// <summary>
        /// Backing field for TotalRecords; the double "s" is part of its name and appears nowhere
        /// else.
        /// </summary>
        private int _totalRecordss;
        private int _pageIndex;
        private int _totalPages;
        /// <summary>
        /// Holds the selected tab value. While the SelectedTabIndex setter runs its category
        /// switch, it briefly holds the mapped category id instead.
        /// </summary>
        private int _selectedTabIndex;
        private bool _isItemSaved;
        private string _gridValidationHint;
        private bool _showGridValidationHint;
        private ObservableCollection<LocationModel> _locations;
        public WorkMode _workMode;
        private ObservableCollection<AssetInventoryModel> _assetInventoryList;
        private System.Windows.Data.ListCollectionView _groupedAssetInventoryList;
        private AssetInventoryModel _selectedAssetInventory;
        private ObservableCollection<RACategoryModel> _raCategories;
        private RACategoryModel _selectedRACategory;
        private bool _isAllKitBoxItemsSelected;
        private bool _isKitBoxPopupOpen;
        private string _selectedKitBoxName;
        private ObservableCollection<AssetInventoryModel> _kitBoxItems;
        private ItemInspectionDataModel _currentItem;
        private ItemInspectionDataModel _newRowItem;
        private frmAddEditCorrectiveAction corActionScreen;
        private ItemTypeModel _selectedItemType;

        private CancellationTokenSource _loadDataCts;
        private string _keyword;
        private int _currentCategory;

        private const string ItemImageNotFoundFileName = "notfound.png";
        private const string ItemImageNoInternetFileName = "no_internet_connection.png";
        #endregion

        #region Public Properties
        /// <summary>
        /// SelectedTabIndex reads DetailViewModel and CurrentModel without a null check, so both
        /// must be set before a tab is selected.
        /// </summary>
        public bool IsEditing { get; set; } = false;
        /// <summary>
        /// Bindable flag stored through SetProperty, the base view model's helper. The other
        /// bindable properties below use the same pattern, while IsEditing is a plain auto-property
        /// that goes around it.
        /// </summary>
        public bool EnableDraft
        {
            get { return _enableDraft; }
            set { SetProperty(ref _enableDraft, value); }
        }

        /// <summary>
        /// Only the text is stored here. Showing or hiding the hint is a separate flag,
        /// ShowGridValidationHint, so setting the text alone does not make it visible.
        /// </summary>
        public string GridValidationHint
        {
            get { return _gridValidationHint; }
            set
            {
                SetProperty(ref _gridValidationHint, value);
            }
        }
        public bool ShowGridValidationHint
        {
            get { return _showGridValidationHint; }
            set { SetProperty(ref _showGridValidationHint, value); }
        }

        public InspectionChecklistViewModel ChecklistViewModel
        {
            get { return _checklistViewModel; }
            set { SetProperty(ref _checklistViewModel, value); }
        }

        /// <summary>
        /// Selecting a tab picks an inspection category for the item. It loads that category's
        /// saved record, or builds a new draft from CurrentModel. The switch runs on catId, not on
        /// value, so the record loaded follows the category mapped from the selected tab.
        /// </summary>
        public int SelectedTabIndex
        {
            // Returns the tab value, but code that reads it during the setter's switch gets the
            // mapped category id instead.
            get { return _selectedTabIndex; }
            set
            {
                // The value is stored before DetailViewModel.CurrentCategory is updated, so
                // anything reacting to this change still sees the old category on DetailViewModel.
                SetProperty(ref _selectedTabIndex, value);

                // Only the hidden-flaw tab is remapped. It is shown as a separate tab but loads
                // and edits the ultrasonic flaw detection record. Every other tab value passes
                // through unchanged as the category id.
                if (value == (int)AsNewTestCategory.HiddenFlawDetection)
                    DetailViewModel.CurrentCategory = (int)ProcessCategory.UltrasonicFlawDetection;
                else
                    DetailViewModel.CurrentCategory = value;


                // The test uses the raw tab value, not the mapped id. Selecting the tab that
                // equals the item's own CategoryId loads nothing and leaves DetailViewModel's
                // per-category items as they were. Only CurrentCategory has changed at that point.
                if (CurrentModel.CategoryId != value)
                {
                    // The category mapped from the selected tab is loaded. Example:
                    // CurrentModel.CategoryId 3 and a new tab value 5 give catId 5.
                    var catId = DetailViewModel.CurrentCategory;
                    // Reads only non-deleted rows for this serial number and the mapped category.
                    // Single quotes in the serial are doubled so it stays inside its SQL string
                    // literal, and catId is an int appended directly. If GetAll's result is not a
                    // List of this type, the "as" cast gives null, and every case below checks for
                    // null before using savedData.
                    var savedData = SQLiteManager.SQLite.GetAll<ItemInspectionDataModel>("", "SELECT * FROM VIEW_INSPECTIONITEMS WHERE ISDELETED = 0 AND SerialNo = '" + CurrentModel.SerialNo?.Replace("'", "''") + "' AND CategoryId = " + catId) as List<ItemInspectionDataModel>;
                    // The field is written directly, without SetProperty, so no change is raised
                    // here. The second SetProperty at the end of the setter puts the tab value
                    // back.
                    _selectedTabIndex = catId;

                    // Each listed category builds its own DetailViewModel item. GearBox and any
                    // category not listed leave the per-category items untouched.
                    switch (catId)
                    {
                        case (int)ProcessCategory.TestVisual: // Test & Visual
                            // Starts a draft from the selected item. Id and ItemId are reset to
                            // zero so the draft does not point at CurrentModel's stored record,
                            // and CategoryId is set to the mapped category.
                            DetailViewModel.CurrentTestVisualItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentTestVisualItem.Id = 0;
                            DetailViewModel.CurrentTestVisualItem.ItemId = 0;
                            DetailViewModel.CurrentTestVisualItem.CategoryId = catId;
                            // The sub-category is the first one returned for
                            // DetailViewModel.CurrentCategory, which is the same value as catId.
                            DetailViewModel.CurrentTestVisualItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            // The draft drops any pictures copied from CurrentModel, so photos of
                            // another category are not carried into this one.
                            DetailViewModel.CurrentTestVisualItem.InspectionItemPictures = null;
                            // With a saved record, the draft built above is thrown away and the
                            // first matching record is used in its place.
                            if (savedData != null && savedData.Count > 0)
                            {
                                var obj = savedData.FirstOrDefault();
                                // The item type is looked up from the saved record's ItemType
                                // before the record replaces the draft. If no item type matches,
                                // FirstOrDefault leaves SelectedItemTypeTestVisual null.
                                DetailViewModel.SelectedItemTypeTestVisual = new ItemType().Get(new DORVERIX.Entities.ItemTypeModel() { ItemTypeID = obj.ItemType }).FirstOrDefault();
                                // The saved record keeps its own stored Id and ItemId, unlike the
                                // zeroed draft.
                                DetailViewModel.CurrentTestVisualItem = savedData.FirstOrDefault();
                                // Fills InspectionItemPictures for the record. The photo slots
                                // below index into that list.
                                DetailViewModel.CurrentTestVisualItem.GetPictures();

                                var listPics = DetailViewModel.CurrentTestVisualItem.InspectionItemPictures;
                                // At most four pictures are shown, in list order. With two
                                // pictures, only Pic1 and Pic2 are assigned, Pic3 and Pic4 keep
                                // whatever they held before, and a fifth picture is not shown.
                                if (listPics.Count > 0) DetailViewModel.TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;
                        case (int)ProcessCategory.MPI: // MPI
                            // MPI draft, built the same way as the Test & Visual draft: a copy of
                            // CurrentModel with ids zeroed and category and sub-category set.
                            DetailViewModel.CurrentMpiItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentMpiItem.Id = 0;
                            DetailViewModel.CurrentMpiItem.ItemId = 0;
                            DetailViewModel.CurrentMpiItem.CategoryId = catId;
                            DetailViewModel.CurrentMpiItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            // The standard technique defaults and the previous batch details are
                            // applied only when IsDORVERIXTracks is false. With it true, the draft
                            // keeps CurrentModel's copied values.
                            if (!IsDORVERIXTracks)
                            {
                                // Fixed preset MPI technique values, written only into the new
                                // draft. A saved record found below replaces them all.
                                DetailViewModel.CurrentMpiItem.Installation = "1000 Lx (min)";
                                DetailViewModel.CurrentMpiItem.Process = "Continuous";
                                DetailViewModel.CurrentMpiItem.Current = "Alternating";
                                DetailViewModel.CurrentMpiItem.MethodRecording = "Yoke";
                                DetailViewModel.CurrentMpiItem.Indicator = "Pie Gauge";
                                DetailViewModel.CurrentMpiItem.Demagnetisation = "No";
                                DetailViewModel.CurrentMpiItem.PowderConc = "Wet";
                                DetailViewModel.CurrentMpiItem.Particles = "Visible";
                                DetailViewModel.CurrentMpiItem.Technique = "Wet Visible";
                                DetailViewModel.CurrentMpiItem.TestWeight = "4.5 kg";

                                // Reads one inspection item for the draft's sub-category and
                                // copies its batch number, batch no and temperature. If none is
                                // found, those fields keep the values copied from CurrentModel.
                                InspectionItemModel objInspectionItemModel = new InspectionItem().GetFirst(DetailViewModel.CurrentMpiItem.SubCategoryId);
                                if (objInspectionItemModel != null)
                                {
                                    DetailViewModel.CurrentMpiItem.BatchNumber = objInspectionItemModel.BatchNumber;
                                    DetailViewModel.CurrentMpiItem.BatchNo = objInspectionItemModel.BatchNo;
                                    DetailViewModel.CurrentMpiItem.Temperature = objInspectionItemModel.Temperature;
                                }
                            }
                            // Pictures are cleared after the presets, so only photos loaded from a
                            // saved record reach the MPI photo slots.
                            DetailViewModel.CurrentMpiItem.InspectionItemPictures = null;
                            if (savedData != null && savedData.Count > 0)
                            {
                                // The saved MPI record wins over the presets and batch values set
                                // above. None of them survive once a record exists.
                                DetailViewModel.CurrentMpiItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentMpiItem.GetPictures();

                                var listPics = DetailViewModel.CurrentMpiItem.InspectionItemPictures;
                                // Same four-slot photo mapping as Test & Visual, into the MPI
                                // photo holder.
                                if (listPics.Count > 0) DetailViewModel.MpiPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.MpiPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.MpiPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.MpiPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;
                        case (int)ProcessCategory.DyePenetrant: // Dye Penetrant
                            // Dye penetrant draft, built from CurrentModel with ids zeroed.
                            DetailViewModel.CurrentDyePenItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentDyePenItem.Id = 0;
                            DetailViewModel.CurrentDyePenItem.ItemId = 0;
                            DetailViewModel.CurrentDyePenItem.CategoryId = catId;
                            DetailViewModel.CurrentDyePenItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            // With IsDORVERIXTracks true, the draft keeps CurrentModel's
                            // preparation, timing and batch values as copied.
                            if (!IsDORVERIXTracks)
                            {
                                DetailViewModel.CurrentDyePenItem.Preparation = "Cleaned";
                                DetailViewModel.CurrentDyePenItem.Installation = "Above 1000Lx";
                                DetailViewModel.CurrentDyePenItem.DwellTime = "15 minutes";
                                DetailViewModel.CurrentDyePenItem.DevTime = "10 minutes";

                                // Besides batch numbers and temperature, this copies the make
                                // types for penetrant, cleaner and developer and the cleaner batch
                                // number from one inspection item of the same sub-category.
                                InspectionItemModel objInspectionItemModel = new InspectionItem().GetFirst(DetailViewModel.CurrentDyePenItem.SubCategoryId);
                                if (objInspectionItemModel != null)
                                {
                                    DetailViewModel.CurrentDyePenItem.BatchNumber = objInspectionItemModel.BatchNumber;
                                    DetailViewModel.CurrentDyePenItem.MakeType = objInspectionItemModel?.MakeType;
                                    DetailViewModel.CurrentDyePenItem.ClrMakeType = objInspectionItemModel?.ClrMakeType;
                                    DetailViewModel.CurrentDyePenItem.DevpMakeType = objInspectionItemModel?.DevpMakeType;
                                    DetailViewModel.CurrentDyePenItem.BatchNo = objInspectionItemModel.BatchNo;
                                    DetailViewModel.CurrentDyePenItem.CleanerBatchNo = objInspectionItemModel.CleanerBatchNo;
                                    DetailViewModel.CurrentDyePenItem.Temperature = objInspectionItemModel.Temperature;
                                }
                            }
                            DetailViewModel.CurrentDyePenItem.InspectionItemPictures = null;

                            // A saved dye penetrant record replaces the draft together with its
                            // presets.
                            if (savedData != null && savedData.Count > 0)
                            {
                                DetailViewModel.CurrentDyePenItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentDyePenItem.GetPictures();

                                var listPics = DetailViewModel.CurrentDyePenItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;
                        case (int)ProcessCategory.Visual: // Visual
                            // Visual draft. It takes the same preset and batch fields as dye
                            // penetrant.
                            DetailViewModel.CurrentVisualItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentVisualItem.Id = 0;
                            DetailViewModel.CurrentVisualItem.ItemId = 0;
                            DetailViewModel.CurrentVisualItem.CategoryId = catId;
                            // Unlike most cases, this one falls back to 0 when the category has no
                            // sub-category. GetFirst is then called with 0 just below.
                            DetailViewModel.CurrentVisualItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault()?.Id ?? 0;
                            if (!IsDORVERIXTracks)
                            {
                                // Visual
                                DetailViewModel.CurrentVisualItem.Preparation = "Cleaned";
                                DetailViewModel.CurrentVisualItem.Installation = "Above 1000Lx";
                                DetailViewModel.CurrentVisualItem.DwellTime = "15 minutes";
                                DetailViewModel.CurrentVisualItem.DevTime = "10 minutes";

                                // Copies batch, make type and temperature fields from one
                                // inspection item of the draft's sub-category, as in the dye
                                // penetrant case.
                                InspectionItemModel objInspectionItemModel = new InspectionItem().GetFirst(DetailViewModel.CurrentVisualItem.SubCategoryId);
                                if (objInspectionItemModel != null)
                                {
                                    DetailViewModel.CurrentVisualItem.BatchNumber = objInspectionItemModel.BatchNumber;
                                    DetailViewModel.CurrentVisualItem.MakeType = objInspectionItemModel?.MakeType;
                                    DetailViewModel.CurrentVisualItem.ClrMakeType = objInspectionItemModel?.ClrMakeType;
                                    DetailViewModel.CurrentVisualItem.DevpMakeType = objInspectionItemModel?.DevpMakeType;
                                    DetailViewModel.CurrentVisualItem.BatchNo = objInspectionItemModel.BatchNo;
                                    DetailViewModel.CurrentVisualItem.CleanerBatchNo = objInspectionItemModel.CleanerBatchNo;
                                    DetailViewModel.CurrentVisualItem.Temperature = objInspectionItemModel.Temperature;
                                }
                            }
                            DetailViewModel.CurrentVisualItem.InspectionItemPictures = null;

                            if (savedData != null && savedData.Count > 0)
                            {
                                // A saved Visual record replaces the draft, and its first four
                                // pictures fill the visual photo slots.
                                DetailViewModel.CurrentVisualItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentVisualItem.GetPictures();

                                var listPics = DetailViewModel.CurrentVisualItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.VisualPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.VisualPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.VisualPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.VisualPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;
                        case (int)ProcessCategory.UltrasonicFlawDetection: // UltraSonic
                            // Ultrasonic draft. It is reached from the ultrasonic tab and also
                            // from the hidden-flaw tab, which is remapped to this category above.
                            DetailViewModel.CurrentUltraSonicItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentUltraSonicItem.Id = 0;
                            DetailViewModel.CurrentUltraSonicItem.ItemId = 0;
                            DetailViewModel.CurrentUltraSonicItem.CategoryId = catId;
                            // Falls back to sub-category 0 when none is found, as in the Visual
                            // case.
                            DetailViewModel.CurrentUltraSonicItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault()?.Id ?? 0;
                            if (!IsDORVERIXTracks)
                            {
                                // UltraSonic
                                DetailViewModel.CurrentUltraSonicItem.Preparation = "Cleaned";
                                DetailViewModel.CurrentUltraSonicItem.Installation = "Above 1000Lx";
                                DetailViewModel.CurrentUltraSonicItem.DwellTime = "15 minutes";
                                DetailViewModel.CurrentUltraSonicItem.DevTime = "10 minutes";

                                // Same batch, make type and temperature copy as the Visual and dye
                                // penetrant drafts.
                                InspectionItemModel objInspectionItemModel = new InspectionItem().GetFirst(DetailViewModel.CurrentUltraSonicItem.SubCategoryId);
                                if (objInspectionItemModel != null)
                                {
                                    DetailViewModel.CurrentUltraSonicItem.BatchNumber = objInspectionItemModel.BatchNumber;
                                    DetailViewModel.CurrentUltraSonicItem.MakeType = objInspectionItemModel?.MakeType;
                                    DetailViewModel.CurrentUltraSonicItem.ClrMakeType = objInspectionItemModel?.ClrMakeType;
                                    DetailViewModel.CurrentUltraSonicItem.DevpMakeType = objInspectionItemModel?.DevpMakeType;
                                    DetailViewModel.CurrentUltraSonicItem.BatchNo = objInspectionItemModel.BatchNo;
                                    DetailViewModel.CurrentUltraSonicItem.CleanerBatchNo = objInspectionItemModel.CleanerBatchNo;
                                    DetailViewModel.CurrentUltraSonicItem.Temperature = objInspectionItemModel.Temperature;
                                }
                            }
                            DetailViewModel.CurrentUltraSonicItem.InspectionItemPictures = null;

                            if (savedData != null && savedData.Count > 0)
                            {
                                // A saved ultrasonic record replaces the draft, keeping its stored
                                // ids.
                                DetailViewModel.CurrentUltraSonicItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentUltraSonicItem.GetPictures();

                                var listPics = DetailViewModel.CurrentUltraSonicItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);

                                // Linked assets are loaded only for a saved record whose UTAssets
                                // list is null or empty. The call uses the record's own Id and
                                // ItemId, so it runs after the record has replaced the draft. A
                                // new draft never triggers it.
                                if (DetailViewModel.CurrentUltraSonicItem.UTAssets == null || DetailViewModel.CurrentUltraSonicItem.UTAssets.Count == 0)
                                {
                                    DetailViewModel.LoadLinkedAssets(DetailViewModel.CurrentUltraSonicItem.Id, DetailViewModel.CurrentUltraSonicItem.ItemId);
                                }
                            }
                            break;
                        case (int)ProcessCategory.EddyCurrents: // Eddy Currents
                            // Eddy current draft, built from CurrentModel with ids zeroed.
                            DetailViewModel.CurrentEddyItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentEddyItem.Id = 0;
                            DetailViewModel.CurrentEddyItem.ItemId = 0;
                            DetailViewModel.CurrentEddyItem.CategoryId = catId;
                            DetailViewModel.CurrentEddyItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            if (!IsDORVERIXTracks)
                            {
                                // Eddy
                                DetailViewModel.CurrentEddyItem.Technique = "Absolute Weld Scan Probe";
                                // Preset eddy current settings and a standard observation text,
                                // applied only to a new draft when IsDORVERIXTracks is false.
                                DetailViewModel.CurrentEddyItem.Calibration = "Strike 0.5mm,1mm,2mm on Steel";
                                DetailViewModel.CurrentEddyItem.Probe = "Absolute Weld Scan Probe";
                                DetailViewModel.CurrentEddyItem.RelativeSensitivity = "1mm Set to 80% FSH";
                                DetailViewModel.CurrentEddyItem.Current = "9V-244V";
                                DetailViewModel.CurrentEddyItem.Phase = "45";
                                DetailViewModel.CurrentEddyItem.Frequency = "200 kHz";
                                DetailViewModel.CurrentEddyItem.Observation = "No relevant surface indications were observed at the time of inspection";
                                DetailViewModel.CurrentEddyItem.SWLUnit = "dB";

                                // From the matching inspection item only the calibration due date
                                // is copied. No batch fields are taken for this category.
                                InspectionItemModel objInspectionItemModel = new InspectionItem().GetFirst(DetailViewModel.CurrentEddyItem.SubCategoryId);
                                if (objInspectionItemModel != null)
                                {
                                    DetailViewModel.CurrentEddyItem.CalibrationDueDate = objInspectionItemModel.CalibrationDueDate;
                                }
                            }
                            DetailViewModel.CurrentEddyItem.InspectionItemPictures = null;

                            if (savedData != null && savedData.Count > 0)
                            {
                                // A saved eddy current record replaces the draft and its presets.
                                DetailViewModel.CurrentEddyItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentEddyItem.GetPictures();

                                var listPics = DetailViewModel.CurrentEddyItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);

                            }
                            break;
                        case (int)ProcessCategory.Quarantine: // Quarantine
                            // Quarantine has no presets and no IsDORVERIXTracks branch. The draft
                            // is a plain copy with cleared ids and pictures.
                            DetailViewModel.CurrentQuarantineItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentQuarantineItem.Id = 0;
                            DetailViewModel.CurrentQuarantineItem.ItemId = 0;
                            DetailViewModel.CurrentQuarantineItem.CategoryId = catId;
                            DetailViewModel.CurrentQuarantineItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            DetailViewModel.CurrentQuarantineItem.InspectionItemPictures = null;

                            if (savedData != null && savedData.Count > 0)
                            {
                                // A saved quarantine record replaces the draft, and its first four
                                // pictures fill the quarantine photo slots.
                                DetailViewModel.CurrentQuarantineItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentQuarantineItem.GetPictures();

                                var listPics = DetailViewModel.CurrentQuarantineItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;

                        case (int)ProcessCategory.Rejected:
                            // Rejected follows the Quarantine pattern: a plain copy with no
                            // presets, or the saved record with up to four photos.
                            DetailViewModel.CurrentRejectedItem = CurrentModel.CopyTo<ItemInspectionDataModel>();
                            DetailViewModel.CurrentRejectedItem.Id = 0;
                            DetailViewModel.CurrentRejectedItem.ItemId = 0;
                            DetailViewModel.CurrentRejectedItem.CategoryId = catId;
                            DetailViewModel.CurrentRejectedItem.SubCategoryId = new SubCategory().Get(new DORVERIX.Entities.SubCategoryModel { CategoryId = DetailViewModel.CurrentCategory }).FirstOrDefault().Id;
                            DetailViewModel.CurrentRejectedItem.InspectionItemPictures = null;

                            if (savedData != null && savedData.Count > 0)
                            {
                                DetailViewModel.CurrentRejectedItem = savedData.FirstOrDefault();
                                DetailViewModel.CurrentRejectedItem.GetPictures();

                                var listPics = DetailViewModel.CurrentRejectedItem.InspectionItemPictures;
                                if (listPics.Count > 0) DetailViewModel.RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage(listPics[0].PicturePath);
                                if (listPics.Count > 1) DetailViewModel.RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage(listPics[1].PicturePath);
                                if (listPics.Count > 2) DetailViewModel.RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage(listPics[2].PicturePath);
                                if (listPics.Count > 3) DetailViewModel.RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage(listPics[3].PicturePath);
                            }
                            break;

                        // GearBox builds nothing here. DetailViewModel.CurrentCategory has already
                        // been set to it above.
                        case (int)ProcessCategory.GearBox:
                            break;
                    }
                }

                // Puts the tab value back into the field. It matters when the hidden-flaw tab left
                // the ultrasonic category id in the field; in every other loaded case, catId
                // already equals value.
                SetProperty(ref _selectedTabIndex, value);

            }
        }

        /// <summary>
        /// First and last record positions on the current page. Both are stored only; no code in
        /// this file computes them.
        /// </summary>
        public int FirstIndex
        {
            get { return _firstIndex; }
            set { SetProperty(ref _firstIndex, value); }
        }

        public int LastIndex
        {
            get { return _lastIndex; }
            set { SetProperty(ref _lastIndex, value); }
        }

        /// <summary>
        /// Total record count behind the paging display, stored in _totalRecordss.
        /// </summary>
        public int TotalRecords
        {
            get { return _totalRecordss; }
            set { SetProperty(ref _totalRecordss, value); }
        }

        /// <summary>
        /// Current page position and the page count, kept as plain bindable values. No code in this
        /// file checks one against the other.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value); }
        }

        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value); }
        }

        /// <summary>
        /// Bindable flag that records whether the item has been saved. Only the setter through
        /// SetProperty is defined in this file.
        /// </summary>
        public bool IsItemSaved
        {
            get { return _isItemSaved; }
            set { SetProperty(ref _isItemSaved, value); }
        }
        #endregion
    }
}
