/*
 * Backs a photo page with eight image slots and describes single stored pictures.
 * DailyMeetingPhotosDataModel starts every slot on a placeholder image loaded from the Assets
 * folder. Slots 1 to 7 each keep a HasPic flag, which the slot's setter recomputes whenever a
 * non-null image is stored: the flag is true only when the image came from a URI that does not
 * name the placeholder file. Slot 8 has no flag. DailyMeetingPicturesModel is one picture record,
 * and its Json attributes keep local ids, the thumbnail string and raw bytes out of JSON and
 * rename the author fields.
 */
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LiftingGear_Windows.DAL;

namespace LiftingGear_Windows.DataModel
{
    public class DailyMeetingPhotosDataModel : BaseModel
    {
        /// <summary>
        /// There are eight slots, but flags exist only for the first seven, so Pic8 is never
        /// tracked.
        /// </summary>
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;
        private BitmapImage _pic5;
        private BitmapImage _pic6;
        private BitmapImage _pic7;
        private BitmapImage _pic8;

        /// <summary>
        /// Only the matching Pic setter writes each flag in this class. A flag can also be set
        /// directly, but the next non-null image stored in its slot overwrites it.
        /// </summary>
        private bool _hasPic1;
        private bool _hasPic2;
        private bool _hasPic3;
        private bool _hasPic4;
        private bool _hasPic5;
        private bool _hasPic6;
        private bool _hasPic7;

        /// <summary>
        /// Bindable, so a view can react when slot 1 moves between the placeholder and a real
        /// photo.
        /// </summary>
        public bool HasPic1
        {
            get
            {
                return _hasPic1;
            }
            set
            {
                SetProperty(ref _hasPic1, value);
            }
        }
        public bool HasPic2
        {
            get
            {
                return _hasPic2;
            }
            set
            {
                SetProperty(ref _hasPic2, value);
            }
        }

        public bool HasPic3
        {
            get
            {
                return _hasPic3;
            }
            set
            {
                SetProperty(ref _hasPic3, value);
            }
        }

        public bool HasPic4
        {
            get
            {
                return _hasPic4;
            }
            set
            {
                SetProperty(ref _hasPic4, value);
            }
        }
        public bool HasPic5
        {
            get
            {
                return _hasPic5;
            }
            set
            {
                SetProperty(ref _hasPic5, value);
            }
        }
        public bool HasPic6
        {
            get
            {
                return _hasPic6;
            }
            set
            {
                SetProperty(ref _hasPic6, value);
            }
        }
        public bool HasPic7
        {
            get
            {
                return _hasPic7;
            }
            set
            {
                SetProperty(ref _hasPic7, value);
            }
        }

        /// <summary>
        /// Stores the image first, then reads it back through the getter to set the flag. A URI
        /// ending in Assets\photoadd.png gives false, and a URI to some .jpg file gives true. An
        /// image with no UriSource, such as one decoded from a stream, also gives false.
        /// </summary>
        public BitmapImage Pic1
        {
            get
            {
                return _pic1;
            }
            set
            {
                SetProperty(ref _pic1, value);
                // Assigning null leaves HasPic1 at its previous value, so clearing the slot this
                // way does not mark it empty.
                if (value != null)
                {
                    if (Pic1.UriSource != null)
                    {
                        // This is a case-sensitive substring test on the whole URI text, so any
                        // path that contains the placeholder's file name counts as no photo.
                        if (Pic1.UriSource.ToString().Contains("photoadd.png"))
                            HasPic1 = false;
                        else
                            HasPic1 = true;
                    }
                    else
                        HasPic1 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic2; a null assignment leaves the flag
        /// unchanged.
        /// </summary>
        public BitmapImage Pic2
        {
            get
            {
                return _pic2;
            }
            set
            {
                SetProperty(ref _pic2, value);
                if (value != null)
                {
                    if (Pic2.UriSource != null)
                    {
                        if (Pic2.UriSource.ToString().Contains("photoadd.png"))
                            HasPic2 = false;
                        else
                            HasPic2 = true;
                    }
                    else
                        HasPic2 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic3.
        /// </summary>
        public BitmapImage Pic3
        {
            get
            {
                return _pic3;
            }
            set
            {
                SetProperty(ref _pic3, value);
                if (value != null)
                {
                    if (Pic3.UriSource != null)
                    {
                        if (Pic3.UriSource.ToString().Contains("photoadd.png"))
                            HasPic3 = false;
                        else
                            HasPic3 = true;
                    }
                    else
                        HasPic3 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic4.
        /// </summary>
        public BitmapImage Pic4 
        {
            get 
            { 
                return _pic4; 
            }
            set 
            {
                SetProperty(ref _pic4, value);
                if (value != null)
                {
                    if (Pic4.UriSource != null)
                    {
                        if (Pic4.UriSource.ToString().Contains("photoadd.png"))
                            HasPic4 = false;
                        else
                            HasPic4 = true;
                    }
                    else
                        HasPic4 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic5.
        /// </summary>
        public BitmapImage Pic5
        {
            get
            {
                return _pic5;
            }
            set
            {
                SetProperty(ref _pic5, value);
                if (value != null)
                {
                    if (Pic5.UriSource != null)
                    {
                        if (Pic5.UriSource.ToString().Contains("photoadd.png"))
                            HasPic5 = false;
                        else
                            HasPic5 = true;
                    }
                    else
                        HasPic5 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic6.
        /// </summary>
        public BitmapImage Pic6
        {
            get
            {
                return _pic6;
            }
            set
            {
                SetProperty(ref _pic6, value);
                if (value != null)
                {
                    if (Pic6.UriSource != null)
                    {
                        if (Pic6.UriSource.ToString().Contains("photoadd.png"))
                            HasPic6 = false;
                        else
                            HasPic6 = true;
                    }
                    else
                        HasPic6 = false;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as Pic1 and feeds HasPic7, the last flagged slot.
        /// </summary>
        public BitmapImage Pic7
        {
            get
            {
                return _pic7;
            }
            set
            {
                SetProperty(ref _pic7, value);
                if (value != null)
                {
                    if (Pic7.UriSource != null)
                    {
                        if (Pic7.UriSource.ToString().Contains("photoadd.png"))
                            HasPic7 = false;
                        else
                            HasPic7 = true;
                    }
                    else
                        HasPic7 = false;
                }
            }
        }
        /// <summary>
        /// A plain slot that derives no flag, so no HasPic property reports a real photo stored
        /// here.
        /// </summary>
        public BitmapImage Pic8 
        {
            get 
            {
                return _pic8; 
            } 
            set 
            {
                SetProperty(ref _pic8, value); 
            }
        }

        /// <summary>
        /// Every slot starts on the placeholder, so HasPic1 to HasPic7 start false. The path is
        /// built from the executable folder, whatever the working directory of the process.
        /// </summary>
        public DailyMeetingPhotosDataModel()
        {
            // Each assignment runs the slot's setter, so the flags are derived from the loaded
            // image rather than left at their field defaults. If GetBitmapImage returned an image
            // with no UriSource, the flags would still come out false.
            Pic1 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic2 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic3 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic4 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic5 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic6 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic7 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
            Pic8 = CommonMethods.GetBitmapImage(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), false);
        }
    }
    /// <summary>
    /// One picture attached to a daily meeting, keyed by either the server DailyMeetingId or
    /// LocalDailyMeetingId. DailyMeetingModel.GetPictures sets one of these keys on a query
    /// instance to look pictures up.
    /// </summary>
    public class DailyMeetingPicturesModel : BaseModel
    {
        private int _localDMPId;
        private int _dailyMeetingId;
        private int _localDailyMeetingId;
        private int _pictureid;
        private string _picturepath;
        private string _picture;
        private string _thumbnailPicture;
        /// <summary>
        /// These dates are not nullable, so a record whose dates were never set carries
        /// DateTime.MinValue in both.
        /// </summary>
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private string _thumbnailpath;
        private byte[] _itemimagebinary;
        private string _imagebase64;
        private string _comments;
        #region DataModel

        /// <summary>
        /// A local-only key that is never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalDMPId
        {
            get { return _localDMPId; }
            set { SetProperty(ref _localDMPId, value); }
        }
        public int PictureId
        {
            get { return _pictureid; }
            set { SetProperty(ref _pictureid, value); }
        }

        public string PicturePath
        {
            get { return _picturepath; }
            set { SetProperty(ref _picturepath, value); }
        }

        /// <summary>
        /// The thumbnail string is local-only, while ThumbnailPath is serialized.
        /// </summary>
        [JsonIgnore]
        public string ThumbnailPicture
        {
            get { return _thumbnailPicture; }
            set { SetProperty(ref _thumbnailPicture, value); }
        }

        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }

        public int DailyMeetingId
        {
            get { return _dailyMeetingId; }
            set { SetProperty(ref _dailyMeetingId, value); }
        }


        /// <summary>
        /// The local meeting key is left out of JSON, so a record read from JSON carries zero here
        /// until code sets it.
        /// </summary>
        [JsonIgnore]
        public int LocalDailyMeetingId
        {
            get { return _localDailyMeetingId; }
            set { SetProperty(ref _localDailyMeetingId, value); }
        }

        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }

        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }

        /// <summary>
        /// Serialized under the name CreatedById rather than the property name; ModifiedBy below
        /// follows the same rule with ModifiedById.
        /// </summary>
        [JsonPropertyAttribute("CreatedById")]
        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }

        [JsonPropertyAttribute("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }

        public string ThumbnailPath
        {
            get { return _thumbnailpath; }
            set { SetProperty(ref _thumbnailpath, value); }
        }

        /// <summary>
        /// The raw bytes are kept out of JSON; of these two image fields, only ImageBase64 travels
        /// in JSON.
        /// </summary>
        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemimagebinary; }
            set { SetProperty(ref _itemimagebinary, value); }
        }
        public string ImageBase64
        {
            get { return _imagebase64; }
            set { SetProperty(ref _imagebase64, value); }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        #endregion

    }

}
