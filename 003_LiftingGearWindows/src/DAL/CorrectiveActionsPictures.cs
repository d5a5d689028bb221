/*
 * Keeps pictures attached to corrective actions in the local Corrective_Actions_Pictures table and
 * moves them to and from the web service. Before any write, each row gets its audit fields, a
 * fallback SyncId and image bytes decoded from Base64. Downloaded rows are also linked to the
 * local corrective action by CarID. Sync turns each pending row's image file into Base64, posts
 * the batch, and writes the server's id and file paths back into the matching rows. DeleteSync
 * posts rows for deletion and removes each one the server confirms.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using System.Drawing;
using System.IO;
using LiftingGear_Windows.Models;
using System.Data.SQLite;

namespace LiftingGear_Windows.DAL
{
   public class CorrectiveActionsPictures
    {
        private const string TABLE_NAME = "Corrective_Actions_Pictures";

        /// <summary>
        /// Every row is prepared in memory first, then the whole list is written with one
        /// BulkInsert call. An exception on any row is logged, nothing is written and 0 is
        /// returned.
        /// </summary>
        public int BulkInsertUpdate(List<CorrectiveActionsPicturesModel> list)
        {
            int result = 0;
            try
            {
                foreach (CorrectiveActionsPicturesModel model in list)
                {
                  
                    // Finds the local corrective action whose carID matches. If the lookup yields
                    // no row, LocalCarId takes the default value of Id.
                    model.LocalCarId = new CorrectiveActions().Get(new CorrectiveActionsModel { carID = model.CarID }).Select(x => x.Id).FirstOrDefault();
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    // ModifiedOn and CreatedOn are filled only when absent, so timestamps that
                    // arrive with the rows are kept. InsertUpdate, by contrast, always stamps
                    // ModifiedOn.
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }
                    // A row with no SyncId takes its own Id as text. For example, Id 42 gives
                    // SyncId "42", which keeps the row out of the SyncId IS NULL branch of
                    // Count(true).
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                    // A malformed Base64 string throws FormatException here, which also skips the
                    // whole batch.
                    model.CarImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }

                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLiteManager.SQLite.BulkInsert<CorrectiveActionsPicturesModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.BulkInsertUpdate()");
            }

            return result;
        }

        /// <summary>
        /// Chooses between update and insert by Id alone: a positive Id updates that row, and
        /// anything else inserts and stores the new id back into the model. Returns 1 on success
        /// and 0 otherwise, including when an exception is logged.
        /// </summary>
        public int InsertUpdate(CorrectiveActionsPicturesModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.CarImageBinary = model.ImageBase64 !=null ? Convert.FromBase64String(model.ImageBase64) : null;
               
                bool isRowExist = SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {                    
                    object sqlResult = SQLiteManager.SQLite.Update<CorrectiveActionsPicturesModel>(TABLE_NAME, model);
                    if (sqlResult != null)
                        result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    /////// inserting data
                    model.Id = SQLiteManager.SQLite.Insert<CorrectiveActionsPicturesModel>(TABLE_NAME, model, true);
                    result = model.Id > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.InsertUpdate()");
            }

            return result;
        }

        public int Clear()
        {
            return SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLiteManager.SQLite.Delete(new CorrectiveActionsPicturesModel { Id = id }, TABLE_NAME);
            return result;
        }

        public List<CorrectiveActionsPicturesModel> Get(CorrectiveActionsPicturesModel model = null)
        {
            List<CorrectiveActionsPicturesModel> result = new List<CorrectiveActionsPicturesModel>();
            try
            {
                result = SQLiteManager.SQLite.GetAll<CorrectiveActionsPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.Get()");
            }

            return result;
        }

        /// <summary>
        /// With unSync false, every row is counted. With unSync true, only rows with no SyncId or
        /// flagged updated or deleted are counted. For example, 10 rows with 2 lacking SyncId and a
        /// third flagged deleted give 3. Returns 0 if the query fails.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM Corrective_Actions_Pictures";
                if (unSync)
                    sql = "SELECT COUNT(*) FROM Corrective_Actions_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                object sqlResult = SQLiteManager.SQLite.RunQuery(sql, true);
                if (sqlResult != null)
                    count = Convert.ToInt32(sqlResult);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.Get()");
            }

            return count;
        }

        /// <summary>
        /// Each row gets image bytes and a file name, the batch is posted under the key
        /// CorrectiveActionPictures, and each returned result is applied. Returns the number of
        /// results without errors, or -1 if anything throws.
        /// </summary>
        public int Sync(List<CorrectiveActionsPicturesModel> list)
        {
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    // A SyncId of "0" is sent as the row's Id instead; for example, Id 12 sends
                    // "12".
                    if (item.SyncId == "0")
                        item.SyncId = item.Id.ToString();

                    // A stored thumbnail path takes priority. If that file is missing, the picture
                    // file is not tried and CarImageBinary keeps whatever it already held.
                    if (item.ThumbnailPath != null && item.ThumbnailPath != "")
                    {
                        if(File.Exists(item.ThumbnailPath))
                            using (Bitmap thumb = new Bitmap(item.ThumbnailPath))
                                item.CarImageBinary = CommonMethods.ImageToByte(thumb);
                    }
                    else
                    {
                        if (File.Exists(item.PicturePath))
                        {
                            using (Bitmap original = new Bitmap(item.PicturePath))
                            {
                                Bitmap imgdata = original;
                                // Pictures 500 pixels wide or more are resized toward 300 by 300
                                // before encoding. A 1200-pixel photo is shrunk, while a 480-pixel one
                                // is sent unchanged.
                                if (imgdata.Width >= 500)
                                    imgdata = (Bitmap)CommonMethods.resizeImage(imgdata, new System.Windows.Size(300, 300));

                                item.CarImageBinary = CommonMethods.ImageToByte(imgdata);
                                if (!ReferenceEquals(imgdata, original))
                                    imgdata.Dispose();
                            }
                        }
                    }
                    if (item.CarImageBinary != null)
                        item.ImageBase64 = Convert.ToBase64String(item.CarImageBinary);
                    // Only the file name is sent, so a path ending in photo1.jpg sends photo1.jpg.
                    // A null PicturePath gives a null name.
                    item.PictureName = Path.GetFileName(item.PicturePath);
                }

                var sendData = new Dictionary<string, List<CorrectiveActionsPicturesModel>>();
                sendData.Add("CorrectiveActionPictures", list);

                string jsonString = JsonConvert.SerializeObject(sendData);
                    List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/correctiveActionPictures/saveCorrectiveActionPictures", RestSharp.Method.POST, jsonString);
                    foreach (SyncResult item in syncResults)
                    {
                        if (item.ErrorOccured)
                            item.Save();
                        else
                        {
                            count++;
                            // Reloads all stored results and drops the one with this EntityName
                            // and SyncId before passing them to SaveAll.
                            List<SyncResult> allResults = new SyncResult().GetAll();
                            allResults = allResults.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                            new SyncResult().SaveAll(allResults);
                            SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "CarPicID", item.EntityId, item.SyncId);
                            // Single quotes are doubled so a name like it's.jpg stays inside the
                            // SQL literal. A null path concatenates as an empty string, so the
                            // column is set empty.
                            string imagepath = item.ImagePath?.Replace("'", "''");
                            string thumbnail = item.ImageThumbnailPath?.Replace("'", "''");
                            // Replaces the local paths with the ones the server returned, on the
                            // row whose CarPicID equals the returned EntityId.
                            string query = "Update Corrective_Actions_Pictures Set PicturePath ='"+ imagepath + "',ThumbnailPath='"+ thumbnail + "' WHERE CarPicID = " + item.EntityId + " ";
                            object sqlResult = SQLiteManager.SQLite.RunQuery(query, true);
                        }
                    }
                
               
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.Sync()");
                count = -1;
            }

            return count;
        }

        /// <summary>
        /// Posts rows under the same key as Sync. Each result without an error deletes the local
        /// row whose CarPicId equals its PictureId, and failed results are saved. Returns the
        /// number deleted, or -1 on any exception.
        /// </summary>
        public int DeleteSync(List<CorrectiveActionsPicturesModel> list)
        {
            int count = 0;
            try
            {
                
                var sendData = new Dictionary<string, List<CorrectiveActionsPicturesModel>>();
                sendData.Add("CorrectiveActionPictures", list);

                string jsonString = JsonConvert.SerializeObject(sendData);
                
                    List<SyncResult> deleteResult = ApiHelper.Execute<List<SyncResult>>("api/correctiveActionPictures/DeleteCorectiveImage", RestSharp.Method.POST, jsonString);
                    foreach (SyncResult item in deleteResult)
                    {
                        if (item.ErrorOccured)
                        {
                            item.Save();
                        }
                        else
                        {
                            count++;
                            string query = "Delete from {0} Where CarPicId = {1}";
                            query = string.Format(query, TABLE_NAME, item.PictureId);
                            SQLiteManager.SQLite.RunQuery(query, false);
                        }
                    }
                                   
                string res = deleteResult.ToString();
             
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Corrective_Actions_Pictures.Sync()");
                count = -1;
            }

            return count;
        }
    }
}
