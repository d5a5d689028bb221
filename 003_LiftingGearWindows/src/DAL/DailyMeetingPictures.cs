/*
 * Keeps the local Daily_Meeting_Pictures table, which holds images and PDFs attached to daily
 * meetings, in step with the server. Local saves decode any Base64 payload into ItemImageBinary
 * before writing. Sync works the other way: it loads each file from disk, shrinks wide images,
 * encodes the bytes as Base64 and posts each picture in its own request, then stores the server's
 * id and file paths. DeleteSync posts removals and deletes the rows the server confirms. The
 * server meeting id on these rows is filled in by DailyMeetingDAL.Sync, which matches them on
 * LocalDailyMeetingId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System.IO;
using System.Windows;

namespace LiftingGear_Windows.DAL
{
    public class DailyMeetingPictures
    {
        /// <summary>
        /// Table name passed to manager calls and formatted into the raw SQL in DeleteSync.
        /// </summary>
        private const string TABLE_NAME = "Daily_Meeting_Pictures";

        /// <summary>
        /// Works like the meeting version, except that ModifiedOn and CreatedOn are compared with
        /// default(DateTime) and ImageBase64 is decoded into bytes. Invalid Base64 throws
        /// FormatException, which is caught, so nothing in the batch is inserted and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<DailyMeetingPicturesModel> list)
        {
            var result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    if (model.ModifiedOn == default(DateTime))
                    {
                        model.ModifiedOn = DateTime.Now;
                    }
                    // SyncId falls back to the local key LocalDMPId, not to a server id as
                    // meetings do.
                    model.SyncId = model.SyncId ?? model.LocalDMPId.ToString();

                    model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;

                    if (model.CreatedOn == default(DateTime))
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert<DailyMeetingPicturesModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Unlike the meeting version, this does not set IsUpdated. It does decode ImageBase64, so
        /// a malformed string makes the save fail and return 0.
        /// </summary>
        public int InsertUpdate(DailyMeetingPicturesModel model)
        {
            var result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId ?? model.LocalDMPId.ToString();
                model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                var objExists = SQLite.Exists(TABLE_NAME, model.LocalDMPId);
                // A positive local key updates the existing row; otherwise the row is inserted and
                // the generated key is written back onto the model.
                if (model.LocalDMPId > 0)
                {
                    var res = SQLite.Update<DailyMeetingPicturesModel>(TABLE_NAME, model);
                    if (res != null)
                        result++;

                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    model.LocalDMPId = SQLite.Insert<DailyMeetingPicturesModel>(TABLE_NAME, model, true);
                    result = (model.LocalDMPId > 0) ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Deletes locally by the key alone, using a model that carries only LocalDMPId.
        /// </summary>
        public int Delete(int id)
        {
            var obj = new DailyMeetingPicturesModel()
            {
                LocalDMPId = id
            };
            var result = SQLite.Delete(obj, TABLE_NAME);
            return result;
        }

        /// <summary>
        /// Removes every row with exactly this path. Single quotes are doubled, so O'Neil.jpg
        /// becomes 'O''Neil.jpg'. Returns true unless the query throws, whatever the number of rows
        /// removed, and errors go to the console, not the error log.
        /// </summary>
        public bool RemovePic(string picturepath)
        {
            string query = "DELETE FROM Daily_Meeting_Pictures WHERE PicturePath = @PicturePath";
            try
            {
                query = query.Replace("@PicturePath", "\'" + picturepath?.Replace("'", "''") + "\'");
                var res = SQLite.RunQuery(query, true);
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty list on error, whereas the meeting Get returns null.
        /// </summary>
        public List<DailyMeetingPicturesModel> Get(DailyMeetingPicturesModel model)
        {
            var list = new List<DailyMeetingPicturesModel>();
            try
            {
                list = SQLite.GetAll<DailyMeetingPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.Get()");
            }
            return list;
        }

        /// <summary>
        /// Same counting rule as the meeting table: without unSync it counts all rows, with unSync
        /// only rows lacking a SyncId or flagged updated or deleted.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM " + TABLE_NAME;
                if (unSync) sql = "SELECT COUNT(*) FROM " + TABLE_NAME + " WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var output = SQLite.RunQuery(sql, true);
                if (output != null) result = Convert.ToInt32(output);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.Get()");
            }
            return result;
        }

        /// <summary>
        /// The first pass fills each picture's payload from disk. The second pass posts the
        /// pictures one at a time and applies each result.
        /// </summary>
        public int Sync(List<DailyMeetingPicturesModel> list)
        {
            int result = 0;
            try
            {

                foreach (var pic in list)
                {
                    // A "0" SyncId is replaced here, and the second pass resets every SyncId to
                    // the local key anyway.
                    if (pic.SyncId == "0") pic.SyncId = pic.LocalDMPId.ToString();

                    if (!string.IsNullOrEmpty(pic.PicturePath) && File.Exists(pic.PicturePath))
                    {
                        string extension = Path.GetExtension(pic.PicturePath).ToLower();
                        // Any extension containing ".pdf" is sent as raw file bytes; everything
                        // else is opened as a bitmap.
                        if (!string.IsNullOrWhiteSpace(extension) && extension.Contains(".pdf"))
                        {
                            byte[] readText = File.ReadAllBytes(pic.PicturePath);
                            pic.ItemImageBinary = readText;
                        }

                        else
                        {
                            using (var image = new System.Drawing.Bitmap(pic.PicturePath))
                            {
                                var img1 = image;
                                // Images 720 px wide or more are passed to resizeImage with a 720
                                // by 720 size, so 1920 px wide is resized while 700 px wide is
                                // sent unchanged.
                                if (image.Width >= 720)
                                    img1 = (System.Drawing.Bitmap)CommonMethods.resizeImage(image, new System.Windows.Size(720, 720));
                                pic.ItemImageBinary = CommonMethods.ImageToByte(img1);
                                // The resized bitmap is a separate object and is disposed here;
                                // the original is disposed by the using block.
                                if (!ReferenceEquals(img1, image)) img1.Dispose();
                            }
                        }

                    }

                    else if (!string.IsNullOrEmpty(pic.ThumbnailPath) && File.Exists(pic.ThumbnailPath))
                    {
                        // When the main file is missing, the thumbnail file supplies the bytes
                        // instead.
                        using (var image1 = new System.Drawing.Bitmap(pic.ThumbnailPath))
                        {
                            pic.ItemImageBinary = CommonMethods.ImageToByte(image1);
                        }
                    }

                    // If neither file exists, ItemImageBinary keeps any earlier value and is still
                    // encoded when it is non-null.
                    if (pic.ItemImageBinary != null) pic.ImageBase64 = Convert.ToBase64String(pic.ItemImageBinary);
                }
                if (list != null && list.Count > 0)
                {
                    foreach (var pic in list)
                    {
                        // Sets SyncId to the local key so that the result's SyncId identifies this
                        // row for UpdateSyncResult.
                        pic.SyncId = pic.LocalDMPId.ToString();
                        var request = new Dictionary<string, List<DailyMeetingPicturesModel>>() {
                        { "DailyMeetingPicturesList" , new List<DailyMeetingPicturesModel>() { pic } }
                        };
                        var postData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                        var apiResponse = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/saveDailyMeetingPictures", RestSharp.Method.POST, postData);

                        foreach (var item in apiResponse)
                        {
                            if (item.ErrorOccured)
                            {
                                item.Save();
                                // After any failure result stays -1; later successes still update
                                // local rows but no longer add to the count. For example, success,
                                // failure, success gives 1, then -1, then -1.
                                result = -1;
                            }
                            else
                            {
                                if (result >= 0) result++;
                                var errs = new SyncResult().GetAll();
                                errs = errs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                                new SyncResult().SaveAll(errs);

                                // Stores the server's EntityId in the PictureId column of the row
                                // matched by SyncId.
                                SQLite.UpdateSyncResult(TABLE_NAME, "PictureId", item.EntityId, item.SyncId);

                                // Replaces the local paths with the server's paths, doubling
                                // quotes. A null path is concatenated as an empty string and
                                // stored as ''.
                                var cmdText = "UPDATE Daily_Meeting_Pictures SET PicturePath = '" + item.ImagePath?.Replace("'", "''") + "', ThumbnailPath = '" + item.ImageThumbnailPath?.Replace("'", "''") + "' WHERE PictureId = " + item.EntityId + "";
                                SQLite.RunQuery(cmdText, true);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the pictures under the key "DailyMeetingPicturesList". Each successful result
        /// deletes the local row whose pictureid equals the result's PictureId, and failures are
        /// stored as sync errors. Returns the success count, or -1 on an exception.
        /// </summary>
        public int DeleteSync(List<DailyMeetingPicturesModel> list)
        {
            int result = 0;
            try
            {
                var request = new Dictionary<string, List<DailyMeetingPicturesModel>>();
                request.Add("DailyMeetingPicturesList", list);
                var postData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var apiResponse = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/DeleteDailyMeetingImage", RestSharp.Method.POST, postData);
                foreach (var item in apiResponse)

                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        string sqlQuery = "Delete from {0} Where pictureid = {1}";
                        sqlQuery = String.Format(sqlQuery, TABLE_NAME, item.PictureId);
                        var output = SQLite.RunQuery(sqlQuery, false);
                        result++;
                    }
                }
                var qmessage = apiResponse.ToString();
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "Daily_Meeting_Pictures.Sync()");
                result = -1;
            }
            return result;
        }
    }
}
