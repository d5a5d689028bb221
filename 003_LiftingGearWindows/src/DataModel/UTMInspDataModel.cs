/*
 * Bindable form state for one UTM inspection entry: ids, thickness and dimension readings kept as
 * text, comments and audit fields. Validation follows IDataErrorInfo: the indexer reports
 * required-field messages for SerialNumber, OrgThk and RuleThk only after Validate(true) turns
 * IsFormLoaded on, so an untouched form shows no errors. Validate raises change notifications for
 * those three properties so that bound views re-read the indexer, then returns IsValidForm.
 * ShallowCopy duplicates every field into a new instance.
 */
using DORVERIX.Entities;
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{
    public class UTMInspDataModel : BaseModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private int _utmId;
        private int _utmInspectId;
        private int _itemtypeId;
        private string _itemTypeName;
        private int _jobNo;
        private int _inspectorId;
        private int _standardId;
        private int _subcategoryId;
        private int _categoryId;
        private string _serialNumber;
        private string _representative;
        /// <summary>
        /// Readings are kept as strings, so nothing here parses them or checks a range; for OrgThk
        /// and RuleThk, only an empty or whitespace value is rejected.
        /// </summary>
        private string _orgThk;
        private string _ruleThk;
        private string _maxAllowDim;
        private string _gaugedPort;
        private string _gaugedStarboard;
        private string _dimPort;
        private string _dimPortPct;
        private string _dimStarboard;
        private string _dimStarboardPct;
        private string _comments;
        private string _syncId;
        private string _createdby;
        private DateTime _createdon;
        private string _modifiedby;
        private DateTime _modifiedon;
        private BitmapImage _thumbnailPicture;

        /// <summary>
        /// While this is false, the indexer returns null for every column, so no error is shown.
        /// </summary>
        public bool IsFormLoaded { get; set; }
        /// <summary>
        /// The indexer writes this, resetting it to true at the start of each read and setting it
        /// to false when the named column fails its check.
        /// </summary>
        public bool IsValidForm { get; set; }

        public BitmapImage ThumbnailPicture {
            get => _thumbnailPicture;
            set => SetProperty(ref _thumbnailPicture, value);
        }
        public int UTMId {
            get => _utmId;
            set => SetProperty(ref _utmId, value);
        }
        public int UTMInspectId {
            get => _utmInspectId;
            set => SetProperty(ref _utmInspectId, value);
        }
        public int ItemtypeId {
            get => _itemtypeId;
            set => SetProperty(ref _itemtypeId, value);
        }
        public string ItemTypeName {
            get => _itemTypeName;
            set => SetProperty(ref _itemTypeName, value);
        }
        public int JobNo {
            get => _jobNo;
            set => SetProperty(ref _jobNo, value);
        }
        public int InspectorId {
            get => _inspectorId;
            set => SetProperty(ref _inspectorId, value);
        }
        public int StandardId {
            get => _standardId;
            set => SetProperty(ref _standardId, value);
        }
        public int SubCategoryId {
            get => _subcategoryId;
            set => SetProperty(ref _subcategoryId, value);
        }
        public int CategoryId {
            get => _categoryId;
            set => SetProperty(ref _categoryId, value);
        }
        public string SerialNumber {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }
        public string Representative {
            get => _representative;
            set => SetProperty(ref _representative, value);
        }
        public string OrgThk
        {
            get => _orgThk;
            set => SetProperty(ref _orgThk, value);
        }
        public string RuleThk
        {
            get => _ruleThk;
            set => SetProperty(ref _ruleThk, value);
        }
        public string MaxAllowDim
        {
            get => _maxAllowDim;
            set => SetProperty(ref _maxAllowDim, value);
        }
        public string GaugedPort
        {
            get => _gaugedPort;
            set => SetProperty(ref _gaugedPort, value);
        }
        public string GaugedStarboard
        {
            get => _gaugedStarboard;
            set => SetProperty(ref _gaugedStarboard, value);
        }
        public string DimPort
        {
            get => _dimPort;
            set => SetProperty(ref _dimPort, value);
        }
        public string DimPortPct
        {
            get => _dimPortPct;
            set => SetProperty(ref _dimPortPct, value);
        }
        public string DimStarboard
        {
            get => _dimStarboard;
            set => SetProperty(ref _dimStarboard, value);
        }
        public string DimStarboardPct
        {
            get => _dimStarboardPct;
            set => SetProperty(ref _dimStarboardPct, value);
        }
        public string Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }
        public string CreatedBy
        {
            get => _createdby;
            set => SetProperty(ref _createdby, value);
        }
        public string ModifiedBy
        {
            get => _modifiedby;
            set => SetProperty(ref _modifiedby, value);
        }
        public DateTime CreatedOn
        {
            get => _createdon;
            set => SetProperty(ref _createdon, value);
        }
        public DateTime ModifiedOn
        {
            get => _modifiedon;
            set => SetProperty(ref _modifiedon, value);
        }



        #region Validations
        /// <summary>
        /// One column is checked per read, e.g. columnName "OrgThk" holding "  " returns "This
        /// field is required.", and any column without a rule returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                IsValidForm = true;
                if (!IsFormLoaded)
                    return null;
                if ((columnName == "SerialNumber") && string.IsNullOrWhiteSpace(SerialNumber))
                {
                    if (IsValidForm)
                    {
                        IsValidForm = false;
                    }
                    return "Serial Number is required.";
                }
                else if ((columnName == "OrgThk") && string.IsNullOrWhiteSpace(OrgThk))
                {
                    if (IsValidForm)
                    {
                        IsValidForm = false;
                    }
                    return "This field is required.";
                }
                else if ((columnName == "RuleThk") && string.IsNullOrWhiteSpace(RuleThk))
                {
                    if (IsValidForm)
                    {
                        IsValidForm = false;
                    }
                    return "This field is required.";
                }
                return null;
            }
        }
        public string Error
        {
            // No object-level error exists, so every message comes from the per-column indexer.
            get { return null; }
        }
        public bool Validate(bool FormLoaded = false, UTMInspectionModel model = null)
        {
            this.IsFormLoaded = FormLoaded;

            // IsFormLoaded is set before these notifications so that the indexer reads they
            // trigger run the checks instead of returning null.
            if (FormLoaded)
            {
                OnPropertyChanged("SerialNumber");
                OnPropertyChanged("OrgThk");
                OnPropertyChanged("RuleThk");


                // The result depends on indexer reads made by listeners to these notifications;
                // with no listener attached, IsValidForm keeps its previous value.
                return IsValidForm;
            }
            // Passing false turns error reporting off and always returns false.
            return false;
        }
        #endregion
        /// <summary>
        /// This hides the base event, and because the class lists INotifyPropertyChanged itself,
        /// the interface maps to this event; OnPropertyChanged raises only this one.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public UTMInspDataModel ShallowCopy()
        {
            // MemberwiseClone copies the field references, so the copy shares the same BitmapImage
            // and the same PropertyChanged subscribers, and notifications raised on the copy reach
            // the original's listeners with the copy as sender.
            return (UTMInspDataModel)this.MemberwiseClone();
        }
    }
}
