/*
 * Stores inspection item pictures in a local SQLite table and moves them between that table and a
 * server. Incoming lists are written through BulkInsertUpdate, single edits through InsertUpdate,
 * and reads through Get, which also builds a remote path for rows that have server ids but no path
 * and saves it back. Sync uploads pictures and DeleteSync sends deletions, one picture per
 * request, as JSON through ApiHelper. Both first call EnsureServerItemId, because the server needs
 * ItemId and a row made offline may only know its local ItemMasterId. FillMissingPicturePath
 * builds the same path shape wherever a row is stored, read, downloaded or sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using Newtonsoft.Json;
using LiftingGear_Windows.Classes;
using System.Data.SQLite;
using System.Windows;
using System.IO;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Holds no instance state: every method works only on the database, its arguments and the two
    /// constants, so a new instance can be created for each call.
    /// </summary>
    public class InspectionItemPictures
    {
        #region Methods

        /// <summary>
        /// Only Clear and the existence lookup in InsertUpdate use this constant; most queries
        /// spell the table name as a literal, so a rename has to change both.
        /// </summary>
        private const string TABLE_NAME = "Inspection_Item_Pictures";

        /// <summary>
        /// Remote base for derived paths, followed by an ItemId folder and a PictureId file name.
        /// </summary>
        private const string RemoteImageRoot = "https://images.example//LiftGearImages/itemimages/";

        /// <summary>
        /// Fills a model's blank fields in place. PicturePath is built from the server ids;
        /// ThumbnailPath reuses it if also blank; Picture falls back to the PictureId text.
        /// </summary>
        private static void FillMissingPicturePath(InspectionItemPicturesModel model)
        {
            // Without both server ids no path can be built, so a row still waiting for the server
            // is left as it is, Picture included.
            if (model == null || model.PictureId <= 0 || model.ItemId <= 0) return;
            if (string.IsNullOrWhiteSpace(model.PicturePath))
            {
                // For example ItemId 42 and PictureId 7 give the root followed by "42/7.png". An
                // existing path is never replaced.
                model.PicturePath = RemoteImageRoot + model.ItemId + "/" + model.PictureId + ".png";
                if (string.IsNullOrWhiteSpace(model.ThumbnailPath))
                    model.ThumbnailPath = model.PicturePath;
            }

            // Runs whether or not a path was already present, so even a row with a path gets a
            // Picture value.
            if (string.IsNullOrWhiteSpace(model.Picture))
                model.Picture = model.PictureId.ToString();
        }

        /// <summary>
        /// Tries the stored PicturePath first, then the
        /// {ItemId}/{PictureId}.jpg fallback. Returns image bytes or null.
        /// </summary>
        private static byte[] DownloadRemotePicture(InspectionItemPicturesModel model)
        {
            if (model == null) return null;
            // Filling first means a row with no stored path still gets a download attempt at the
            // derived .png address.
            FillMissingPicturePath(model);

            byte[] bytes = null;

            // Only web addresses are downloaded here; a local file path skips straight to the .jpg
            // fallback. The prefix check also matches "https".
            if (!string.IsNullOrWhiteSpace(model.PicturePath) &&
                model.PicturePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                bytes = CommonMethods.DownloadLogoImage(model.PicturePath);
            }

            // A result under 100 bytes counts as no image, the same as null.
            if (bytes == null || bytes.Length < 100)
            {
                // Same folder and file name as the derived path, with a .jpg extension instead of
                // .png.
                string fallback = RemoteImageRoot + model.ItemId + "/" + model.PictureId + ".jpg";
                byte[] fallbackBytes = CommonMethods.DownloadLogoImage(fallback);
                if (fallbackBytes != null && fallbackBytes.Length >= 100)
                {
                    // Both paths are rewritten on the model only, so the .jpg address goes out
                    // with the later upload; nothing is saved to the table here.
                    model.PicturePath = fallback;
                    model.ThumbnailPath = fallback;
                    bytes = fallbackBytes;
                }
            }

            // If the primary download was short and the fallback also failed, the caller gets
            // null, never the short bytes.
            return (bytes != null && bytes.Length >= 100) ? bytes : null;
        }

        /// <summary>
        /// Save records in bulk
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int BulkInsertUpdate(List<InspectionItemPicturesModel> list)
        {
            // Returns what BulkInsert reports, or 0 after any exception.
            int i = 0;
            try
            {
                // Every model is prepared before anything is written, so one bad entry, such as
                // invalid base64, aborts the whole batch with nothing inserted. A null list is
                // caught the same way.
                foreach (InspectionItemPicturesModel model in list)
                {
                    // Resolve local ItemMaster.Id from server ItemId.
                    var pictureItem = new InspectionItem()
                        .Get(new InspectionItemModel { ItemId = model.ItemId })
                        .FirstOrDefault();
                    // The first lookup goes through InspectionItem.Get with ItemId as the filter.
                    if (pictureItem != null)
                    {
                        model.ItemMasterId = pictureItem.Id;
                    }
                    else
                    {
                        // Fall back to a direct ItemMaster lookup.
                        var masterLookup = SQLite.GetAll<InspectionItemModel>(
                            "",
                            $"SELECT * FROM ItemMaster WHERE ItemId = {model.ItemId} LIMIT 1").FirstOrDefault();
                        // With no matching ItemMaster row, ItemMasterId is stored as 0.
                        model.ItemMasterId = masterLookup?.Id ?? 0;
                    }

                    // Fields the caller already set are kept; only nulls fall back to the
                    // logged-in user.
                    model.ModifiedBy = model.ModifiedBy ?? Models.GetLoginParameter.UserId;
                    // SyncId defaults to the model's Id text, so every stored row has a SyncId.
                    model.SyncId = model.SyncId ?? model.Id.ToString();
                    // Throws FormatException on text that is not valid base64, which ends the
                    // batch as described above.
                    model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                    // Unlike InsertUpdate, given timestamps are kept; only unset (MinValue) dates
                    // are replaced with local time.
                    if (model.ModifiedOn == DateTime.MinValue) model.ModifiedOn = DateTime.Now;
                    if (model.CreatedOn == DateTime.MinValue) model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? Models.GetLoginParameter.UserId;
                    // Rows get their derived remote path before they are written, so Get does not
                    // need to backfill them later.
                    FillMissingPicturePath(model);
                }
                i = SQLite.BulkInsert("Inspection_Item_Pictures", list);
            }
            catch (Exception ex)
            {
                string mess = ex.Message;
                CommonMethods.LogError(mess, "Inspection_Item_Pictures.BulkInsertUpdate()", false);
            }
            return i;
        }

        /// <summary>
        /// Save record in database
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertUpdate(InspectionItemPicturesModel model)
        {
            // Returns 1 when the update or insert reports success, otherwise 0, including after a
            // caught exception.
            int i = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                // ModifiedOn is always reset to local time here, unlike in BulkInsertUpdate.
                model.ModifiedOn = DateTime.Now;
                // For a new row Id is still 0, so SyncId becomes "0" until the insert below gives
                // it a real value.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString(); ;
                model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                bool exists = SQLite.Exists(TABLE_NAME, model.Id);
                // Update or insert is chosen only by Id: any positive Id goes to Update.
                if (model.Id > 0)
                {
                    // Update counts as a success whenever it returns a non-null object.
                    object obj = SQLite.Update("Inspection_Item_Pictures", model);
                    if (obj != null) i++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    // The value Insert returns is kept as the new Id; with the third argument true
                    // the code relies on that value being the generated key.
                    model.Id = SQLite.Insert("Inspection_Item_Pictures", model, true);
                    // Sets i to 1 only when a positive Id came back.
                    i = model.Id > 0 ? ++i : i;
                    // SyncId was built from the pre-insert Id ("0"); the sync writes the server id
                    // back to the row whose SyncId is the local Id, so it is rewritten to that.
                    if (model.Id > 0 && model.SyncId == "0") { model.SyncId = model.Id.ToString(); SQLite.Update("Inspection_Item_Pictures", model); }
                }
            }
            catch (Exception ex)
            {
                string mess = ex.Message;
                CommonMethods.LogError(mess, "Inspection_Item_Pictures.InsertUpdate()", false);
            }
            return i;
        }

        /// <summary>
        /// Clear local records
        /// </summary>
        /// <returns></returns>
        public int Clear()
        {
            // Removes every row in the table, synced or not; the count comes straight from
            // ClearTable.
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Delete picture from db
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int Delete(int id)
        {
            // Deletes by local Id; only the Id field of the temporary model is set.
            int result = SQLite.Delete(new InspectionItemPicturesModel() { Id = id }, "Inspection_Item_Pictures");
            return result;
        }

        /// <summary>
        /// delete picture by path. Note: be it from DB not chnaging content as its just path case
        /// </summary>
        /// <param name="picturepath"></param>
        /// <returns></returns>
        public bool RemovePic(string picturepath)
        {
            // Matches the stored path exactly, so it removes every row that shares that path.
            var sqlQuery = "DELETE FROM Inspection_Item_Pictures WHERE PicturePath = @PicturePath";
            try
            {
                // The value is inserted as a quoted literal with each apostrophe doubled, so a
                // path like O'Brien.png still forms one string; a null path matches rows whose
                // path is empty.
                sqlQuery = sqlQuery.Replace("@PicturePath", "'" + (picturepath ?? "").Replace("'", "''") + "'");
                // The query result is ignored: true means only that no exception occurred, even if
                // nothing matched.
                var val = SQLite.RunQuery(sqlQuery, true);

                return true;
            }
            catch (Exception ex)
            {
                // Errors here go to the console, not to CommonMethods.LogError as in the other
                // methods.
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes local picture records when an inspection is deleted on the server.
        /// </summary>
        public int DeleteLocalForRemovedInspection(int localItemId, int serverItemId)
        {
            // With neither id positive, no row could match, so the table is not read.
            if (localItemId <= 0 && serverItemId <= 0) return 0;

            int removed = 0;
            try
            {
                // Opens the helper connection used by SQLiteHelper.ExecuteQuery below.
                SQLiteHelper.Connect();
                // Loads the whole table and filters in memory, because matching needs both the
                // local and the server item id of each row.
                var all = SQLite.GetAll<InspectionItemPicturesModel>(
                    "",
                    "SELECT * FROM Inspection_Item_Pictures") ?? new List<InspectionItemPicturesModel>();

                foreach (var pic in all)
                {
                    if (pic == null || pic.Id <= 0) continue;
                    // Whether a picture belongs to the removed item is decided by
                    // CorrectiveActions.BelongsToInspectionItem, using the row's ItemMasterId and
                    // ItemId.
                    if (!CorrectiveActions.BelongsToInspectionItem(
                        pic.ItemMasterId, pic.ItemId, localItemId, serverItemId))
                        continue;

                    // Counts only deletes that changed a row; an exception stops the loop and
                    // returns the count reached so far.
                    if (SQLiteHelper.ExecuteQuery(
                        "DELETE FROM Inspection_Item_Pictures WHERE Id = " + pic.Id) > 0)
                        removed++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.DeleteLocalForRemovedInspection()", false);
            }
            return removed;
        }

        /// <summary>
        /// Delete a picture by PictureId (soft delete) so it can be synced as deleted
        /// </summary>
        public int MarkAsDeleted(int pictureId)
        {
            // Uses its own connection and a bound parameter, and does not catch exceptions; they
            // reach the caller.
            using (SQLiteConnection connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // Matches on the server PictureId, so every local row with that id is flagged.
                // Passing 0 would flag all rows that were never uploaded. CURRENT_TIMESTAMP is
                // SQLite's UTC time, while other methods store DateTime.Now local time.
                string updateQuery = @"
            UPDATE Inspection_Item_Pictures
            SET IsDeleted = 1,
                ModifiedOn = CURRENT_TIMESTAMP
            WHERE PictureId = @PictureId;
        ";

                using (SQLiteCommand cmd = new SQLiteCommand(updateQuery, connection))
                {
                    cmd.Parameters.AddWithValue("@PictureId", pictureId);
                    return cmd.ExecuteNonQuery(); // Returns number of rows affected
                }
            }
        }

        /// <summary>
        /// Get records.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<InspectionItemPicturesModel> Get(InspectionItemPicturesModel model)
        {
            // The model works as the filter for GetAll. After an exception the list is returned as
            // it was at that point, which may be empty or only partly backfilled.
            List<InspectionItemPicturesModel> list = new List<InspectionItemPicturesModel>();
            try
            {
                list = SQLite.GetAll<InspectionItemPicturesModel>("Inspection_Item_Pictures", model) ?? new List<InspectionItemPicturesModel>();

                // Backfill legacy/local rows that already have PictureId+ItemId but no PicturePath.
                foreach (var pic in list)
                {
                    // Only rows with a blank path and both server ids positive are backfilled;
                    // every other row is returned unchanged.
                    if (pic == null || !string.IsNullOrWhiteSpace(pic.PicturePath) || pic.PictureId <= 0 || pic.ItemId <= 0)
                        continue;
                    // Because PicturePath was blank, this always builds the path; an existing
                    // ThumbnailPath is kept.
                    FillMissingPicturePath(pic);
                    // Saving the filled values back means the next Get skips this row. Each value
                    // is quoted with apostrophes doubled.
                    SQLiteHelper.ExecuteQuery(
                        "UPDATE Inspection_Item_Pictures SET PicturePath = '" +
                        (pic.PicturePath ?? "").Replace("'", "''") +
                        "', ThumbnailPath = '" +
                        (pic.ThumbnailPath ?? pic.PicturePath ?? "").Replace("'", "''") +
                        "', Picture = '" + (pic.Picture ?? "").Replace("'", "''") +
                        "' WHERE Id = " + pic.Id);
                }
            }
            catch (Exception ex)
            {
                string mess = ex.Message;
                CommonMethods.LogError(mess, "Inspection_Item_Pictures.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Count records
        /// </summary>
        /// <param name="unSync">true for getting count of unSync records</param>
        /// <returns></returns>
        public int Count(bool unSync)
        {
            // Returns 0 when the query returns null or fails.
            int totalCount = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Inspection_Item_Pictures";
                // "Unsynced" means never synced (null SyncId), edited since the last sync, or
                // flagged deleted.
                if (unSync)
                    query = "SELECT COUNT(*) FROM Inspection_Item_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var obg = SQLite.RunQuery(query, true);
                if (obg != null)
                    totalCount = Convert.ToInt32(obg);
            }
            catch (Exception ex)
            {
                string mess = ex.Message;
                CommonMethods.LogError(mess, "Inspection_Item_Pictures.Get()", false);
            }
            return totalCount;
        }

        /// <summary>
        /// Sync all images to server
        /// </summary>
        /// <returns></returns>
        public int Sync(List<InspectionItemPicturesModel> list)
        {
            // Counts successful server results; it becomes -1 after any error result or exception
            // and stays -1.
            int syncSuccess = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;

                #region Prepare Big Images

                InspectionItem itemDal = new InspectionItem();
                foreach (var picture in list)
                {
                  
                    // A SyncId of "0" or blank is replaced with the local Id, so results coming
                    // back can be matched to this row.
                    if (picture.SyncId == "0" || string.IsNullOrWhiteSpace(picture.SyncId))
                        picture.SyncId = picture.Id.ToString();

                    // Fills ItemId from the parent when needed; pictures that still lack it are
                    // skipped here and also left out of the upload loop below.
                    EnsureServerItemId(picture, itemDal);
                    if (picture.ItemId <= 0)
                    {
                        CommonMethods.LogError(
                            "Picture Sync skipped: ItemId=0 (ItemMaster must sync first). Id=" +
                            picture.Id + ", ItemMasterId=" + picture.ItemMasterId,
                            "Inspection_Item_Pictures.Sync()", false);
                        continue;
                    }

                    // A local file is preferred over any bytes already on the model and replaces
                    // them.
                    if (!string.IsNullOrEmpty(picture.PicturePath) && File.Exists(picture.PicturePath))
                    {
                        var extn = Path.GetExtension(picture.PicturePath).ToLower();
                        // PDFs are sent as raw file bytes, without being decoded as an image.
                        if (!string.IsNullOrWhiteSpace(extn) && extn.Contains(".pdf"))
                        {
                            var rawData = System.IO.File.ReadAllBytes(picture.PicturePath);
                            picture.ItemImageBinary = rawData;
                        }
                        else
                        {
                            // get raw data
                            using (System.Drawing.Bitmap sourceImage = new System.Drawing.Bitmap(picture.PicturePath))
                            {
                                System.Drawing.Bitmap b = sourceImage;
                                // Images 720 pixels wide or wider are resized to fit 720 by 720;
                                // narrower ones are encoded at their own size.
                                if (sourceImage.Width >= 720)//preventing enlargement for small sizes
                                {
                                    b = (System.Drawing.Bitmap)CommonMethods.resizeImage(sourceImage, new Size(720.0, 720.0));
                                }

                                picture.ItemImageBinary = CommonMethods.ImageToByte(b);
                                // Disposes only the resized copy; the source bitmap is disposed by
                                // its using block.
                                if (!ReferenceEquals(b, sourceImage)) b.Dispose();
                            }
                        }
                       


                    }
                    else if (!string.IsNullOrEmpty(picture.ThumbnailPath) && File.Exists(picture.ThumbnailPath))
                    {
                        // The thumbnail is a fallback used only when the main file is missing, and
                        // it is not resized.
                        using (System.Drawing.Bitmap sourceImage = new System.Drawing.Bitmap(picture.ThumbnailPath))
                        {
                            picture.ItemImageBinary = CommonMethods.ImageToByte(sourceImage);
                        }
                    }
                    // Bytes loaded with the row also count here. A remote download is tried only
                    // when there are none and PictureId shows the picture was uploaded before.
                    if (picture.ItemImageBinary != null)
                        picture.ImageBase64 = Convert.ToBase64String(picture.ItemImageBinary);
                    else if (picture.PictureId > 0)
                    {
                        // No local file — download the bytes from the remote picture path.
                        var remote = DownloadRemotePicture(picture);
                        // A failed download leaves the picture without bytes, so the upload loop
                        // skips and logs it.
                        if (remote != null)
                        {
                            picture.ItemImageBinary = remote;
                            picture.ImageBase64 = Convert.ToBase64String(remote);
                        }
                    }
                }
                #endregion

                #region export and send to server
                // send pictures one by one to prevent huge data trasfer at once
                foreach (var picture in list.Where(p => p != null && p.ItemId > 0))
                {
                    // Base64 text already on the row also counts, even without binary.
                    bool hasImageBytes =
                        !string.IsNullOrWhiteSpace(picture.ImageBase64) ||
                        (picture.ItemImageBinary != null && picture.ItemImageBinary.Length > 0);
                    if (!hasImageBytes)
                    {
                        CommonMethods.LogError(
                            "Picture Sync skipped: no image bytes. Id=" + picture.Id +
                            " PictureId=" + picture.PictureId + " Path=" + picture.PicturePath,
                            "Inspection_Item_Pictures.Sync()", false);
                        continue;
                    }

                    // Fills the path so the server gets a PicturePath even for rows that were
                    // stored without one.
                    FillMissingPicturePath(picture);
                    // One picture per request, wrapped in a list under the key the endpoint reads.
                    var dictionary = new Dictionary<String, List<InspectionItemPicturesModel>>
                    {
                        {
                            "Inspection_Item_PicturesList", new List<InspectionItemPicturesModel>
                            {
                                picture
                            }
                        }
                    };
                    var dataJson = JsonConvert.SerializeObject(dictionary);

                    var pic_result = ApiHelper.Execute<List<Models.SyncResult>>("api/inspectionItemPictures/saveInspection_itemPictures", RestSharp.Method.POST, dataJson);
                    // With no response the picture keeps its unsynced state and will be tried
                    // again next time; the count does not change.
                    if (pic_result == null)
                    {
                        continue;
                    }
                    foreach (var result in pic_result)
                    {
                        // An error sets the count to -1, and it stays -1 after later successes.
                        if (result.ErrorOccured)
                        {
                            // Error results are stored, and the row stays unsynced.
                            result.Save();
                            syncSuccess = -1;
                            continue;
                        }
                        // Successes are counted only while no error has been seen in this run.
                        if (syncSuccess >= 0) syncSuccess += 1;
                        // Drops any stored result with this SyncId and entity, so an earlier
                        // failure for the picture is cleared.
                        List<Models.SyncResult> syncResult = new Models.SyncResult().GetAll();
                        syncResult = syncResult.Where(x => (x.SyncId != result.SyncId || x.EntityName != result.EntityName)).ToList();
                        new Models.SyncResult().SaveAll(syncResult);

                        // Writes the server's EntityId into PictureId for the row matched by
                        // SyncId, which is why SyncId was normalized above.
                        SQLite.UpdateSyncResult("Inspection_Item_Pictures", "PictureId", result.EntityId, result.SyncId);

                        // Store the picture paths returned by the server.
                        if (!string.IsNullOrWhiteSpace(result.ImagePath))
                        {
                            // A missing thumbnail path falls back to the main image path.
                            var thumb = string.IsNullOrWhiteSpace(result.ImageThumbnailPath)
                                ? result.ImagePath
                                : result.ImageThumbnailPath;
                            // The row is matched by PictureId, which only works after the line
                            // above has stored the server id.
                            var updatePath = "UPDATE Inspection_Item_Pictures SET PicturePath = '" +
                                result.ImagePath.Replace("'", "''") +
                                "', ThumbnailPath = '" + thumb.Replace("'", "''") +
                                "' WHERE PictureId = " + result.EntityId;
                            SQLite.RunQuery(updatePath, true);
                        }

                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.Sync()", false);
                // An exception sets -1 even if some pictures were already sent.
                syncSuccess = -1;
            }
            return syncSuccess;
        }

        /// <summary>
        /// Picture sync requires server ItemId. Resolve it from the local ItemMaster row.
        /// </summary>
        private static void EnsureServerItemId(InspectionItemPicturesModel model, InspectionItem itemDal)
        {
            // A model with an ItemId already set is left unchanged and nothing is read.
            if (model == null || model.ItemId > 0) return;
            try
            {
                // First tries the parent ItemMaster row and saves its server ItemId on this row,
                // so later runs find it directly.
                if (model.ItemMasterId > 0)
                {
                    var parent = itemDal.Get(new InspectionItemModel { Id = model.ItemMasterId }).FirstOrDefault();
                    if (parent != null && parent.ItemId > 0)
                    {
                        model.ItemId = parent.ItemId;
                        SQLiteHelper.ExecuteQuery(
                            "UPDATE Inspection_Item_Pictures SET ItemId = " + parent.ItemId +
                            " WHERE Id = " + model.Id);
                        return;
                    }
                }

                // Then re-reads this row, which picks up an ItemId written after the model was
                // loaded, for example by StampItemIdByMasterId.
                if (model.ItemId <= 0 && model.Id > 0)
                {
                    var row = SQLite.GetAll<InspectionItemPicturesModel>(
                        "Inspection_Item_Pictures",
                        "SELECT * FROM Inspection_Item_Pictures WHERE Id = " + model.Id + " LIMIT 1")?.FirstOrDefault();
                    if (row != null && row.ItemId > 0) model.ItemId = row.ItemId;
                }
            }
            catch (Exception ex)
            {
                // On failure the model keeps ItemId 0, and the caller skips it.
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.EnsureServerItemId()", false);
            }
        }

        /// <summary>
        /// Delete on server
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int DeleteSync(List<InspectionItemPicturesModel> list)
        {
            // Counts pictures removed locally; it becomes -1 if an exception ends the loop.
            int success = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;
                InspectionItem itemDal = new InspectionItem();

                foreach (var picture in list)
                {
                    if (picture == null) continue;

                    // A picture with no server PictureId was never uploaded, so it is only removed
                    // locally and still counted, even when its local Id is 0.
                    if (picture.PictureId <= 0)
                    {
                        // Never reached the server — just drop the orphan row locally.
                        if (picture.Id > 0)
                            HardDeleteLocalPicture(picture.Id, 0);
                        success++;
                        continue;
                    }

                    EnsureServerItemId(picture, itemDal);
                    if (picture.ItemId <= 0)
                    {
                        CommonMethods.LogError(
                            "Picture DeleteSync skipped: ItemId=0. Id=" + picture.Id +
                            ", PictureId=" + picture.PictureId + ", ItemMasterId=" + picture.ItemMasterId,
                            "Inspection_Item_Pictures.DeleteSync()", false);
                        continue;
                    }

                    // A SyncId of "0" or blank falls back to the local Id, or to PictureId when
                    // the local Id is 0.
                    if (string.IsNullOrWhiteSpace(picture.SyncId) || picture.SyncId == "0")
                        picture.SyncId = picture.Id > 0 ? picture.Id.ToString() : picture.PictureId.ToString();
                    // Falls back from the editor to the creator, then the logged-in user, then an
                    // empty string.
                    var modifiedBy = picture.ModifiedBy ?? picture.CreatedBy ?? Models.GetLoginParameter.UserId ?? "";

                    // Sends only these fields, with IsDeleted fixed at 1. The editor fields are
                    // named CreatedById and ModifiedById here, unlike the model's own names.
                    var deleteList = new[]
                    {
                        new
                        {
                            PictureId = picture.PictureId,
                            ItemId = picture.ItemId,
                            SyncId = picture.SyncId,
                            IsDeleted = 1,
                            CreatedById = string.IsNullOrWhiteSpace(picture.CreatedBy) ? modifiedBy : picture.CreatedBy,
                            ModifiedById = modifiedBy,
                            CreatedOn = picture.CreatedOn == DateTime.MinValue ? DateTime.Now : picture.CreatedOn,
                            ModifiedOn = DateTime.Now,
                            PicturePath = picture.PicturePath ?? "",
                            ThumbnailPath = picture.ThumbnailPath ?? ""
                        }
                    };

                    // Same wrapper key that Sync uses for uploads.
                    var dictionary = new Dictionary<String, object>
                    {
                        { "Inspection_Item_PicturesList", deleteList }
                    };
                    var dataJson = JsonConvert.SerializeObject(dictionary);

                    List<Models.SyncResult> syncResult = null;
                    try
                    {
                        // A thrown API error skips only this picture; its row remains for a later
                        // run.
                        syncResult = ApiHelper.Execute<List<Models.SyncResult>>(
                            "api/inspectionItemPictures/DeleteItemImage",
                            RestSharp.Method.POST, dataJson);
                    }
                    catch (Exception apiEx)
                    {
                        CommonMethods.LogError(apiEx.Message, "Inspection_Item_Pictures.DeleteSync(api)", false);
                        continue; // keep IsDeleted = 1 and retry on the next sync cycle
                    }

                    // An empty or missing response also leaves the row in place.
                    if (syncResult == null || syncResult.Count == 0)
                    {
                        CommonMethods.LogError(
                            "Picture DeleteSync: empty response for PictureId=" + picture.PictureId,
                            "Inspection_Item_Pictures.DeleteSync()", false);
                        continue;
                    }

                    foreach (var result in syncResult)
                    {
                        if (result == null) continue;

                        // Errors not recognized as "already gone" are stored and logged, and the
                        // local row stays.
                        if (result.ErrorOccured && !IsRecoverablePictureDeleteError(result.ErrorMessage))
                        {
                            result.Save();
                            CommonMethods.LogError(
                                "Picture DeleteSync rejected: PictureId=" + picture.PictureId +
                                " Msg=" + result.ErrorMessage,
                                "Inspection_Item_Pictures.DeleteSync()", false);
                            continue;
                        }

                        // Recognized errors, such as the server no longer having the record, are
                        // still saved, then handled as a successful delete.
                        if (result.ErrorOccured)
                        {
                            result.Save();
                            CommonMethods.LogError(
                                "Picture DeleteSync recoverable error treated as deleted. PictureId=" + picture.PictureId +
                                " Msg=" + result.ErrorMessage,
                                "Inspection_Item_Pictures.DeleteSync()", false);
                        }

                        // Prefers the PictureId the server returns; a blank, non-numeric or
                        // non-positive value falls back to the local one.
                        int pictureId = 0;
                        if (!string.IsNullOrWhiteSpace(result.PictureId))
                            int.TryParse(result.PictureId, out pictureId);
                        if (pictureId <= 0)
                            pictureId = picture.PictureId;

                        // Success is counted per result, so a response with several results counts
                        // this picture more than once.
                        HardDeleteLocalPicture(picture.Id, pictureId);
                        success++;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.DeleteSync()", false);
                success = -1;
            }
            return success;
        }

        /// <summary>
        /// Picture no longer exists on server; treat as deleted so local queue clears.
        /// </summary>
        private static bool IsRecoverablePictureDeleteError(string errorMessage)
        {
            // A blank message is never treated as recoverable.
            if (string.IsNullOrWhiteSpace(errorMessage))
                return false;
            // Case-insensitive substring test: "Record Not Found." becomes "record not found." and
            // matches "not found".
            var m = errorMessage.Trim().ToLowerInvariant();
            return m.Contains("object reference not set")
                || m.Contains("nullreference")
                || m.Contains("not found")
                || m.Contains("does not exist")
                || m.Contains("no record")
                || m.Contains("already deleted")
                || m.Contains("could not find");
        }

        /// <summary>
        /// Runs two deletes: every row with the server PictureId, then the row with the local Id. A
        /// value of 0 or less skips its delete. Errors are only logged, so DeleteSync still counts
        /// the picture as removed.
        /// </summary>
        private static void HardDeleteLocalPicture(int localId, int pictureId)
        {
            try
            {
                if (pictureId > 0)
                {
                    SQLite.RunQuery(
                        "DELETE FROM Inspection_Item_Pictures WHERE PictureId = " + pictureId, false);
                }
                if (localId > 0)
                {
                    SQLite.RunQuery(
                        "DELETE FROM Inspection_Item_Pictures WHERE Id = " + localId, false);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.HardDeleteLocalPicture()", false);
            }
        }

        /// <summary>
        /// After a parent inspection item syncs up, backfill its ItemId on the
        /// pictures rows that were captured while still offline. Safe to call
        /// repeatedly — a no-op when there's nothing to update.
        /// </summary>
        public int StampItemIdByMasterId(int itemMasterId, int serverItemId)
        {
            try
            {
                // Returns the number of rows changed, and 0 for invalid ids or on error. It
                // overwrites ItemId on every row with this ItemMasterId, including rows that
                // already had one, so repeated calls are harmless.
                if (itemMasterId <= 0 || serverItemId <= 0) return 0;
                return SQLiteHelper.ExecuteQuery(
                    "UPDATE Inspection_Item_Pictures SET ItemId = " + serverItemId +
                    " WHERE ItemMasterId = " + itemMasterId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.StampItemIdByMasterId()", false);
                return 0;
            }
        }

        /// <summary>
        /// Unsynced, not deleted pictures of the given ItemMasterId.
        /// </summary>
        public List<InspectionItemPicturesModel> GetUnsyncedByMasterId(int itemMasterId)
        {
            try
            {
                // Which rows count as unsynced is left to GetUnsync; the result is then filtered
                // in memory by ItemMasterId, leaving out rows with IsDeleted set.
                if (itemMasterId <= 0) return new List<InspectionItemPicturesModel>();
                return SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures")
                    ?.Where(x => x != null && x.ItemMasterId == itemMasterId && x.IsDeleted == 0)
                    .ToList() ?? new List<InspectionItemPicturesModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.GetUnsyncedByMasterId()", false);
                return new List<InspectionItemPicturesModel>();
            }
        }
        #endregion
    }
}
