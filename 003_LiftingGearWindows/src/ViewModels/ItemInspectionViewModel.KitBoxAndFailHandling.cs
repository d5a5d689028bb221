/*
 * Builds the kit-box view of the asset inventory, copies chosen assets into the inspection grid,
 * and handles the popups for new item types, new locations and corrective actions, plus a PDF
 * docket header. Assets reach ItemsCollection through AddAssetItemToGrid, newest first.
 * ItemsCollection_CollectionChanged hooks OnFailSelected on each grid row, which routes to a
 * corrective-action popup. The popup windows are held in fields so completion and back handlers
 * can close them. The PDF methods draw every section at a fixed distance from the top margin, so
 * their call order does not change where anything lands.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Makes one header row for each distinct positive KitBoxId and gives it the kit box's name
        /// as both KitBoxName and AssetName. Assets with a null or zero KitBoxId follow as
        /// themselves. Assets that belong to a kit box are not added here. For example, assets with
        /// KitBoxId 5, 5 and 7 plus two with none give 2 headers and 2 loose assets, 4 rows in all.
        /// </summary>
        private void BuildGroupedAssetInventory()
        {
            var groupedView = new ObservableCollection<AssetInventoryModel>();

            // KitBoxId groups
            var groupedRecords = AssetInventoryList
                .Where(x => x.KitBoxId != null && x.KitBoxId > 0)
                .GroupBy(x => x.KitBoxId)
                .Select(g => new AssetInventoryModel
                {
                    KitBoxId = g.Key,
                    KitBoxName = g.FirstOrDefault()?.KitBoxName,
                    AssetName = g.FirstOrDefault()?.KitBoxName,
                    IsKitBoxHeader = true
                });

            // Headers go in first, so they come before the loose assets in the underlying list.
            foreach (var item in groupedRecords)
                groupedView.Add(item);

            foreach (var item in AssetInventoryList.Where(x => x.KitBoxId == null || x.KitBoxId == 0))
                groupedView.Add(item);

            // The view wraps a new collection, so later changes to AssetInventoryList show up only
            // when this method runs again.
            var view = new ListCollectionView(groupedView);
            // Rows are grouped on the model's GroupLabel value, whatever that property returns for
            // headers and loose assets.
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupLabel"));
            GroupedAssetInventoryList = view;
        }

        /// <summary>
        /// Any parameter that is not an AssetInventoryModel is ignored.
        /// </summary>
        private void ExecuteAddSingleKitBoxItem(object parameter)
        {
            if (!(parameter is AssetInventoryModel asset))
                return;

            AddAssetItemToGrid(asset);
        }

        /// <summary>
        /// Only rows ticked with IsSelectedForGrid are added. If KitBoxItems is null or nothing is
        /// ticked, a message is shown and the popup stays open.
        /// </summary>
        private void ExecuteAddSelectedKitBoxItems(object parameter)
        {
            // ToList takes a snapshot, so adding to the grid cannot change the sequence being
            // looped over.
            var selectedItems = KitBoxItems?
                .Where(x => x.IsSelectedForGrid)
                .ToList();

            if (selectedItems == null || selectedItems.Count == 0)
            {
                new frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "Please select at least one item to add.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            foreach (var asset in selectedItems)
            {
                AddAssetItemToGrid(asset);
            }

            // The popup closes only after every selected asset has been processed, including those
            // skipped as duplicates.
            ExecuteCloseKitBoxPopupCommand(null);
        }

        /// <summary>
        /// Adds every kit-box item whether it is ticked or not. On a null or empty list it returns
        /// without closing the popup.
        /// </summary>
        private void ExecuteAddKitBoxItemsToGrid(object parameter)
        {
            if (KitBoxItems == null || KitBoxItems.Count == 0)
                return;

            foreach (var asset in KitBoxItems)
            {
                AddAssetItemToGrid(asset);
            }

            ExecuteCloseKitBoxPopupCommand(null);
        }

        /// <summary>
        /// Takes one of two paths. If VIEW_INSPECTIONITEMS has rows for the asset's
        /// AssetInventoryId, each row becomes a grid item. Otherwise one item is built from the
        /// asset's own fields. Items are inserted at index 0, so the newest appear at the top.
        /// </summary>
        private void AddAssetItemToGrid(AssetInventoryModel asset)
        {

            // AssetInventoryId is put straight into the SQL text, so each call runs a separate
            // query for that one asset.
            var items = SQLite.GetAll<ItemInspectionDataModel>("",
                $"SELECT * FROM VIEW_INSPECTIONITEMS WHERE AssetInventoryId = {asset.AssetInventoryId}");
            if (items != null && items.Count > 0)
            {
                foreach (var record in items)
                {
                    // ✅ Validate duplicate Serial No before adding (for kit box items)
                    if (!string.IsNullOrWhiteSpace(record.SerialNo))
                    {
                        // The serial match ignores surrounding spaces and letter case, so an
                        // existing " ab12 " blocks an incoming "AB12". Blank serials never count
                        // as duplicates.
                        bool isDuplicateSerial = ItemsCollection.Any(x =>
                            !string.IsNullOrWhiteSpace(x.SerialNo) && x.SerialNo.Trim().Equals(record.SerialNo.Trim(), StringComparison.OrdinalIgnoreCase));

                        if (isDuplicateSerial)
                        {
                            new frmMessageBox
                            {
                                BoxTitle = "Inspection Management System",
                                Message = $"Item with Serial No '{record.SerialNo}' is already added in the grid.",
                                SubmitText = "OK",
                                CancelText = ""
                            }.ShowDialog();
                            // On this path a duplicate skips only that row, and the other rows of
                            // the same asset are still added.
                            continue; // Skip this record but continue with others
                        }
                    }

                    // With Id 0, CurrentItem_OnFailSelected looks for an existing corrective
                    // action only by ItemId, and only when ItemId is positive.
                    record.Id = 0;
                    record.SubCategoryId = 78;
                    record.AssetManufacturerName = asset.ManufacturerName;
                    // Flags the row as changed, the same as the single-asset path does.
                    record.IsModified = true;
                    record.JobNo = FetchDataParam.jobNo;
                    // Only this path sets InspectDate, as year-month-day text. Items built on the
                    // single-asset path leave it unset.
                    record.InspectDate = DateTime.Now.ToString("yyyy-MM-dd");
                    ItemsCollection.Insert(0, record);
                }                              
            }
            else
            {
                // ✅ Validate duplicate Serial No before adding (for single asset item)
                if (!string.IsNullOrWhiteSpace(asset.SerialNumber))
                {
                    bool isDuplicateSerial = ItemsCollection.Any(x =>
                        !string.IsNullOrWhiteSpace(x.SerialNo) && x.SerialNo.Trim().Equals(asset.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase));

                    if (isDuplicateSerial)
                    {
                        new frmMessageBox
                        {
                            BoxTitle = "Inspection Management System",
                            Message = $"Item with Serial No '{asset.SerialNumber}' is already added in the grid.",
                            SubmitText = "OK",
                            CancelText = ""
                        }.ShowDialog();
                        // Unlike the loop above, a duplicate here ends the whole call, so nothing
                        // is added.
                        return;
                    }
                }

                // Maps the asset's SerialNumber to the grid's SerialNo and copies its description,
                // inventory id and manufacturer name. The job number comes from FetchDataParam.
                ItemInspectionDataModel gridItem = new ItemInspectionDataModel
                {
                    Id = 0,
                    SerialNo = asset.SerialNumber,
                    Description = asset.Description,
                    AssetInventoryId = asset.AssetInventoryId,
                    SubCategoryId = 78,
                    AssetManufacturerName = asset.ManufacturerName,
                    JobNo = FetchDataParam.jobNo,
                    IsModified = true
                };

                ItemsCollection.Insert(0, gridItem);
            }
        }


        /// <summary>
        /// Opens the item-type popup seeded with the first selected category (crntCat stays 0 when
        /// none is selected). When the popup completes, it reloads ItemTypes for the current
        /// category.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            int crntCat = 0;
            if (SelectedCategories != null && SelectedCategories.Count > 0)
            {
                CategoryModel firstOrDefault = SelectedCategories.FirstOrDefault();
                crntCat = firstOrDefault.CategoryId;
            }
            ItemTypePopup = new Views.frmAddEditItemType();
            // When no selected category has crntCat, FirstOrDefault hands null to the view model.
            ItemTypeViewModel ItemTypeViewpopup = new ItemTypeViewModel((SelectedCategories.Where(x => x.CategoryId == crntCat)).FirstOrDefault());
            ItemTypeViewpopup.CurrentModel.IsNew = true;
            ItemTypeViewpopup.PopupModel.ItemType.IsNew = true;
            ItemTypeViewpopup.OnCompleted += (sender, e) =>
            {
                // The popup window and the bound ItemTypes collection are UI objects, so the
                // completion work runs through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ItemTypePopup.Close();
                    // A null sender means the popup did not finish successfully. The user is told,
                    // and nothing is reloaded.
                    if (sender == null)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Adding New ItemType",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        }.ShowDialog();
                        return;
                    }

                    string CategoryIds = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());
                    // If no category is current yet, the first selected category becomes current,
                    // and that decides the reload below.
                    if (CurrentCategory == 0 && SelectedCategories != null && SelectedCategories.Count > 0)
                    {
                        int newCategoryValue = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
                        this.CurrentCategory = newCategoryValue;
                    }
                    // Only the one listed category reloads its item types. For any other
                    // CurrentCategory, ItemTypes is left as it was.
                    switch (CurrentCategory)
                    {
                        case 1049://Lifting Equipment
                            var ItemTypesList = SQLite.GetAll<ItemTypeModel>("",
                                                        "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                            // Clearing and refilling keeps the same ObservableCollection instance,
                            // so existing bindings keep working.
                            ItemTypes.Clear();
                            foreach (var item in ItemTypesList)
                            {
                                ItemTypes.Add(item);
                            }
                            break;
                    }
                });
            };
            ItemTypePopup.DataContext = ItemTypeViewpopup;
            ItemTypePopup.ShowDialog();
        }

        /// <summary>
        /// Kept in a field so the OnCompleted handler can close the window it belongs to.
        /// </summary>
        private frmAddEditItemType ItemTypePopup;

        /// <summary>
        /// Shows the add-location popup. After it completes, LocationsList is reloaded with the
        /// current rig's locations that have locationid &gt;= 0, sorted by name.
        /// </summary>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new Views.frmAddEditLocation();
            LocationViewModel locationViewmodel = new LocationViewModel(true);
            locationViewmodel.IsAddNew = true;
            locationViewmodel.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    locationPopup.Close();
                    // Only a sender that is a boxed false counts as failure. Any other sender,
                    // including null, goes on to the reload.
                    if (sender is false)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Adding New Location",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        }.ShowDialog();
                        return;
                    }

                    var LocationList = new ObservableCollection<LocationModel>(SQLite.GetAll<LocationModel>("",
                    "SELECT * FROM location l " +
                    "WHERE l.rigid = " + FetchDataParam.rigId + " AND l.locationid >= 0 " +
                    "ORDER BY l.locationname"));

                    // Refilled in place, like ItemTypes, so the bound list keeps its instance.
                    LocationsList.Clear();
                    foreach (var item in LocationList)
                    {
                        LocationsList.Add(item);
                    }
                });
            };
            locationPopup.DataContext = locationViewmodel;
            locationPopup.ShowDialog();
        }
        /// <summary>
        /// Held in a field so the completion handler can close this popup.
        /// </summary>
        private frmAddEditLocation locationPopup;

        /// <summary>
        /// Keeps OnFailSelected subscriptions in step with the grid. Rows that arrive get the
        /// handler, and rows that leave lose it.
        /// </summary>
        private void ItemsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ItemInspectionDataModel item in e.NewItems)
                {
                    // Removing before adding leaves one subscription even when the same row
                    // arrives again, such as on a move.
                    item.OnFailSelected -= GridItem_OnFailSelected;
                    item.OnFailSelected += GridItem_OnFailSelected;
                }
            }
            if (e.OldItems != null)
            {
                foreach (ItemInspectionDataModel item in e.OldItems)
                {
                    item.OnFailSelected -= GridItem_OnFailSelected;
                }
            }
        }

        /// <summary>
        /// IsCorrectivePopupOpen stops a second corrective-action popup opening for a row that
        /// already has one.
        /// </summary>
        private void GridItem_OnFailSelected(object sender, EventArgs e)
        {
            if (!(sender is ItemInspectionDataModel item))
                return;
            if (item.IsCorrectivePopupOpen)
                return;

            item.IsCorrectivePopupOpen = true;

            DetailViewModel.OpenCorrectiveActionForItem(item);

            // These handlers are attached after OpenCorrectiveActionForItem returns, so they go on
            // whatever CAViewModel that call leaves in place. Either back or save clears the row's
            // flag.
            DetailViewModel.CAViewModel.OnBackPressed += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };

            DetailViewModel.CAViewModel.OnSaved += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };
        }
        /// <summary>
        /// Does the same as GridItem_OnFailSelected, but only when Condition is exactly "Fail"
        /// (case-sensitive), and it does not check whether the popup is already open.
        /// </summary>
        private void GetCorrectiveAction(object sender)
        {
            if (!(sender is ItemInspectionDataModel item))
                return;

            if (item.Condition != "Fail")
                return;
            item.IsCorrectivePopupOpen = true;

            DetailViewModel.OpenCorrectiveActionForItem(item);

            DetailViewModel.CAViewModel.OnBackPressed += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };

            DetailViewModel.CAViewModel.OnSaved += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };
        }

        /// <summary>
        /// Loads the latest stored corrective action for DetailViewModel.CurrentItem, or starts a
        /// new draft, then shows it in a modal popup. Any exception is caught and shown to the
        /// user.
        /// </summary>
        public void CurrentItem_OnFailSelected(object sender, EventArgs e)
        {
            try
            {
                CorrectiveActionsModel dbCorAction = null;
                // Example: ItemId 0 and Id 12 looks up by LocalItemId 12. ItemId 40 looks up by
                // ItemID 40. When both are 0, nothing is looked up and a draft is made.
                if (DetailViewModel.CurrentItem.ItemId == 0 && DetailViewModel.CurrentItem.Id > 0)
                {
                    // Takes the last of the records that Get returns for the local item id.
                    dbCorAction = new CorrectiveActions().Get(new CorrectiveActionsModel { LocalItemId = DetailViewModel.CurrentItem.Id }).LastOrDefault();
                }                
                else if (DetailViewModel.CurrentItem.ItemId > 0)
                {
                    dbCorAction = new CorrectiveActions().Get(new CorrectiveActionsModel { ItemID = DetailViewModel.CurrentItem.ItemId }).LastOrDefault();
                }
                if (dbCorAction != null)
                {
                    // The pictures are fetched by the stored record's Id through LocalCarId.
                    PendingCorrectiveAction = new CorrectiveActionDataModel
                    {
                        CorActionModel = CommonMethods.CopyTo<CorrectiveActionsModel>(dbCorAction),
                        CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel { LocalCarId = dbCorAction.Id })
                    };

                    // Clears the link to a prompt result, so this action is not tied to a specific
                    // inspection prompt.
                    PendingCorrectiveAction.CorActionModel.InspectionPromptResultId = null;
                   
                }
                else
                {
                    // The new draft starts with the current job number and the current time as
                    // ActiveSince.
                    PendingCorrectiveAction = new CorrectiveActionDataModel();
                    PendingCorrectiveAction.CorActionModel.JobNo = FetchDataParam.jobNo;
                    PendingCorrectiveAction.CorActionModel.ActiveSince = DateTime.Now;
                    PendingCorrectiveAction.CorActionModel.InspectionPromptResultId = null;

                }

                // A fresh view model each time. It is in draft mode only when no stored action was
                // found.
                DetailViewModel.CAViewModel = new CorrectiveActionsViewModel
                {
                    IsDraftMode = dbCorAction == null,
                    CurrentModel = PendingCorrectiveAction,
                    ShowItemSelection = false
                    
                };

                // Removing and then adding keeps each named handler attached exactly once.
                DetailViewModel.CAViewModel.OnSaved -= CAViewModel_OnSaved;
                DetailViewModel.CAViewModel.OnSynced -= CAViewModel_OnSynced;
                DetailViewModel.CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;

                DetailViewModel.CAViewModel.OnSaved += CAViewModel_OnSaved;
                DetailViewModel.CAViewModel.OnSynced += CAViewModel_OnSynced;
                DetailViewModel.CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;

                // corActionScreen is read when the event fires. It is assigned further down before
                // ShowDialog, so this closes the window opened by this call.
                DetailViewModel.CAViewModel.OnSaved += (_, __) =>
                {
                    corActionScreen.Close();
                };

                // Gives the corrective action a converted copy of the current item, built through
                // CommonMethods.CopyTo.
                DetailViewModel.CAViewModel.CurrentModel.Item = CommonMethods.CopyTo<InspectionItemModel>(DetailViewModel.CurrentItem);

                // A severity is preselected only when a positive CriticalityId matches an entry in
                // CriticalityList.
                if (DetailViewModel.CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                {
                    var critData = DetailViewModel.CAViewModel.CriticalityList
                        .FirstOrDefault(x => x.Severity.CriticalityId == DetailViewModel.CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                    if (critData != null)
                    {
                        DetailViewModel.CAViewModel.SelectSeverity(critData.Severity);
                    }
                }

                // All four picture slots are reset first, so a slot with no picture never keeps an
                // image from before.
                DetailViewModel.CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                DetailViewModel.CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                DetailViewModel.CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                DetailViewModel.CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");

                List<CorrectiveActionsPicturesModel> pics = DetailViewModel.CAViewModel.CurrentModel.CorActionPictures;
                // Fills the slots from the first four pictures in list order. Two pictures set
                // Pic1 and Pic2, and any beyond four are not shown.
                if (pics?.Count > 0) DetailViewModel.CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(pics[0].PicturePath);
                if (pics?.Count > 1) DetailViewModel.CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(pics[1].PicturePath);
                if (pics?.Count > 2) DetailViewModel.CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(pics[2].PicturePath);
                if (pics?.Count > 3) DetailViewModel.CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(pics[3].PicturePath);

                corActionScreen = new Views.Popups.frmAddEditCorrectiveAction
                {
                    DataContext = DetailViewModel.CAViewModel
                };

                // ShowDialog blocks until the popup closes through save, back, or the user.
                corActionScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                // Covers failures from the lookups, image loading, or the popup itself, and shows
                // the exception text.
                new frmMessageBox
                {
                    Message = $"An error occurred: {ex.Message}",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Passes the corrective-action sync on to this view model's OnItemSynced, with the same
        /// sender.
        /// </summary>
        private void CAViewModel_OnSynced(object sender, EventArgs e) => OnItemSynced?.Invoke(sender, e);
        /// <summary>
        /// Passes the corrective-action save on to OnItemSaved.
        /// </summary>
        private void CAViewModel_OnSaved(object sender, EventArgs e) => OnItemSaved?.Invoke(sender, e);
        /// <summary>
        /// Does nothing when no corrective-action window has been opened. Otherwise it detaches the
        /// fail handler from _currentItem and then closes the window.
        /// </summary>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e) 
        {
            if(corActionScreen!=null)
            {
                _currentItem.OnFailSelected -= GridItem_OnFailSelected;
                corActionScreen.Close();
            }         
        } 

        /// <summary>
        /// Draws the docket title right-aligned at the top margin and centres the logo beneath it.
        /// It then draws the body sections, each placed absolutely at its own fixed offset from the
        /// top.
        /// </summary>
        private void LogoHeader(PdfWriter writer, Document doc, float topMargin)
        {
            PdfPTable headerTable = new PdfPTable(1);
            // WriteSelectedRows needs TotalWidth, set here to the page width between the margins.
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            headerTable.DefaultCell.Border = Rectangle.NO_BORDER;

            // Create a cell for the title with no border
            PdfPCell titleCell = new PdfPCell(new Phrase("Docket Num:12547"));
            titleCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            titleCell.VerticalAlignment = Element.ALIGN_TOP;
            titleCell.Border = Rectangle.NO_BORDER;
            // The single-column table takes this one cell as its whole row.
            headerTable.AddCell(titleCell);

            // Write the table at the calculated positions
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - topMargin, writer.DirectContent);


            // Adding an image below the title
            Image logo = Image.GetInstance("Assets\\docketheader.png");
            float desiredLogoWidth = 50f;
            // Scales the logo by the percentage (image width / page width) × 50. A 300-wide logo
            // on a 600-wide page gives 25%, a scaled width of 75.
            float scaleFactor = (logo.Width / doc.PageSize.Width) * desiredLogoWidth;
            logo.ScalePercent(scaleFactor);
            logo.Alignment = Element.ALIGN_CENTER; // Center the image

            // Calculate the position to place the image below the title
            float logoX = doc.LeftMargin + (headerTable.TotalWidth - logo.ScaledWidth) / 2; // Center horizontally
            // SetAbsolutePosition places the lower-left corner. Subtracting the title height and
            // the scaled logo height makes the logo's top sit under the title.
            float logoY = doc.PageSize.Height - topMargin - titleCell.Height - logo.ScaledHeight; // Below the title
            logo.SetAbsolutePosition(logoX, logoY);

            // Because an absolute position is set, the logo goes to those coordinates and not into
            // the document's text flow.
            doc.Add(logo);

            // Add the body section below the header
            CreateBodySection(writer, doc);
            // Each section computes its own Y from the page top, so these calls can run in any
            // order with the same output.
            CreateBodySection3(writer, doc);
            CreateBodySection4(writer, doc);
            CreateBodySection5(writer, doc);
            CreateBodySection6(writer, doc);
            CreateBodySection7(writer, doc);
        }
        /// <summary>
        /// Draws one row of three Helvetica 8 cells, aligned left, centre and right. Each has only
        /// a bottom border, so the row reads as an underlined line.
        /// </summary>
        private void CreateBodySection(PdfWriter writer, Document doc)
        {
            PdfPTable bodyTable = new PdfPTable(3); // Creating a table with 3 columns

            // Set table width
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create font for the text
            Font columnFont = new Font(Font.HELVETICA, 8, Font.NORMAL);

            // Create cells for the first row
            PdfPCell cell1 = new PdfPCell(new Phrase("ORDER NO # :1012", columnFont));
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            cell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase("DATE:5/7/2024", columnFont));
            cell2.HorizontalAlignment = Element.ALIGN_CENTER;
            cell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase($"CLIENT: John Sample", columnFont));
            cell3.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell3.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell3);

            // Calculate the position for the first cell
            float bodyY = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight101() - 20; // Spacing from the header

            // Write the table at the calculated positions
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyY, writer.DirectContent);
        }
        /// <summary>
        /// A fixed offset from the top margin. Each section has its own, and together they set the
        /// page's vertical layout.
        /// </summary>
        private float CalculateHeaderHeight101()
        {
            return 65;
        }
        /// <summary>
        /// Draws the job-description line with an empty partner cell. Its offset of 85 + 20 puts it
        /// 20 points below the first row.
        /// </summary>
        private void CreateBodySection3(PdfWriter writer, Document doc)
        {
            PdfPTable bodyTable = new PdfPTable(2); // 2 columns

            // Set table border and width
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            bodyTable.DefaultCell.Border = Rectangle.NO_BORDER;

            // Create font for the text
            Font columnFont = new Font(Font.HELVETICA, 8, Font.NORMAL);

            PdfPCell cell1 = new PdfPCell(new Phrase("JOB DESCRIPTION: AABB", columnFont));
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            cell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell1); // Add the row to the table

            // iTextSharp writes only complete rows, so this empty cell is needed for the
            // two-column row to appear. It also extends the underline across.
            PdfPCell cell2 = new PdfPCell(new Phrase(""));
            cell2.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell2);


            // On an 842-point-high page with a 36-point top margin, this gives 842 − 36 − 105 =
            // 701.
            float bodyY = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight111() - 20;// Adjusting spacing from header
            // Write the table at the calculated positions
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyY, writer.DirectContent);
        }
        private float CalculateHeaderHeight111()
        {
            return 85;
        }
        /// <summary>
        /// Draws the location line in the same layout as section 3, at offset 105 + 20, another 20
        /// points lower.
        /// </summary>
        private void CreateBodySection7(PdfWriter writer, Document doc)
        {
            PdfPTable bodyTable = new PdfPTable(2); // 2 columns

            // Set table border and width
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            bodyTable.DefaultCell.Border = Rectangle.NO_BORDER;

            // Create font for the text
            Font columnFont = new Font(Font.HELVETICA, 8, Font.NORMAL);

            PdfPCell cell1 = new PdfPCell(new Phrase($"LOCATION: LAHORE", columnFont));
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            cell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell1); // Add the row to the table

            PdfPCell cell2 = new PdfPCell(new Phrase(""));
            cell2.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(cell2);


            float bodyY = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight119() - 20; // Adjusting spacing from header
            // Write the table at the calculated positions
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyY, writer.DirectContent);
        }
        private float CalculateHeaderHeight119()
        {
            return 105;
        }
        /// <summary>
        /// Draws an empty bordered box 30 points high near the bottom of the page. With an 842 page
        /// and a 36 margin, its top is at 842 − 36 − 665 = 141.
        /// </summary>
        private void CreateBodySection4(PdfWriter writer, Document doc)
        {
            float bodyY = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight112() - 20;// Adjusting spacing from header

            PdfPTable bodyTable = new PdfPTable(1);// 1 column
            // The width percentage has no effect on where the table is placed, because
            // WriteSelectedRows uses the TotalWidth set below.
            bodyTable.WidthPercentage = 100;

            PdfPCell cell1 = new PdfPCell();
            // A fixed height keeps the empty box 30 points tall instead of shrinking to fit its
            // blank content.
            cell1.FixedHeight = 30;
            cell1.AddElement(new Phrase(""));
            bodyTable.AddCell(cell1);

            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyY, writer.DirectContent);
        }
        private float CalculateHeaderHeight112()
        {
            return 645;
        }
        /// <summary>
        /// Draws a borderless "COMMENTS:" label in the default font. Its offset of 626 + 20 puts
        /// its top 19 points above the box from CreateBodySection4.
        /// </summary>
        private void CreateBodySection5(PdfWriter writer, Document doc)
        {

            PdfPTable bodyTable = new PdfPTable(2); // 2 columns

            // Set table border and width
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            bodyTable.DefaultCell.Border = Rectangle.NO_BORDER;

            PdfPCell cell1 = new PdfPCell(new Phrase("COMMENTS:"));
            cell1.Border = Rectangle.NO_BORDER;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            bodyTable.AddCell(cell1); // Add the row to the table

            // The empty second cell completes the two-column row so that the label row is written.
            PdfPCell cell = new PdfPCell(new Phrase(""));
            cell.Border = Rectangle.NO_BORDER;
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            bodyTable.AddCell(cell);

            // Calculate the position for the first cell
            float bodyY = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight113() - 20; // Adjusting spacing from header

            // Write the table at the calculated positions
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyY, writer.DirectContent);
        }
        /// <summary>
        /// 626 is 19 less than section 4's 645, which places the label just above that box.
        /// </summary>
        private float CalculateHeaderHeight113()
        {
            return 626;
        }
    }
}
