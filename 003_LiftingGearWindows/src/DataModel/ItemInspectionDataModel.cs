/*
 * Holds one inspected lifting-gear item as a bindable record: identity, certificate, test, exam
 * and equipment fields. Each setter stores its value and raises change notices through BaseModel's
 * SetProperty or RaisePropertyChanged. A few setters do more than store a value: setting ItemType
 * reloads the manufacturer and standard lists from SQLite, and setting InspectDate,
 * NextExamSelectedIndex or NextExamDuration recomputes DateNextThExam by adding months. Setting
 * Condition to Fail raises OnFailSelected, and PctSafeLoad and SWLUnit rewrite ProofLoad as a
 * number followed by a unit. Setters that call MarkDirty set IsModified, and the IDataErrorInfo
 * indexer returns required-field messages to the view.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// Validation is reported per column through the string indexer. Error always returns null, so
    /// no error is ever reported for the object as a whole.
    /// </summary>
    public class ItemInspectionDataModel : BaseModel,IDataErrorInfo
    {
        /// <summary>
        /// Backs Id. GetPictures and GetCraneLiftMedia pass this value as ItemMasterId when they
        /// look up related rows.
        /// </summary>
        private int _id;
        /// <summary>
        /// A plain auto-property with no change notice. No code in this class reads or writes it.
        /// </summary>
        public bool IsFailHandled { get; set; }

        private BitmapImage _thumbnailPicture;
        public BitmapImage ThumbnailPicture
        {
            get { return _thumbnailPicture; }
            set { SetProperty(ref _thumbnailPicture, value, "ThumbnailPicture"); }
        }

        private CorrectiveActionDataModel _correctiveActionDataModel;
        public CorrectiveActionDataModel CorrectiveActionDataModel
        {
            get { return _correctiveActionDataModel; }
            set
            {
                SetProperty(ref _correctiveActionDataModel, value, "CorrectiveActionDataModel");
            }
        }

        private List<ContainerEquipmentModel> _containerEquipList;
        public List<ContainerEquipmentModel> ContainerEquipList
        {
            get { return _containerEquipList; }
            set { SetProperty(ref _containerEquipList, value, "ContainerEquipList"); }
        }

        private List<InspectionItemPicturesModel> _pics;
        /// <summary>
        /// GetPictures replaces this list with only the rows whose IsDeleted is 0. The setter swaps
        /// the whole list, so bindings see a new instance rather than item-level changes.
        /// </summary>
        public List<InspectionItemPicturesModel> InspectionItemPictures
        {
            get
            {
                return _pics;
            }
            set
            {

                SetProperty(ref _pics, value, "InspectionItemPictures");
            }
        }

        private List<CraneLiftingMediaModel> _craneLMediaList;
        /// <summary>
        /// GetCraneLiftMedia fills this list with every row it receives for this item's Id, with no
        /// filter on deleted rows.
        /// </summary>
        public List<CraneLiftingMediaModel> CraneLMediaList
        {
            get { return _craneLMediaList; }
            set { SetProperty(ref _craneLMediaList, value, "CraneLMediaList"); }
        }

        private string _itemTypeName;


        private int _itemType;
        private int _manufacturerId;

        /// <summary>
        /// MarkDirty runs before the store and looks only at the old value. A first assignment onto
        /// 0 leaves IsModified unchanged, while any later assignment sets it, even one that repeats
        /// the current type.
        /// </summary>
        public int ItemType
        {
            get { return _itemType; }
            set
            {
                MarkDirty(_itemType, value);
                // The reload only runs when SetProperty reports a change, so setting the same item
                // type again does not query SQLite again.
                if (SetProperty(ref _itemType, value, "ItemType"))
                {
                    LoadManufacturers();
                }
            }
        }

        /// <summary>
        /// Changing the manufacturer does not reload any lists. It only flags IsModified once a
        /// non-zero id is replaced.
        /// </summary>
        public int ManufacturerId
        {
            get { return _manufacturerId; }
            set
            {
                MarkDirty(_manufacturerId, value);
                SetProperty(ref _manufacturerId, value, "ManufacturerId");
            }
        }






        public string ItemTypeName
        {
            get { return _itemTypeName; }
            set
            {
                SetProperty(ref _itemTypeName, value, "ItemTypeName");

            }
        }

        private int _categoryTypeId;
        public int CategoryTypeId
        {
            get { return _categoryTypeId; }
            set
            {
                SetProperty(ref _categoryTypeId, value, "CategoryTypeId");
            }
        }

        private int _locallocationid;
        public int LocalLocationId
        {
            get
            {
                return _locallocationid;
            }
            set
            {
                SetProperty(ref _locallocationid, value);
            }
        }

        private int _localstandardid;
        public int LocalStandardId
        {
            get { return _localstandardid; }
            set
            {
                SetProperty(ref _localstandardid, value);
            }
        }

        private int _localmanufactureid;
        public int LocalManufactureId
        {
            get
            {
                return _localmanufactureid;
            }
            set
            {
                SetProperty(ref _localmanufactureid, value);
            }
        }

        private int _localitemtypeid;
        public int LocalItemTypeId
        {
            get
            {
                return _localitemtypeid;
            }
            set
            {
                SetProperty(ref _localitemtypeid, value);
            }
        }

        private string _standardName;
        public string StandardName
        {
            get { return _standardName; }
            set
            {
                SetProperty(ref _standardName, value, "StandardName");

            }

        }

        private string _manufactureName;
        public string ManufactureName
        {
            get { return _manufactureName; }
            set
            {
                SetProperty(ref _manufactureName, value, "ManufactureName");

            }

        }

        private string _locationName;
        public string LocationName
        {
            get { return _locationName; }
            set
            {
                SetProperty(ref _locationName, value, "LocationName");

            }

        }

        private string _subCategory;
        public string SubCategory
        {
            get { return _subCategory; }
            set
            {
                SetProperty(ref _subCategory, value, "SubCategory");

            }
        }

        private int _categoryId;

        public int CategoryId
        {
            get { return _categoryId; }
            set
            {
                SetProperty(ref _categoryId, value, "CategoryId");

            }
        }

        /// <summary>
        /// When this class computes the value, it is written as yyyy-MM-dd text. This happens in
        /// the InspectDate, NextExamSelectedIndex and NextExamDuration setters.
        /// </summary>
        private string _dateNextThExam;
        public string DateNextThExam
        {
            get
            {
                return _dateNextThExam;
            }
            set
            {
                SetProperty(ref _dateNextThExam, value, "DateNextThExam");
            }
        }

        private string _dateLastThInspection;
        public string DateLastThInspection
        {
            get
            {
                return _dateLastThInspection;
            }
            set
            {
                SetProperty(ref _dateLastThInspection, value, "DateLastThInspection");
            }
        }
        /// <summary>
        /// Used as ItemMasterId by GetPictures and GetCraneLiftMedia. Set it before calling either
        /// method, or they look up rows for 0.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        private int _itemid;
        public int ItemId
        {
            get { return _itemid; }
            set
            {
                SetProperty(ref _itemid, value);
            }
        }

        private string _dpis;
        public string DPIS
        {
            get { return _dpis; }
            set
            {
                SetProperty(ref _dpis, value);
            }
        }

        private string _assetid;
        public string AssetID
        {
            get
            {
                return _assetid;
            }
            set
            {
                SetProperty(ref _assetid, value);
            }
        }

        private string _batchno;
        public string BatchNo
        {
            get { return _batchno; }
            set
            {
                SetProperty(ref _batchno, value);
            }
        }

        private string _batchnumber;
        /// <summary>
        /// BatchNumber is stored separately from BatchNo, and neither setter writes to the other.
        /// </summary>
        public string BatchNumber
        {
            get { return _batchnumber; }
            set { SetProperty(ref _batchnumber, value); }
        }

        private string _boom;
        public string Boom
        {
            get { return _boom; }
            set { SetProperty(ref _boom, value); }
        }

        private string _boomlength;
        public string BoomLength
        {
            get { return _boomlength; }
            set { SetProperty(ref _boomlength, value); }
        }

        private string _boomtype;
        public string BoomType
        {
            get { return _boomtype; }
            set { SetProperty(ref _boomtype, value); }
        }

        private string _boomradius;
        public string BoomRadius
        {
            get
            {
                return _boomradius;
            }
            set
            {
                SetProperty(ref _boomradius, value);
            }
        }

        private string _calibration;
        public string Calibration
        {
            get { return _calibration; }
            set { SetProperty(ref _calibration, value); }
        }

        private string _calibrationblockname;
        public string CalibrationBlockName
        {
            get { return _calibrationblockname; }
            set { SetProperty(ref _calibrationblockname, value); }
        }

        private string _calibrationduedate;
        public string CalibrationDueDate
        {
            get { return _calibrationduedate; }
            set { SetProperty(ref _calibrationduedate, value); }
        }

        private string _calibrationequipment;
        public string CalibrationEquipment
        {
            get { return _calibrationequipment; }
            set { SetProperty(ref _calibrationequipment, value); }
        }

        private string _testcertdate;
        public string TestCertDate
        {
            get { return _testcertdate; }
            set { SetProperty(ref _testcertdate, value); }
        }

        private int _certid;
        public int CertId
        {
            get { return _certid; }
            set { SetProperty(ref _certid, value); }
        }

        private string _testcertnum;
        public string TestCertNum
        {
            get { return _testcertnum; }
            set { SetProperty(ref _testcertnum, value); }
        }

        private int _certtype;
        public int CertType
        {
            get { return _certtype; }
            set { SetProperty(ref _certtype, value); }
        }

        private string _clienttestprocedurenumber;
        public string ClientTestProcedureNumber
        {
            get { return _clienttestprocedurenumber; }
            set { SetProperty(ref _clienttestprocedurenumber, value); }
        }

        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        /// <summary>
        /// A plain auto-property with no change notice. Bindings that need to react to it must be
        /// refreshed another way.
        /// </summary>
        public bool IsCorrectivePopupOpen { get; set; }

        private string _condition;
        /// <summary>
        /// Does not use SetProperty, so that it can raise OnFailSelected after the value is stored.
        /// MarkDirty runs before the equality check, so assigning the same non-null condition again
        /// still sets IsModified.
        /// </summary>
        public string Condition
        {
            get { return _condition; }
            set
            {
                MarkDirty(_condition, value);
                // An unchanged value returns early, with no notice and no event. So OnFailSelected
                // fires only when the condition moves into Fail: Pass to " fail " fires because
                // the value is trimmed and compared ignoring case, while Fail to Fail does not.
                if (_condition == value) return;
                _condition = value;
                OnPropertyChanged(nameof(Condition));

                // Trigger the event if value is Fail
                if (string.Equals(_condition?.Trim(), "Fail", StringComparison.OrdinalIgnoreCase))
                {
                    // Raised after the field and its change notice are updated, so handlers
                    // reading Condition see the new value.
                    RaiseFailSelected();
                }
            }
        }

        /// <summary>
        /// Public so that callers can raise the Fail event again without changing Condition. With
        /// no subscribers the null-conditional call does nothing.
        /// </summary>
        public void RaiseFailSelected()
        {
            OnFailSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers receive this item as sender and EventArgs.Empty. The Condition setter is the
        /// only place in this class that fires it.
        /// </summary>
        public event EventHandler OnFailSelected;
        /// <summary>
        /// Condition, IsModified and ManufacturersListRopeAccess notify through this, on
        /// BaseModel's PropertyChanged like every other property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }



        /// <summary>
        /// A plain auto-property. Nothing in this class writes it, and the Condition setter leaves
        /// it unchanged.
        /// </summary>
        public string OriginalCondition { get; set; }

        private string _consumables;
        public string Consumables
        {
            get { return _consumables; }
            set { SetProperty(ref _consumables, value); }
        }

        private string _current;
        public string Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value); }
        }

        private string _dateremovedfromservice;
        public string DateRemovedFromService
        {
            get { return _dateremovedfromservice; }
            set { SetProperty(ref _dateremovedfromservice, value); }
        }

        private string _defects;
        public string Defects
        {
            get { return _defects; }
            set { SetProperty(ref _defects, value); }
        }

        private string _demagnetisation;
        public string Demagnetisation
        {
            get { return _demagnetisation; }
            set { SetProperty(ref _demagnetisation, value); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            // MarkDirty runs first, so replacing a description that was not null, even an empty
            // one, flags IsModified.
            set { MarkDirty(_description, value); SetProperty(ref _description, value); }
        }

        private string _equiptype;
        public string EquipType
        {
            get { return _equiptype; }
            set { SetProperty(ref _equiptype, value); }
        }

        private string _equipmentno;
        public string EquipmentNo
        {
            get { return _equipmentno; }
            set { SetProperty(ref _equipmentno, value); }
        }

        private string _frequency;
        public string Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value); }
        }

        private string _gain;
        public string Gain
        {
            get { return _gain; }
            set { SetProperty(ref _gain, value); }
        }

        private string _imonumber;
        public string IMONumber
        {
            get { return _imonumber; }
            set { SetProperty(ref _imonumber, value); }
        }

        private string _inspectedAreas;
        public string InspectedAreas
        {
            get { return _inspectedAreas; }
            set { SetProperty(ref _inspectedAreas, value); }
        }

        private string _inspectdate;
        /// <summary>
        /// The next-exam recompute below runs on every assignment, even when SetProperty finds the
        /// value unchanged.
        /// </summary>
        public string InspectDate
        {

            get { return _inspectdate; }
            set
            {

                // MarkDirty runs before the store, so only replacing an existing date flags
                // IsModified; filling it from null does not.
                MarkDirty(_inspectdate, value);

                SetProperty(ref _inspectdate, value);


                // The next exam date is recomputed here only when a duration is set, which the
                // combo index gives from 3 months up.
                if (_nextExamDuration > 0)
                {
                    // Null is the only case that shows the modal dialog, and DateNextThExam is
                    // left as it was. An empty string or the text "null" is skipped silently.
                    if (value == null)
                    {
                        frmMessageBox msg = new frmMessageBox();
                        msg.Message = "Please Enter Inspect Date Before";
                        msg.BoxTitle = "Inspection Management System";
                        msg.SubmitText = "OK, Got It";
                        msg.ShowDialog();
                    }
                    else if (!string.IsNullOrEmpty(value) && value != "null")
                    {
                        // Parsed with en-US rules, so slash dates are month first. For example,
                        // "03/04/2024" is 4 March, and with a 6-month duration DateNextThExam
                        // becomes "2024-09-04". Text that cannot be parsed makes
                        // Convert.ToDateTime throw out of this setter.
                        DateTime dateTime2 = Convert.ToDateTime(value, new CultureInfo("en-US"));
                        // AddMonths clamps to the end of the target month. For example,
                        // "01/31/2024" plus 3 months gives "2024-04-30".
                        dateTime2 = dateTime2.AddMonths(Convert.ToInt32(_nextExamDuration));
                        DateNextThExam = dateTime2.ToString("yyyy-MM-dd");
                    }
                }
            }
        }

        private int _inspectionunitid;
        public int InspectionUnitId
        {
            get { return _inspectionunitid; }
            set { SetProperty(ref _inspectionunitid, value); }
        }

        private int _inspectorid;
        /// <summary>
        /// MarkDirty sees 0 as default, so assigning the first inspector leaves IsModified alone
        /// and changing to another one sets it.
        /// </summary>
        public int InspectorId
        {
            get
            {
                return _inspectorid;
            }
            set
            {
                MarkDirty(_inspectorid, value);
                SetProperty(ref _inspectorid, value);
            }
        }

        private string _chassisNumber;
        public string ChassisNumber
        {
            get
            {
                return _chassisNumber;
            }
            set
            {
                SetProperty(ref _chassisNumber, value, nameof(ChassisNumber));
            }
        }

        private string _previousLoadTest;
        public string PreviousLoadTest
        {
            get
            {
                return _previousLoadTest;
            }
            set
            {
                SetProperty(ref _previousLoadTest, value, nameof(PreviousLoadTest));
            }
        }


        private string _previousInspection;
        public string PreviousInspection
        {
            get
            {
                return _previousInspection;
            }
            set
            {
                SetProperty(ref _previousInspection, value, nameof(PreviousInspection));
            }
        }

        private string _loadChart;
        public string LoadChart
        {
            get
            {
                return _loadChart;
            }
            set
            {
                SetProperty(ref _loadChart, value, nameof(LoadChart));
            }
        }

        private string _operationManual;
        public string OperationManual
        {
            get
            {
                return _operationManual;
            }
            set
            {
                SetProperty(ref _operationManual, value, nameof(OperationManual));
            }
        }

        private string _dailyCheck;
        public string DailyCheck
        {
            get
            {
                return _dailyCheck;
            }
            set
            {
                SetProperty(ref _dailyCheck, value, nameof(DailyCheck));
            }
        }

        private string _speedLimit;
        public string SpeedLimit
        {
            get
            {
                return _speedLimit;
            }
            set
            {
                SetProperty(ref _speedLimit, value, nameof(SpeedLimit));
            }
        }

        private string _inspectionScope;
        public string InspectionScope
        {
            get
            {
                return _inspectionScope;
            }
            set
            {
                SetProperty(ref _inspectionScope, value, nameof(InspectionScope));
            }
        }

        private string _oemCertificate;
        public string OEMCertificate
        {
            get
            {
                return _oemCertificate;
            }
            set
            {
                SetProperty(ref _oemCertificate, value, nameof(OEMCertificate));
            }
        }

        private int _standardid;
        public int StandardId
        {
            get { return _standardid; }
            set { SetProperty(ref _standardid, value); }
        }

        private ObservableCollection<ManufacturerModel> _manufacturersListTestVisual;
        /// <summary>
        /// Filled by LoadManufacturers from the same query results as ManufacturersListRopeAccess,
        /// but as a separate collection instance.
        /// </summary>
        public ObservableCollection<ManufacturerModel> ManufacturersListTestVisual
        {
            get { return _manufacturersListTestVisual; }
            set
            {
                SetProperty(ref _manufacturersListTestVisual, value, "ManufacturersListTestVisual");

            }

        }

        private ObservableCollection<ManufacturerModel> _manufacturersListRopeAccess;
        /// <summary>
        /// Unlike its sibling lists, this setter assigns the field directly and always raises a
        /// notice, even when the same instance or null is set again.
        /// </summary>
        public ObservableCollection<ManufacturerModel> ManufacturersListRopeAccess
        {
            get
            {
                return _manufacturersListRopeAccess;
            }
            set
            {
                _manufacturersListRopeAccess = value;

                OnPropertyChanged("ManufacturersListRopeAccess");
            }
        }

        private ObservableCollection<StandardModel> _standardsTestVisual;
        /// <summary>
        /// LoadManufacturers fills this and StandardsRopeAccess with the same standards in the same
        /// order, newest CreatedOn first.
        /// </summary>
        public ObservableCollection<StandardModel> StandardsTestVisual
        {
            get { return _standardsTestVisual; }
            set
            {
                SetProperty(ref _standardsTestVisual, value);

            }
        }

        private ObservableCollection<StandardModel> _standardsRopeAccess;
        public ObservableCollection<StandardModel> StandardsRopeAccess
        {
            get
            {
                return _standardsRopeAccess;
            }
            set
            {
                SetProperty(ref _standardsRopeAccess, value);
            }
        }

        private int _locationid;
        /// <summary>
        /// Only replacing a non-zero location flags IsModified. The indexer reports any value of 0
        /// or below as missing.
        /// </summary>
        public int LocationId
        {
            get { return _locationid; }
            set
            {
                MarkDirty(_locationid, value);

                SetProperty(ref _locationid, value);

            }
        }


        private ObservableCollection<LocationModel> _locationsList;
        /// <summary>
        /// LoadLocations fills this with location rows that are not deleted, sorted by name.
        /// </summary>
        public ObservableCollection<LocationModel> LocationsList
        {
            get { return _locationsList; }
            set
            {
                SetProperty(ref _locationsList, value, "LocationsList");

            }
        }
        /// <summary>
        /// Rebuilds all four manufacturer and standard lists for the current ItemType. The lists
        /// are cleared and nulled first, then refilled from one manufacturer query and one
        /// standards lookup. The ItemType setter calls it after a change, and it can also be called
        /// directly.
        /// </summary>
        public void LoadManufacturers()
        {


            // With no positive item type the method returns before touching anything, so the
            // previous lists stay in place.
            if (this.ItemType <= 0)
            {
                return;
            }



            // The old rope-access collection is emptied first, so any view still holding that
            // instance sees it empty. Then all four lists are set to null, each with its own
            // change notice, before the new ones are assigned.
            ManufacturersListRopeAccess?.Clear();
            ManufacturersListRopeAccess = null;
            ManufacturersListTestVisual = null;
            StandardsTestVisual = null;
            StandardsRopeAccess = null;

            // Selects manufacturers linked to the item type in one of two ways: rows with a
            // non-zero ManufactureId match on manufacturerid, and rows whose ManufactureId is 0
            // match their local Id against LocalManId. ManufactureName is built as name(address).
            // In SQLite a NULL address makes the whole concatenated name NULL.
            string q = $@"
            SELECT DISTINCT 
                ManufactureId, 
                manufacturename || '(' || address || ')' AS ManufactureName, 
                Address, 
                ItemtypeId, 
                SyncId, 
                IsUpdated, 
                IsDeleted, 
                Id 
            FROM manufacturer 
            WHERE 
                (ManufactureId != 0 AND ManufactureId IN 
                    (SELECT manufacturerid FROM item_type_manufacturer WHERE itemtypeid = {ItemType}))
                OR 
                (ManufactureId = 0 AND Id IN 
                    (SELECT LocalManId FROM item_type_manufacturer WHERE itemtypeid = '{ItemType}'))";

            // Past the guard, ItemType is above zero, so this filter uses ItemType as the
            // item-type id.
            List<StandardModel> standards = new Standards().Get(new StandardModel()
            {
                ItemtypeID = this.ItemType == 0 ? this.LocalItemTypeId : this.ItemType
            });

            // Sorted newest first by CreatedOn, so the most recently created standard comes first
            // in both standard lists.
            var sortedStandards = standards
                .OrderByDescending(x => x.CreatedOn)
                .ToList();

            var results = SQLite.GetAll<ManufacturerModel>("", q);

            foreach (var item in results)
            {
                // Removes the empty brackets left when the address is an empty string. For
                // example, "Brand()" becomes "Brand", while "Brand(North Yard)" is kept as it is.
                // Every "()" in the name is removed.
                if (!string.IsNullOrEmpty(item.ManufactureName) && item.ManufactureName.Contains("()"))
                    item.ManufactureName = item.ManufactureName.Replace("()", "").Trim();
            }

            // Each list gets its own ObservableCollection built from the same results. Adding to
            // or removing from one does not change the membership of the other.
            ManufacturersListRopeAccess = new ObservableCollection<ManufacturerModel>(results);
            ManufacturersListTestVisual = new ObservableCollection<ManufacturerModel>(results); ;
            StandardsTestVisual = new ObservableCollection<StandardModel>(sortedStandards);
            StandardsRopeAccess = new ObservableCollection<StandardModel>(sortedStandards);
        }




        /// <summary>
        /// Reads every non-deleted location with its internal rig id, ordered by name, and assigns
        /// a new collection to LocationsList, replacing any earlier one.
        /// </summary>
        private void LoadLocations()
        {
            string qry = "SELECT LocationId, LocationName, InternalRigLocationId FROM location WHERE IsDeleted = 0 ORDER BY LocationName";
            var results = SQLite.GetAll<LocationModel>("", qry);
            LocationsList = new ObservableCollection<LocationModel>(results);
        }

        private string _itemvalidity;
        public string ItemValidity
        {
            get { return _itemvalidity; }
            set { SetProperty(ref _itemvalidity, value); }
        }

        private int _jobno;
        public int JobNo
        {
            get { return _jobno; }
            set { SetProperty(ref _jobno, value); }
        }

        private string _lotnumber;
        public string LotNumber
        {
            get { return _lotnumber; }
            set { SetProperty(ref _lotnumber, value); }
        }

        private string _magnettype;
        public string MagnetType
        {
            get { return _magnettype; }
            set { SetProperty(ref _magnettype, value); }
        }

        private string _mainauxiliaryhoist;
        public string MainAuxiliaryHoist
        {
            get { return _mainauxiliaryhoist; }
            set { SetProperty(ref _mainauxiliaryhoist, value); }
        }

        private string _maketype;
        public string MakeType
        {
            get { return _maketype; }
            set { SetProperty(ref _maketype, value); }
        }
        private string _devpMakeType;
        public string DevpMakeType
        {
            get { return _devpMakeType; }
            set { SetProperty(ref _devpMakeType, value); }
        }
        private string _clrMakeType;
        public string ClrMakeType
        {
            get { return _clrMakeType; }
            set { SetProperty(ref _clrMakeType, value); }
        }

        private string _manufacturedate;
        public string ManufactureDate
        {
            get { return _manufacturedate; }
            set { SetProperty(ref _manufacturedate, value); }
        }

        private string _material;
        public string Material
        {
            get { return _material; }
            set { SetProperty(ref _material, value); }
        }

        private string _methodrecording;
        public string MethodRecording
        {
            get { return _methodrecording; }
            set { SetProperty(ref _methodrecording, value); }
        }

        private string _minimumrequirements;
        public string MinimumRequirements
        {
            get { return _minimumrequirements; }
            set { SetProperty(ref _minimumrequirements, value); }
        }

        private string _modelno;
        public string ModelNo
        {
            get { return _modelno; }
            set { SetProperty(ref _modelno, value); }
        }

        private string _orderno;
        public string OrderNo
        {
            get { return _orderno; }
            set { SetProperty(ref _orderno, value); }
        }
        private string _ordernum;
        public string OrderNum
        {
            get { return _ordernum; }
            set { SetProperty(ref _ordernum, value); }
        }

        private string _phase;
        public string Phase
        {
            get { return _phase; }
            set { SetProperty(ref _phase, value); }
        }

        private string _preparation;
        public string Preparation
        {
            get { return _preparation; }
            set { SetProperty(ref _preparation, value); }
        }

        private string _probe;
        public string Probe
        {
            get { return _probe; }
            set { SetProperty(ref _probe, value); }
        }

        private string _proofload;
        public string ProofLoad
        {
            get { return _proofload; }
            set { SetProperty(ref _proofload, value); }
        }

        private string _qualification;
        public string Qualification
        {
            get { return _qualification; }
            set { SetProperty(ref _qualification, value); }
        }

        private string _quantity;
        public string Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // MarkDirty runs before the store. Replacing any quantity that was not null,
                // including an empty string, flags IsModified.
                MarkDirty(_quantity, value);
                SetProperty(ref _quantity, value);
            }
        }

        private string _rating;
        public string Rating
        {
            get { return _rating; }
            set { SetProperty(ref _rating, value); }
        }

        private string _relativesensitivity;
        public string RelativeSensitivity
        {
            get { return _relativesensitivity; }
            set { SetProperty(ref _relativesensitivity, value); }
        }

        private string _restriction;
        public string Restriction
        {
            get { return _restriction; }
            set { SetProperty(ref _restriction, value); }
        }

        private string _result;
        public string Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        private string _safeload;
        public string SafeLoad
        {
            get
            {

                return _safeload;
            }
            set
            {

                SetProperty(ref _safeload, value);
            }
        }

        private string _serialno;
        public string SerialNo
        {
            get { return _serialno; }
            // Flags IsModified once a non-null serial number is replaced. The indexer reports a
            // blank or whitespace value as missing.
            set { MarkDirty(_serialno, value); SetProperty(ref _serialno, value); }
        }

        private string _servicedate;
        public string ServiceDate
        {
            get { return _servicedate; }
            set { SetProperty(ref _servicedate, value); }
        }

        private string _size;
        public string Size
        {
            get { return _size; }
            set { SetProperty(ref _size, value); }
        }

        private string _stageofexam;
        public string StageOfExam
        {
            get { return _stageofexam; }
            set { SetProperty(ref _stageofexam, value); }
        }

        private string _status;
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        private string _structure;
        public string Structure
        {
            get { return _structure; }
            set { SetProperty(ref _structure, value); }
        }
        private int _subcategoryid;
        /// <summary>
        /// Any sub-category other than 1 clears IsTestLoad, which also clears the shared
        /// Globals.IsLoadTestChecked flag. This happens on every assignment, even when the id is
        /// unchanged.
        /// </summary>
        public int SubCategoryId
        {
            get { return _subcategoryid; }
            set
            {
                SetProperty(ref _subcategoryid, value);
                if (value != 1) IsTestLoad = false;
            }
        }

        private string _technique;
        public string Technique
        {
            get { return _technique; }
            set { SetProperty(ref _technique, value); }
        }

        private string _testprocedurenumber;
        public string TestProcedureNumber
        {
            get { return _testprocedurenumber; }
            set { SetProperty(ref _testprocedurenumber, value); }
        }

        private string _testweight;
        public string TestWeight
        {
            get { return _testweight; }
            set { SetProperty(ref _testweight, value); }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _wireropedia;
        public string WireRopeDia
        {
            get { return _wireropedia; }
            set { SetProperty(ref _wireropedia, value); }
        }

        private string _createdby;
        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }

        private string _modifiedby;
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }

        private DateTime _createdon;
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }

        private DateTime _modifiedon;
        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }

        private string _classNo;
        public string ClassNo
        {
            get { return _classNo; }
            set { SetProperty(ref _classNo, value); }
        }

        private string _issueDate;
        public string IssueDate
        {
            get { return _issueDate; }
            set { SetProperty(ref _issueDate, value); }
        }

        private string _capacity;
        public string Capacity
        {
            get { return _capacity; }
            set { SetProperty(ref _capacity, value); }
        }

        private string _observation;
        public string Observation
        {
            get { return _observation; }
            set { SetProperty(ref _observation, value); }
        }

        private string _swl;
        public string SWL
        {
            get { return _swl; }
            set { SetProperty(ref _swl, value); }
        }

        private string _tareWeight;
        public string TareWeight
        {
            get { return _tareWeight; }
            set { SetProperty(ref _tareWeight, value); }
        }

        private string _payload;
        public string PayLoad
        {
            get { return _payload; }
            set { SetProperty(ref _payload, value); }
        }

        private string _maxgrossweight;
        public string MaxGrossWeight
        {
            get { return _maxgrossweight; }
            set { SetProperty(ref _maxgrossweight, value); }
        }

        private string _mpiCertNum;
        public string MPICertNum
        {
            get { return _mpiCertNum; }
            set { SetProperty(ref _mpiCertNum, value); }
        }

        private string _mpiCertDate;
        public string MPICertDate
        {
            get { return _mpiCertDate; }
            set { SetProperty(ref _mpiCertDate, value); }
        }

        private string _examParticulars;
        public string ExamParticulars
        {
            get { return _examParticulars; }
            set { SetProperty(ref _examParticulars, value); }
        }

        private string _isFirstExam;
        public string IsFirstExam
        {
            get { return _isFirstExam; }
            set { SetProperty(ref _isFirstExam, value); }
        }

        private string _isEquipInstalled;
        public string IsEquipInstalled
        {
            get { return _isEquipInstalled; }
            set { SetProperty(ref _isEquipInstalled, value); }
        }

        private string _mpiCompany;
        public string MPICompany
        {
            get { return _mpiCompany; }
            set { SetProperty(ref _mpiCompany, value); }
        }

        private string _testerCompany;
        public string TesterCompany
        {
            get { return _testerCompany; }
            set { SetProperty(ref _testerCompany, value); }
        }

        private string _dValue;
        public string DValue
        {
            get { return _dValue; }
            set { SetProperty(ref _dValue, value); }
        }

        private string _tValue;
        public string TValue
        {
            get { return _tValue; }
            set { SetProperty(ref _tValue, value); }
        }

        private string _pctSafeLoad;
        /// <summary>
        /// Computes ProofLoad as SafeLoad plus the given percentage of it, followed by SWLUnit. For
        /// example, SafeLoad "10", percentage "25" and unit "t" give 10*25/100+10 = 12.5, so
        /// ProofLoad becomes "12.5 t". SafeLoad must be set first for the result to use it.
        /// </summary>
        public string PctSafeLoad
        {
            get { return _pctSafeLoad; }
            set
            {
                SetProperty(ref _pctSafeLoad, value);

                try
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        // A null or empty percentage clears ProofLoad outright, rather than
                        // leaving the last computed value.
                        ProofLoad = ""; // nothing to compute
                    }
                    else
                    {
                        double safeLoadValue = Convert.ToDouble(this.SafeLoad);
                        double pctValue = Convert.ToDouble(value);

                        // Computed as safe load times (1 + pct/100). For example, 25% on 10 gives
                        // 12.5.
                        double computedLoad = (safeLoadValue * pctValue) / 100.0 + safeLoadValue;

                        // Set ProofLoad with unit
                        ProofLoad = computedLoad.ToString() + " " + SWLUnit;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private string _measurementReading;
        public string MeasurementReading
        {
            get { return _measurementReading; }
            set { SetProperty(ref _measurementReading, value); }
        }

        private string _drawingRefNo;
        public string DrawingRefNo
        {
            get { return _drawingRefNo; }
            set { SetProperty(ref _drawingRefNo, value); }
        }

        private string _loadCell;
        public string LoadCell
        {
            get { return _loadCell; }
            set { SetProperty(ref _loadCell, value); }
        }

        private string _installation;
        public string Installation
        {
            get { return _installation; }
            set { SetProperty(ref _installation, value); }
        }

        private string _cleanerBatchNo;
        public string CleanerBatchNo
        {
            get { return _cleanerBatchNo; }
            set { SetProperty(ref _cleanerBatchNo, value); }
        }

        private string _acceptCriteria;
        public string AcceptCriteria
        {
            get { return _acceptCriteria; }
            set { SetProperty(ref _acceptCriteria, value); }
        }

        private string _lightIntensity;
        public string LightIntensity
        {
            get { return _lightIntensity; }
            set { SetProperty(ref _lightIntensity, value); }
        }

        private string _lightMeterSN;
        public string LightMeterSN
        {
            get { return _lightMeterSN; }
            set { SetProperty(ref _lightMeterSN, value); }
        }

        private string _detectionMedia;
        public string DetectionMedia
        {
            get { return _detectionMedia; }
            set { SetProperty(ref _detectionMedia, value); }
        }

        private string _temperature;
        public string Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value); }
        }

        private string _dwellTime;
        public string DwellTime
        {
            get { return _dwellTime; }
            set { SetProperty(ref _dwellTime, value); }
        }

        private string _devTime;
        public string DevTime
        {
            get { return _devTime; }
            set { SetProperty(ref _devTime, value); }
        }

        private string _removalMethod;
        public string RemovalMethod
        {
            get { return _removalMethod; }
            set { SetProperty(ref _removalMethod, value); }
        }

        private string _stCheck;
        public string STCheck
        {
            get { return _stCheck; }
            set { SetProperty(ref _stCheck, value); }
        }

        private string _qcCheck;
        public string QCCheck
        {
            get { return _qcCheck; }
            set { SetProperty(ref _qcCheck, value); }
        }

        private string _swlUnit;
        /// <summary>
        /// Changing the unit rewrites the unit suffix on ProofLoad and keeps the number. For
        /// example, "12.5 t" with the unit changed to kg becomes "12.5 kg", and clearing the unit
        /// leaves "12.5".
        /// </summary>
        public string SWLUnit
        {
            get { return _swlUnit; }
            set
            {
                // Returning early on the same unit leaves ProofLoad unchanged, and so does a
                // ProofLoad that is null or empty.
                if (_swlUnit == value) return;
                SetProperty(ref _swlUnit, value);

                if (string.IsNullOrEmpty(ProofLoad)) return;

                string s = ProofLoad.Trim();
                // Only the text before the first space is kept as the number, so any old unit is
                // dropped before the new one is added.
                int idx = s.IndexOf(' ');
                if (idx >= 0) s = s.Substring(0, idx).Trim();

                ProofLoad = string.IsNullOrEmpty(value) ? s : s + " " + value;
            }
        }

        private string _preperation;
        public string Preperation
        {
            get { return _preperation; }
            set { SetProperty(ref _preperation, value); }
        }

        private string _process;
        public string Process
        {
            get { return _process; }
            set { SetProperty(ref _process, value); }
        }

        private string _indicator;
        public string Indicator
        {
            get { return _indicator; }
            set { SetProperty(ref _indicator, value); }
        }

        private string _particles;
        public string Particles
        {
            get { return _particles; }
            set { SetProperty(ref _particles, value); }
        }

        private string _powderConc;
        public string PowderConc
        {
            get { return _powderConc; }
            set { SetProperty(ref _powderConc, value); }
        }

        private string _wetFluorescent;
        public string WetFluorescent
        {
            get { return _wetFluorescent; }
            set { SetProperty(ref _wetFluorescent, value); }

        }

        private string _dryPowder;
        public string DryPowder
        {
            get { return _dryPowder; }
            set { SetProperty(ref _dryPowder, value); }
        }

        private string _reportType;
        public string ReportType
        {
            get { return _reportType; }
            set { SetProperty(ref _reportType, value); }
        }



        private bool _isTestLoad;
        /// <summary>
        /// Every assignment, including an unchanged one, is mirrored into the shared
        /// Globals.IsLoadTestChecked flag. Whichever item was set last decides that flag.
        /// </summary>
        public bool IsTestLoad
        {
            get { return _isTestLoad; }
            set
            {
                SetProperty(ref _isTestLoad, value);
                Globals.IsLoadTestChecked = value; // sync
            }
        }

        private int _nextExamSelectedIndex;

        /// <summary>
        /// Maps the combo index to a duration in months: 0 to 3, 1 to 6, 2 to 12, 3 to 24, 4 to 48
        /// and 5 to 60. Any other index, such as -1, falls back to 6.
        /// </summary>
        public int NextExamSelectedIndex
        {
            get { return _nextExamSelectedIndex; }
            set
            {
                if (SetProperty(ref _nextExamSelectedIndex, value, "NextExamSelectedIndex"))
                {
                    int duration = 6;
                    switch (value)
                    {
                        case 0: duration = 3; break;
                        case 1: duration = 6; break;
                        case 2: duration = 12; break;
                        case 3: duration = 24; break;
                        case 4: duration = 48; break;
                        case 5: duration = 60; break;
                    }

                    // Update backing field
                    _nextExamDuration = duration;

                    // Recalculate DateNextThExam
                    if (!string.IsNullOrEmpty(InspectDate) && InspectDate != "null")
                    {
                        DateTime inspDate;
                        // Parses with DateTime.TryParse under the current culture, not en-US as
                        // the InspectDate setter does. Text that cannot be parsed is skipped
                        // silently. For example, index 3 with "2024-01-15" gives "2026-01-15".
                        if (DateTime.TryParse(InspectDate, out inspDate))
                        {
                            DateNextThExam = inspDate.AddMonths(duration).ToString("yyyy-MM-dd");
                        }
                    }
                }
            }
        }

        private int _nextExamDuration;
        /// <summary>
        /// Sets the matching combo index, then recomputes DateNextThExam using en-US parsing. Text
        /// that cannot be parsed makes Convert.ToDateTime throw.
        /// </summary>
        public int NextExamDuration
        {
            get { return _nextExamDuration; }
            set
            {
                SetProperty(ref _nextExamDuration, value, "NextExamDuration");

                // Update combobox SelectedIndex based on _nextExamDuration
                if (_nextExamDuration == 3)
                    NextExamSelectedIndex = 0;
                else if (_nextExamDuration == 6)
                    NextExamSelectedIndex = 1;
                else if (_nextExamDuration == 12)
                    NextExamSelectedIndex = 2;
                else if (_nextExamDuration == 24)
                    NextExamSelectedIndex = 3;
                else if (_nextExamDuration == 48)
                    NextExamSelectedIndex = 4;
                else if (_nextExamDuration == 60)
                    NextExamSelectedIndex = 5;
                else
                    NextExamSelectedIndex = 1; // default

                // Trigger recalculation of DateNextThExam
                if (!string.IsNullOrEmpty(this.InspectDate) && this.InspectDate != "null")
                {
                    DateTime dateTime2 = Convert.ToDateTime(this.InspectDate, new CultureInfo("en-US"));
                    dateTime2 = dateTime2.AddMonths(Convert.ToInt32(_nextExamDuration));
                    DateNextThExam = dateTime2.ToString("yyyy-MM-dd");
                }
            }
        }

        private bool _isNameplate;
        public bool IsNameplate
        {
            get
            {
                return _isNameplate;
            }
            set
            {
                SetProperty(ref _isNameplate, value);
            }
        }

        private string _height;
        public string Height
        {
            get
            {
                return _height;
            }
            set
            {
                SetProperty(ref _height, value);
            }
        }


        private string _windVelocity;
        public string WindVelocity
        {
            get
            {
                return _windVelocity;
            }
            set
            {
                SetProperty(ref _windVelocity, value);
            }
        }
        private bool _isManufDrawing;
        public bool IsManufDrawing
        {
            get
            {
                return _isManufDrawing;
            }
            set
            {
                SetProperty(ref _isManufDrawing, value);
            }
        }

        private string _mastPosition;
        public string MastPosition
        {
            get
            {
                return _mastPosition;
            }
            set
            {
                SetProperty(ref _mastPosition, value);
            }
        }

        private string _internalId;
        public string InternalId
        {
            get
            {
                return _internalId;
            }
            set
            {
                SetProperty(ref _internalId, value);
            }
        }


        private string _invoice;
        public string Invoice
        {
            get
            {
                return _invoice;
            }
            set
            {
                SetProperty(ref _invoice, value);
            }
        }
        private string _norm;
        public string Norm
        {
            get
            {
                return _norm;
            }
            set
            {
                SetProperty(ref _norm, value);
            }
        }

        private int _suspectareaid;
        public int SusAreaId
        {
            get { return _suspectareaid; }
            set { SetProperty(ref _suspectareaid, value); }
        }

        private int _sopid;
        public int SopId
        {
            get { return _sopid; }
            set { SetProperty(ref _sopid, value); }
        }

        private bool _isModified;
        /// <summary>
        /// Raised by MarkDirty once an earlier non-default value is replaced. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }

        /// <summary>
        /// Computed on each read with no backing field. For example, "10" and "t" give "10 t", and
        /// a null unit leaves a trailing space.
        /// </summary>
        public string SWLDisplay
        {
            get
            {
                return SafeLoad + " " + SWLUnit;
            }
        }

        private byte[] _itemimagebinary = null;
        /// <summary>
        /// Excluded from Newtonsoft JSON serialization, so the image bytes are not written when
        /// this model is serialized.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public byte[] ItemImageBinary
        {
            get
            {
                return _itemimagebinary;
            }

            set
            {
                SetProperty(ref _itemimagebinary, value);
            }
        }

        private int _assetInventoryId;
        public int AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }

        public ItemInspectionDataModel()
        {

        }

        /// <summary>
        /// Loads the picture rows for this item using Id as ItemMasterId, keeps only those whose
        /// IsDeleted is 0, and replaces InspectionItemPictures with the result.
        /// </summary>
        public void GetPictures()
        {
            DAL.InspectionItemPictures pics = new DAL.InspectionItemPictures();
            List<InspectionItemPicturesModel> obj = pics.Get(new InspectionItemPicturesModel() { ItemMasterId = this.Id });
            var filtered = obj.Where(x => x.IsDeleted == 0).ToList();
            this.InspectionItemPictures = filtered;
        }

        /// <summary>
        /// Loads the crane lifting media rows for this item using Id as ItemMasterId and assigns
        /// the whole result to CraneLMediaList without filtering it.
        /// </summary>
        public void GetCraneLiftMedia()
        {
            DAL.CraneLifingMediaDAL lifingMediaDAL = new CraneLifingMediaDAL();
            List<CraneLiftingMediaModel> dataList = lifingMediaDAL.Get(new CraneLiftingMediaModel() { ItemMasterId = this.Id });
            this.CraneLMediaList = dataList;
        }

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Puts restrictions on when the user is to enter the data
        /// </summary>
        public string this[string columnName]
        {
            // Returns the message for the first failing rule of the named column, or null when the
            // value passes or the column has no rule. Most columns fall through to null.
            get
            {
                if (columnName == "SerialNo")
                {
                    if (string.IsNullOrWhiteSpace(SerialNo))
                        return "Serial No is required.";
                }
                if (columnName == "ItemType")
                {
                    if (ItemType <= 0)
                        return "Item Type is required.";
                }
                if (columnName == "LocationId")
                {
                    if (LocationId <= 0)
                        return "Location is required.";
                }
                if (columnName == "ManufacturerId")
                {
                    if (ManufacturerId <= 0)
                        return "Manufacturer is required.";
                }
                if (columnName == "InspectorId")
                {
                    if (InspectorId <= 0)
                        return "Inspector is required.";
                }
                if (columnName == "InspectDate")
                {
                    // The literal text "null" is treated the same as a blank date.
                    if (string.IsNullOrWhiteSpace(InspectDate) || InspectDate == "null")
                        return "Inspect Date is required.";

                    // Validate date format
                    DateTime parsed;
                    // TryParse uses the current culture. For example, "2024-13-01" has no
                    // thirteenth month and is reported as invalid.
                    if (!DateTime.TryParse(InspectDate, out parsed))
                        return "Inspect Date is invalid.";
                }
                if (columnName == "Condition")
                {
                    // Only a blank value fails, so any non-blank text, such as "Pass" or "Fail",
                    // counts as a valid condition.
                    if (string.IsNullOrWhiteSpace(Condition))
                        return "Condition is required.";
                }
                return null;
            }
        }


        /// <summary>
        /// Checks only the old value against the type's default, which is 0 for ints and null for
        /// strings, and does not compare it with the new value. So old "" to new "" still sets
        /// IsModified, while old null to "x" does not.
        /// </summary>
        private void MarkDirty<T>(T CurrentValue, T NewValue)
        {
            bool wasDefault = EqualityComparer<T>.Default.Equals(CurrentValue, default(T));

            if (!wasDefault)
            {
                // Value changed from something meaningful to something new
                if (!IsModified)
                {
                    // Once IsModified is true, this check skips any further set or notice, so the
                    // notice is raised only the first time.
                    IsModified = true;
                    OnPropertyChanged(nameof(IsModified));
                }
            }
        }

        private string _assetManufacturerName;
        [Newtonsoft.Json.JsonIgnore]
        public string AssetManufacturerName { get { return _assetManufacturerName; } set { SetProperty(ref _assetManufacturerName, value); } }

        private string _manufacturerNameOrNA;
        /// <summary>
        /// A null, empty or whitespace value is stored as "NA". For example, "  " is read back as
        /// "NA", and any other text is kept as given.
        /// </summary>
        public string ManufacturerNameOrNA
        {
            get
            {
                return _manufacturerNameOrNA;
            }
            set
            {
                SetProperty(ref _manufacturerNameOrNA, string.IsNullOrWhiteSpace(value) ? "NA" : value);
            }
        }

        private ObservableCollection<AssetInventoryModel> _utAssets;
        public ObservableCollection<AssetInventoryModel> UTAssets
        {
            // Created empty on first read, so this getter never returns null. After null is set,
            // the next read creates a fresh empty collection without a change notice.
            get { return _utAssets ?? (_utAssets = new ObservableCollection<AssetInventoryModel>()); }
            set { SetProperty(ref _utAssets, value); }
        }

        private ObservableCollection<AssetInventoryModel> _transducerAssets;
        public ObservableCollection<AssetInventoryModel> TransducerAssets
        {
            // Follows the same lazy pattern as UTAssets: the first read creates and keeps an empty
            // collection.
            get { return _transducerAssets ?? (_transducerAssets = new ObservableCollection<AssetInventoryModel>()); }
            set { SetProperty(ref _transducerAssets, value); }
        }

        private InspectionItemModel _inspectionItem;
        public InspectionItemModel InspectionItem
        {
            get => _inspectionItem;
            set
            {
                SetProperty(ref _inspectionItem, value);
            }
        }

        /// <summary>
        /// MemberwiseClone copies each field. Lists, collections and the corrective action model
        /// are shared with the original rather than duplicated, and the copy keeps the same
        /// OnFailSelected subscribers.
        /// </summary>
        public ItemInspectionDataModel ShallowCopy()
        {
            return (ItemInspectionDataModel)this.MemberwiseClone();
        }
    }
}
