/*
 * Loads the inspection item grid from SQLite and builds the cells of a PDF table from it,
 * alongside helpers for thumbnails, lookups and detail-view callbacks. LoadData and
 * LoadDataByRACategory clear the lists on the calling thread, run their queries on a background
 * task, and send changes to ItemsCollection, item types, locations and pager fields through the
 * WPF dispatcher. Thumbnails come from GetInspectionItemThumbnail, which falls back from thumbnail
 * path to picture path, then to stored bytes, then to bundled asset images found by
 * GetAssetBitmapImage. For the PDF, AddHeaderCells and AddDataRows add cells in the same order
 * under the same isTest/isVisual conditions, while GetColumnWidths and DetermineColumnCount size
 * the table. Detail-view events either reload the current page or open the checklist when the
 * item's type has inspection prompts.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Helper Methods

        /// <summary>
        /// Looks up one SubCategory name by Id on a connection opened and disposed for each call.
        /// Returns null when no row matches, and a DB NULL Name becomes an empty string through
        /// ToString.
        /// </summary>
        public string GetSubCategoryNameById(int subCategoryId)
        {
            string result = null;
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = "SELECT Name FROM SubCategory WHERE Id = @SubCategoryId";
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SubCategoryId", subCategoryId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = reader["Name"].ToString();
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles completion of the detail view. The sender must be an InspectionItemModel,
        /// because item is read without a null check. An item with both ItemId and Id of 0 reloads
        /// the list and closes the view. Otherwise the checklist opens only when some section of
        /// the item's type has prompts.
        /// </summary>
        private void DetailViewModel_OnCompleted(object sender, EventArgs e)
        {
            InspectionItemModel item = sender as InspectionItemModel;
            // Captured before LoadData runs, because LoadData's task later overwrites PageIndex.
            // Reloading with this value keeps the user on the page they left.
            int currentPage = PageIndex;

            if (item.ItemId == 0 && item.Id == 0)
            {
                LoadData("", currentPage);
                OnBackPressed?.Invoke(null, null);
            }
            else
            {
                IsItemSaved = true;

                // Sections are matched by the item's ItemType, and each one costs a separate
                // prompt query below.
                var sections = SQLite.GetAll2<SectionModel>("SELECT * FROM Section WHERE ItemTypeId = @ItemTypeId", new { ItemTypeId = item.ItemType });
                bool inspectionPromptsExist = false;

                foreach (var section in sections)
                {
                    var prompts = SQLite.GetAll2<InspectionPromptModel>(
                        "SELECT * FROM Item_Inspection_Prompt WHERE SectionId = @SectionId",
                        new { SectionId = section.SectionId });

                    if (prompts != null && prompts.Count > 0)
                    {
                        inspectionPromptsExist = true;
                        // Stops at the first section that has any prompt, so no further queries
                        // run once one is found.
                        break;
                    }
                }

                if (inspectionPromptsExist)
                {
                    // The item itself is passed as sender so the checklist handler knows which
                    // item to open. No reload happens on this path.
                    GotoChecklist?.Invoke(item, null);
                }
                else
                {
                    LoadData("", currentPage);
                    OnBackPressed?.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Test takes priority over visual: isTest true gives 13 whatever isVisual is, visual alone
        /// gives 15, and neither gives 13.
        /// </summary>
        private int DetermineColumnCount(bool isTest, bool isVisual)
        {
            if (isTest) return 13;
            if (isVisual) return 15;
            return 13;  // Default columns
        }

        /// <summary>
        /// Yields 15 widths when isVisual (7 + 2 + 2 + 1 + 3) and 13 otherwise (7 + 2 + 1 + 3). Widths
        /// are relative, so only their proportions matter.
        /// </summary>
        private List<float> GetColumnWidths(bool isVisual)
        {
            // The first seven widths line up by position with the S.No. through Manufacturer
            // headers added by AddHeaderCells.
            var columnWidths = new List<float> { 7f, 10f, 11f, 13f, 8f, 10f, 11f };

            if (isVisual)
                columnWidths.AddRange(new[] { 10f, 10f });

            columnWidths.AddRange(new[] { 10f, 10f });

            columnWidths.Add(10f);

            columnWidths.AddRange(new[] { 13f, 10f, 10f });

            return columnWidths;
        }

        /// <summary>
        /// PdfPTable fills cells left to right and starts a new row after each full set of columns,
        /// so this order and its conditions must stay identical to AddDataRows. With isTest only
        /// the count is 7 + 1 + 2 + 3 = 13 cells. With isVisual only it is 7 + 2 + 2 + 1 + 3 = 15,
        /// and with neither it is 7 + 2 + 1 + 3 = 13.
        /// </summary>
        private void AddHeaderCells(PdfPTable table, bool isTest, bool isVisual, CategoryModel selectedCategory)
        {
            table.AddCell(CreateHeaderCell("S.No."));

            string certNoHeader = isVisual ? "Visual Certificate No." : "Certificate No.";
            table.AddCell(CreateHeaderCell(certNoHeader));  // Always add certificate number

            table.AddCell(CreateHeaderCell("Short Description"));
            table.AddCell(CreateHeaderCell("Description"));
            table.AddCell(CreateHeaderCell("SWL"));
            table.AddCell(CreateHeaderCell("Serial No."));
            table.AddCell(CreateHeaderCell("Manufacturer"));

            if (isTest)
            {
                table.AddCell(CreateHeaderCell("Load Test"));
            }

            if (isVisual)
            {
                table.AddCell(CreateHeaderCell("CoC/Test Certificate No."));
                table.AddCell(CreateHeaderCell("Date of CoC/Test Certificate"));
            }

            table.AddCell(CreateHeaderCell("Inspection Standard"));
            table.AddCell(CreateHeaderCell("Inspected On"));

            // Add "Due Date" header only when needed
            if (isVisual || !isTest)
            {
                // Due Date is left out only when isTest is true and isVisual is false.
                table.AddCell(CreateHeaderCell("Due Date"));
            }

            table.AddCell(CreateHeaderCell("Location"));
            table.AddCell(CreateHeaderCell("Status"));
            table.AddCell(CreateHeaderCell("Comments"));
        }

        /// <summary>
        /// Writes one row per item, in the same cell order as AddHeaderCells. The job number comes
        /// from a single GetDetail call made before the loop and is shared by every row.
        /// </summary>
        private void AddDataRows(PdfPTable table, List<ItemInspectionDataModel> items, bool isTest, bool isVisual)
        {
            var totalItems = items.Count;
            var currentItemIndex = 1;

            var fetchDetail = new FetchDataDetailsSession();
            var model = fetchDetail.GetDetail();

            foreach (var item in items)
            {
                // The unit is appended after a space when present, e.g. SafeLoad 5 and SWLUnit T
                // give "5 T". Otherwise SafeLoad is shown as is.
                string safeLoad = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : $"{item.SafeLoad} {item.SWLUnit}";

                // SubCategoryId 2 gives JobNo/TR/CertId and 1 gives JobNo/VR/CertId, e.g. job J100
                // and CertId 42 give "J100/TR/42". Any other subcategory gets a blank cell, which
                // is still added so the columns stay aligned.
                var certIdDisplay =
                            item.SubCategoryId == 2 ? $"{model.JobNo}/TR/{item.CertId}" :
                            item.SubCategoryId == 1 ? $"{model.JobNo}/VR/{item.CertId}" :
                            "";

                // Numbering starts at 1 and follows list order, not the item's Id.
                table.AddCell(CreateDataCell($"{currentItemIndex++}"));
                table.AddCell(CreateDataCell(certIdDisplay));
                table.AddCell(CreateDataCell(item.ItemTypeName));
                table.AddCell(CreateDataCell(item.Description));
                table.AddCell(CreateDataCell(safeLoad));
                table.AddCell(CreateDataCell(item.SerialNo));
                table.AddCell(CreateDataCell(item.ManufactureName));

                // ProofLoad is the only value null-coalesced here; the other values go straight to
                // CreateDataCell.
                if (isTest)
                    table.AddCell(CreateDataCell(item.ProofLoad ?? ""));

                if (isVisual)
                {
                    table.AddCell(CreateDataCell(item.TestCertNum));
                    table.AddCell(CreateDataCell(ParseDate(item.TestCertDate)));
                }

                table.AddCell(CreateDataCell(item.StandardName));
                table.AddCell(CreateDataCell(ParseDate(item.InspectDate)));

                // Add due date only when needed
                if (isVisual || !isTest)
                {
                    // Uses the same condition as the Due Date header, so each row keeps the
                    // header's cell count.
                    table.AddCell(CreateDataCell(ParseDate(item.DateNextThExam)));
                }

                table.AddCell(CreateDataCell(item.LocationName));
                table.AddCell(CreateDataCell(item.Result));
                table.AddCell(CreateDataCell(item.Comments));
            }
        }

        /// <summary>
        /// Builds a bold 9-point Helvetica cell on a light gray background, creating a new Font for
        /// each cell. NoWrap false lets long header text wrap inside the column width.
        /// </summary>
        private PdfPCell CreateHeaderCell(string text)
        {
            var font = new Font(Font.HELVETICA, 9, Font.BOLD);
            return new PdfPCell(new Phrase(text, font))
            {
                BackgroundColor = BaseColor.LightGray,
                NoWrap = false,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Padding = 5f
            };
        }

        /// <summary>
        /// Same layout as CreateHeaderCell, but with normal weight and no background color.
        /// </summary>
        private PdfPCell CreateDataCell(string text)
        {
            var font = new Font(Font.HELVETICA, 9, Font.NORMAL);
            return new PdfPCell(new Phrase(text, font))
            {
                NoWrap = false,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Padding = 5f
            };
        }

        /// <summary>
        /// Converts any string that DateTime.TryParse accepts under the current culture into a
        /// two-digit day, month and year joined by hyphens. Null and empty input also fail
        /// TryParse, so they print as blank cells.
        /// </summary>
        private string ParseDate(string dateString)
        {
            if (DateTime.TryParse(dateString, out var parsedDate))
            {
                return parsedDate.ToString("dd-MM-yy");
            }
            return ""; // Return an empty string if parsing fails
        }

        /// <summary>
        /// Re-raises OnItemSynced with null sender and args, so listeners get no reference to the
        /// detail view model.
        /// </summary>
        private void DetailViewModel_OnItemSynced(object sender, EventArgs e)
        {
            OnItemSynced?.Invoke(null, null);
        }

        /// <summary>
        /// Forwards the save notification the same way, with null sender and args.
        /// </summary>
        private void DetailViewModel_OnItemSaved(object sender, EventArgs e)
        {
            OnItemSaved?.Invoke(null, null);
        }

        /// <summary>
        /// Runs on LoadData's background task, so the picture query happens off the UI thread and
        /// only the ThumbnailPicture assignment goes through the dispatcher. Pictures marked
        /// deleted are dropped, and a null result from Get becomes an empty list. Any exception is
        /// logged and sets the not-found asset image instead.
        /// </summary>
        private void SetInspectionItemThumbnail(ItemInspectionDataModel model, bool hasInternet)
        {
            if (model == null) return;

            try
            {
                var listInspectionItemPictures = new InspectionItemPictures().Get(new InspectionItemPicturesModel() { ItemMasterId = model.Id });
                model.InspectionItemPictures = (listInspectionItemPictures ?? new List<InspectionItemPicturesModel>())
                    .Where(x => x.IsDeleted == 0)
                    .ToList();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    model.ThumbnailPicture = GetInspectionItemThumbnail(model.InspectionItemPictures, hasInternet);
                });
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemInspectionViewModel.SetInspectionItemThumbnail()", false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    model.ThumbnailPicture = GetAssetBitmapImage(ItemImageNotFoundFileName);
                });
            }
        }

        /// <summary>
        /// Chooses an image in a fixed order. With no active picture it returns the not-found
        /// asset, and with no internet it returns the no-internet asset even when bytes are stored.
        /// Otherwise it loads the first picture that has a path or non-empty bytes. The deleted-row
        /// filter is repeated here so the result does not depend on the caller having filtered.
        /// </summary>
        private BitmapImage GetInspectionItemThumbnail(List<InspectionItemPicturesModel> pictures, bool hasInternet)
        {
            var activePictures = (pictures ?? new List<InspectionItemPicturesModel>())
                .Where(x => x.IsDeleted == 0)
                .ToList();

            if (!activePictures.Any())
                return GetAssetBitmapImage(ItemImageNotFoundFileName);

            if (!hasInternet)
                return GetAssetBitmapImage(ItemImageNoInternetFileName);

            // A picture qualifies if it has either path or non-empty stored bytes; pictures with
            // neither are skipped.
            var picture = activePictures.FirstOrDefault(x =>
                !(string.IsNullOrWhiteSpace(x.ThumbnailPath) && string.IsNullOrWhiteSpace(x.PicturePath)) ||
                (x.ItemImageBinary != null && x.ItemImageBinary.Length > 0));

            if (picture == null)
                return GetAssetBitmapImage(ItemImageNotFoundFileName);

            try
            {
                // Prefer thumbnail path to reduce load on main image path/network share.
                if (!string.IsNullOrWhiteSpace(picture.ThumbnailPath))
                    return CommonMethods.GetBitmapImage_New(picture.ThumbnailPath, true);

                // Fallback to primary path if thumbnail is missing.
                if (!string.IsNullOrWhiteSpace(picture.PicturePath))
                    return CommonMethods.GetBitmapImage_New(picture.PicturePath, true);

                // Final fallback to DB binary if file path is unavailable.
                if (picture.ItemImageBinary != null && picture.ItemImageBinary.Length > 0)
                    return GetBitmapImageFromBytes(picture.ItemImageBinary);
            }
            catch (Exception ex)
            {
                // A load error is logged and falls through to the not-found asset below, rather
                // than trying the next source.
                CommonMethods.LogError(ex.Message, "ItemInspectionViewModel.GetInspectionItemThumbnail()", false);
            }

            return GetAssetBitmapImage(ItemImageNotFoundFileName);
        }

        /// <summary>
        /// Finds a bundled image in an Assets folder. It tries the app base directory, then the
        /// process current directory, then two levels above the base directory, e.g. from bin\Debug
        /// up two folders.
        /// </summary>
        private BitmapImage GetAssetBitmapImage(string fileName)
        {
            try
            {
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                var candidatePaths = new List<string>
                {
                    Path.Combine(baseDir, "Assets", fileName),
                    Path.Combine(Environment.CurrentDirectory, "Assets", fileName),
                    Path.Combine(baseDir, "..", "..", "Assets", fileName)
                };

                var imagePath = candidatePaths.FirstOrDefault(File.Exists);
                // The fileName check avoids searching the same three paths a second time when the
                // not-found image is itself the file that is missing.
                if (string.IsNullOrWhiteSpace(imagePath) && fileName != ItemImageNotFoundFileName)
                {
                    // Fall back to legacy icon if specialized fallback asset is missing.
                    candidatePaths = new List<string>
                    {
                        Path.Combine(baseDir, "Assets", ItemImageNotFoundFileName),
                        Path.Combine(Environment.CurrentDirectory, "Assets", ItemImageNotFoundFileName),
                        Path.Combine(baseDir, "..", "..", "Assets", ItemImageNotFoundFileName)
                    };
                    imagePath = candidatePaths.FirstOrDefault(File.Exists);
                }

                if (!string.IsNullOrWhiteSpace(imagePath) && File.Exists(imagePath))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad decodes the file during EndInit so no file handle stays open, and
                    // IgnoreImageCache reads the file fresh instead of reusing a cached decode.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmap.UriSource = new Uri(imagePath, UriKind.Absolute);
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only so threads other than the creating one
                    // can use it. This matters because LoadData reaches this method from a
                    // background task.
                    bitmap.Freeze();
                    return bitmap;
                }

                CommonMethods.LogError(
                    $"Asset image not found. FileName={fileName}, BaseDirectory={baseDir}",
                    "ItemInspectionViewModel.GetAssetBitmapImage()",
                    false);

                // An empty BitmapImage is returned rather than null, so every return path hands
                // the caller an object.
                return new BitmapImage();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemInspectionViewModel.GetAssetBitmapImage()", false);
                return new BitmapImage();
            }
        }

        #region LoadData
        /// <summary>
        /// Decodes stored image bytes. OnLoad makes the decode happen inside EndInit, so the
        /// MemoryStream can be disposed when the using block ends. Unlike asset images, this bitmap
        /// is not frozen. Decode errors are logged and return the not-found asset.
        /// </summary>
        private BitmapImage GetBitmapImageFromBytes(byte[] imageBytes)
        {
            try
            {
                using (var stream = new MemoryStream(imageBytes))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    return bitmap;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemInspectionViewModel.GetBitmapImageFromBytes()", false);
                return GetAssetBitmapImage(ItemImageNotFoundFileName);
            }
        }
        /// <summary>
        /// Reloads the grid. Lists are cleared on the calling thread, then the query, keyword
        /// filter, paging and thumbnail loading run on a background task. Updates to
        /// ItemsCollection and the pager fields go through the dispatcher. An empty query makes
        /// this method build its default query, and restorePageIndex picks the page to show.
        /// </summary>
        private void LoadData(string query = "", int restorePageIndex = 1)
        {
            ItemsList.Clear();
            ItemsCollection.Clear();
            OriginalList.Clear();

            ShowLoader = true;
            Message = "Please Wait while System is Loading Data ....";

            Task.Factory.StartNew(() =>
            {
                // The subcategories of every selected category form the IN list, unless a
                // SelectedSubCategory above 0 replaces it with that single Id. For example,
                // subcategories 3 and 5 give "3,5", and SelectedSubCategory 7 turns that into "7".
                var subcategoryIds = SubCategories
                    .Where(x => SelectedCategories.Select(k => k.CategoryId).Contains(x.CategoryId))
                    .Select(y => y.Id)
                    .ToList();

                string subcategoryIdsString = string.Join(",", subcategoryIds);
                if (SelectedSubCategory > 0)
                    subcategoryIdsString = SelectedSubCategory.ToString();

                // Build date filter condition using the existing method
                var dateWhereClause = BuildDateWhereClause();
                // The clause gets an AND prefix only when it is non-empty, so it can be appended
                // after ISDELETED in the default query.
                string dateFilterClause = string.IsNullOrEmpty(dateWhereClause) ? string.Empty : " AND " + dateWhereClause;

                // Optimized query - only get items where Id equals MAX(Id) for each SerialNo and SubCategoryId combination
                if (string.IsNullOrEmpty(query))
                {
                    // The date filter sits inside the grouping, so MAX(Id) picks the newest row
                    // per SerialNo and SubCategoryId among the rows that pass the filter.
                    query = $@"
                SELECT DISTINCT *
                FROM VIEW_INSPECTIONITEMS
                WHERE Id IN (
                    SELECT MAX(Id)
                    FROM VIEW_INSPECTIONITEMS
                    WHERE SUBCATEGORYID IN ({subcategoryIdsString})
                      AND ISDELETED = 0
                      {dateFilterClause}
                    GROUP BY SerialNo, SubCategoryId
                )
                ORDER BY CreatedOn DESC";
                }
                else if (!string.IsNullOrEmpty(dateFilterClause))
                {
                    // For custom queries, apply date filter to the outer query
                    query = $@"
                SELECT DISTINCT *
                FROM ({query}) AS filtered_base
                WHERE {dateWhereClause}
                ORDER BY CreatedOn DESC";
                }

                // A custom query is run unchanged when there is no date filter. When wrapped
                // above, it must return CreatedOn and the columns the date clause names.
                OriginalList = SQLite.GetAll<ItemInspectionDataModel>("", query);

                // Apply keyword search filter after database filtering (for better performance)
                if (!string.IsNullOrEmpty(Keyword))
                {
                    bool isDateKeyword = DateTime.TryParse(Keyword, out DateTime keywordDate);

                    // Case-insensitive substring match across the listed fields. Null or empty
                    // fields never match, and CertId is matched only when non-zero, e.g. keyword
                    // "12" matches CertId 312.
                    OriginalList = OriginalList.Where(item =>
                        (!string.IsNullOrEmpty(item.SerialNo) && item.SerialNo.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.ItemTypeName) && item.ItemTypeName.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.LocationName) && item.LocationName.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.ManufactureName) && item.ManufactureName.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.Description) && item.Description.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.ModelNo) && item.ModelNo.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.StandardName) && item.StandardName.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.SafeLoad) && item.SafeLoad.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.ProofLoad) && item.ProofLoad.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.Result) && item.Result.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.Size) && item.Size.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.ManufacturerNameOrNA) && item.ManufacturerNameOrNA.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (item.CertId != 0 && item.CertId.ToString().IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(item.Quantity) && item.Quantity.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                        // Date filtering is handled in the database query
                    ).ToList();
                }

                // Splits the filtered list into pages of 50 rows and asks for page
                // restorePageIndex.
                CurrentPage = Pagination.Paginate(OriginalList, 50, restorePageIndex);

                // Both calls run their queries on this task and send their own collection updates
                // through the dispatcher. RefreshItemTypes also resets SelectedItemType to the All
                // entry on every load.
                RefreshItemTypes();
                ReloadLocations();

                // A copied list, so the thumbnail loop and the dispatcher loop below work on the
                // same items.
                var pageDataSnapshot = CurrentPage.Data?.ToList();
                // Internet is checked once per load and shared by all thumbnails on the page.
                bool hasInternet = InternetChecker.CheckForInternetConnection();
                if (pageDataSnapshot != null)
                {
                    foreach (var item in pageDataSnapshot)
                    {
                        // Thumbnails load one item at a time before any row is shown, so slow
                        // image paths delay the whole page.
                        SetInspectionItemThumbnail(item, hasInternet);
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (pageDataSnapshot != null)
                    {
                        foreach (var item in pageDataSnapshot)
                        {
                            ItemsCollection.Add(item);
                        }
                    }
                });

                // Runs after the rows are in ItemsCollection, since Dispatcher.Invoke above waits
                // for its delegate to finish.
                RestoreAssetManufacturerNames();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowLoader = false;
                    FirstIndex = CurrentPage.FirstIndex;
                    LastIndex = CurrentPage.LastIndex;
                    // TotalRecords counts every row after keyword filtering, not just the rows on
                    // this page.
                    TotalRecords = OriginalList.Count;
                    PageIndex = CurrentPage.Index;
                    TotalPages = CurrentPage.TotalPages;
                });
            });
        }


        /// <summary>
        /// Loads every non-deleted row whose asset belongs to the selected RA category. It applies
        /// no paging, date, subcategory or keyword filter, and skips the newest-per-serial grouping
        /// that LoadData uses. A null selection or a RACategoryId of 0 goes through LoadData
        /// instead.
        /// </summary>
        private void LoadDataByRACategory()
        {
            ItemsCollection.Clear();
            OriginalList.Clear();
            ItemsList.Clear();

            if (SelectedRACategory == null || SelectedRACategory.RACategoryId == 0)
            {
                LoadData();        // “All” – regular path
                return;
            }

            int catId = SelectedRACategory.RACategoryId;

            ShowLoader = true;
            Message = "Please Wait while System is Loading Data ....";

            Task.Factory.StartNew(() =>
            {
                // which assets belong to the chosen RACategory?
                var assetIds = AssetInventoryList.Where(x => x.RACategoryId == catId)
                                                 .Select(x => x.AssetInventoryId)
                                                 .ToList();

                if (!assetIds.Any())      // nothing on this rig
                {
                    // The collections stay empty and only TotalRecords and the loader change, so
                    // the other pager fields keep their earlier values.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        TotalRecords = 0;
                        ShowLoader = false;
                    });
                    return;
                }

                // Asset ids come from AssetInventoryList in memory and are joined into the IN
                // list, e.g. ids 4 and 9 give "4,9".
                string assetCsv = string.Join(",", assetIds);

                string query = $@"
            SELECT DISTINCT *
            FROM VIEW_INSPECTIONITEMS
            WHERE AssetInventoryId IN ({assetCsv})
              AND ISDELETED = 0
            ORDER BY CreatedOn DESC";

                OriginalList = SQLite.GetAll<ItemInspectionDataModel>("", query);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // All rows go into ItemsCollection at once, and no thumbnails are set on this
                    // path.
                    foreach (var item in OriginalList)
                        ItemsCollection.Add(item);

                    TotalRecords = OriginalList.Count;
                    ShowLoader = false;
                });
            });
        }




        #endregion

        /// <summary>
        /// Adds a row of default values at the top of the grid for data entry. The row goes only
        /// into ItemsCollection, not OriginalList, so the TotalRecords set by LoadData does not
        /// count it.
        /// </summary>
        private void ExecuteAddFromGrid(object obj)
        {
            // CategoryId is the first selected category, or 0 when none is selected. InspectorId
            // is 0 when the logged-in user has none.
            CurrentModel = new ItemInspectionDataModel
            {
                ManufactureDate = "Unknown",
                Comments = "None",
                Quantity = "1",
                Result = "Accepted",
                InspectDate = DateTime.Now.ToString("dd/MMM/yyyy"),
                ManufactureName = "",
                ManufacturerId = 0,
                InspectorId = GetLoginParameter.SystemUser.InspectorId ?? 0,
                JobNo = FetchDataParam.jobNo,
                Condition = "Pass",
                ReportType = "LEEA",
                CategoryId = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault(),
                SubCategoryId = 78,  // Default subcategory

                StandardsRopeAccess = new ObservableCollection<StandardModel>()
            };

            // Removing a delegate that is not subscribed leaves the event unchanged.
            CurrentModel.OnFailSelected -= GridItem_OnFailSelected;

            // Index 0 places the new row above the loaded page rows.
            ItemsCollection.Insert(0, CurrentModel);
        }

        /// <summary>
        /// Counts the rows currently in ItemsCollection, including rows added by
        /// ExecuteAddFromGrid, whereas LoadData counts OriginalList.
        /// </summary>
        private void UpdatePaginationCounts()
        {
            TotalRecords = ItemsCollection.Count;
        }

        /// <summary>
        /// Loads the item types linked through itemtypecategory to any selected category, sorted by
        /// name. It then puts an All entry with ItemTypeID 0 first and selects it. The collection
        /// swap goes through the dispatcher, so this can be called from the background task.
        /// </summary>
        private void RefreshItemTypes()
        {
            List<int> categoryIds = SelectedCategories.Select(x => x.CategoryId).ToList();
            string categoryIdsStr = string.Join(",", categoryIds);

            var itmtypes = SQLite.GetAll<ItemTypeModel>(
                "",
                $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIdsStr})) order by name"
            );

            Application.Current.Dispatcher.Invoke(() =>
            {
                ItemTypes = new ObservableCollection<ItemTypeModel>(itmtypes);
                ItemTypes.Insert(0, new ItemTypeModel() { ItemTypeID = 0, Name = "All" });
                SelectedItemType = ItemTypes.FirstOrDefault();
            });
        }

        /// <summary>
        /// Loads the current rig's locations with a locationid of 0 or above, sorted by name, and
        /// replaces LocationsList on the UI thread. Unlike RefreshLocations, it adds no All entry.
        /// </summary>
        public void ReloadLocations()
        {
            var locs = SQLite.GetAll<LocationModel>(
                "",
                "SELECT * FROM location l WHERE l.rigid = " +
                FetchDataParam.rigId.ToString() +
                " AND l.locationid >= 0 ORDER BY l.locationname");

            Application.Current.Dispatcher.Invoke(() =>
            {
                LocationsList = new ObservableCollection<LocationModel>(locs);
            });
        }

        /// <summary>
        /// Runs the same location query as ReloadLocations, but inserts an All entry with
        /// InternalRigLocationId 0 at the top.
        /// </summary>
        private void RefreshLocations()
        {
            List<int> categoryIds = SelectedCategories.Select(x => x.CategoryId).ToList();
            string categoryIdsStr = string.Join(",", categoryIds);

            var locs = SQLite.GetAll<LocationModel>(
                "",
                $"SELECT * FROM location l WHERE l.rigid = {FetchDataParam.rigId} AND l.locationid >= 0 ORDER BY l.locationname"
            );

            Application.Current.Dispatcher.Invoke(() =>
            {
                LocationsList = new ObservableCollection<LocationModel>(locs);
                LocationsList.Insert(0, new LocationModel() { InternalRigLocationId = 0, LocationName = "All" });
            });
        }

        private void ExecuteRefreshCommand(object obj)
        {
            // The unsaved-changes prompt is not throttled here, and refresh always returns to
            // page 1.
            if (!EnsureNoUnsavedChanges("refresh", throttleMessage: false)) return;

            // An empty query makes LoadData build its default newest-per-serial query with the
            // current filters.
            LoadData("", 1);
        }
        #endregion
    }
}
