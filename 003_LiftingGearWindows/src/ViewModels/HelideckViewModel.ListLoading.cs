/*
 * Builds the helideck inspection list. LoadData reads inspection records and their linked item
 * masters on a worker thread and fills in display fields. It filters rows by job number, date
 * range and keyword, and adds item masters that no record points to as extra rows. The list is
 * published on the UI thread with a placeholder thumbnail on each row. Each row's photo is then
 * read from disk, a local cache or an HTTP(S) URL on the thread pool and swapped in, and a shared
 * generation number stops a superseded load from touching rows. The helicopter type helpers keep
 * the available list equal to all types minus the selected ones, matched by local or server id.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        public HelicopterTypeModel SelectedHelicopterType
        {
            get => _selectedHelicopterType;
            set => SetProperty(ref _selectedHelicopterType, value);
        }

        /// <summary>
        /// Prefers mHelicopterId and falls back to LocalId when mHelicopterId is zero or negative;
        /// null gives 0, which callers treat as no key. Example: mHelicopterId 0 and LocalId 7 give
        /// 7.
        /// </summary>
        private static int HeloLocalPk(HelicopterTypeModel h)
        {
            if (h == null) return 0;
            return h.mHelicopterId > 0 ? h.mHelicopterId : h.LocalId;
        }

        /// <summary>
        /// Two types match only when both have the same positive local key, or both have the same
        /// positive HelicopterId. Null or zero ids never match, so two types with no ids count as
        /// different. Example: a has local key 5 and HelicopterId 0, b has local key 9 and
        /// HelicopterId 12, so the result is false.
        /// </summary>
        private static bool SameHelicopter(HelicopterTypeModel a, HelicopterTypeModel b)
        {
            if (a == null || b == null) return false;
            var lp = HeloLocalPk(a);
            var rp = HeloLocalPk(b);
            if (lp > 0 && rp > 0 && lp == rp) return true;
            if (a.HelicopterId > 0 && b.HelicopterId > 0 && a.HelicopterId == b.HelicopterId) return true;
            return false;
        }

        /// <summary>
        /// Null collections count as empty, and null entries in AllHelicopterTypes are dropped. The
        /// property is a plain auto-property, so a new collection is assigned and the change is
        /// raised by hand for bindings to see it.
        /// </summary>
        private void RefreshAvailableHelicopterTypes()
        {
            var selected = SelectedHelicopterTypes ?? new ObservableCollection<HelicopterTypeModel>();
            var remaining = (AllHelicopterTypes ?? new ObservableCollection<HelicopterTypeModel>())
                .Where(x => x != null && !selected.Any(s => SameHelicopter(s, x)));
            AvailableHelicopterTypes = new ObservableCollection<HelicopterTypeModel>(remaining);
            OnPropertyChanged(nameof(AvailableHelicopterTypes));
        }

        public ObservableCollection<InspectorModel> Inspectors { get; set; }
        public ObservableCollection<LocationModel> Locations { get; set; }
        public ObservableCollection<ItemTypeModel> ItemTypes { get; set; }
        public ObservableCollection<HelideckNameLookup> Helidecks { get; set; }
        public ObservableCollection<HelicopterTypeModel> AllHelicopterTypes { get; set; }
        public ObservableCollection<HelicopterTypeModel> SelectedHelicopterTypes { get; set; }
        public ObservableCollection<HelicopterTypeModel> AvailableHelicopterTypes { get; set; }
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand CopyCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand RemovePicCommand { get; private set; }
        public ICommand ApplyDateFilterCommand { get; private set; }
        public ICommand ClearDateFilterCommand { get; private set; }
        public ICommand AddHelideckRegister { get; private set; }
        public ICommand AddHelideckCommand { get; private set; }
        public ICommand AddLocationCommand { get; private set; }
        public ICommand AddNewLocationCommand { get; private set; }
        public ICommand AddNewItemTypeCommand { get; private set; }
        public ICommand RemoveHelicopterTypeCommand { get; private set; }
        public ICommand SelectHelicopterDetailCommand { get; private set; }
        public ICommand AddHelicopterTypeCommand { get; private set; }

        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler RequestFocusFacilityName;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler GotoChecklist;

        private bool _canSave = true;
        private InspectTypeKind _inspectType = InspectTypeKind.Helideck;
        private HelideckListFilter _listFilter = HelideckListFilter.All;
        private List<ItemTypeModel> _allItemTypes = new List<ItemTypeModel>();

        /// <summary>
        /// Every collection and command is created before LoadLookups and LoadData run, so bindings
        /// never see a null collection. LoadData is not awaited: the constructor returns at its
        /// first await, and the list fills in later.
        /// </summary>
        public HelideckViewModel()
        {
            FormTitle = "HELIDECK INSPECTION";
            HelideckPhotos = new PhotosDataModel();
            HelideckPictures = CreateEmptyPictureSlots();
            DateFilter = new DateFilterModel();

            ItemsCollection = new ObservableCollection<HLLItemInspectionModel>();
            CurrentModel = new HLLItemInspectionModel();
            CurrentItem = new InspectionItemModel();
            SelectedHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            AllHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            AvailableHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            Helidecks = new ObservableCollection<HelideckNameLookup>();
            Inspectors = new ObservableCollection<InspectorModel>();
            Locations = new ObservableCollection<LocationModel>();
            ItemTypes = new ObservableCollection<ItemTypeModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            CopyCommand = new RelayCommand(ExecuteCopyCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            AddHelideckRegister = new RelayCommand(ExecuteAddHelideckRegister);
            AddHelideckCommand = new RelayCommand(ExecuteAddHelideckCommand);
            AddLocationCommand = new RelayCommand(ExecuteAddNewLocationCommand);
            AddNewLocationCommand = new RelayCommand(ExecuteAddNewLocationCommand);
            AddNewItemTypeCommand = new RelayCommand(ExecuteAddNewItemTypeCommand);
            RemoveHelicopterTypeCommand = new RelayCommand(ExecuteRemoveHelicopterType);
            SelectHelicopterDetailCommand = new RelayCommand(ExecuteSelectHelicopterDetail);
            AddHelicopterTypeCommand = new RelayCommand(ExecuteAddHelicopterType);
            RemovePicCommand = new RelayCommand(ExecuteRemovePicCommand);
            // Filtering happens inside LoadData, so applying the date filter reloads from the
            // database with the current Keyword.
            ApplyDateFilterCommand = new RelayCommand(a => LoadData(Keyword));
            // A fresh DateFilterModel resets the bounds, and the change is raised by hand so the
            // bound inputs clear before the reload.
            ClearDateFilterCommand = new RelayCommand(a =>
            {
                DateFilter = new DateFilterModel();
                OnPropertyChanged(nameof(DateFilter));
                LoadData(Keyword);
            });

            LoadLookups();
            LoadData("");
        }

        /// <summary>
        /// Rows come from two sources: inspection records, each joined to its item master, and item
        /// masters that no record references. The keyword filter runs last, over both sources. On
        /// an exception the error is logged, the loader is hidden and the shown list is left as it
        /// was.
        /// </summary>
        public async Task LoadData(string keyword = "")
        {
            ShowLoader = true;
            Message = "Loading Helideck inspections...";

            try
            {
                // The filter values are copied before the worker starts, so the worker uses this
                // snapshot and never reads DateFilter itself.
                var dateFilterActive = DateFilter != null && DateFilter.IsFilterActive;
                var dateFrom = DateFilter?.DateFrom;
                var dateTo = DateFilter?.DateTo;
                // Each load takes a new generation number. An older load, and its thumbnail work,
                // sees a different number and drops its result, so a slow load cannot overwrite
                // the list or a row of a newer one.
                var generation = Interlocked.Increment(ref _thumbGeneration);

                var loaded = await Task.Run(() =>
                {
                    var dal = new HLLItemInspectionDAL();
                    // Deleted records are dropped and the rest are ordered newest CreatedOn first;
                    // master-only rows appended later always come after these.
                    var models = (dal.Get(null) ?? new List<HLLItemInspectionModel>())
                        .Where(x => !x.IsDeleted)
                        .OrderByDescending(x => x.CreatedOn)
                        .ToList();

                    // The DAL objects and lookup lists are created once per load and reused for
                    // every row.
                    var inspectionItemDAL = new InspectionItem();
                    var picturesDAL = new InspectionItemPictures();
                    var allItemTypes = new ItemType().Get(null) ?? new List<ItemTypeModel>();
                    var allLocations = new Locations().Get(null) ?? new List<LocationModel>();
                    var result = new List<Tuple<HLLItemInspectionModel, string>>();

                    foreach (var model in models)
                    {
                        InspectionItemModel item = null;

                        // The master is looked up by local id first, and by server ItemId only if
                        // that finds nothing.
                        if (model.mItemId > 0)
                            item = inspectionItemDAL.Get(new InspectionItemModel { Id = model.mItemId }).FirstOrDefault();
                        if (item == null && model.ItemId > 0)
                            item = inspectionItemDAL.Get(new InspectionItemModel { ItemId = model.ItemId }).FirstOrDefault();

                        string photoPath = null;
                        if (item != null)
                        {
                            // A deleted master hides its inspection row. A row from another job is
                            // skipped only when the master has a server ItemId and both job
                            // numbers are positive, so local-only masters, or an unset
                            // FetchDataParam.jobNo, keep the row.
                            if (item.IsDeleted != 0) continue;
                            if (item.ItemId > 0
                                && Models.FetchDataParam.jobNo > 0
                                && item.JobNo > 0
                                && item.JobNo != Models.FetchDataParam.jobNo)
                                continue;

                            // Display fields from the master overwrite those on the record. The
                            // ids are replaced only by positive values, so an existing link is
                            // never cleared.
                            model.HelideckName = item.SerialNo;
                            model.InspectionDate = item.InspectDate;
                            model.Description = item.Description;
                            ApplyMobileListFields(model, item, allItemTypes, allLocations);
                            model.JobNo = item.JobNo;
                            model.InspectorId = item.InspectorId;
                            model.mItemId = item.Id > 0 ? item.Id : model.mItemId;
                            model.ItemId = item.ItemId > 0 ? item.ItemId : model.ItemId;

                            // Only the first non-deleted picture with a path can supply the list
                            // photo; PickListPhotoPath still returns null when neither path is a
                            // local file or a URL.
                            var pictures = picturesDAL.Get(new InspectionItemPicturesModel { ItemMasterId = item.Id })
                                                      ?? new List<InspectionItemPicturesModel>();
                            var pic = pictures.FirstOrDefault(p => p.IsDeleted == 0 && !string.IsNullOrWhiteSpace(p.PicturePath));
                            if (pic != null) photoPath = PickListPhotoPath(pic);
                        }
                        else
                        {
                            // With no master found, the row stays visible but is labelled for
                            // repair. The name uses OIMName when set, otherwise the local key;
                            // example: no OIMName and key 14 give "Helideck #14 (re-save needed)".
                            var localPk = HllPk(model);
                            model.HelideckName = !string.IsNullOrWhiteSpace(model.OIMName)
                                ? model.OIMName + " (incomplete)"
                                : "Helideck #" + localPk + " (re-save needed)";
                            model.Description = "Linked ItemMaster missing (mItemId=" + model.mItemId
                                                + "). Open Edit, set name, Save again.";
                            model.InspectionDate = model.LastInspDate?.ToString("dd-MM-yyyy") ?? "";
                            ApplyMobileListFields(model, null, allItemTypes, allLocations);
                        }

                        // The record date comes from InspectionDate parsed as dd-MM-yyyy, or else
                        // from LastInspDate. Only date parts are compared and both bounds are
                        // inclusive, so a row dated on DateTo itself is kept. A row with no usable
                        // date is dropped whenever either bound is set. Master-only rows added
                        // below are not date-filtered.
                        if (dateFilterActive)
                        {
                            DateTime? recordDate = null;
                            if (!string.IsNullOrWhiteSpace(model.InspectionDate)
                                && DateTime.TryParseExact(model.InspectionDate, "dd-MM-yyyy", CultureInfo.InvariantCulture,
                                                     DateTimeStyles.AllowWhiteSpaces, out var parsed))
                                recordDate = parsed;
                            else if (model.LastInspDate.HasValue)
                                recordDate = model.LastInspDate;

                            if (recordDate.HasValue)
                            {
                                if (dateFrom.HasValue && recordDate.Value.Date < dateFrom.Value.Date) continue;
                                if (dateTo.HasValue && recordDate.Value.Date > dateTo.Value.Date) continue;
                            }
                            else if (dateFrom.HasValue || dateTo.HasValue)
                                continue;
                        }

                        result.Add(Tuple.Create(model, photoPath));
                    }

                    // The id sets come from every non-deleted record, before the job, date and
                    // missing-master checks. So a master referenced by any record is never added
                    // again, even if that record's row was filtered out above.
                    var modelIds = new HashSet<int>(
                        models.Where(x => x != null && x.mItemId > 0).Select(x => x.mItemId));
                    var modelItemIds = new HashSet<int>(
                        models.Where(x => x != null && x.ItemId > 0).Select(x => x.ItemId));

                    var masters = inspectionItemDAL.Get(null) ?? new List<InspectionItemModel>();
                    foreach (var master in masters)
                    {
                        if (master == null || master.IsDeleted != 0) continue;
                        if (master.Id > 0 && modelIds.Contains(master.Id)) continue;
                        if (master.ItemId > 0 && modelItemIds.Contains(master.ItemId)) continue;
                        // Only masters that pass IsHelideckOrHeliportMaster become extra rows, and
                        // the job rule is the same as for linked records.
                        if (!IsHelideckOrHeliportMaster(master)) continue;
                        if (master.ItemId > 0
                            && FetchDataParam.jobNo > 0
                            && master.JobNo > 0
                            && master.JobNo != FetchDataParam.jobNo)
                            continue;

                        // A blank description gets "Saved offline — pending sync" only when the
                        // master has no server ItemId. IsUpdated is true when the master is
                        // flagged as updated or has never been given an ItemId.
                        var synthetic = new HLLItemInspectionModel
                        {
                            mItemId = master.Id,
                            ItemId = master.ItemId,
                            HelideckName = master.SerialNo,
                            InspectionDate = master.InspectDate,
                            Description = string.IsNullOrWhiteSpace(master.Description)
                                ? (master.ItemId > 0 ? master.Description : "Saved offline — pending sync")
                                : master.Description,
                            JobNo = master.JobNo,
                            InspectorId = master.InspectorId,
                            LastInspDate = ParseOptionalDate(master.DateLastThInspection),
                            CreatedOn = master.CreatedOn,
                            IsUpdated = master.IsUpdated == 1 || master.ItemId <= 0
                        };
                        ApplyMobileListFields(synthetic, master, allItemTypes, allLocations);

                        string photoPath = null;
                        var pictures = picturesDAL.Get(new InspectionItemPicturesModel { ItemMasterId = master.Id })
                                                  ?? new List<InspectionItemPicturesModel>();
                        var pic = pictures.FirstOrDefault(p => p.IsDeleted == 0 && !string.IsNullOrWhiteSpace(p.PicturePath));
                        if (pic != null) photoPath = PickListPhotoPath(pic);

                        result.Add(Tuple.Create(synthetic, photoPath));
                    }

                    // The match is a case-insensitive substring test over seven display fields,
                    // with null fields treated as empty. It runs after both sources are combined,
                    // so master-only rows are filtered too.
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        var kw = keyword.ToLower();
                        result = result.Where(x =>
                            (x.Item1.HelideckName ?? "").ToLower().Contains(kw) ||
                            (x.Item1.HelideckTypeName ?? "").ToLower().Contains(kw) ||
                            (x.Item1.LocationName ?? "").ToLower().Contains(kw) ||
                            (x.Item1.CertNoDisplay ?? "").ToLower().Contains(kw) ||
                            (x.Item1.HLA_Limitations ?? "").ToLower().Contains(kw) ||
                            (x.Item1.Status ?? "").ToLower().Contains(kw) ||
                            (x.Item1.OIMName ?? "").ToLower().Contains(kw)).ToList();
                    }

                    return result;
                });

                // The list is filled inside the dispatcher callback and read only after that await
                // completes, so it holds just this load's rows.
                var pendingPhotos = new List<Tuple<HLLItemInspectionModel, string>>();
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // If a newer load started meanwhile, this result is dropped here and
                    // ShowLoader is left for the newer load to clear.
                    if (generation != _thumbGeneration) return;
                    var list = new List<HLLItemInspectionModel>();
                    // Every row shares one placeholder so the list can show at once; real
                    // thumbnails replace it row by row later.
                    var placeholder = CommonMethods.GetBitmapImage("", false);
                    foreach (var pair in loaded)
                    {
                        var m = pair.Item1;
                        m.ThumbnailPicture = placeholder;
                        list.Add(m);
                        if (!string.IsNullOrWhiteSpace(pair.Item2))
                            pendingPhotos.Add(Tuple.Create(m, pair.Item2));
                    }
                    ItemsList = list;
                    RefreshVisibleItems();
                    ShowLoader = false;
                });

                // Each thumbnail job is started without awaiting, so LoadData finishes once the
                // list is shown. Failures are logged inside ApplyListThumbnail.
                foreach (var pending in pendingPhotos)
                {
                    var model = pending.Item1;
                    var path = pending.Item2;
                    Task.Run(() => ApplyListThumbnail(model, path, generation));
                }
            }
            catch (Exception ex)
            {
                ShowLoader = false;
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.LoadData");
            }
        }

        /// <summary>
        /// The order is local thumbnail, local picture, remote thumbnail, then remote picture, so
        /// an existing local file always wins over a URL; null means no photo.
        /// </summary>
        private static string PickListPhotoPath(InspectionItemPicturesModel pic)
        {
            if (pic == null) return null;
            if (File.Exists(pic.ThumbnailPath ?? "")) return pic.ThumbnailPath;
            if (File.Exists(pic.PicturePath ?? "")) return pic.PicturePath;
            if (IsRemotePicture(pic.ThumbnailPath)) return pic.ThumbnailPath;
            if (IsRemotePicture(pic.PicturePath)) return pic.PicturePath;
            return null;
        }

        private static bool IsRemotePicture(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                   && (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                       || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The generation is checked after the possibly slow read and again on the UI thread,
        /// because a newer load can start between the two. Missing or empty bytes leave the
        /// placeholder in place.
        /// </summary>
        private void ApplyListThumbnail(HLLItemInspectionModel model, string path, int generation)
        {
            try
            {
                var bytes = ReadPictureBytes(path);
                if (bytes == null || bytes.Length == 0 || generation != _thumbGeneration) return;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (generation != _thumbGeneration) return;
                    model.ThumbnailPicture = BitmapFromBytes(bytes);
                });
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ApplyListThumbnail");
            }
        }

        /// <summary>
        /// A path naming an existing file is read directly, and anything else that is not an http
        /// or https URL gives null. A URL is first looked up in the Photos/cache folder and
        /// downloaded only on a cache miss, with 8-second connect and read timeouts.
        /// </summary>
        private static byte[] ReadPictureBytes(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            if (File.Exists(path)) return File.ReadAllBytes(path);
            if (!IsRemotePicture(path)) return null;

            var cacheDir = Path.Combine(Globals.BASE_DIR, "Photos", "cache");
            Directory.CreateDirectory(cacheDir);
            string hash;
            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                // The SHA-1 of the URL's UTF-8 text, in hex without dashes, gives a file name that
                // is the same on every call for the same URL. The extension is only known after
                // sniffing the bytes, so the lookup matches any extension.
                hash = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(path))).Replace("-", "");
            }

            var cached = Directory.GetFiles(cacheDir, hash + ".*").FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(cached) && File.Exists(cached))
                return File.ReadAllBytes(cached);

            var request = (HttpWebRequest)WebRequest.Create(path);
            request.Timeout = 8000;
            request.ReadWriteTimeout = 8000;
            request.UserAgent = "HelideckInspection";
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                if (stream == null) return null;
                stream.CopyTo(memory);
                var bytes = memory.ToArray();
                // A response shorter than 32 bytes is treated as no image and is not cached. A
                // failed cache write is ignored, so the downloaded bytes are still returned.
                if (bytes.Length < 32) return null;
                try
                {
                    File.WriteAllBytes(Path.Combine(cacheDir, hash + SniffImageExtension(bytes)), bytes);
                }
                catch { }
                return bytes;
            }
        }

        /// <summary>
        /// Picks the cache file extension from the leading bytes, with a length check before each
        /// test so short arrays are never indexed past their end. Unknown content gets ".img"; the
        /// extension only shapes the file name, since the lookup accepts any extension.
        /// </summary>
        private static string SniffImageExtension(byte[] bytes)
        {
            if (bytes.Length >= 8 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47)
                return ".png";
            if (bytes.Length >= 3 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return ".jpg";
            if (bytes.Length >= 6 && bytes[0] == 0x47 && bytes[1] == 0x49 && bytes[2] == 0x46)
                return ".gif";
            return ".img";
        }

        /// <summary>
        /// OnLoad decodes everything during EndInit, so the stream can be disposed right after.
        /// DecodePixelWidth decodes at 160 pixels wide, keeping the aspect ratio and cutting memory
        /// per row. Freezing lets the bitmap be used from threads other than the one that created
        /// it.
        /// </summary>
        private static BitmapImage BitmapFromBytes(byte[] bytes)
        {
            var bitmap = new BitmapImage();
            using (var memory = new MemoryStream(bytes))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bitmap.StreamSource = memory;
                bitmap.DecodePixelWidth = 160;
                bitmap.EndInit();
                if (bitmap.CanFreeze) bitmap.Freeze();
            }
            return bitmap;
        }
    }
}
