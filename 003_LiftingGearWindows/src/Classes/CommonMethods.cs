/*
 * Shared static helpers for the desktop client: reflection-based copying between objects and from
 * DataTable rows, a JSON error log, SQLite counts of rows waiting to sync, WPF image loading with
 * bundled placeholder pictures, image resizing, and persistence of application settings. Every
 * public settings writer follows the same path: it loads the current settings with GetAppSettings,
 * changes some fields, and hands the object to SaveAppSettingsObject. That method writes an
 * encrypted copy, so in-memory settings keep plain values while the file holds DPAPI-protected
 * ones. Most methods catch their own exceptions, record them through LogError and return a
 * fallback value such as null, false, 0 or a placeholder image instead of throwing.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace LiftingGear_Windows.Classes
{
    public static class CommonMethods
    {
        /// <summary>
        /// One client instance is reused by every logo download instead of creating a new one per
        /// request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Marks a stored setting as DPAPI ciphertext. Values without this prefix are treated as
        /// plain text when read, and prefixed values are never encrypted a second time.
        /// </summary>
        private const string ProtectedValuePrefix = "DPAPI:";
        /// <summary>
        /// Wraps any sequence in an ObservableCollection so WPF bindings see later additions and
        /// removals. The collection constructor copies the elements, so later changes to the source
        /// sequence are not reflected.
        /// </summary>
        public static ObservableCollection<T> ConvertList<T>(IEnumerable<T> original)
        {
            return new ObservableCollection<T>(original);
        }


        /// <summary>
        /// Extension that builds a new T, which needs a parameterless constructor, and fills it
        /// from obj by exact, case-sensitive property-name match. Properties are copied directly
        /// when the target is writable, not an indexer and of the same type. For other matched
        /// pairs, a value is converted only when the target is Int32, so a bool true becomes 1 and
        /// a string "5" becomes 5. Target properties with no match keep their default values.
        /// </summary>
        public static T CopyTo<T>(this object obj)
        {
            Type t1 = obj.GetType();
            T t = Activator.CreateInstance<T>();
            PropertyInfo[] pi = t1.GetProperties();
            foreach (PropertyInfo pr in pi)
            {
                // The target's property list is fetched again for every source property, so each
                // pair of properties is compared once.
                PropertyInfo[] ty = t.GetType().GetProperties();
                foreach (PropertyInfo ti in ty)
                {
                    if (ti.Name == pr.Name)
                    {
                        if (ti != null && ti.GetIndexParameters().Length == 0 && ti.CanWrite && ti.PropertyType == pr.PropertyType)
                            ti.SetValue(t, pr.GetValue(obj));
                        else 
                        {
                            // Type mismatches are compared by type name, so only an Int32 target
                            // gets a conversion. Any other mismatch is left at its default.
                            if (ti.PropertyType.Name == "Int32")
                            {
                                ti.SetValue(t, Convert.ToInt32(pr.GetValue(obj)));
                            }
                        }
                           
                    }
                  
                }

            }

            return t;
        }

        /// <summary>
        /// List version of CopyTo that matches names without regard to case (for example "itemid"
        /// matches "ItemID"). Each source element produces one new T, in the same order. Types are
        /// compared by their short name, so "Nullable`1" covers every nullable type, not just int?.
        /// </summary>
        public static List<T> CopyToList<T>(this IEnumerable<object> list)
        {
            List<T> listResult = new List<T>();
            foreach (var item in list)
            {
                Type t1 = item.GetType();
                T t = Activator.CreateInstance<T>();
                PropertyInfo[] piParentPropList = t1.GetProperties();
                foreach (PropertyInfo parentProp in piParentPropList)
                {
                    PropertyInfo[] childPropList = t.GetType().GetProperties();
                    foreach (PropertyInfo childProp in childPropList)
                    {
                        if (childProp.Name.ToLower() == parentProp.Name.ToLower())
                        {
                            // Same type name means a direct copy. Different type names are
                            // converted only for the six pairs below, and any other mismatch
                            // leaves the target property at its default.
                            if(childProp.PropertyType.Name != parentProp.PropertyType.Name)
                            {

                                // INPUT PROPERTY IS BOOLEAN AND WE WANT TO SET INT VALUE
                                if (childProp.PropertyType.Name == "Int32" && parentProp.PropertyType.Name=="Boolean")
                                    childProp.SetValue(t, Convert.ToInt32(parentProp.GetValue(item)));

                                // INPUT PROPERTY IS Nullable AND WE WANT TO SET INT VALUE
                                else if (childProp.PropertyType.Name == "Int32" && parentProp.PropertyType.Name == "Nullable`1")
                                    childProp.SetValue(t, Convert.ToInt32(parentProp.GetValue(item)));


                                // INPUT PROPERTY IS INT AND WE WANT TO SET Nullable VALUE
                                else if ((parentProp.PropertyType.Name == "Int32") && (childProp.PropertyType.Name == "Nullable`1"))
                                {
                                    // The boxed int is assigned directly to the nullable property,
                                    // so 7 becomes 7 and never becomes null.
                                    childProp.SetValue(t, Convert.ToInt32(parentProp.GetValue(item)));
                                }



                                // INPUT PROPERTY IS INT AND WE WANT TO SET BOOLEAN VALUE
                                else if (childProp.PropertyType.Name == "Boolean" && parentProp.PropertyType.Name == "Int32")
                                    childProp.SetValue(t, Convert.ToBoolean(parentProp.GetValue(item)));


                                // INPUT PROPERTY IS INT AND WE WANT TO SET STRING VALUE
                                else if (parentProp.PropertyType.Name == "Int32" && childProp.PropertyType.Name == "String")
                                    childProp.SetValue(t, parentProp.GetValue(item).ToString());


                                // INPUT PROPERTY IS STRING AND WE WANT TO SET INT VALUE
                                else if (parentProp.PropertyType.Name == "String" && childProp.PropertyType.Name == "Int32")
                                    childProp.SetValue(t, Convert.ToInt32(parentProp.GetValue(item)));
                            }
                            else
                            {
                                childProp.SetValue(t, parentProp.GetValue(item)); 
                            }
                        }
                           
                    }
                  
                }
                // The new object is added even if no property matched, so the result always has as
                // many items as the input.
                listResult.Add(t);
            }

            return listResult;
        }
        /// <summary>
        /// Updates a list element in place rather than replacing it. It finds the element whose ID
        /// equals obj's ID, then copies every same-named property from obj onto it. Both ID values
        /// are unboxed as int, so the ID properties must be int-typed.
        /// </summary>
        public static void UpdateList<T>(IEnumerable<object> list,object obj)
        {
            Type t1 = obj.GetType();
            Object Id = t1.GetProperty("ID").GetValue(obj, null);
            // If no element matches, t stays this fresh instance, so properties are copied onto an
            // object outside the list and the list is left unchanged.
            T t = Activator.CreateInstance<T>();
            foreach (var item in list)
            {
                object idval = item.GetType().GetProperty("ID").GetValue(item, null);
                // The first element with a matching ID wins, so later duplicates with the same ID
                // are left untouched.
                if ((int)Id == (int)idval)
                { 
                    t = (T)item;
                    break;
                }
            }

            if (t != null)
            {
                PropertyInfo[] pi = t1.GetProperties();
                foreach (PropertyInfo pr in pi)
                {
                    Type t3 = t.GetType();
                    PropertyInfo[] ty = t3.GetProperties();
                    foreach (PropertyInfo ti in ty)
                    {
                        if (ti.Name == pr.Name)
                        {
                            // No type check is made here, so same-named properties are expected to
                            // have compatible types on both objects.
                            ti.SetValue(t, pr.GetValue(obj));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns each DataRow into a T through GetItem. The result keeps row order and has exactly
        /// one item per row, so an empty table gives an empty list.
        /// </summary>
        public static List<T> ToList<T>( DataTable dt)
        {
            var data = new List<T>();
            foreach (DataRow row in dt.Rows)
            {
                T item = GetItem<T>(row);
                data.Add(item);
            }
            return data;
        }
        /// <summary>
        /// Builds a T from a single row, matching column names to property names exactly, including
        /// case. Columns with no matching property are ignored. Null database values are skipped,
        /// so those properties keep the defaults set by T's constructor.
        /// </summary>
        public static T GetItem<T>(DataRow dr)
        {
            Type temp = typeof(T);
            T obj = Activator.CreateInstance<T>();
            foreach (DataColumn column in dr.Table.Columns)
            {
                foreach (PropertyInfo pro in temp.GetProperties())
                {
                    if (pro.Name == column.ColumnName)
                    {
                        if (!dr.IsNull(column.ColumnName))
                        {
                            // Integer columns are always narrowed to Int32 before assignment;
                            // SQLite integer columns commonly arrive as Int64. The matching
                            // property must therefore accept an int.
                            if (column.DataType.Name == "Int64" || column.DataType.Name == "Int32")
                                pro.SetValue(obj, Convert.ToInt32(dr[column.ColumnName]), null);
                            else
                            {
                                // For non-integer columns, the property's type decides the
                                // conversion. Text dates are parsed with Convert.ToDateTime, and
                                // any property type named UserInfo receives a new UserInfo whose
                                // Id holds the column text.
                                if (pro.PropertyType.Name == "DateTime")
                                    pro.SetValue(obj, Convert.ToDateTime(dr[column.ColumnName]), null);
                                else if (pro.PropertyType.Name == "UserInfo")
                                {
                                    UserInfo userInfo = new UserInfo
                                    {
                                        Id = dr[column.ColumnName].ToString()
                                    };
                                    pro.SetValue(obj, userInfo, null);
                                }
                                else if (pro.PropertyType.Name == "Int32")
                                    pro.SetValue(obj, Convert.ToInt32(dr[column.ColumnName].ToString()), null);
                                else
                                    pro.SetValue(obj, dr[column.ColumnName], null);
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return obj;
        }
        public static void LogError(string error, string source, bool show = false)
        {
            // Each entry is stamped with local time, not UTC.
            ErrorLog errorLog = new ErrorLog
            {
                LogMessage = error,
                LogSource = source,
                LogDate = DateTime.Now
            };
            // The whole log is read, one entry is appended, and the full JSON array is rewritten,
            // so each call costs time in proportion to the log's size. If the existing file can't
            // be read or parsed, GetErrorLogs returns an empty list and the rewrite keeps only the
            // new entry.
            List<ErrorLog> logList = GetErrorLogs();

            logList.Add(errorLog);
            var str = JsonConvert.SerializeObject(logList);
            File.WriteAllText(Globals.ErrorLogFilePath, str);
            // The dialog is modal and appears only when show is true. It opens after the entry has
            // been written, so the log holds the error even if the user leaves the dialog open.
            if (show)
                ShowErrorMessage(errorLog.LogMessage);
        }

        private static void ShowErrorMessage(string message)
        {
            frmMessageBox frm = new frmMessageBox();
            frm.BoxTitle = "Inspection Management System";
            frm.Message = message;
            frm.SubmitText = "Ok, Got It";
            frm.ShowDialog();
        }
        /// <summary>
        /// A missing file or unreadable JSON leads to an empty list rather than an exception. An
        /// empty file also gives an empty list.
        /// </summary>
        public static List<ErrorLog> GetErrorLogs()
        {
            try
            {
                List<ErrorLog> logList = new List<ErrorLog>();
                string logs = File.ReadAllText(Globals.ErrorLogFilePath);
                if (!string.IsNullOrEmpty(logs))
                    logList = JsonConvert.DeserializeObject<List<ErrorLog>>(logs);
                return logList;
            }
            catch (Exception)
            {
                return new List<ErrorLog>();
            }
        }
        public static bool ClearLogs()
        {
            try
            {
                // The file is emptied rather than deleted; GetErrorLogs treats empty content as no
                // entries.
                File.WriteAllText(Globals.ErrorLogFilePath, "");
                return true;
            }
            catch (Exception e)
            {
                // Unlike the rest of the class, this shows a plain message box on failure instead
                // of writing to the log, since the log file itself is what failed.
                MessageBox.Show(e.Message);
                return false;
            }
        }
        public static byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            // System.Drawing's ImageConverter produces the byte array for the whole image.
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Builds the sync summary as pairs of total and synced counts, where synced = total −
        /// unsynced. For example, 10 live items with 3 unsynced gives TotalItems 10 and SyncedItems
        /// 7. A count that fails comes back as 0, which can make a synced figure look higher or
        /// lower but never throws.
        /// </summary>
        public static SyncDetail GetSyncInfo()
        {
            var syncDetail = new SyncDetail();

            // ── Item / Item picture split ──────────────────────────────────────
            var iTotalItems = CountLiveRows("ItemMaster", false);
            var iUnsyncedItems = CountLiveRows("ItemMaster", true);
            syncDetail.TotalItems = iTotalItems;
            syncDetail.SyncedItems = iTotalItems - iUnsyncedItems;

            var iItemPicTotal = CountLiveRows("Inspection_Item_Pictures", false);
            var iItemPicUnsynced = CountLiveRows("Inspection_Item_Pictures", true);
            var iItemPicSynced = iItemPicTotal - iItemPicUnsynced;

            // The container-equipment and meeting-picture helpers are called with false for the
            // total and true for the unsynced part, and their results are used that way here.
            var containers = new ContainerEquipDAL();
            var iContainerTotal = containers.Count(false);
            var iContainerUnsynced = containers.Count(true);
            var iContainerSynced = iContainerTotal - iContainerUnsynced;

            var meetingPics = new DailyMeetingPictures();
            var iMeetingTotal = meetingPics.Count(false);
            var iMeetingUnsynced = meetingPics.Count(true);
            var iMeetingSynced = iMeetingTotal - iMeetingUnsynced;

            // The item-picture figures combine inspection item pictures and daily meeting
            // pictures. For example, 5 item pictures plus 2 meeting pictures give a total of 7.
            syncDetail.TotalItemPictures = iItemPicTotal + iMeetingTotal;
            syncDetail.SyncedItemPictures = iItemPicSynced + iMeetingSynced;

            syncDetail.TotalContainerEquip = iContainerTotal;
            syncDetail.SyncedContainerEquip = iContainerSynced;

            // ── Correction / Correction picture split ─────────────────────────
            syncDetail.TotalCorrectiveActions = CountLiveRows("Corrective_Actions", false);
            var iCorrUnsynced = CountLiveRows("Corrective_Actions", true);
            syncDetail.SyncedCorrectiveActions = syncDetail.TotalCorrectiveActions - iCorrUnsynced;

            syncDetail.TotalCorrectiveActionPictures = CountLiveRows("Corrective_Actions_Pictures", false);
            var iCorrPicUnsynced = CountLiveRows("Corrective_Actions_Pictures", true);
            syncDetail.SyncedCorrectiveActionPictures = syncDetail.TotalCorrectiveActionPictures - iCorrPicUnsynced;

            return syncDetail;
        }

        // Counts live rows in `table` (IsDeleted not set). When `unsyncedOnly`
        // is true only rows not yet pushed (SyncId IS NULL OR IsUpdated = 1)
        // are counted.
        private static int CountLiveRows(string table, bool unsyncedOnly)
        {
            try
            {
                // The table name is placed straight into the SQL text, so it must be a plain table
                // identifier; every caller in this class passes a fixed name. IFNULL makes a NULL
                // IsDeleted count as not deleted.
                var sql = $"SELECT COUNT(*) FROM {table} WHERE IFNULL(IsDeleted,0) = 0";
                if (unsyncedOnly)
                {
                    // A row counts as unsynced if it has never received a SyncId, or if it was
                    // changed after syncing (IsUpdated = 1).
                    sql += " AND (SyncId IS NULL OR IFNULL(IsUpdated,0) = 1)";
                }

                // Each count opens its own connection and disposes it at the end of the using
                // block.
                using (var connection = Connections.GetSqliteConnection())
                {
                    if (connection.State != ConnectionState.Open)
                        connection.Open();

                    using (var cmd = new SQLiteCommand(sql, connection))
                    {
                        var result = cmd.ExecuteScalar();
                        // COUNT(*) returns a number in practice, but null or DBNull are still
                        // mapped to 0 before converting.
                        return (result == null || result == DBNull.Value) ? 0 : Convert.ToInt32(result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing table or column, counts as zero instead of
                // breaking the sync summary.
                LogError(ex.Message, "CommonMethods.CountLiveRows", false);
                return 0;
            }
        }

        // Returns true when at least one of the synced tables has a row
        // flagged IsDeleted=1.
        public static bool HasPendingDeletedSync()
        {
            // Only these four tables are checked. Container equipment and meeting pictures are not
            // part of this test.
            var tables = new[] {
                "ItemMaster",
                "Inspection_Item_Pictures",
                "Corrective_Actions",
                "Corrective_Actions_Pictures"
            };

            foreach (var table in tables)
            {
                // Errors are caught per table, so a failure on one table is logged and the
                // remaining tables are still checked.
                try
                {
                    using (var connection = Connections.GetSqliteConnection())
                    {
                        if (connection.State != ConnectionState.Open)
                            connection.Open();

                        using (var cmd = new SQLiteCommand(
                            $"SELECT COUNT(*) FROM {table} WHERE IFNULL(IsDeleted,0) = 1",
                            connection))
                        {
                            var result = cmd.ExecuteScalar();
                            // Returns as soon as any table has a deleted row, so later tables are
                            // not queried.
                            if (result != null && result != DBNull.Value && Convert.ToInt32(result) > 0)
                                return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex.Message, "CommonMethods.HasPendingDeletedSync", false);
                }
            }

            // Reaching here means no table reported a deleted row, including the case where every
            // query failed.
            return false;
        }
        /// <summary>
        /// Loads an image for display. An empty url picks notfound.png in view mode and
        /// photoadd.png otherwise, both from the Assets folder beside the executable. OnLoad reads
        /// the whole file during EndInit, so the file isn't held open afterwards. IgnoreImageCache
        /// makes a file replaced at the same path show its new content. A relative url is accepted
        /// because RelativeOrAbsolute is used.
        /// </summary>
        public static BitmapImage GetBitmapImage_New(string url, bool view)
        {
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(string.IsNullOrEmpty(url) ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", view ? "notfound.png" : "photoadd.png") : url, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                // A frozen bitmap is read-only and can be used from threads other than the one
                // that created it.
                if (bitmap.CanFreeze)
                    bitmap.Freeze();
                return bitmap;
            }
            catch
            {
                BitmapImage fallback = new BitmapImage();
                fallback.BeginInit();
                fallback.CacheOption = BitmapCacheOption.OnLoad;
                fallback.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "photoadd.png"), UriKind.RelativeOrAbsolute);
                fallback.EndInit();
                if (fallback.CanFreeze)
                    fallback.Freeze();
                return fallback;
            }
        }
        /// <summary>
        /// Like GetBitmapImage_New, but a non-empty url must be absolute. A relative path throws
        /// inside the try and ends in the photoadd.png fallback. The image cache is not bypassed
        /// here, and failures are logged.
        /// </summary>
        public static BitmapImage GetBitmapImage(string url, bool view = false)
        {
            var bm = new BitmapImage();
            try
            {
                bm.BeginInit();
                bm.CacheOption = BitmapCacheOption.OnLoad;
                if (string.IsNullOrEmpty(url))
                {
                    if (view)
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png"), UriKind.RelativeOrAbsolute);
                    else
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), UriKind.RelativeOrAbsolute);
                }
                else
                    bm.UriSource = new Uri(url, UriKind.Absolute);

                bm.EndInit();
                if (bm.CanFreeze)
                    bm.Freeze();
            }
            catch (Exception ex)
            {
                LogError("Error loading image: " + ex.Message, " GetBitmapImage .Get()", false);
                // A new instance is needed because the first one may have failed partway through
                // its BeginInit/EndInit sequence.
                bm = new BitmapImage();
                bm.BeginInit();
                bm.CacheOption = BitmapCacheOption.OnLoad;
                bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), UriKind.RelativeOrAbsolute);
                bm.EndInit();
                if (bm.CanFreeze)
                    bm.Freeze();
            }

            return bm;
        }




        /// <summary>
        /// Chooses a preview picture by the kind of target. An empty url gives notfound.png in view
        /// mode or photoadd.png otherwise. A name ending in ".pdf" (any case) gives pdf.png. A
        /// well-formed absolute URI starting with "http" or "www" gives link.png. Anything else is
        /// loaded directly as an absolute URI. No cache option is set and the bitmap is not frozen.
        /// </summary>
        public static BitmapImage GetBitmapImage_Norrobex (string url, bool view)
        {
            BitmapImage bm = new BitmapImage();
            bm.BeginInit();
            try
            {

                if (string.IsNullOrEmpty(url))
                {
                    if (view)
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\notfound.png"), UriKind.RelativeOrAbsolute);
                    else
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), UriKind.RelativeOrAbsolute);
                }
                else
                {
                    // Check if it's a PDF file
                    if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        // The PDF check runs before the link check, so a web address ending in
                        // ".pdf" shows the PDF icon.
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\pdf.png"), UriKind.RelativeOrAbsolute);
                    }
                    // Check if it's a URL
                    else if (Uri.IsWellFormedUriString(url, UriKind.Absolute) &&
                            (url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
                             url.StartsWith("www", StringComparison.OrdinalIgnoreCase)))
                    {
                        bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\link.png"), UriKind.RelativeOrAbsolute);
                    }
                    else
                        bm.UriSource = new Uri(url, UriKind.Absolute);
                }

            }
            catch (Exception ex)
            {
                LogError(ex.Message, " Error GetBitmapImage .Get()", false);
                // The catch only sets UriSource on the same bitmap, which is still between
                // BeginInit and EndInit. The single EndInit after the try/catch finishes the
                // bitmap in both cases.
                bm.UriSource = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Assets\photoadd.png"), UriKind.RelativeOrAbsolute);
            }
            // EndInit runs outside the try, so an error raised while it finishes loading goes to
            // the caller instead of the placeholder fallback.
            bm.EndInit();
            return bm;
        }

        /// <summary>
        /// Scales the image to fit inside the given size while keeping its aspect ratio, by using
        /// the smaller of the width and height ratios. For example, 400×200 into 100×100 gives
        /// ratios 0.25 and 0.5, so 0.25 is used and the result is 100×50. The result is a new
        /// Bitmap owned by the caller, and the source image isn't disposed.
        /// </summary>
        public static Image resizeImage(Image imgToResize, System.Windows.Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // Casting to int truncates. A very small scale can make a side 0, and the Bitmap
            // constructor rejects a zero dimension.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage((Image)b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            // The Graphics object is released right after drawing, so the returned bitmap can be
            // used or saved without it.
            g.Dispose();

            return (Image)b;
        }
        public static bool SaveAppSettings(string _userName, string _password, string _server)
        {
            try
            {
                AppSettings app = GetAppSettings() ?? new AppSettings();
                string oldServerUrl = NormalizeServerUrl(app.ServerUrl);
                string newServerUrl = NormalizeServerUrl(_server);
                bool backendChanged = !string.IsNullOrWhiteSpace(oldServerUrl) &&
                                      !string.IsNullOrWhiteSpace(newServerUrl) &&
                                      !string.Equals(oldServerUrl, newServerUrl, StringComparison.OrdinalIgnoreCase);

                app.UserName = _userName;
                app.Password = _password;
                app.ServerUrl = newServerUrl;
                // Fills in any missing device identity and app fields before saving;
                // SaveAppSettingsObject does this again, and calling it twice changes nothing
                // further.
                EnsureDeviceAndAppSettings(app);

                // Switching backend/server should always start fresh session state.
                if (backendChanged)
                {
                    ClearAuthSessionFields(app);
                }

                return SaveAppSettingsObject(app);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.SaveAppSettings", false);
                return false;
            }
        }

        public static string GetDefaultServerUrl()
        {
            try
            {
                // Reads the DefaultServerUrl key from the application configuration file. A
                // missing or blank key returns an empty string, never null.
                string configuredUrl = System.Configuration.ConfigurationManager.AppSettings["DefaultServerUrl"];
                return string.IsNullOrWhiteSpace(configuredUrl) ? string.Empty : configuredUrl.Trim();
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.GetDefaultServerUrl", false);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null when the file is missing, empty, deserializes to null, or any step fails.
        /// Otherwise the returned object holds decrypted values, a normalized URL and filled-in
        /// device fields. Those filled-in fields stay in memory only until a later save writes
        /// them.
        /// </summary>
        public static AppSettings GetAppSettings()
        {
            try
            {
                if (!File.Exists(Globals.SettingsFilePath)) return null;

                var json = File.ReadAllText(Globals.SettingsFilePath);
                if (string.IsNullOrWhiteSpace(json)) return null;

                AppSettings appSettings = JsonConvert.DeserializeObject<AppSettings>(json);
                if (appSettings == null) return null;

                // Decryption happens before any caller sees the object. A value that can no longer
                // be decrypted comes back as null, not as ciphertext.
                DecryptSensitiveSettingsFromStorage(appSettings);
                appSettings.ServerUrl = NormalizeServerUrl(appSettings.ServerUrl);
                EnsureDeviceAndAppSettings(appSettings);
                return appSettings;
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.GetAppSettings", false);
                return null;
            }
        }

        /// <summary>
        /// Changes only the stored user name and password. The server URL and session tokens are
        /// kept as they were.
        /// </summary>
        public static bool SaveRememberMeSettings(string userName, string password)
        {
            try
            {
                AppSettings appSettings = GetAppSettings() ?? new AppSettings();
                appSettings.UserName = userName;
                appSettings.Password = password;
                EnsureDeviceAndAppSettings(appSettings);
                return SaveAppSettingsObject(appSettings);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.SaveRememberMeSettings", false);
                return false;
            }
        }

        /// <summary>
        /// Stricter than SaveAppSettings: any difference between the normalized URLs, including
        /// blank to set or set to blank, counts as a change. A change wipes the stored credentials
        /// as well as the session.
        /// </summary>
        public static bool SaveServerSettings(string serverUrl)
        {
            try
            {
                AppSettings appSettings = GetAppSettings() ?? new AppSettings();

                string oldServerUrl = NormalizeServerUrl(appSettings.ServerUrl);
                string newServerUrl = NormalizeServerUrl(serverUrl);
                bool backendChanged = !string.Equals(oldServerUrl, newServerUrl, StringComparison.OrdinalIgnoreCase);

                appSettings.ServerUrl = newServerUrl;
                if (backendChanged)
                {
                    appSettings.UserName = string.Empty;
                    appSettings.Password = string.Empty;
                    ClearAuthSessionFields(appSettings);
                }
                EnsureDeviceAndAppSettings(appSettings);
                return SaveAppSettingsObject(appSettings);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.SaveServerSettings", false);
                return false;
            }
        }

        /// <summary>
        /// Stores the tokens, their expiry times and the session id from a login response, and
        /// stamps LastLoginUtc with the current UTC time. A null response writes nothing and
        /// returns false. Tokens and the session id are encrypted by SaveAppSettingsObject before
        /// they reach the file.
        /// </summary>
        public static bool SaveAuthSession(LiftingGear_Windows.Models.Auth.ApiLoginResponse loginResponse)
        {
            try
            {
                if (loginResponse == null) return false;

                AppSettings appSettings = GetAppSettings() ?? new AppSettings();
                appSettings.AccessToken = loginResponse.AccessToken;
                appSettings.RefreshToken = loginResponse.RefreshToken;
                appSettings.AccessTokenExpiryUtc = loginResponse.AccessTokenExpiryUtc;
                appSettings.RefreshTokenExpiryUtc = loginResponse.RefreshTokenExpiryUtc;
                appSettings.SessionId = loginResponse.SessionId;
                appSettings.LastLoginUtc = DateTime.UtcNow;
                EnsureDeviceAndAppSettings(appSettings);

                return SaveAppSettingsObject(appSettings);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.SaveAuthSession", false);
                return false;
            }
        }

        public static bool ClearAuthSession()
        {
            try
            {
                // Without a settings file there is no session to clear, so this counts as success
                // and no file is created.
                AppSettings appSettings = GetAppSettings();
                if (appSettings == null) return true;

                ClearAuthSessionFields(appSettings);
                return SaveAppSettingsObject(appSettings);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.ClearAuthSession", false);
                return false;
            }
        }

        /// <summary>
        /// Loads settings, fills in a device id if one is missing, and saves so the id stays the
        /// same on later calls. The id is returned even if the save fails. If an exception occurs,
        /// a random GUID in "N" format is returned; it is not stored, so each such failure returns
        /// a different id.
        /// </summary>
        public static string GetOrCreateDeviceId()
        {
            try
            {
                AppSettings appSettings = GetAppSettings() ?? new AppSettings();
                EnsureDeviceAndAppSettings(appSettings);
                SaveAppSettingsObject(appSettings);
                return appSettings.DeviceId;
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.GetOrCreateDeviceId", false);
                return Guid.NewGuid().ToString("N");
            }
        }

        /// <summary>
        /// The single writer for the settings file. It fills the device fields, creates the folder
        /// if needed, then serializes an encrypted copy as indented JSON. A null argument writes a
        /// default settings object.
        /// </summary>
        private static bool SaveAppSettingsObject(AppSettings appSettings)
        {
            try
            {
                if (appSettings == null) appSettings = new AppSettings();
                EnsureDeviceAndAppSettings(appSettings);
                string directoryPath = Path.GetDirectoryName(Globals.SettingsFilePath);
                if (!string.IsNullOrWhiteSpace(directoryPath) && !Directory.Exists(directoryPath))
                    Directory.CreateDirectory(directoryPath);

                // Encrypting a copy leaves the caller's object with plain values, so the caller
                // can keep using it after saving.
                AppSettings storageSettings = CreateSettingsStorageCopy(appSettings);
                EncryptSensitiveSettingsForStorage(storageSettings);

                var json = JsonConvert.SerializeObject(storageSettings, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(Globals.SettingsFilePath, json);
                return true;
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.SaveAppSettingsObject", false);
                return false;
            }
        }

        /// <summary>
        /// Copies field by field, and only these properties are written to disk. A property added
        /// to AppSettings must also be added here, or it will be lost on every save.
        /// </summary>
        private static AppSettings CreateSettingsStorageCopy(AppSettings source)
        {
            if (source == null) return new AppSettings();

            return new AppSettings
            {
                UserName = source.UserName,
                Password = source.Password,
                ServerUrl = source.ServerUrl,
                AccessToken = source.AccessToken,
                RefreshToken = source.RefreshToken,
                AccessTokenExpiryUtc = source.AccessTokenExpiryUtc,
                RefreshTokenExpiryUtc = source.RefreshTokenExpiryUtc,
                SessionId = source.SessionId,
                DeviceId = source.DeviceId,
                DeviceName = source.DeviceName,
                AppType = source.AppType,
                AppVersion = source.AppVersion,
                LastLoginUtc = source.LastLoginUtc
            };
        }

        /// <summary>
        /// Only the password, both tokens and the session id are encrypted. The user name, server
        /// URL, device fields and dates are stored as plain text.
        /// </summary>
        private static void EncryptSensitiveSettingsForStorage(AppSettings appSettings)
        {
            if (appSettings == null) return;

            appSettings.Password = ProtectSensitiveString(appSettings.Password);
            appSettings.AccessToken = ProtectSensitiveString(appSettings.AccessToken);
            appSettings.RefreshToken = ProtectSensitiveString(appSettings.RefreshToken);
            appSettings.SessionId = ProtectSensitiveString(appSettings.SessionId);
        }

        /// <summary>
        /// The reverse of EncryptSensitiveSettingsForStorage for the same four fields; values
        /// without the prefix pass through unchanged.
        /// </summary>
        private static void DecryptSensitiveSettingsFromStorage(AppSettings appSettings)
        {
            if (appSettings == null) return;

            appSettings.Password = UnprotectSensitiveString(appSettings.Password);
            appSettings.AccessToken = UnprotectSensitiveString(appSettings.AccessToken);
            appSettings.RefreshToken = UnprotectSensitiveString(appSettings.RefreshToken);
            appSettings.SessionId = UnprotectSensitiveString(appSettings.SessionId);
        }

        /// <summary>
        /// Returns blank input unchanged, and input that already carries the prefix unchanged, so
        /// encrypting twice has no effect. The result is the prefix followed by Base64 of the DPAPI
        /// ciphertext. CurrentUser scope means only the same Windows user account can decrypt it.
        /// If encryption fails, the plain value is logged as an error and returned for storage.
        /// </summary>
        private static string ProtectSensitiveString(string plainValue)
        {
            if (string.IsNullOrWhiteSpace(plainValue)) return plainValue;
            if (IsProtectedValue(plainValue)) return plainValue;

            try
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainValue);
                byte[] entropy = GetDpapiEntropy();
                byte[] cipherBytes = ProtectedData.Protect(plainBytes, entropy, DataProtectionScope.CurrentUser);
                return ProtectedValuePrefix + Convert.ToBase64String(cipherBytes);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.ProtectSensitiveString", false);
                return plainValue;
            }
        }

        /// <summary>
        /// Only prefixed values are decrypted, so plain values already in the file are read as they
        /// are. The prefix is removed before Base64 decoding; for example, "DPAPI:abc=" decodes
        /// "abc=".
        /// </summary>
        private static string UnprotectSensitiveString(string storedValue)
        {
            if (string.IsNullOrWhiteSpace(storedValue)) return storedValue;
            if (!IsProtectedValue(storedValue)) return storedValue;

            try
            {
                string base64Payload = storedValue.Substring(ProtectedValuePrefix.Length);
                byte[] cipherBytes = Convert.FromBase64String(base64Payload);
                byte[] entropy = GetDpapiEntropy();
                byte[] plainBytes = ProtectedData.Unprotect(cipherBytes, entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.UnprotectSensitiveString", false);

                // Safety fallback: if a value can no longer be decrypted,
                // clear it rather than exposing an unusable encrypted value.
                return null;
            }
        }

        /// <summary>
        /// The prefix test ignores case, which matches the check in UnprotectSensitiveString.
        /// </summary>
        private static bool IsProtectedValue(string value)
        {
            return !string.IsNullOrWhiteSpace(value) &&
                   value.StartsWith(ProtectedValuePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The same entropy bytes must be used to protect and to unprotect. Changing this text
        /// makes every stored secret fail to decrypt, and those values then read back as null.
        /// </summary>
        private static byte[] GetDpapiEntropy()
        {
            return Encoding.UTF8.GetBytes("LiftingGear.Windows.SecureSettings.v1");
        }

        private static void EnsureDeviceAndAppSettings(AppSettings appSettings)
        {
            if (appSettings == null) return;

            // Each Windows machine gets one permanent device identity derived from
            // the Windows machine GUID. Only regenerate an id that is empty or still
            // a legacy random "APP-*" id.
            if (string.IsNullOrWhiteSpace(appSettings.DeviceId) ||
                appSettings.DeviceId.StartsWith("APP-", StringComparison.OrdinalIgnoreCase))
            {
                string stableDeviceId = GetStableDesktopDeviceId();
                if (!string.IsNullOrWhiteSpace(stableDeviceId))
                {
                    appSettings.DeviceId = stableDeviceId;
                }
            }

            // Each default below fills a field only when it is blank, so values already saved are
            // never overwritten.
            if (string.IsNullOrWhiteSpace(appSettings.DeviceName))
                appSettings.DeviceName = Environment.MachineName;

            if (string.IsNullOrWhiteSpace(appSettings.AppType))
                appSettings.AppType = "Desktop";

            if (string.IsNullOrWhiteSpace(appSettings.AppVersion))
                appSettings.AppVersion = "1.0.2";
        }

        /// <summary>
        /// Hashes the trimmed, lower-cased machine GUID with SHA-256 and writes it as 64 lowercase
        /// hex characters after "WIN-", so the same machine always gets the same id and the raw
        /// GUID is never stored. If the GUID can't be read, the result is "APP-" plus a new random
        /// GUID.
        /// </summary>
        private static string GetStableDesktopDeviceId()
        {
            try
            {
                string machineGuid = ReadWindowsMachineGuid();
                if (!string.IsNullOrWhiteSpace(machineGuid))
                {
                    string normalized = machineGuid.Trim().ToLowerInvariant();
                    using (var sha = SHA256.Create())
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(normalized);
                        byte[] hash = sha.ComputeHash(bytes);
                        var sb = new StringBuilder();
                        foreach (byte b in hash)
                        {
                            sb.Append(b.ToString("x2"));
                        }

                        return "WIN-" + sb.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "CommonMethods.GetStableDesktopDeviceId", false);
            }

            return "APP-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Tries the 64-bit registry view, then the 32-bit view, then the process's default view.
        /// Returns the first non-blank value, or null if all three fail; read errors are ignored.
        /// </summary>
        private static string ReadWindowsMachineGuid()
        {
            // Prefer explicit 64/32-bit registry views. x86 .NET apps read from WOW64 by default.
            string machineGuid = ReadRegistryValue(
                RegistryView.Registry64,
                @"SOFTWARE\Microsoft\Cryptography",
                "MachineGuid");
            if (!string.IsNullOrWhiteSpace(machineGuid)) return machineGuid;

            machineGuid = ReadRegistryValue(
                RegistryView.Registry32,
                @"SOFTWARE\Microsoft\Cryptography",
                "MachineGuid");
            if (!string.IsNullOrWhiteSpace(machineGuid)) return machineGuid;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    object value = key?.GetValue("MachineGuid");
                    if (value != null) return value.ToString();
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns the value as text, or null if the key or value is missing or any registry error
        /// occurs.
        /// </summary>
        private static string ReadRegistryValue(RegistryView registryView, string registryPath, string valueName)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                using (RegistryKey subKey = baseKey.OpenSubKey(registryPath))
                {
                    object value = subKey?.GetValue(valueName);
                    if (value != null) return value.ToString();
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Removes tokens, expiry times, the session id and the last-login time. The user name,
        /// password, server URL and device fields are kept.
        /// </summary>
        private static void ClearAuthSessionFields(AppSettings appSettings)
        {
            if (appSettings == null) return;

            appSettings.AccessToken = null;
            appSettings.RefreshToken = null;
            appSettings.AccessTokenExpiryUtc = null;
            appSettings.RefreshTokenExpiryUtc = null;
            appSettings.SessionId = null;
            appSettings.LastLoginUtc = null;
        }

        private static string NormalizeServerUrl(string serverUrl)
        {
            if (string.IsNullOrWhiteSpace(serverUrl)) return serverUrl;

            serverUrl = serverUrl.Trim();
            if (!serverUrl.EndsWith("/"))
                serverUrl += "/";

            return serverUrl;
        }
        /// <summary>
        /// Shows a modal confirmation and returns true only when the user presses the confirm
        /// button. Closing the dialog any other way returns false.
        /// </summary>
        public static bool ConfirmDeletePicture()
        {
            frmMessageBox frm = new frmMessageBox();
            frm.Message = "Are you sure you want to delete this picture?";
            frm.BoxTitle = "Inspection Management System - CONFIRMATION";
            frm.SubmitText = "Yes, Delete This";
            frm.CancelText = "No, Keep This";
            frm.ShowDialog();
            if (frm.OkClicked)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Marks the app as up to date without any network check: it sets IsLatest to true, clears
        /// the error text and copies LatestVersion from the stored settings into VersionCheckInfo.
        /// </summary>
        public static void LoadVersionInfo()
        {
            Properties.Settings.Default.IsLatest = true;
            Properties.Settings.Default.ErrorMessage = "";
            try
            {
                // The in-memory values above are still set when the save fails, so
                // VersionCheckInfo is updated either way.
                Properties.Settings.Default.Save();
            }
            catch
            {
                // Settings save can fail on read-only profiles.
            }

            VersionCheckInfo.IsLatest = true;
            VersionCheckInfo.LatestVersion = Properties.Settings.Default.LatestVersion;
            VersionCheckInfo.ErrorMessage = "";
        }

        /// <summary>
        /// Downloads the logo bytes through the shared HttpClient. It returns null for a blank or
        /// non-absolute URL, a non-success HTTP status, or any exception, which is logged.
        /// </summary>
        public static async Task<byte[]> DownloadLogoImageAsync(string imageUrl)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(imageUrl)) return null;

                if (!Uri.TryCreate(imageUrl, UriKind.Absolute, out Uri uri)) return null;

                HttpResponseMessage response = await _httpClient.GetAsync(uri);
                if (!response.IsSuccessStatusCode) return null;

                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "DownloadLogoImageAsync", false);
                return null;
            }
        }

        // Synchronous version
        public static byte[] DownloadLogoImage(string imageUrl)
        {
            try
            {
                // Task.Run starts the download on a pool thread, so its continuations don't need
                // the caller's synchronization context. This lets a UI thread block on GetResult
                // without deadlocking. The caller is blocked until the download ends.
                return Task.Run(() => DownloadLogoImageAsync(imageUrl)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // The async method already catches its own errors and returns null, so this catch
                // is a second net for anything raised while waiting.
                LogError(ex.Message, "DownloadLogoImage", false);
                return null;
            }
        }
    }
}
