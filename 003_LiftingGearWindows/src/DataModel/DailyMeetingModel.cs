/*
 * Holds one daily meeting record for binding and JSON transfer: its dates, free-text report
 * fields, paired _M and _A weather readings, work scopes, pictures and inspectors. Most setters go
 * through BaseModel.SetProperty, so bound views hear of each change. ProjectName, WorkScope,
 * IsFormLoaded and IsValidForm are plain auto-properties and raise nothing. Validation runs
 * through the IDataErrorInfo indexer, which reports nothing until Validate(true) sets
 * IsFormLoaded; Validate then folds the two checked fields into IsValidForm. GetPictures fills a
 * model's DailyMeetingPictures from the picture data layer, keyed by the server id or else the
 * local id.
 */
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DORVERIX.Entities;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using LiftingGear_Windows.DAL;

namespace LiftingGear_Windows.DataModel
{
    public class DailyMeetingModel : BaseModel, INotifyPropertyChanged, IDataErrorInfo
    {
        #region DataModel

        /// <summary>
        /// GetPictures chooses between these two keys, and a value of zero counts as absent for
        /// either one.
        /// </summary>
        private int _localDailyMeetingId;
        private int _dailyMeetingId;
        private DateTime? _meetingDate;
        private DateTime? _prjStartDate;
        private string _activity;
        private string _description;
        private int _jobId;
        private string _syncId;
        private string _workScope;
        private string _conReport;
        private string _addWork;
        private string _delays;
        private string _pctWorkscope;
        private string _alloctDays;
        private string _onSiteDays;
        private string _estTime;
        private string _chargedEquip;
        private string _toolbox;
        private string _timeKeep;
        private string _performSwp;
        private string _projectName;
        private string _weather;
        private string _createdBy;
        private DateTime? _createdOn;
        private DateTime? _modifiedOn;
        /// <summary>
        /// The WPF image behind ThumbnailPicture is kept out of JSON by the attribute on that
        /// property.
        /// </summary>
        private BitmapImage _thumbnailPicture;
        private string _modifiedBy;

        /// <summary>
        /// Each weather measure is kept as a pair of free-text strings, one with the _M suffix and
        /// one with _A, and nothing in this class parses or compares them.
        /// </summary>
        private string _windStrength_M;
        private string _windStrength_A;

        private string _temperature_M;
        private string _temperature_A;

        private string _relHumidity_M;
        private string _relHumidity_A;

        private string _cloudCover_M;
        private string _cloudCover_A;


        private string _precipitataion_M;
        private string _precipitataion_A;

        /// <summary>
        /// Stays null until GetPictures assigns a collection, because the constructor does not
        /// create it.
        /// </summary>
        private ObservableCollection<DailyMeetingPicturesModel> _dailyMeetingPictures;

        public ObservableCollection<DailyMeetingPicturesModel> DailyMeetingPictures
        {
            get { return _dailyMeetingPictures; }
            set
            {
                SetProperty(ref _dailyMeetingPictures, value);
            }
        }

        /// <summary>
        /// The constructor creates this empty, so WorkScopeDisplay has a first entry only after
        /// callers add a scope or replace the collection.
        /// </summary>
        private ObservableCollection<WorkScopeModel> _dailyWorkScope;

        public ObservableCollection<WorkScopeModel> DailyWorkScope
        {
            get { return _dailyWorkScope; }
            set
            {
                SetProperty(ref _dailyWorkScope, value);
            }
        }

        /// <summary>
        /// Json.NET skips this property, so the image object is never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        public BitmapImage ThumbnailPicture
        {
            get
            {
                return _thumbnailPicture;
            }
            set
            {
                SetProperty(ref _thumbnailPicture, value);
            }
        }

        /// <summary>
        /// Gates the indexer: while this is false every column reports no error, so nothing is
        /// flagged before Validate(true) is called.
        /// </summary>
        public bool IsFormLoaded { get; set; }

        /// <summary>
        /// Both the indexer and Validate write this. The indexer resets it to true on every call,
        /// so on its own it reflects only the last column queried; Validate overwrites it with the
        /// result for both fields.
        /// </summary>
        public bool IsValidForm { get; set; }




        public int DailyMeetingId
        {
            get
            {
                return _dailyMeetingId;
            }
            set
            {
                SetProperty(ref _dailyMeetingId, value);

            }
        }
        public int LocalDailyMeetingId
        {
            get { return _localDailyMeetingId; }
            set { SetProperty(ref _localDailyMeetingId, value); }
        }

        /// <summary>
        /// ProjectName and WorkScope raise no change notices, so a bound view does not refresh when
        /// code sets them.
        /// </summary>
        public string ProjectName { get; set; }
        public string WorkScope { get; set; }
        public DateTime? MeetingDate
        {
            get
            {
                return _meetingDate;
            }
            set
            {
                SetProperty(ref _meetingDate, value);

            }
        }
        public DateTime? PrjStartDate
        {
            get
            {
                return _prjStartDate;
            }
            set
            {
                SetProperty(ref _prjStartDate, value);

            }
        }

        public string Weather
        {
            get { return _weather; }
            set { SetProperty(ref _weather, value); }
        }


        /// <summary>
        /// Compares and raises the notice by hand rather than through SetProperty. Once the form is
        /// loaded, the indexer requires a value here that is not blank.
        /// </summary>
        public string Activity
        {
            get { return _activity; }
            set
            {
                if (_activity != value)
                {
                    _activity = value;
                    RaisePropertyChanged("Activity");
                }
            }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }


        public int JobId
        {
            get { return _jobId; }
            set
            {
                SetProperty(ref _jobId, value);
            }
        }
        public string ConReport
        {
            get { return _conReport; }
            set
            {
                SetProperty(ref _conReport, value);
            }
        }
        public string AddWork
        {
            get { return _addWork; }
            set
            {
                SetProperty(ref _addWork, value);
            }
        }
        public string Delays
        {
            get { return _delays; }
            set
            {
                SetProperty(ref _delays, value);
            }
        }
        public string PctWorkscope
        {
            get { return _pctWorkscope; }
            set
            {
                SetProperty(ref _pctWorkscope, value);
            }
        }
        public string AlloctDays
        {
            get { return _alloctDays; }
            set
            {
                SetProperty(ref _alloctDays, value);
            }
        }
        public string OnSiteDays
        {
            get { return _onSiteDays; }
            set
            {
                SetProperty(ref _onSiteDays, value);
            }
        }
        public string EstTime
        {
            get { return _estTime; }
            set
            {
                SetProperty(ref _estTime, value);
            }
        }
        /// <summary>
        /// Json.NET and bindings see the name ChargedEqup as it is spelled, while its backing field
        /// is _chargedEquip.
        /// </summary>
        public string ChargedEqup
        {
            get { return _chargedEquip; }
            set
            {
                SetProperty(ref _chargedEquip, value);
            }
        }
        public string Toolbox
        {
            get { return _toolbox; }
            set
            {
                SetProperty(ref _toolbox, value);
            }
        }
        public string TimeKeep
        {
            get { return _timeKeep; }
            set
            {
                SetProperty(ref _timeKeep, value);
            }
        }

        public string PerformSwp
        {
            get { return _performSwp; }
            set
            {
                SetProperty(ref _performSwp, value);
            }
        }

        public DateTime? CreatedOn
        {
            get
            {
                return _createdOn;
            }
            set
            {
                SetProperty(ref _createdOn, value);
            }
        }
        public DateTime? ModifiedOn
        {
            get
            {
                return _modifiedOn;
            }
            set
            {
                SetProperty(ref _modifiedOn, value);
            }
        }

        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }

        public string WindStrength_M
        {
            get { return _windStrength_M; }
            set { SetProperty(ref _windStrength_M, value); }
        }
        public string WindStrength_A
        {
            get { return _windStrength_A; }
            set { SetProperty(ref _windStrength_A, value); }
        }

        public string Temperature_M
        {
            get { return _temperature_M; }
            set { SetProperty(ref _temperature_M, value); }
        }
        public string Temperature_A
        {
            get { return _temperature_A; }
            set { SetProperty(ref _temperature_A, value); }
        }

        public string RelHumidity_M
        {
            get { return _relHumidity_M; }
            set { SetProperty(ref _relHumidity_M, value); }
        }
        public string RelHumidity_A
        {
            get { return _relHumidity_A; }
            set { SetProperty(ref _relHumidity_A, value); }
        }

        public string CloudCover_M
        {
            get { return _cloudCover_M; }
            set { SetProperty(ref _cloudCover_M, value); }
        }
        public string CloudCover_A
        {
            get { return _cloudCover_A; }
            set { SetProperty(ref _cloudCover_A, value); }
        }

        public string Precipitataion_M
        {
            get { return _precipitataion_M; }
            set { SetProperty(ref _precipitataion_M, value); }
        }
        public string Precipitataion_A
        {
            get { return _precipitataion_A; }
            set { SetProperty(ref _precipitataion_A, value); }
        }
        #endregion

        /// <summary>
        /// Returns error text for a missing MeetingDate or a blank Activity. It returns null for
        /// every other column, and for every column before the form is loaded.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Reset first so that a column which passes leaves the flag true; for example,
                // querying Activity after a failed MeetingDate check turns it back to true.
                IsValidForm = true;
                if (!IsFormLoaded)
                    return null;

                // Only a null date fails; any date that is set passes, however old.
                if (columnName == "MeetingDate" && !MeetingDate.HasValue)
                {
                    if (IsValidForm)
                    {
                        IsValidForm = false;
                    }
                    return "Meeting Date is required.";
                }
                else if (columnName == "Activity" && string.IsNullOrWhiteSpace(Activity))
                {
                    if (IsValidForm)
                    {
                        IsValidForm = false;
                    }
                    // Reached for a null, empty or whitespace-only Activity, such as a value of
                    // three spaces.
                    return "This field is required.";
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// No object-level error is ever reported; every message comes from the per-column indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// With FormLoaded false this switches validation off and returns false. With true it
        /// raises change notices for the two checked fields so bound views re-read the indexer,
        /// then sets IsValidForm from both checked fields and returns it.
        /// </summary>
        public bool Validate(bool FormLoaded = false, DailyMeetingModel model = null)
        {
            // Stored before the indexer calls below, because the indexer returns null for every
            // column while this is false.
            IsFormLoaded = FormLoaded;
            if (FormLoaded)
            {
                OnPropertyChanged("MeetingDate");
                OnPropertyChanged("Activity");

                // Both lookups run and each one resets IsValidForm. The assignment then replaces
                // whatever the second lookup left with the combined result, which is false if
                // either field fails.
                return IsValidForm = this["MeetingDate"] == null && this["Activity"] == null;
            }
            else
                return false;
        }

        /// <summary>
        /// Raises BaseModel's PropertyChanged, the same event the property setters raise.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Works on the model passed in, not on this instance, and DailyMeetingId wins when both
        /// ids are set. For example, ids 40 and 12 look pictures up by 40 only, while 0 and 12 use
        /// the local id 12.
        /// </summary>
        public void GetPictures(DailyMeetingModel model)
        {
            DailyMeetingPicturesModel pictureModel = null;
            var picturesList = (System.Collections.Generic.IEnumerable<DailyMeetingPicturesModel>)null;
            if (model.DailyMeetingId > 0)
            {
                var dailyMetPicturesDAL = new LiftingGear_Windows.DAL.DailyMeetingPictures();
                // The query model carries only the one id, and its other fields stay at their
                // defaults.
                pictureModel = new DailyMeetingPicturesModel();
                pictureModel.DailyMeetingId = model.DailyMeetingId;
                picturesList = dailyMetPicturesDAL.Get(pictureModel);
            }
            else if (model.LocalDailyMeetingId > 0)
            {
                var dailyMetPicturesDAL = new LiftingGear_Windows.DAL.DailyMeetingPictures();
                pictureModel = new DailyMeetingPicturesModel();
                pictureModel.LocalDailyMeetingId = model.LocalDailyMeetingId;
                picturesList = dailyMetPicturesDAL.Get(pictureModel);
            }

            // When neither id is above zero, or the lookup yields null, an empty collection is
            // assigned, so DailyMeetingPictures is non-null after every call that returns
            // normally.
            if (picturesList != null)
                model.DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>(picturesList);
            else
                model.DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>();
        }

        /// <summary>
        /// Computed on each read from the first work scope, or empty text when there is none; it
        /// raises no change notice of its own.
        /// </summary>
        public string WorkScopeDisplay
        {
            get
            {
                if (DailyWorkScope == null || !DailyWorkScope.Any())
                    return string.Empty;

                return DailyWorkScope.First().WorkScope;
            }
        }

        /// <summary>
        /// Starts as an empty list so callers can add to it without a null check. Adding or
        /// removing entries raises no notices, because it is a List and not an
        /// ObservableCollection.
        /// </summary>
        public List<InspectorInfo> Inspectors { get; set; } = new List<InspectorInfo>();

        /// <summary>
        /// DailyWorkScope goes through SetProperty here, so the empty collection is in place before
        /// any binding attaches.
        /// </summary>
        public DailyMeetingModel()
        {
            DailyWorkScope = new ObservableCollection<WorkScopeModel>();
        }
    }
}
