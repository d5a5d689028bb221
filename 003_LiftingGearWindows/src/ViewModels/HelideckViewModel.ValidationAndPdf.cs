/*
 * Formats the helideck list rows, validates the entry form and exports the list as a PDF register.
 * ApplyMobileListFields fills each row's display text from its master inspection item, the
 * item-type list and the location list, and FormatListDate turns its dates into dd-MM-yyyy.
 * ValidateForm runs its checks in a fixed order and stops at the first failure, showing one modal
 * message through ShowValidation; the duplicate-name check queries stored items. The PDF export
 * copies the current list into plain rows on the UI thread. It then builds a landscape A4 document
 * on a background task and passes progress and the result back through the dispatcher.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PdfWriter = iTextSharp.text.pdf.PdfWriter;


namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        /// <summary>
        /// Installation text accepted by ValidateForm. A non-blank value must equal one of these
        /// exactly (case-sensitive) after trimming; ApplyInstallationFlags switches on the same
        /// strings.
        /// </summary>
        private static readonly string[] AllowedInstallations =
        {
            "Fixed PAI", "Jack-Up Barge", "Jack-Up RIG", "Mobile Barge", "Fixed NPAI", "Vessel"
        };

        /// <summary>
        /// Class-of-use names accepted by ValidateForm, compared exactly after trimming; a blank
        /// class passes.
        /// </summary>
        private static readonly string[] AllowedClasses =
        {
            "Class F1", "Class F2", "Class F3", "Class F4", "Class M5", "Class M6"
        };

        private static void ApplyMobileListFields(HLLItemInspectionModel row, InspectionItemModel master, List<ItemTypeModel> itemTypes, List<LocationModel> locations)
        {
            if (row == null) return;

            // No master item: blank the labels that come from the master, fall back to the row's
            // own LastInspDate, and only reformat an inspection date the row already holds.
            if (master == null)
            {
                row.CertNoDisplay = "";
                row.HelideckTypeName = "";
                row.LocationName = "";
                row.LastInspectionDisplay = row.LastInspDate.HasValue ? row.LastInspDate.Value.ToString("dd-MM-yyyy") : "N/A";
                // The flag becomes true when LooksLikeHeliport reports a match and null (unknown)
                // otherwise, never false.
                row.ListIsHeliport = LooksLikeHeliport(row) ? (bool?)true : null;
                if (!string.IsNullOrWhiteSpace(row.InspectionDate))
                    row.InspectionDate = FormatListDate(row.InspectionDate);
                return;
            }

            // Non-positive certificate ids show as blank rather than 0.
            row.CertNoDisplay = master.CertId > 0 ? master.CertId.ToString() : "";
            row.InspectionDate = FormatListDate(master.InspectDate);
            row.LastInspectionDisplay = FormatListDate(master.DateLastThInspection, emptyAsNa: true);

            // The server ItemType is matched against either ItemTypeID or Id, and the local
            // LocalItemTypeId against Id. The first entry meeting either test wins, no match
            // leaves the name blank, and a null list counts as empty.
            var itemType = (itemTypes ?? new List<ItemTypeModel>()).FirstOrDefault(t => t != null && (
                (master.ItemType > 0 && (t.ItemTypeID == master.ItemType || t.Id == master.ItemType)) ||
                (master.LocalItemTypeId > 0 && t.Id == master.LocalItemTypeId)));
            row.HelideckTypeName = itemType?.Name ?? "";

            // Same two-way match for location: the server LocationId against LocationId or
            // InternalRigLocationId, the local id against Id or InternalRigLocationId.
            var location = (locations ?? new List<LocationModel>()).FirstOrDefault(l => l != null && (
                (master.LocationId > 0 && (l.LocationId == master.LocationId || l.InternalRigLocationId == master.LocationId)) ||
                (master.LocalLocationId > 0 && (l.Id == master.LocalLocationId || l.InternalRigLocationId == master.LocalLocationId))));
            row.LocationName = location?.LocationName ?? "";

            // Sub-category 44 sets the heliport flag and 35 clears it without a lookup;
            // FacilityNameAlreadyUsed falls back on the same pair.
            if (master.SubCategoryId == 44)
                row.ListIsHeliport = true;
            else if (master.SubCategoryId == 35)
                row.ListIsHeliport = false;
            else
            {
                try
                {
                    // Other ids are resolved by loading every sub-category for this row and
                    // testing the name. "Heliport" is tested first, so a name containing both
                    // words counts as a heliport.
                    var subCategories = new SubCategory().Get(null) ?? new List<SubCategoryModel>();
                    var sub = subCategories.FirstOrDefault(s => s != null && s.Id == master.SubCategoryId);
                    var subName = sub != null ? (sub.Name ?? "") : "";
                    if (subName.IndexOf("Heliport", StringComparison.OrdinalIgnoreCase) >= 0)
                        row.ListIsHeliport = true;
                    else if (subName.IndexOf("Helideck", StringComparison.OrdinalIgnoreCase) >= 0)
                        row.ListIsHeliport = false;
                    else
                        row.ListIsHeliport = null;
                }
                catch
                {
                    // A failed lookup leaves the type unknown and lets the list fill carry on.
                    row.ListIsHeliport = null;
                }
            }
        }

        /// <summary>
        /// Blank, "N/A" and "null" all count as empty. The list's own dd-MM-yyyy text is read as
        /// such; then invariant culture is tried, so a slash date is read month-first before the
        /// local culture gets a chance. Text that cannot be parsed comes back unchanged.
        /// </summary>
        private static string FormatListDate(string value, bool emptyAsNa = false)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Trim().Equals("N/A", System.StringComparison.OrdinalIgnoreCase) || value.Trim().Equals("null", System.StringComparison.OrdinalIgnoreCase))
                return emptyAsNa ? "N/A" : "";

            DateTime parsed;
            if (DateTime.TryParseExact(value, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                || DateTime.TryParse(value, out parsed))
                return parsed.ToString("dd-MM-yyyy");

            return value;
        }

        /// <summary>
        /// Tries invariant culture, then the current culture. Blank or unparseable text gives null
        /// rather than an exception.
        /// </summary>
        private static DateTime? ParseOptionalDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            DateTime parsed;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                return parsed;
            if (DateTime.TryParse(value, out parsed))
                return parsed;
            return null;
        }

        /// <summary>
        /// Key for a list row: the server id mHLLId when it is positive, otherwise the local id; a
        /// null row gives 0.
        /// </summary>
        private static int HllPk(HLLItemInspectionModel h)
        {
            if (h == null)
                return 0;
            return h.mHLLId > 0 ? h.mHLLId : h.LocalId;
        }

        /// <summary>
        /// All six flags are cleared before one is set, so changing the installation never leaves
        /// an earlier flag on.
        /// </summary>
        private void ApplyInstallationFlags(string installation)
        {
            CurrentModel.InstalLQ = false;
            CurrentModel.InstalBarge = false;
            CurrentModel.InstalRig = false;
            CurrentModel.InstalVessel = false;
            CurrentModel.InstalNPAI = false;
            CurrentModel.InstalDPV = false;

            if (string.IsNullOrWhiteSpace(installation)) return;

            // Blank text, or text outside these cases, leaves every flag false.
            switch (installation.Trim())
            {
                case "Fixed PAI":
                    CurrentModel.InstalLQ = true;
                    break;
                // Both barge types map to the same flag.
                case "Jack-Up Barge":
                case "Mobile Barge":
                    CurrentModel.InstalBarge = true;
                    break;
                case "Jack-Up RIG":
                    CurrentModel.InstalRig = true;
                    break;
                case "Fixed NPAI":
                    CurrentModel.InstalNPAI = true;
                    break;
                case "Vessel":
                    CurrentModel.InstalVessel = true;
                    break;
            }
        }

        #region Validations
        /// <summary>
        /// Returns true only when every check passes. The order matters: the name is trimmed and
        /// checked for duplicates before the item type, and the no-checklist confirmation comes
        /// before the location and inspector checks.
        /// </summary>
        private bool ValidateForm()
        {
            if (!IsHelideck && !IsHeliport)
            {
                ShowValidation("Please select Inspect Type (Helideck or Heliport).");
                return false;
            }

            // Trimming writes back to the item, so the duplicate check and the saved name both use
            // the trimmed value.
            if (CurrentItem != null && !string.IsNullOrWhiteSpace(CurrentItem.SerialNo))
                CurrentItem.SerialNo = CurrentItem.SerialNo.Trim();

            if (string.IsNullOrWhiteSpace(CurrentItem?.SerialNo))
            {
                ShowValidation(FacilityNameLabel + " is required. Select from the list or use + to add.");
                return false;
            }

            if (FacilityNameAlreadyUsed(CurrentItem.SerialNo))
            {
                ShowValidation("This " + FacilityNameLabel + " already exists.");
                return false;
            }

            // The selection must carry a positive id and also appear in ItemTypes, matched on Id
            // or ItemTypeID, so typed text that matches nothing fails.
            var itemTypeValid = SelectedItemType != null
                && (SelectedItemType.ItemTypeID > 0 || SelectedItemType.Id > 0)
                && ItemTypes != null
                && ItemTypes.Any(x => (SelectedItemType.Id > 0 && x.Id == SelectedItemType.Id)
                    || (SelectedItemType.ItemTypeID > 0 && x.ItemTypeID == SelectedItemType.ItemTypeID));
            if (!itemTypeValid)
            {
                ShowValidation("Please select a valid Item Type from the list (or use + to add).");
                return false;
            }

            // Prefers the server ItemTypeID and falls back to the local Id.
            var itemTypeId = SelectedItemType.ItemTypeID > 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id;
            if (itemTypeId > 0 && !HasChecklistPrompts(itemTypeId))
            {
                // An item type with no checklist prompts does not block the save if the user
                // confirms. Choosing the cancel button returns false with no further message.
                var popUp = new Views.frmMessageBox
                {
                    Message = "No inspection questions are available for this item type. Do you still want to save?",
                    BoxTitle = "Inspection Management System - CONFIRMATION",
                    SubmitText = "Yes, Continue",
                    CancelText = "No, Go Back"
                };
                popUp.ShowDialog();
                if (!popUp.OkClicked)
                    return false;
            }

            // A server LocationId may match either the rig id or the local internal id; a local id
            // matches only the local internal one.
            var locationValid = Locations != null && Locations.Any(x =>
                (CurrentItem.LocationId > 0 && (x.InternalRigLocationId == CurrentItem.LocationId || x.LocalInternalLocationId == CurrentItem.LocationId)) ||
                (CurrentItem.LocalLocationId > 0 && (x.LocalInternalLocationId == CurrentItem.LocalLocationId)));
            if (!locationValid)
            {
                ShowValidation("Please select a valid Location from the list (or use + to add).");
                return false;
            }

            // The inspector id must be positive and match either an InspectorId or a positive Id
            // in the list.
            var inspectorValid = CurrentModel.InspectorId > 0 && Inspectors != null && Inspectors.Any(x =>
                x.InspectorId == CurrentModel.InspectorId || (x.Id > 0 && x.Id == CurrentModel.InspectorId));
            if (!inspectorValid)
            {
                ShowValidation("Please select a valid Inspector from the list.");
                return false;
            }

            if (!InspDate.HasValue)
            {
                ShowValidation("Inspection Date is required.");
                return false;
            }

            // Installation and class are optional; only non-blank values are checked against the
            // fixed lists.
            if (!string.IsNullOrWhiteSpace(CurrentItem.Installation) && !AllowedInstallations.Contains(CurrentItem.Installation.Trim()))
            {
                ShowValidation("Please select Installation Type from the list.");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(CurrentModel.ClassofUseName) && !AllowedClasses.Contains(CurrentModel.ClassofUseName.Trim()))
            {
                ShowValidation("Please select Class from the list (Class F1–F4, Class M5–M6).");
                return false;
            }

            if (!IsValidPhoneOptional(CurrentModel.OIMTel))
            {
                ShowValidation("OIM Tel has invalid characters. Use digits and + - ( ) only.");
                return false;
            }

            if (!IsValidPhoneOptional(CurrentModel.SafteyTel))
            {
                ShowValidation("Safety Tel has invalid characters. Use digits and + - ( ) only.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank numbers pass. Otherwise the trimmed text may hold only digits, '+', '-',
        /// parentheses and spaces: "(01) 234-567" passes, "123 ext 4" fails.
        /// </summary>
        private static bool IsValidPhoneOptional(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return true;
            return Regex.IsMatch(value.Trim(), @"^[0-9+\-() ]+$");
        }

        /// <summary>
        /// Null or blank name, or no current item, gives false. Keeping an edited item's stored
        /// name also gives false without querying; otherwise SerialNoTaken decides.
        /// </summary>
        private bool FacilityNameAlreadyUsed(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || CurrentItem == null)
                return false;

            int subId = 0;
            // If resolving the sub-category throws, the id falls back to 44 for a heliport and 35
            // otherwise.
            try { subId = ResolveHelideckSubCategoryId(); }
            catch { subId = IsHeliport ? 44 : 35; }

            int editingId = 0;
            if (CurrentItem.Id > 0)
            {
                // For an existing item the stored record is reloaded; if its name equals the
                // entered one ignoring case and surrounding spaces, the check stops early.
                var existing = new InspectionItem().Get(new InspectionItemModel { Id = CurrentItem.Id })
                    .FirstOrDefault();
                if (existing != null &&
                    string.Equals((existing.SerialNo ?? "").Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return false;
                editingId = CurrentItem.Id;
            }

            // The item's own id (0 for a new item) is passed along with the name, the sub-category
            // and the job number.
            return new InspectionItem().SerialNoTaken(name, subId, FetchDataParam.jobNo, editingId);
        }

        /// <summary>
        /// Modal single-button message; the caller continues only after the user closes it.
        /// </summary>
        private void ShowValidation(string message)
        {
            var popUp = new Views.frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = ""
            };
            popUp.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread through the dispatcher, so a background save can call it. It
        /// closes the progress window if there is one, re-enables saving and shows the message;
        /// Invoke blocks the caller until the dialog is dismissed.
        /// </summary>
        private void ShowSaveFailed(Views.frmProgressBar progress, string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                progress?.Close();
                CanSave = true;
                var popUp = new Views.frmMessageBox()
                {
                    Message = message,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                };
                popUp.ShowDialog();
            });
        }

        #region Commands
        /// <summary>
        /// Raises OnBackPressed with no sender or arguments, then reloads the list with an empty
        /// argument.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
            await LoadData("");
        }

        #endregion

        #region Export / PDF
        /// <summary>
        /// Plain copy of a list row holding only strings and photo bytes, so the background PDF
        /// task never reads objects bound to the UI.
        /// </summary>
        private class HelideckPdfRow
        {
            public byte[] PhotoBytes { get; set; }
            public string Name { get; set; }
            public string TypeName { get; set; }
            public string Location { get; set; }
            public string InspectionDate { get; set; }
            public string LastInspection { get; set; }
        }

        /// <summary>
        /// Exports the current list as a PDF register. Rows are copied and photos encoded on the UI
        /// thread. The document is then written on a background task, which sends progress and the
        /// final message back through the dispatcher.
        /// </summary>
        private void ExecuteAddHelideckRegister(object obj)
        {
            var rows = ItemsCollection?.Where(x => x != null).ToList() ?? new List<HLLItemInspectionModel>();
            // An empty list shows a message and stops before the save dialog opens.
            if (rows.Count == 0)
            {
                new Views.frmMessageBox()
                {
                    Message = "No records to export.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            // The active filter names the suggested file, and the timestamp keeps repeated exports
            // from proposing the same name.
            var filterName = _listFilter == HelideckListFilter.Heliport ? "Heliport"
                : _listFilter == HelideckListFilter.Helideck ? "Helideck" : "All";
            var dialog = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Helideck_Heliport_" + filterName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".pdf"
            };
            // Cancelling the dialog ends the export with nothing written.
            if (!dialog.ShowDialog().GetValueOrDefault()) return;

            // Photos are encoded here, before the task starts, because BitmapImage objects belong
            // to the UI thread.
            var exportRows = rows.Select(row => new HelideckPdfRow
            {
                PhotoBytes = TryPhotoBytes(row.ThumbnailPicture),
                Name = row.HelideckName ?? "",
                TypeName = row.HelideckTypeName ?? "",
                Location = row.LocationName ?? "",
                InspectionDate = row.InspectionDate ?? "",
                LastInspection = row.LastInspectionDisplay ?? ""
            }).ToList();

            var progressBar = new Views.frmProgressBar { Progress = 0 };
            progressBar.Show();
            progressBar.Start();
            // The chosen path is read once here so the task never touches the dialog.
            var fileName = dialog.FileName;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Landscape A4 with 24-point margins on each side.
                var doc = new Document(PageSize.A4.Rotate(), 24, 24, 24, 24);
                bool failed = false;
                try
                {
                    PdfWriter.GetInstance(doc, new FileStream(fileName, FileMode.Create));
                    doc.Open();

                    var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
                    var subFont = FontFactory.GetFont("Helvetica", 9);
                    var headerFont = FontFactory.GetFont("Helvetica-Bold", 8, BaseColor.White);
                    var cellFont = FontFactory.GetFont("Helvetica", 8);

                    // Three-column header: logo, centred title, and an empty right cell. The right
                    // cell's 20% width matches the logo cell, which keeps the title in the middle
                    // of the page.
                    var headerTable = new PdfPTable(3) { WidthPercentage = 100 };
                    headerTable.SetWidths(new float[] { 20, 60, 20 });
                    var logoCell = new PdfPCell
                    {
                        Border = Rectangle.NO_BORDER,
                        HorizontalAlignment = Element.ALIGN_LEFT,
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        PaddingBottom = 6
                    };
                    // A missing or unreadable logo is logged and leaves the logo cell empty; the
                    // export carries on.
                    try
                    {
                        var logoBytes = Classes.OrganizationHelper.GetOrganizationLogoBytes();
                        if (logoBytes != null && logoBytes.Length > 0)
                        {
                            var logo = iTextSharp.text.Image.GetInstance(logoBytes);
                            // Scaled to fit within 90 by 36 points, keeping its proportions.
                            logo.ScaleToFit(90, 36);
                            logo.Alignment = Element.ALIGN_LEFT;
                            logoCell.AddElement(logo);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "HelideckViewModel.PdfLogo");
                    }
                    headerTable.AddCell(logoCell);
                    headerTable.AddCell(new PdfPCell(new Phrase("Helideck/Heliport", titleFont))
                    {
                        Border = Rectangle.NO_BORDER,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_MIDDLE
                    });
                    headerTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER });
                    doc.Add(headerTable);

                    var subText = new Paragraph("Records: " + exportRows.Count, subFont)
                    {
                        SpacingBefore = 4,
                        SpacingAfter = 8
                    };
                    doc.Add(subText);

                    var table = new PdfPTable(6) { WidthPercentage = 100 };
                    // Widths are relative and sum to 104, so the Type/Checklist column gets 28/104
                    // of the width, about 27%.
                    table.SetWidths(new float[] { 12, 18, 28, 18, 12, 16 });
                    // The first row is the header and is repeated at the top of each page the
                    // table spans.
                    table.HeaderRows = 1;
                    AddPdfHeader(table, headerFont, "Photo");
                    AddPdfHeader(table, headerFont, "Helideck Name");
                    AddPdfHeader(table, headerFont, "Helideck Type/Checklist");
                    AddPdfHeader(table, headerFont, "Location");
                    AddPdfHeader(table, headerFont, "Inspection Date");
                    AddPdfHeader(table, headerFont, "Date of Last Inspection");

                    for (int i = 0; i < exportRows.Count; i++)
                    {
                        var row = exportRows[i];
                        table.AddCell(CreatePhotoCell(row.PhotoBytes));
                        table.AddCell(new Phrase(row.Name, cellFont));
                        table.AddCell(new Phrase(row.TypeName, cellFont));
                        table.AddCell(new Phrase(row.Location, cellFont));
                        table.AddCell(new Phrase(row.InspectionDate, cellFont));
                        table.AddCell(new Phrase(row.LastInspection, cellFont));

                        // Integer percentage of rows done: with 3 rows it reports 33, 66, then
                        // 100. The list is known to be non-empty, so the division is safe.
                        int pct = ((i + 1) * 100) / exportRows.Count;
                        // pct is a fresh local on each pass, so each callback sends its own value;
                        // each update waits for the UI thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => progressBar.Progress = pct);
                    }

                    doc.Add(table);
                }
                catch (Exception ex)
                {
                    // Any failure is logged with the full exception text and marks the export as
                    // failed.
                    CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ExecuteAddHelideckRegister");
                    failed = true;
                }
                finally
                {
                    // Only an opened document is closed. On failure the partly written file is
                    // then deleted, and errors from the delete are ignored.
                    if (doc.IsOpen()) doc.Close();
                    if (failed)
                    {
                        try { if (File.Exists(fileName)) File.Delete(fileName); } catch { }
                    }
                }

                var showError = failed;
                // Back on the UI thread: close the progress window and report the result. On
                // success the file is opened with its default application, and a failure to open
                // it is ignored.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();
                    new Views.frmMessageBox()
                    {
                        Message = showError ? "PDF could not be created. Please try again." : "PDF created successfully.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    }.ShowDialog();
                    if (showError) return;
                    try { System.Diagnostics.Process.Start(fileName); } catch { }
                });
            });
        }

        /// <summary>
        /// Header cell with the caller's font on an orange background with 5-point padding.
        /// </summary>
        private static void AddPdfHeader(PdfPTable table, iTextSharp.text.Font font, string text)
        {
            var cell = new PdfPCell(new Phrase(text, font))
            {
                BackgroundColor = new BaseColor(230, 126, 34),
                HorizontalAlignment = Element.ALIGN_LEFT,
                Padding = 5
            };
            table.AddCell(cell);
        }

        /// <summary>
        /// Returns JPEG bytes for a usable thumbnail, or null so the PDF shows an empty photo cell.
        /// Values that are not a BitmapImage are skipped. So are images 1 pixel or less on either
        /// side and images whose source URI contains "notfound" or "photoadd".
        /// </summary>
        private static byte[] TryPhotoBytes(object thumbnail)
        {
            try
            {
                var image = thumbnail as BitmapImage;
                if (image == null || image.PixelWidth <= 1 || image.PixelHeight <= 1)
                    return null;
                var source = image.UriSource == null ? "" : image.UriSource.ToString();
                if (source.IndexOf("notfound", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    source.IndexOf("photoadd", StringComparison.OrdinalIgnoreCase) >= 0)
                    return null;
                // Converting to 24-bit BGR drops any alpha channel before JPEG encoding at quality
                // 75.
                var converted = new FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Bgr24, null, 0);
                var encoder = new JpegBitmapEncoder { QualityLevel = 75 };
                encoder.Frames.Add(BitmapFrame.Create(converted));
                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    return ms.Length > 0 ? ms.ToArray() : null;
                }
            }
            catch
            {
                // Any failure reading or encoding the image yields null, so the export goes on.
                return null;
            }
        }

        /// <summary>
        /// Builds the photo-column cell at a fixed 58-point height, so photo and no-photo rows are
        /// the same size.
        /// </summary>
        private static iTextSharp.text.pdf.PdfPCell CreatePhotoCell(byte[] photo)
        {
            if (photo != null && photo.Length > 0)
            {
                try
                {
                    var image = iTextSharp.text.Image.GetInstance(photo);
                    // Fits within 70 by 52 points; 52 plus 3 points of padding above and below
                    // gives the 58-point cell height.
                    image.ScaleToFit(70, 52);
                    return new iTextSharp.text.pdf.PdfPCell(image, true)
                    {
                        Padding = 3,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        FixedHeight = 58
                    };
                }
                catch { }
            }
            // No photo, or bytes the PDF library cannot read, give an empty cell of the same
            // height.
            return new iTextSharp.text.pdf.PdfPCell(new Phrase(""))
            {
                FixedHeight = 58,
                Padding = 3
            };
        }
        #endregion

    }
}
