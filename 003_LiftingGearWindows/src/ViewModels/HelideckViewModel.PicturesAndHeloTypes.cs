/*
 * Manages the helideck inspection's photo slots and its helicopter-type selection. Photos live in
 * two parallel structures: HelideckPictures holds the stored rows and HelideckPhotos holds the
 * images for slots 1 to 8. LoadHelideckPictures fills the slots, ExecuteRemovePicCommand empties
 * one, and PersistHelideckPictures matches a snapshot of the slots against stored rows, then syncs
 * changed rows once the item has an ItemId. Helicopter types are read from link rows under both a
 * local and a server HLL id, and every path that adds a type goes through
 * AddHelicopterToSelection, which drops duplicates and refreshes the available list.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        /// <summary>
        /// obj is either the BitmapImage shown in a slot or a value whose ToString is a picture
        /// path; either way it is turned into a 1-based slot number, where 0 means not found.
        /// </summary>
        private void ExecuteRemovePicCommand(object obj)
        {
            if (HelideckPhotos == null || HelideckPictures == null)
                return;

            // The user can cancel here, before any slot or stored row changes.
            if (!CommonMethods.ConfirmDeletePicture()) return;

            int picNumber = 0;
            BitmapImage clickedImage = obj as BitmapImage;
            if (clickedImage != null)
            {
                // BitmapImage is compared by reference, so only the exact instance now held in a
                // slot matches.
                if (clickedImage == HelideckPhotos.Pic1) picNumber = 1;
                else if (clickedImage == HelideckPhotos.Pic2) picNumber = 2;
                else if (clickedImage == HelideckPhotos.Pic3) picNumber = 3;
                else if (clickedImage == HelideckPhotos.Pic4) picNumber = 4;
                else if (clickedImage == HelideckPhotos.Pic5) picNumber = 5;
                else if (clickedImage == HelideckPhotos.Pic6) picNumber = 6;
                else if (clickedImage == HelideckPhotos.Pic7) picNumber = 7;
                else if (clickedImage == HelideckPhotos.Pic8) picNumber = 8;
            }
            else if (obj != null)
            {
                // A file path was passed — locate the matching slot.
                string path = obj.ToString();
                // The first slot whose path matches case-insensitively wins; a path found at index
                // 2 gives picNumber 3. Null slots are skipped through the ?. operator.
                for (int i = 0; i < HelideckPictures.Count; i++)
                {
                    if (string.Equals(HelideckPictures[i]?.PicturePath, path, StringComparison.OrdinalIgnoreCase))
                    {
                        picNumber = i + 1;
                        break;
                    }
                }
            }

            // Stops when nothing matched, and also when a path match falls past the eighth slot.
            if (picNumber < 1 || picNumber > 8) return;

            InspectionItemPicturesModel picModel = HelideckPictures[picNumber - 1];

            try
            {
                // Id 0 means the slot never had a stored row, so only the display is reset. A row
                // with a server PictureId is marked deleted; a row without one is deleted by its
                // local Id.
                if (picModel != null && picModel.Id > 0)
                {
                    InspectionItemPictures picDal = new InspectionItemPictures();
                    if (picModel.PictureId > 0)
                        picDal.MarkAsDeleted(picModel.PictureId);
                    else
                        picDal.Delete(picModel.Id);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the slot is still cleared below, even when the storage
                // call threw.
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ExecuteRemovePicCommand", false);
            }

            // The blank model has no path, so PersistHelideckPictures leaves this slot out of its
            // keep list.
            HelideckPictures[picNumber - 1] = new InspectionItemPicturesModel();
            SetHelideckPhoto(picNumber, CommonMethods.GetBitmapImage("", false));
            // Both names are raised because slot contents were replaced in place rather than
            // through the property setters.
            OnPropertyChanged("HelideckPictures");
            OnPropertyChanged("HelideckPhotos");
        }

        /// <summary>
        /// The collection is replaced first. An exception still reaches the notification and
        /// refresh at the end, but the early returns leave before them.
        /// </summary>
        private void LoadSelectedHelicopterTypes()
        {
            SelectedHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            try
            {
                if (CurrentModel == null)
                    return;

                // One inspection can be known by a local key and by a server HLLId, and links may
                // be stored under either one, so both are passed on.
                int localHllId = HllPk(CurrentModel);
                int serverHllId = CurrentModel.HLLId;
                if (localHllId <= 0 && serverHllId <= 0)
                    return;

                HelideckInspHeloTypeDAL linkDal = new HelideckInspHeloTypeDAL();
                List<HelideckInspHeloTypeModel> links = CollectHeloLinks(linkDal, localHllId, serverHllId);

                HelicopterTypeDAL heliDal = new HelicopterTypeDAL();
                foreach (HelideckInspHeloTypeModel link in links)
                {
                    HelicopterTypeModel helo = null;
                    // Lookup order is the server HelicopterId in the cached list, then the
                    // database by that id, then the local mHelicopterId against HeloLocalPk in the
                    // cache, then the database by it.
                    if (link.HelicopterId > 0)
                        helo = AllHelicopterTypes?.FirstOrDefault(x => x.HelicopterId == link.HelicopterId)
                            ?? heliDal.GetFirst(link.HelicopterId);
                    if (helo == null && link.mHelicopterId > 0)
                        helo = AllHelicopterTypes?.FirstOrDefault(x => HeloLocalPk(x) == link.mHelicopterId)
                            ?? heliDal.GetFirst(link.mHelicopterId);
                    // A link whose type cannot be found anywhere is skipped without error.
                    if (helo == null)
                        continue;
                    // When the local and server links point to the same type, SameHelicopter keeps
                    // it from being added twice.
                    if (!SelectedHelicopterTypes.Any(x => SameHelicopter(x, helo)))
                        SelectedHelicopterTypes.Add(helo);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.LoadSelectedHelicopterTypes", false);
            }

            OnPropertyChanged("SelectedHelicopterTypes");
            RefreshAvailableHelicopterTypes();
        }

        /// <summary>
        /// Local links are taken as they are. A server link is added only if no merged link has the
        /// same key (mHInspHeloTypeId, else LocalId); with a local link keyed 12 and server links
        /// keyed 12 and 5, only the one keyed 5 is added. Deleted links are removed at the end, so
        /// a deleted local link still blocks its server duplicate.
        /// </summary>
        private static List<HelideckInspHeloTypeModel> CollectHeloLinks(
            HelideckInspHeloTypeDAL linkDal,
            int localHllId,
            int serverHllId)
        {
            List<HelideckInspHeloTypeModel> merged = new List<HelideckInspHeloTypeModel>();
            if (localHllId > 0)
                merged.AddRange(linkDal.GetByHLLId(localHllId) ?? new List<HelideckInspHeloTypeModel>());
            // Equal ids would run the same query twice, so the second pass is skipped.
            if (serverHllId > 0 && serverHllId != localHllId)
            {
                foreach (HelideckInspHeloTypeModel link in linkDal.GetByHLLId(serverHllId)
                             ?? new List<HelideckInspHeloTypeModel>())
                {
                    int pk = link.mHInspHeloTypeId > 0 ? link.mHInspHeloTypeId : link.LocalId;
                    if (!merged.Any(x => (x.mHInspHeloTypeId > 0 ? x.mHInspHeloTypeId : x.LocalId) == pk))
                        merged.Add(link);
                }
            }
            return merged.Where(x => !x.IsDeleted).ToList();
        }

        /// <summary>
        /// Slots are reset first, so an exception or an item with neither id shows nothing from the
        /// previous item. The early return below skips the change notifications.
        /// </summary>
        private void LoadHelideckPictures()
        {
            HelideckPhotos = new PhotosDataModel();
            HelideckPictures = CreateEmptyPictureSlots();

            try
            {
                int masterId = CurrentItem?.Id ?? 0;
                int itemId = CurrentItem?.ItemId ?? 0;
                if (masterId <= 0 && itemId <= 0)
                    return;

                InspectionItemPictures picDal = new InspectionItemPictures();
                List<InspectionItemPicturesModel> pics = new List<InspectionItemPicturesModel>();
                // Stored rows for the item master, not deleted, in ascending Id so slot order
                // follows Id order.
                if (masterId > 0)
                    pics = picDal.Get(new InspectionItemPicturesModel { ItemMasterId = masterId })
                               ?.Where(p => p != null && p.IsDeleted == 0)
                               .OrderBy(p => p.Id)
                               .ToList() ?? new List<InspectionItemPicturesModel>();

                // Runs only when the master lookup found nothing. With masterId 40, rows whose
                // ItemMasterId is 0 or 40 are kept and a row with 41 is dropped.
                if (pics.Count == 0 && itemId > 0)
                {
                    // Fall back to item_id; keep photos whose master id is unset or matches.
                    pics = picDal.Get(new InspectionItemPicturesModel { ItemId = itemId })
                               ?.Where(p => p != null && p.IsDeleted == 0
                                   && (masterId <= 0 || p.ItemMasterId <= 0
                                       || p.ItemMasterId == masterId))
                               .OrderBy(p => p.Id)
                               .ToList() ?? new List<InspectionItemPicturesModel>();
                }

                // Rows are grouped by trimmed, lower-cased path and the lowest Id in each group is
                // kept. Null and blank paths fall into one group, so only one such row survives.
                pics = pics.GroupBy(p => (p.PicturePath ?? "").Trim().ToLowerInvariant())
                    .Select(g => g.OrderBy(x => x.Id).First())
                    .OrderBy(p => p.Id)
                    .ToList();

                // Extra rows past eight are ignored. The row is placed in its slot even when no
                // loadable image exists, so it stays tracked while its image stays empty.
                for (int i = 0; i < pics.Count && i < 8; i++)
                {
                    HelideckPictures[i] = pics[i];
                    string displayPath = ResolvePictureDisplayPath(pics[i]);
                    if (!string.IsNullOrWhiteSpace(displayPath))
                        SetHelideckPhoto(i + 1, CommonMethods.GetBitmapImage(displayPath, false));
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.LoadHelideckPictures", false);
            }

            OnPropertyChanged("HelideckPictures");
            OnPropertyChanged("HelideckPhotos");
        }

        /// <summary>
        /// Returns the picture path when it can be loaded, otherwise the thumbnail path.
        /// </summary>
        private static string ResolvePictureDisplayPath(InspectionItemPicturesModel pic)
        {
            // Returns null when neither path can be loaded; the caller then leaves that slot's
            // image untouched.
            if (pic == null) return null;
            if (IsLoadablePicturePath(pic.PicturePath)) return pic.PicturePath;
            if (IsLoadablePicturePath(pic.ThumbnailPath)) return pic.ThumbnailPath;
            return null;
        }

        /// <summary>
        /// http and https paths are accepted without being fetched. Any other path must exist on
        /// disk at the moment of the call.
        /// </summary>
        private static bool IsLoadablePicturePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return true;
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// Working on snapshots passed in by the caller keeps the slot collections from being read
        /// while they change. Nothing happens for an unsaved item (Id 0 or less) or a null
        /// snapshot.
        /// </summary>
        private void PersistHelideckPictures(InspectionItemModel itemSnapshot, List<InspectionItemPicturesModel> pictureSnapshot)
        {
            if (itemSnapshot == null || itemSnapshot.Id <= 0 || pictureSnapshot == null)
                return;

            InspectionItemPictures picDal = new InspectionItemPictures();
            int masterId = itemSnapshot.Id;
            List<InspectionItemPicturesModel> existing = picDal
                .Get(new InspectionItemPicturesModel { ItemMasterId = masterId })
                ?.Where(p => p != null && p.IsDeleted == 0)
                .ToList() ?? new List<InspectionItemPicturesModel>();

            // Slots with blank paths, including those reset by ExecuteRemovePicCommand, are not
            // kept.
            List<InspectionItemPicturesModel> keepList = pictureSnapshot
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.PicturePath))
                .ToList();

            // With no picture left in any slot, no stored row is inserted or deleted. Only the
            // ItemId stamp and the sync of rows still unsynced are done.
            if (keepList.Count == 0)
            {
                if (itemSnapshot.ItemId > 0)
                {
                    picDal.StampItemIdByMasterId(masterId, itemSnapshot.ItemId);
                    try
                    {
                        List<InspectionItemPicturesModel> linked = picDal.GetUnsyncedByMasterId(masterId);
                        if (linked != null && linked.Count > 0)
                        {
                            foreach (InspectionItemPicturesModel p in linked)
                            {
                                p.ItemId = itemSnapshot.ItemId;
                                p.ItemMasterId = masterId;
                                // The local Id becomes the SyncId text; Id 57 gives "57". Rows
                                // without a positive Id keep their SyncId.
                                p.SyncId = p.Id > 0 ? p.Id.ToString() : p.SyncId;
                            }

                            picDal.Sync(linked);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.ToString(), "HelideckViewModel.PersistHelideckPictures.SyncKeep", false);
                    }
                }

                return;
            }

            // keepIds holds the stored rows already claimed, so two slots can never bind to the
            // same row.
            HashSet<int> keepIds = new HashSet<int>();
            List<InspectionItemPicturesModel> needsAnyUnsynced = new List<InspectionItemPicturesModel>();
            foreach (InspectionItemPicturesModel itemPic in keepList)
            {
                InspectionItemPicturesModel match = null;
                // A match by Id is tried first, then an unclaimed row with the same path, so
                // photos with a path but no Id still find their row.
                if (itemPic.Id > 0)
                    match = existing.FirstOrDefault(e => e.Id == itemPic.Id && !keepIds.Contains(e.Id));

                if (match == null)
                    match = existing.FirstOrDefault(e => !keepIds.Contains(e.Id)
                        && SamePicturePath(e.PicturePath, itemPic.PicturePath));

                // True when there is no match at all, or when the row matched by Id now holds a
                // different path, as when a photo is replaced.
                bool pathChangedInEditor = match == null
                    || !SamePicturePath(match.PicturePath, itemPic.PicturePath);

                if (match != null)
                {
                    itemPic.Id = match.Id;
                    itemPic.PictureId = match.PictureId;
                    if (!string.IsNullOrWhiteSpace(match.SyncId))
                        itemPic.SyncId = match.SyncId;
                    keepIds.Add(match.Id);
                }

                // hasLocalFile shows whether an upload is possible.
                bool hasLocalFile = !string.IsNullOrWhiteSpace(itemPic.PicturePath)
                    && System.IO.File.Exists(itemPic.PicturePath);
                bool commentsChanged = match == null
                    || !string.Equals((match.Comments ?? "").Trim(), (itemPic.Comments ?? "").Trim(),
                        System.StringComparison.Ordinal);
                // A row needs syncing when it is new, its path or trimmed comments changed, it is
                // flagged IsUpdated, or it has no server PictureId yet.
                bool needsSync = match == null || pathChangedInEditor || commentsChanged
                    || itemPic.IsUpdated == 1 || itemPic.PictureId <= 0;

                // A row already on the server (PictureId > 0), unchanged in the editor and with no
                // local file, is not synced, since there is nothing to upload. For example, a
                // downloaded photo shown from its URL keeps IsUpdated 0.
                if (needsSync && !hasLocalFile && itemPic.PictureId > 0 && !pathChangedInEditor
                    && !commentsChanged)
                    needsSync = false;

                // ItemMasterId is always forced to the saved item. ItemId is overwritten only by a
                // positive value, and IsUpdated mirrors needsSync before the upsert.
                itemPic.ItemMasterId = masterId;
                itemPic.ItemId = itemSnapshot.ItemId > 0 ? itemSnapshot.ItemId : itemPic.ItemId;
                itemPic.IsDeleted = 0;
                itemPic.IsUpdated = needsSync ? 1 : 0;
                picDal.InsertUpdate(itemPic);
                if (needsSync)
                    needsAnyUnsynced.Add(itemPic);
            }

            // Stored rows no slot claimed are candidates for removal.
            foreach (InspectionItemPicturesModel old in existing)
            {
                if (keepIds.Contains(old.Id))
                    continue;

                // Rows with a server picture id are only removed when the editor cleared them.
                bool wasRemovedInEditor = pictureSnapshot.Any(s => s != null && s.Id == old.Id
                    && string.IsNullOrWhiteSpace(s.PicturePath));
                // Unmatched local-only rows (PictureId 0) are always removed. Server rows are
                // removed only when a snapshot entry with the same Id has a blank path.
                if (!wasRemovedInEditor && old.PictureId > 0)
                    continue;

                try
                {
                    if (old.PictureId > 0)
                        picDal.MarkAsDeleted(old.PictureId);
                    else if (old.Id > 0)
                        picDal.Delete(old.Id);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.ToString(), "HelideckViewModel.PersistHelideckPictures.Delete", false);
                }
            }

            // Stamps the item's ItemId on all rows of this master, including rows written above
            // without one.
            if (itemSnapshot.ItemId > 0)
                picDal.StampItemIdByMasterId(masterId, itemSnapshot.ItemId);

            // The sync below needs a positive ItemId, so it stops here without one.
            if (itemSnapshot.ItemId <= 0)
                return;

            try
            {
                List<InspectionItemPicturesModel> unsynced = picDal.GetUnsyncedByMasterId(masterId);
                // Only unsynced rows flagged on this pass are sent, matched by Id or by path,
                // because InsertUpdate may have given new rows Ids the snapshot did not have.
                List<InspectionItemPicturesModel> syncSet = unsynced?
                        .Where(p => p != null && needsAnyUnsynced.Any(n =>
                            n.Id == p.Id || SamePicturePath(n.PicturePath, p.PicturePath)))
                        .ToList()
                    ?? new List<InspectionItemPicturesModel>();

                // Fallback: sync any unsynced rows that still have a local file.
                if (syncSet.Count == 0)
                {
                    // A second read replaces the empty set with any unsynced row whose file is
                    // still on disk.
                    syncSet = picDal.GetUnsyncedByMasterId(masterId)
                        ?.Where(p => p != null && !string.IsNullOrWhiteSpace(p.PicturePath)
                            && System.IO.File.Exists(p.PicturePath))
                        .ToList() ?? new List<InspectionItemPicturesModel>();
                }

                // Nothing to upload, so Sync is not called.
                if (syncSet.Count == 0)
                    return;

                foreach (InspectionItemPicturesModel p in syncSet)
                {
                    p.ItemId = itemSnapshot.ItemId;
                    p.ItemMasterId = masterId;
                    p.SyncId = p.Id > 0 ? p.Id.ToString() : p.SyncId;
                }

                picDal.Sync(syncSet);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.PersistHelideckPictures.Sync", false);
            }
        }

        /// <summary>
        /// A blank path never equals anything, not even another blank path. " C:\A.jpg" and
        /// "c:\a.jpg" are equal after trimming and case-insensitive comparison.
        /// </summary>
        private static bool SamePicturePath(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a) || string.IsNullOrWhiteSpace(b))
                return false;
            return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void ExecuteRemoveHelicopterType(object obj)
        {
            HelicopterTypeModel helo = obj as HelicopterTypeModel;
            // Removal happens only when the item is already in the list, and the available list is
            // then refreshed.
            if (helo != null && SelectedHelicopterTypes.Contains(helo))
            {
                SelectedHelicopterTypes.Remove(helo);
                RefreshAvailableHelicopterTypes();
            }
        }

        private void ExecuteSelectHelicopterDetail(object obj)
        {
            // With no cached types there is nothing to pick from, so the user is told to fetch
            // data or add a type.
            if (AllHelicopterTypes == null || AllHelicopterTypes.Count == 0)
            {
                new frmMessageBox
                {
                    Message = "No helicopter types found locally.\nPlease Fetch Data first (Helicopter Types), or use + to add a new type.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = "",
                }.ShowDialog();
                return;
            }

            // The picker binds directly to the cached list, and each chosen type goes through
            // AddHelicopterToSelection so duplicates are dropped.
            frmSelectHelicopterType popup = new frmSelectHelicopterType
            {
                DataContext = AllHelicopterTypes,
            };

            bool? result = popup.ShowDialog();
            if (result == true && popup.SelectedTypes != null)
            {
                foreach (HelicopterTypeModel t in popup.SelectedTypes)
                    AddHelicopterToSelection(t);
            }
        }

        private void ExecuteAddHelicopterType(object obj)
        {
            frmAddEditHelicopterType popup = new frmAddEditHelicopterType();
            bool? result = popup.ShowDialog();
            // A cancelled dialog or a null Result stops here, and nothing is saved.
            if (result != true || popup.Result == null)
                return;

            HelicopterTypeModel model = popup.Result;
            model.CreatedBy = GetLoginParameter.UserId;
            model.ModifiedBy = GetLoginParameter.UserId;

            HelicopterTypeDAL heliDal = new HelicopterTypeDAL();
            // Checked only when a name is given. A duplicate name stops the save, and the user is
            // pointed to the picker.
            if (!string.IsNullOrWhiteSpace(model.TypeName) && heliDal.IsExists(model.TypeName, 0))
            {
                new frmMessageBox
                {
                    Message = "A helicopter type with this name already exists. Use Select Helicopter Detail to pick it.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = "",
                }.ShowDialog();
                return;
            }

            int insertResult = heliDal.InsertUpdate(model);
            // Both a positive result and a LocalId set by InsertUpdate are required; without a
            // LocalId the new type could not be identified later.
            if (insertResult <= 0 || model.LocalId <= 0)
            {
                new frmMessageBox
                {
                    Message = "Helicopter type could not be saved. Please try again.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = "",
                }.ShowDialog();
                return;
            }

            try
            {
                // Any sync error is swallowed, so the type stays saved locally and is still
                // selected below.
                heliDal.Sync(new List<HelicopterTypeModel> { model }, false);
            }
            catch
            {
            }

            // The new type joins the cache before the refresh and selection, so it can match later
            // lookups.
            if (AllHelicopterTypes == null)
                AllHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            AllHelicopterTypes.Add(model);
            OnPropertyChanged("AllHelicopterTypes");
            RefreshAvailableHelicopterTypes();
            AddHelicopterToSelection(model);
        }

        /// <summary>
        /// Prefer the full helicopter master row (by id, else by local pk).
        /// </summary>
        public void AddHelicopterToSelection(HelicopterTypeModel value)
        {
            if (value == null)
                return;

            // A value with a positive HelicopterId is swapped for the row GetFirst returns for
            // that id; if none is found, the value passed in is kept.
            int localHeloPk = HeloLocalPk(value);
            if (localHeloPk <= 0 || value.HelicopterId > 0)
            {
                int lookupId = value.HelicopterId > 0 ? value.HelicopterId : localHeloPk;
                if (lookupId > 0)
                {
                    HelicopterTypeModel master = new HelicopterTypeDAL().GetFirst(lookupId);
                    if (master != null)
                        value = master;
                }
            }

            // A type with neither a local pk nor a server id cannot be identified, so it is
            // ignored.
            if (HeloLocalPk(value) <= 0 && value.HelicopterId <= 0)
                return;

            if (SelectedHelicopterTypes == null)
                SelectedHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();

            // SameHelicopter decides duplicates, so the same type reached by server id or by local
            // pk is added only once.
            if (SelectedHelicopterTypes.Any(x => SameHelicopter(x, value)))
                return;

            SelectedHelicopterTypes.Add(value);
            OnPropertyChanged("SelectedHelicopterTypes");
            RefreshAvailableHelicopterTypes();
        }

        /// <summary>
        /// Opens the New Item Type popup and selects the saved item type.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // The popup is kept in a field so the completion handler can close it.
            _itemTypePopup = new frmAddEditItemType();

            ItemTypeViewModel itemTypeVm = new ItemTypeViewModel(null);
            // Both the view model's model and its popup item type are marked new, so the dialog
            // saves a new record.
            itemTypeVm.CurrentModel.IsNew = true;
            if (itemTypeVm.PopupModel?.ItemType != null)
                itemTypeVm.PopupModel.ItemType.IsNew = true;

            // The handler may run off the UI thread, so all of its work is sent through the
            // dispatcher. The popup is closed first, and a null sender is treated as a failed
            // save.
            itemTypeVm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _itemTypePopup?.Close();

                    if (sender == null)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Adding New ItemType",
                            SubmitText = "OK",
                            CancelText = ""
                        }.ShowDialog();
                        return;
                    }

                    ReloadItemTypes();

                    ItemTypeModel saved = sender as ItemTypeModel;
                    if (saved != null)
                    {
                        // After the reload, the saved type is looked up by local Id or by
                        // ItemTypeID. If neither is found, the saved instance itself is selected.
                        SelectedItemType = ItemTypes.FirstOrDefault(x =>
                                               (saved.Id > 0 && x.Id == saved.Id)
                                               || (saved.ItemTypeID > 0 && x.ItemTypeID == saved.ItemTypeID))
                                           ?? saved;
                        ApplyItemTypeSelection(SelectedItemType);

                    }
                });
            };

            // The handler is attached before ShowDialog, which blocks until the popup closes.
            _itemTypePopup.DataContext = itemTypeVm;
            _itemTypePopup.ShowDialog();
        }
    }
}
