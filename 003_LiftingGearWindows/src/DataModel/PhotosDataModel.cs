/*
 * Holds eight image slots, each set at construction to the add-photo placeholder from the
 * application folder. Assigning any of the first seven slots also recomputes the matching HasPic
 * flag through IsRealPhoto, which tells the placeholder from a real picture by the image's source
 * URI. Both images and flags assign through SetProperty.
 */
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using System;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{
    public class PhotosDataModel : BaseModel
    {
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;
        private BitmapImage _pic5;
        private BitmapImage _pic6;
        private BitmapImage _pic7;
        private BitmapImage _pic8;
        /// <summary>
        /// The flags are written by the Pic setters; setting a HasPic property directly lets it
        /// disagree with its image until that Pic is assigned again.
        /// </summary>
        private bool _hasPic1;
        private bool _hasPic2;
        private bool _hasPic3;
        private bool _hasPic4;
        private bool _hasPic5;
        private bool _hasPic6;
        private bool _hasPic7;
        public bool HasPic1
        {
            get => _hasPic1;
            set => SetProperty(ref _hasPic1, value);
        }
        public bool HasPic2
        {
            get => _hasPic2;
            set => SetProperty(ref _hasPic2, value);
        }
        public bool HasPic3
        {
            get => _hasPic3;
            set => SetProperty(ref _hasPic3, value);
        }
        public bool HasPic4
        {
            get => _hasPic4;
            set => SetProperty(ref _hasPic4, value);
        }
        public bool HasPic5
        {
            get => _hasPic5;
            set => SetProperty(ref _hasPic5, value);
        }
        public bool HasPic6
        {
            get => _hasPic6;
            set => SetProperty(ref _hasPic6, value);
        }
        public bool HasPic7
        {
            get => _hasPic7;
            set => SetProperty(ref _hasPic7, value);
        }
        public BitmapImage Pic1
        {
            get => _pic1;
            // The flag is recomputed on every assignment, even when SetProperty treats the image
            // as unchanged.
            set { SetProperty(ref _pic1, value); HasPic1 = IsRealPhoto(value); }
        }
        public BitmapImage Pic2
        {
            get => _pic2;
            set { SetProperty(ref _pic2, value); HasPic2 = IsRealPhoto(value); }
        }
        public BitmapImage Pic3
        {
            get => _pic3;
            set { SetProperty(ref _pic3, value); HasPic3 = IsRealPhoto(value); }
        }
        public BitmapImage Pic4
        {
            get => _pic4;
            set { SetProperty(ref _pic4, value); HasPic4 = IsRealPhoto(value); }
        }
        public BitmapImage Pic5
        {
            get => _pic5;
            set { SetProperty(ref _pic5, value); HasPic5 = IsRealPhoto(value); }
        }
        public BitmapImage Pic6
        {
            get => _pic6;
            set { SetProperty(ref _pic6, value); HasPic6 = IsRealPhoto(value); }
        }
        public BitmapImage Pic7
        {
            get => _pic7;
            set { SetProperty(ref _pic7, value); HasPic7 = IsRealPhoto(value); }
        }
        public BitmapImage Pic8
        {
            get => _pic8;
            set => SetProperty(ref _pic8, value);
        }

        /// <summary>
        /// Checks if a BitmapImage holds a real photo and not just the add-photo placeholder.
        /// </summary>
        private static bool IsRealPhoto(BitmapImage value)
        {
            // An image built without a URI, such as one from a stream, counts as no photo. The
            // match is ordinal and case-sensitive: "...\Assets\photoadd.png" gives false, while
            // "C:\Photos\IMG_01.jpg" or "PhotoAdd.png" gives true.
            if (value == null) return false;
            try
            {
                var uri = value.UriSource;
                if (uri == null) return false;
                return !uri.ToString().Contains("photoadd.png");
            }
            catch
            {
                return true; // assume it's a real photo if we can't inspect the URI
            }
        }
        /// <summary>
        /// Assigning through the properties rather than the fields runs each setter, so HasPic1 to
        /// HasPic7 are also computed from the placeholder during construction.
        /// </summary>
        public PhotosDataModel()
        {
            // The path is built from the executable folder, so the placeholder is found whatever
            // the working directory of the process.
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
}
