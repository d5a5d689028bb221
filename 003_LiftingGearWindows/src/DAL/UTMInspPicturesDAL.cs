/*
 * Stores inspection pictures in UTM_Inspection_Pictures and syncs them with the server. Local
 * writes fill audit fields and decode ImageBase64 into ItemImageBinary. Sync goes the other way:
 * it loads each picture from disk, shrinks wide images and base64-encodes the bytes before posting
 * the whole list. A confirmed upload gives the row its server id and the server's image paths,
 * DeleteSync removes rows the server confirms deleted, and rejected items are saved as SyncResult.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.DAL
{
    public class UTMInspPicturesDAL
    {
        #region Locals

        private const string TABLE_NAME = "UTM_Inspection_Pictures";
        #endregion

        #region Insert / Update / Remove

        public int BulkInsertUpdate(List<UTMInspPicturesModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    // Each picture must belong to a local inspection: if none matches its
                    // UTMInspectId, FirstOrDefault returns null, the access throws, and the whole
                    // batch returns 0.
                    model.UTMInspectId = new UTMInspectionDAL().Get(new UTMInspectionModel { UTMInspectId = model.UTMInspectId }).FirstOrDefault().UTMInspectId;
                    model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null) model.ModifiedOn = DateTime.Now;
                    if (model.SyncId == null) model.SyncId = model.Id.ToString();
                    // Base64 from the server becomes raw bytes for storage; a malformed string
                    // throws and stops the batch.
                    model.ItemImageBinary = (model.ImageBase64 != null) ? Convert.FromBase64String(model.ImageBase64) : null;
                    if (model.CreatedOn == null) model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert<UTMInspPicturesModel>(TABLE_NAME, list);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.BulkInsertUpdate()"); }
            return result;
        }

        /// <summary>
        /// Saves one picture: ModifiedOn is refreshed, SyncId filled and ImageBase64 decoded, then
        /// a positive Id updates the row and anything else inserts it with creation fields. Unlike
        /// the inspection DAL, it leaves IsUpdated as given.
        /// </summary>
        public int InsertUpdate(UTMInspPicturesModel model)
        {
            int rowsaffected = 0;
            try
            {
                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.UTMId.ToString();
                model.ItemImageBinary = (model.ImageBase64 != null) ? Convert.FromBase64String(model.ImageBase64) : null;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var updated = SQLite.Update<UTMInspPicturesModel>(TABLE_NAME, model);
                    if (updated != null) rowsaffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<UTMInspPicturesModel>(TABLE_NAME, model, true);
                    rowsaffected = model.Id > 0 ? rowsaffected + 1 : rowsaffected;
                }

            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.InsertUpdate()"); }
            return rowsaffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Removes the row by Id locally only, with no server call; RemovePic deletes by path
        /// instead.
        /// </summary>
        public int Delete(int id)
        {
            var rowsaffected = SQLite.Delete(new UTMInspPicturesModel { Id = id }, TABLE_NAME);
            return rowsaffected;
        }
        /// <summary>
        /// Deletes every row with this PicturePath; the path is inlined with single quotes doubled,
        /// and null matches only an empty path. Returns true unless the query throws, however many
        /// rows go, and writes errors to the console, not the error log.
        /// </summary>
        public bool RemovePic(string picturepath)
        {

            string sql = "DELETE FROM UTM_Inspection_Pictures WHERE PicturePath = @PicturePath";
            try
            {
                sql = sql.Replace("@PicturePath", "'" + (picturepath ?? "").Replace("'", "''") + "'");
                var result = SQLite.RunQuery(sql);
                return true;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex.Message);
                return false;
            }

        }
        #endregion

        #region Gets
        /// <summary>
        /// The model is the GetAll filter; an error gives an empty list.
        /// </summary>
        public List<UTMInspPicturesModel> Get(UTMInspPicturesModel model)
        {
            List<UTMInspPicturesModel> list = new List<UTMInspPicturesModel>();
            try
            {
                list = SQLite.GetAll<UTMInspPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.Get()"); }
            return list;
        }

        public int Count(bool unSync)
        {
            var count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM UTM_Inspection_Pictures";
                // Pending rows are those without a SyncId or flagged updated or deleted.
                if (unSync) sql = "SELECT COUNT(*) FROM UTM_Inspection_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var result = SQLite.RunQuery(sql);
                if (result != null) count = Convert.ToInt32(result);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.Get()"); }
            return count;
        }

        #endregion

        #region Sync
        /// <summary>
        /// Returns the number of pictures the server accepted, or -1 on any exception, such as an
        /// unreadable image file. The caller's models are changed in place, so their bytes and
        /// base64 stay set even when the post fails.
        /// </summary>
        public int Sync(List<UTMInspPicturesModel> list)
        {
            int result = 0;
            try
            {

                foreach (var model in list)
                {
                    // A SyncId of "0", which InsertUpdate gives a picture whose UTMId was 0, takes
                    // the current UTMId.
                    if (model.SyncId == "0") model.SyncId = model.UTMId.ToString();
                    if (!string.IsNullOrEmpty(model.PicturePath))
                    {
                        if (File.Exists(model.PicturePath))
                        {
                            // Lower-casing makes ".PDF" match too; PDFs go as raw file bytes
                            // because Bitmap cannot load them.
                            string extension = (Path.GetExtension(model.PicturePath)).ToLower();

                            //Checking for pdf
                            if (!string.IsNullOrWhiteSpace(extension) && extension.Contains(".pdf"))
                            {
                                byte[] imageBytes = File.ReadAllBytes(model.PicturePath);

                                model.ItemImageBinary = imageBytes;
                            }
                            else
                            {
                                using (Bitmap original = new Bitmap(model.PicturePath))
                                {
                                    Bitmap bitmap = original;
                                    // Images 720 pixels wide or more go through resizeImage with a 720
                                    // by 720 target; e.g. a 1920-wide photo is resized, while a
                                    // 640-wide one is sent unchanged.
                                    if (bitmap.Width >= 720)
                                    {
                                        bitmap = (Bitmap)CommonMethods.resizeImage(bitmap, new System.Windows.Size(720, 720));
                                    }
                                    try
                                    {
                                        model.ItemImageBinary = CommonMethods.ImageToByte(bitmap);
                                    }
                                    finally
                                    {
                                        if (!ReferenceEquals(bitmap, original)) bitmap.Dispose();
                                    }
                                }
                            }

                        }
                    }

                    else if (!string.IsNullOrEmpty(model.ThumbnailPath))
                    {
                        // The thumbnail is used only when PicturePath is empty; a PicturePath
                        // pointing to a missing file sends whatever bytes the model already held.
                        if (File.Exists(model.ThumbnailPath))
                            using (Bitmap thumbnail = new Bitmap(model.ThumbnailPath))
                                model.ItemImageBinary = CommonMethods.ImageToByte(thumbnail);
                    }
                    // With no bytes, ImageBase64 keeps its previous value.
                    if (model.ItemImageBinary != null) model.ImageBase64 = Convert.ToBase64String(model.ItemImageBinary);

                }
                Dictionary<string, List<UTMInspPicturesModel>> parameters = new Dictionary<string, List<UTMInspPicturesModel>>();
                parameters.Add("Inspection_Item_PicturesList", list);
                var json = JsonConvert.SerializeObject(parameters);
                var resultList = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/saveInspection_itemPictures", Method.POST, json);

                foreach (var item in resultList)
                {
                    if (!item.ErrorOccured) { result++; }
                    else
                    {
                        item.Save();
                        continue;
                    }
                    var results = new SyncResult().GetAll();
                    results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(results);
                    // Writes the server's EntityId and SyncId to the local row through
                    // UpdateSyncResult, keyed on the PictureId column.
                    var rowsaffected = SQLite.UpdateSyncResult(TABLE_NAME, "PictureId", item.EntityId, item.SyncId, null);
                    // The server's image and thumbnail paths replace the local ones; quotes are
                    // doubled for the SQL literal and a missing path becomes empty.
                    var pi = (item.ImagePath ?? "").Replace("'", "''");
                    var ti = (item.ImageThumbnailPath ?? "").Replace("'", "''");
                    string sql = "Update UTM_Inspection_Pictures Set PicturePath ='" + pi + "',ThumbnailPath='" + ti + "' WHERE pictureid = " + item.EntityId + " ";
                    var result2 = SQLite.RunQuery(sql);
                }
            }
            catch (Exception ex)
            {
                string mesg = ex.Message;
                CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.Sync()");
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Posts the pictures to the delete call and removes each confirmed one locally by the
        /// returned PictureId; rejected items are saved and keep their row. Unlike Sync, it leaves
        /// the stored SyncResult list untouched. Returns the confirmed count, or -1 on any
        /// exception.
        /// </summary>
        public int DeleteSync(List<UTMInspPicturesModel> list)
        {
            int result = 0;

            try
            {

                Dictionary<string, List<UTMInspPicturesModel>> parameters = new Dictionary<string, List<UTMInspPicturesModel>>();
                parameters.Add("Inspection_Item_PicturesList", list);
                var json = JsonConvert.SerializeObject(parameters);
                var resultList = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/DeleteItemImage", Method.POST, json);

                foreach (var item in resultList)
                {
                    if (!item.ErrorOccured) { result++; }
                    else
                    {
                        item.Save();
                        continue;
                    }


                    //Delete from db
                    string sql = "Delete from {0} Where pictureid = {1}";
                    sql = string.Format(sql, TABLE_NAME, item.PictureId);
                    var result2 = SQLite.RunQuery(sql, false);
                }
            }
            catch (Exception ex)
            {
                string mesg = ex.Message;
                CommonMethods.LogError(mesg, "UTM_Inspection_Pictures.Sync()");
                result = -1;
            }
            return result;
        }

        #endregion
    }
}
