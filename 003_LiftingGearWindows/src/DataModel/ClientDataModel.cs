/*
 * Holds the bindable state for one corrective action and for one daily meeting.
 * CorrectiveActionDataModel wraps a corrective action record, its picture records and its related
 * item, item type, status, severity and category lookups, and raises change notifications through
 * SetProperty from BaseModel. Setting Pic1 to Pic3 recomputes the matching PicNPresent flag from
 * the image's URI. Setting Severity recomputes TextColor from the severity's colour code through
 * ResolveTextColor. DailyMeetingDataModel only wraps a DailyMeetingModel and notifies through
 * BaseViewModel.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
namespace LiftingGear_Windows.DataModel
{
    public class CorrectiveActionDataModel : BaseModel
    {
        /// <summary>
        /// Kept apart from ThumbnailPath; neither setter updates the other, and the constructor
        /// sets this to null.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage _thumbnailPicture;
        private System.Windows.Media.Imaging.BitmapImage _pic1;
        private System.Windows.Media.Imaging.BitmapImage _pic2;
        private System.Windows.Media.Imaging.BitmapImage _pic3;
        private System.Windows.Media.Imaging.BitmapImage _pic4;
        /// <summary>
        /// These flags change only in the Pic1 to Pic3 setters. They start false and stay false
        /// until an image with a usable URI is assigned.
        /// </summary>
        private bool _pic1Present;
        private bool _pic2Present;
        private bool _pic3Present;
        private string _thumbnailPath;

        private CorrectiveActionsModel _corModel;
        public List<CorrectiveActionsPicturesModel> _corPictures;
        private ItemTypeModel _itemType;
        private InspectionItemModel _item;
        private CorrectiveActionStatusModel _corStatus;
        private CriticalityModel _severity;
        private CategoryTypeModel _categoryType;
        private CategoryModel _category;
        private SubCategoryModel _Subcategory;
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }

        public bool Pic1Present
        {
            get { return _pic1Present; }
            set { SetProperty(ref _pic1Present, value); }
        }

        public bool Pic2Present
        {
            get { return _pic2Present; }
            set { SetProperty(ref _pic2Present, value); }
        }

        public bool Pic3Present
        {
            get { return _pic3Present; }
            set { SetProperty(ref _pic3Present, value); }
        }   
        public System.Windows.Media.Imaging.BitmapImage ThumbnailPicture
        {
            get { return _thumbnailPicture; }
            set { SetProperty(ref _thumbnailPicture, value); }
        }
        public System.Windows.Media.Imaging.BitmapImage Pic1
        {
            get { return _pic1; }
            set
            {
                 // The field is updated first so the presence check below reads the new image.
                 // That check runs on every assignment, even one SetProperty treats as unchanged.
                 SetProperty(ref _pic1, value);

                // Null, or an image with no UriSource such as one loaded from a stream, counts as
                // absent.
                if (_pic1 != null && _pic1.UriSource != null)
                {
                    // The match is a case-sensitive substring test. A URI ending in
                    // Images/photoadd.png gives false, one ending in a.jpg gives true, and one
                    // ending in PhotoAdd.png also gives true.
                    if (_pic1.UriSource.ToString().Contains("photoadd.png"))
                        Pic1Present = false;
                    else
                        Pic1Present = true;
                }
                else
                {
                    Pic1Present = false;
                }
                    
            }
        }
        public System.Windows.Media.Imaging.BitmapImage Pic2
        {
            get { return _pic2; }
            set
            {
                // Same presence rule as Pic1, applied to Pic2Present.
                SetProperty(ref _pic2, value);
 
                   
                if (_pic2 != null && _pic2.UriSource != null)
                {
                    if (_pic2.UriSource.ToString().Contains("photoadd.png"))
                        Pic2Present = false;
                    else
                        Pic2Present = true;
                }
                else
                {
                    Pic2Present = false;
                }
            }
        }
        public System.Windows.Media.Imaging.BitmapImage Pic3
        {
            get { return _pic3; }
            set
            {
                // Same presence rule as Pic1, applied to Pic3Present.
                SetProperty(ref _pic3, value);

               
                    
                if (_pic3 != null && _pic3.UriSource != null)
                {
                    if (_pic3.UriSource.ToString().Contains("photoadd.png"))
                        Pic3Present = false;
                    else
                        Pic3Present = true;
                }
                else
                {
                    Pic3Present = false;
                }
                    
            }
        }
        public System.Windows.Media.Imaging.BitmapImage Pic4
        {
            get { return _pic4; }
            set
            {
                // Pic4 only stores and notifies; no presence flag is derived for it.
                SetProperty(ref _pic4, value);
                
            }
        }
        public CorrectiveActionsModel CorActionModel{
            get { return _corModel; }
            set { SetProperty(ref _corModel, value); }
        }
        
        public List<CorrectiveActionsPicturesModel> CorActionPictures
        {
            get { return _corPictures; }
            set { SetProperty(ref _corPictures, value); }
        }
        public ItemTypeModel ItemType
        {
            get { return _itemType; }
            set { SetProperty(ref _itemType, value); }
        }
        public InspectionItemModel Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }
        public CorrectiveActionStatusModel CorActionStatus
        {
            get { return _corStatus; }
            set { SetProperty(ref _corStatus, value); }
        }
        public CriticalityModel Severity
        {
            get { return _severity; }
            set
            {
                // RefreshTextColor runs only when SetProperty returns true, so an assignment
                // SetProperty treats as unchanged leaves TextColor as it is.
                if (SetProperty(ref _severity, value))
                    RefreshTextColor();
            }
        }
        public CategoryTypeModel CategoryType
        {
            get { return _categoryType; }
            set { SetProperty(ref _categoryType, value); }
        }
        public CategoryModel Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }

        }
        public SubCategoryModel SubCategory
        {
            get { return _Subcategory; }
            set { SetProperty(ref _Subcategory, value); }

        }
        /// <summary>
        /// Starts as White, the same result ResolveTextColor gives for a missing colour code.
        /// </summary>
        private string _textColor = "White";

        public string TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }

        /// <summary>
        /// Call this after changing Severity.ColorCode on the existing object, because the Severity
        /// setter reacts only to assignment. A null Severity gives White.
        /// </summary>
        public void RefreshTextColor()
        {
            TextColor = ResolveTextColor(Severity?.ColorCode);
        }

        /// <summary>
        /// Trims and upper-cases the code, then returns Black only for the four white spellings and
        /// White for everything else. For example " #fff " becomes "#FFF" and gives Black, "white"
        /// and "#FFFFFFFF" give Black, and "#FF0000", "#FFFFFE" or null give White.
        /// </summary>
        public static string ResolveTextColor(string colorCode)
        {
            if (string.IsNullOrWhiteSpace(colorCode))
                return "White";

            var normalized = colorCode.Trim().ToUpperInvariant();

            if (normalized == "#FFFFFF" ||
                normalized == "#FFF" ||
                normalized == "WHITE" ||
                normalized == "#FFFFFFFF")
            {
                return "Black";
            }

            return "White";
        }

        /// <summary>
        /// Fills the item, item type, status and severity lookups and the picture list with new
        /// objects, so bindings to their members have an object. ThumbnailPicture is set to null,
        /// and the Pic images and the category, category type and sub-category lookups keep their
        /// defaults.
        /// </summary>
        public CorrectiveActionDataModel()
            : base()
        {
            this.CorActionModel = new CorrectiveActionsModel();
            this.CorActionPictures = new List<CorrectiveActionsPicturesModel>();
            this.ThumbnailPicture = null;
            this.ItemType = new ItemTypeModel();
            this.Item = new InspectionItemModel();
            this.CorActionStatus = new CorrectiveActionStatusModel();
            // Assigning Severity already runs RefreshTextColor with the new model's colour code.
            // The next line then sets TextColor to White whatever that result was.
            this.Severity = new CriticalityModel();
            this.TextColor = "White";
        }

    }
    /// <summary>
    /// Derives from BaseViewModel, while the corrective action model derives from BaseModel.
    /// </summary>
    public class DailyMeetingDataModel : BaseViewModel
    {
        private DailyMeetingModel _dailyMeeting;

        public DailyMeetingModel DailyMeeting
        {
            get { return _dailyMeeting; }
            set { SetProperty(ref _dailyMeeting, value); }
        }
    }

}
