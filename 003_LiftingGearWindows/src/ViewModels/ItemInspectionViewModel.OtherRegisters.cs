/*
 * Builds printable PDF registers (not-found items, load-test items and rope access) from the
 * inspection grid data, plus the shared cell helpers those layouts use. Each export asks for a
 * target file, opens an iTextSharp document with a watermark page event, then lays out the body on
 * a background task. That task reads the date-filtered OriginalList and reports progress to a
 * progress window through its Dispatcher. Once the task finishes, the document is closed back on
 * the calling thread and the file is opened. The inspector shown in headers is always taken from
 * the first row of ItemsCollection, not from the filtered list.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Exports the not-found register: a three-column header (job details, logo and title, date
        /// and colour code) followed by one nine-column table of every date-filtered item, and then
        /// the report footer.
        /// </summary>
        private async void ExecuteAddNotFoundRegister(object obj)
        {
            // The default file name is the fixed prefix followed directly by a
            // year-month-day_hourminutesecondmillisecond stamp, so repeated exports do not
            // overwrite each other; cancelling the dialog ends the export before any file is
            // created.
            var dlg = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", FileName = "Not_Found_Inspection_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf" };
            if (dlg.ShowDialog() != true) return;

            // Landscape A4 with margins of 36 points left and right, 50 at the top and 36 at the
            // bottom.
            Document doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName,FileMode.Create));

            // The watermark handler is attached before Open, so it is already in place when the
            // first page starts.
            writer.PageEvent = new CustomWatermarkEventHandler();

            doc.Open();

            iTextSharp.text.Font titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            iTextSharp.text.Font bold = FontFactory.GetFont("Helvetica-Bold", 9);
            iTextSharp.text.Font normal = FontFactory.GetFont("Helvetica", 9);
            iTextSharp.text.Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            iTextSharp.text.Font smallNormal = FontFactory.GetFont("Helvetica", 8);

            var info = GetJobContextInfo();

            // The inspector is taken from the first grid row; an empty collection yields 0, which
            // is then passed to the lookup.
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            // The progress window is created and shown on the UI thread before the layout work
            // moves to the background.
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            // Layout runs off the UI thread; the document is only closed after this await returns,
            // so no page content is written after Close.
            await Task.Run(async () =>
            {

                // Widths are relative: the usable landscape width is 842 - 72 = 770 points, so
                // 22/58/20 gives roughly 169, 447 and 154 points.
                PdfPTable headerTable = new PdfPTable(3) { WidthPercentage = 100 };
                headerTable.SetWidths(new float[] { 22f, 58f, 20f });

                var labelFont = FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.BOLD);
                var valueFont = FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.NORMAL);

                // Each header column is a borderless cell that holds its own nested table, which
                // keeps the label/value pairs aligned inside that column.
                PdfPCell col1Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = 0, VerticalAlignment = 4 };
                PdfPTable col1Table = new PdfPTable(2);
                col1Table.WidthPercentage = 100;
                col1Table.SetWidths(new float[] { 30, 70 });

                // CreateCell turns a blank value into "N/A", so missing job details still print a
                // placeholder.
                col1Table.AddCell(CreateCell("Rig:", labelFont, 0));
                col1Table.AddCell(CreateCell(info.RigName, valueFont, 0));

                col1Table.AddCell(CreateCell("Inspector:", labelFont, 0));
                col1Table.AddCell(CreateCell(insInfo.InspectorName, valueFont, 0));

                col1Table.AddCell(CreateCell("JobNo:", labelFont, 0));
                col1Table.AddCell(CreateCell(info.JobNumber, valueFont, 0));

                col1Cell.AddElement(col1Table);
                headerTable.AddCell(col1Cell);

                PdfPCell col2Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE };
                PdfPTable col2Table = new PdfPTable(1);
                col2Table.WidthPercentage = 100;
                col2Table.HorizontalAlignment = Element.ALIGN_CENTER;

                PdfPCell logoCell = new PdfPCell();
                logoCell.Border = PdfPCell.NO_BORDER;
                logoCell.HorizontalAlignment = Element.ALIGN_CENTER;
                logoCell.VerticalAlignment = Element.ALIGN_BOTTOM;
                logoCell.PaddingBottom = 5f;

                // A logo that fails to load must not abort the report; the exception is logged and
                // the cell is added without an image.
                try
                {
                    iTextSharp.text.Image logo = null;
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();

                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logo = iTextSharp.text.Image.GetInstance(logoBytes);
                        // ScaleToFit keeps the aspect ratio while fitting the logo into a 100 by
                        // 40 point box.
                        logo.ScaleToFit(100f, 40f);
                        logo.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                        logoCell.AddElement(logo);
                    }
                    else
                    {
                        // An empty phrase keeps the cell present even when no logo bytes exist.
                        logoCell.AddElement(new iTextSharp.text.Phrase(""));
                    }

                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "PDF Logo Load");
                }

                // The logo cell is added whether or not the load succeeded, so the title always
                // sits in the second row.
                col2Table.AddCell(logoCell);

                PdfPCell headerCell = new PdfPCell(new Phrase("NOT FOUND ITEMS REGISTER", titleFont)) { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_BOTTOM, PaddingTop = 0f };
                col2Table.AddCell(headerCell);

                col2Cell.AddElement(col2Table);

                headerTable.AddCell(col2Cell);

                PdfPCell col3Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE };

                PdfPTable col3Table = new PdfPTable(2);
                col3Table.WidthPercentage = 100;
                col3Table.SetWidths(new float[] { 40f, 60f });
                col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

                col3Table.AddCell(CreateCell("Date:", labelFont, 2));
                // Prints the export day, not any inspection date; the month abbreviation follows
                // the current culture.
                col3Table.AddCell(CreateCell(string.Format("{0:dd-MMM-yyyy}", DateTime.Now), valueFont, 0));

                col3Table.AddCell(CreateCell("Color Code:", labelFont, 2));
                // A null colour prints "NA", while an empty string reaches CreateCell and prints
                // "N/A".
                col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor ?? "NA", valueFont, 0));

                col3Cell.AddElement(col3Table);
                headerTable.AddCell(col3Cell);

                doc.Add(headerTable);

                // The newline paragraph leaves a blank line between the header and the item table.
                doc.Add(new Paragraph("\n"));

                int columnCount = 9;

                // There are nine relative widths, one per column, summing to 100; SetWidths needs
                // exactly one entry for each of columnCount's columns.
                float[] columnWidths = new float[] { 10, 13, 14, 13,14, 7, 8, 11, 10 };

                // The job number from the session detail prefixes every certificate number below.
                var JobInfo = new FetchDataDetailsSession().GetDetail();
                int subCategoryId = 19; //Not Found Items 

                // Get all data with date filtering applied
                var allItems = ApplyDateFilterToList(OriginalList);
                // The rows come from the date-filtered OriginalList, so unsaved edits that exist
                // only in the grid collection are not what gets printed.
                int total = allItems.Count;
                int itemsProcessed = 0;

                // Create single table with headers at top
                PdfPTable mainTable = new PdfPTable(columnCount)
                {
                    WidthPercentage = 100,
                    HeaderRows = 1,  // Only first row (headers) repeat on each page
                    SplitLate = false,  // Allow rows to split across pages
                    SplitRows = true    // Enable row splitting
                };
                mainTable.SetWidths(columnWidths);

                // Add headers row (will repeat on each page)
                string[] headers = { "Cert Id", "Serial Number", "Item Type", "Description", "Location", "PL", "SWL", "Inspection Date", "DPIS" };
                // The header cells are added first, so they form the single row that HeaderRows
                // marks as repeating.
                foreach (var h in headers)
                {
                    var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                    hc.BackgroundColor = BaseColor.LightGray;
                    // Boxed on all four sides to match the boxed data cells from
                    // CreateCellForRegister.
                    hc.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    mainTable.AddCell(hc);
                }

                // Add all data rows to the single table
                for (int i = 0; i < total; i++)
                {
                    var item = allItems[i];
                    // Example: SafeLoad "5" with unit "t" prints "5 t"; with no unit it prints "5"
                    // alone.
                    string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : $"{item.SafeLoad} {item.SWLUnit}";

                    // Only sub-category 19 rows get a composed number, e.g. job "J1" and cert 5
                    // give "J1/NFR/5"; any other row prints "0", which is not blank and so is not
                    // replaced by "N/A".
                    string certNo = item.SubCategoryId == 19 ? JobInfo.JobNo + "/NFR/" + item.CertId : "0";

                    // The table fills left to right and starts a new row every nine cells, so
                    // these calls must stay in the same order as the headers array.
                    mainTable.AddCell(CreateCellForRegister(certNo, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.ItemTypeName, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.Description, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                    // A null DPIS prints "UNKNOWN", while an empty or whitespace value becomes
                    // "N/A" inside CreateCellForRegister.
                    mainTable.AddCell(CreateCellForRegister(item.DPIS ?? "UNKNOWN", smallNormal));

                    itemsProcessed++;

                    // ******* Update progress bar in UI thread *******
                    progressBar.Dispatcher.Invoke(() =>
                    {
                        // Integer percentage: with 7 items, after the 3rd row this is 300 / 7 =
                        // 42. Invoke is synchronous, so the captured counter is read before the
                        // loop advances; with zero items the loop never runs and no division
                        // happens.
                        progressBar.Progress = itemsProcessed * 100 / total;
                    });


                }

                // Add the table to document - iTextSharp will handle page breaks
                doc.Add(mainTable);

                // The footer is added after the table, so it follows the last row rather than
                // sitting at a fixed page position.
                var footerTable = new PdfPTable(1) { WidthPercentage = 100, HorizontalAlignment = Element.ALIGN_CENTER };
                PdfPCell footerCell = new PdfPCell(new Phrase(reportFooter, valueFont))
                {
                    Border = PdfPCell.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_BOTTOM,
                    PaddingTop = 20f
                };
                footerTable.AddCell(footerCell);
                doc.Add(footerTable);


            });
            // Close finalizes the PDF; it runs only after the background layout has finished.
            doc.Close();

            // Progress is forced to 100 because integer division can leave the last reported value
            // below it.
            progressBar.Progress = 100;
            progressBar.Close();

            // The file is opened only after Close, when its content is complete.
            Process.Start(dlg.FileName);
        }

        /// <summary>
        /// Exports the load-test register. The layout is the same as the not-found export, but the
        /// header carries client, vessel and inspector, and the rows are written in 50-row tables,
        /// each starting on a new page.
        /// </summary>
        private async void ExecuteAddLoadTestRegister(object obj)
        {
            var dlg = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", FileName = "Load_Test_Items_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf" };
            if (dlg.ShowDialog() != true) return;

            Document doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));

            writer.PageEvent = new CustomWatermarkEventHandler();

            doc.Open();

            iTextSharp.text.Font titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            iTextSharp.text.Font bold = FontFactory.GetFont("Helvetica-Bold", 9);
            iTextSharp.text.Font normal = FontFactory.GetFont("Helvetica", 9);
            iTextSharp.text.Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            iTextSharp.text.Font smallNormal = FontFactory.GetFont("Helvetica", 8);

            var info = GetJobContextInfo();

            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            await Task.Run(async () =>
            {

                PdfPTable headerTable = new PdfPTable(3) { WidthPercentage = 100 };
                headerTable.SetWidths(new float[] { 22f, 58f, 20f });

                var labelFont = FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.BOLD);
                var valueFont = FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.NORMAL);

                PdfPCell col1Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = 0, VerticalAlignment = 4 };
                PdfPTable col1Table = new PdfPTable(2);
                col1Table.WidthPercentage = 100;
                col1Table.SetWidths(new float[] { 30, 70 });

                // Unlike the not-found header, the left column shows client and vessel, and the
                // inspector moves to the right column in place of the colour code.
                col1Table.AddCell(CreateCell("Client:", labelFont, 0));
                col1Table.AddCell(CreateCell(info.ClientName, valueFont, 0));

                col1Table.AddCell(CreateCell("Vessel / Item:", labelFont, 0));
                col1Table.AddCell(CreateCell(info.RigName, valueFont, 0));

                col1Table.AddCell(CreateCell("JobNo:", labelFont, 0));
                col1Table.AddCell(CreateCell(info.JobNumber, valueFont, 0));

                col1Cell.AddElement(col1Table);
                headerTable.AddCell(col1Cell);

                PdfPCell col2Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE };
                PdfPTable col2Table = new PdfPTable(1);
                col2Table.WidthPercentage = 100;
                col2Table.HorizontalAlignment = Element.ALIGN_CENTER;

                PdfPCell logoCell = new PdfPCell();
                logoCell.Border = PdfPCell.NO_BORDER;
                logoCell.HorizontalAlignment = Element.ALIGN_CENTER;
                logoCell.VerticalAlignment = Element.ALIGN_BOTTOM;
                logoCell.PaddingBottom = 5f;
                try
                {
                    iTextSharp.text.Image logo = null;
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();

                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logo = iTextSharp.text.Image.GetInstance(logoBytes);
                        logo.ScaleToFit(100f, 40f);
                        logo.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                        logoCell.AddElement(logo);
                    }
                    else
                    {
                        logoCell.AddElement(new iTextSharp.text.Phrase(""));
                    }

                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "PDF Logo Load");
                }

                col2Table.AddCell(logoCell);

                PdfPCell headerCell = new PdfPCell(new Phrase("LOAD TEST ITEMS REGISTER", titleFont)) { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_BOTTOM, PaddingTop = 0f };
                col2Table.AddCell(headerCell);

                col2Cell.AddElement(col2Table);

                headerTable.AddCell(col2Cell);

                PdfPCell col3Cell = new PdfPCell { Border = PdfPCell.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE };

                PdfPTable col3Table = new PdfPTable(2);
                col3Table.WidthPercentage = 100;
                col3Table.SetWidths(new float[] { 40f, 60f });
                col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

                col3Table.AddCell(CreateCell("Date:", labelFont, 2));
                col3Table.AddCell(CreateCell(string.Format("{0:dd-MMM-yyyy}", DateTime.Now), valueFont, 0));

                col3Table.AddCell(CreateCell("Inspector:", labelFont, 2));
                col3Table.AddCell(CreateCell(insInfo.InspectorName, valueFont, 0));

                col3Cell.AddElement(col3Table);
                headerTable.AddCell(col3Cell);

                doc.Add(headerTable);

                doc.Add(new Paragraph("\n"));

                int columnCount = 13;

                // There are thirteen relative widths summing to 100, matching columnCount; adding
                // or removing a header needs a matching change here.
                float[] columnWidths = new float[] { 6, 10, 12, 7, 7, 7, 7,7, 7,7, 8,7,8 };

                var JobInfo = new FetchDataDetailsSession().GetDetail();
                int subCategoryId = 39; //LTR || Load Test Register

                // Get all data with date filtering applied
                var allItems = ApplyDateFilterToList(OriginalList);
                int total = allItems.Count;
                int itemsProcessed = 0;
                // Each batch becomes its own table on its own page, so a page holds at most 50
                // data rows plus its header row.
                int batchSize = 50; // 50 rows per page

                // Example: 120 items gives Ceiling(2.4) = 3 batches covering rows 0–49, 50–99 and
                // 100–119. With 0 items there are no batches and no table, only the header and
                // footer.
                for (int batchCount = (int)Math.Ceiling(total / (double)batchSize), batch = 0; batch < batchCount; batch++)
                {
                    if (batch > 0)
                    {
                        // The first batch continues below the header block; every later batch
                        // forces a page break first.
                        doc.NewPage();
                    }

                    // A fresh table per batch repeats the column headers at the top of each
                    // batch's page.
                    PdfPTable table = new PdfPTable(columnCount) { WidthPercentage = 100, HeaderRows = 1 };
                    table.SetWidths(columnWidths);

                    string[] headers = { "Report No.", "Inspected On", "Location", "SWL", "% Above SWL", "Equipment ID", 
                                         "Load Cell / Pressure Gauge", "Reference Procedure", "Measurement Reading", "Drawing Reference",
                                         "Description of Items Inspected", "Proof Load Applied", "Result"};
                    foreach (var h in headers)
                    {
                        var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                        hc.BackgroundColor = BaseColor.LightGray;
                        hc.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                        table.AddCell(hc);
                    }

                    int startIndex = batch * batchSize;
                    // Min clamps the final batch, e.g. start 100 with total 120 stops at 120
                    // instead of 150.
                    int endIndex = Math.Min(startIndex + batchSize, total);

                    for (int i = startIndex; i < endIndex; i++)
                    {
                        var item = allItems[i];

                        string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : $"{item.SafeLoad} {item.SWLUnit}";
                       
                        //Visible Only for LTR || 39 Type (Load Test Register)
                        string certNo = item.SubCategoryId == 39 ? JobInfo.JobNo + "/LTR/" + item.CertId : "";

                        // For rows outside sub-category 39 the cert number is empty, so this cell
                        // prints "N/A"; otherwise it is job number, "/LTR/" and the cert id.
                        table.AddCell(CreateCellForRegister(certNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                        table.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                        table.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                        // The cells map to the headers by position: PctSafeLoad fills "% Above
                        // SWL", SerialNo fills "Equipment ID" and StandardName fills "Reference
                        // Procedure".
                        table.AddCell(CreateCellForRegister(item.PctSafeLoad, smallNormal));
                        table.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.LoadCell, smallNormal));
                        table.AddCell(CreateCellForRegister(item.StandardName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.MeasurementReading, smallNormal));
                        table.AddCell(CreateCellForRegister(item.DrawingRefNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Description, smallNormal));
                        table.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Result, smallNormal));


                        itemsProcessed++;  //  update progress 

                        // The counter runs across all batches, so the percentage climbs steadily
                        // over the whole export rather than restarting at each batch.
                        progressBar.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = itemsProcessed * 100 / total;
                        });                       
                    }

                    // Each batch's table is added once its rows are complete, before the next
                    // batch's page break.
                    doc.Add(table);
                }
                //Footer

                var footerTable = new PdfPTable(1) { WidthPercentage = 100, HorizontalAlignment = Element.ALIGN_CENTER };
                // The footer follows the last batch table and uses the same value font as the
                // header.
                PdfPCell footerCell = new PdfPCell(new Phrase(reportFooter, valueFont))
                {
                    Border = PdfPCell.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_BOTTOM,
                    PaddingTop = 20f
                };
                footerTable.AddCell(footerCell);
                doc.Add(footerTable);
            });

                // The document is finalized after the background task completes, mirroring the
                // not-found export.
                doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();

            Process.Start(dlg.FileName);
        }

        /// <summary>
        /// Builds a fixed-height signature cell for the inspector of the first grid row; the
        /// inspector is looked up again on every call.
        /// </summary>
        private PdfPCell CreateSignatureCell()
        {
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            PdfPCell cell = new PdfPCell
            {
                FixedHeight = 60f,
                Padding = 4f,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };

            // The null-conditional covers both a missing inspector record and a missing signature
            // image.
            if (insInfo?.SingImageBinary != null && insInfo.SingImageBinary.Length > 0)
            {
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(insInfo.SingImageBinary);
                // 90 by 40 points fits inside the 60-point cell after its 4-point padding on each
                // side, leaving 52 points of height.
                img.ScaleToFit(90f, 40f);
                img.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                cell.AddElement(img);
            }
            else
            {
                // A single space keeps the cell from collapsing when there is no signature;
                // FixedHeight holds it at 60 points either way.
                cell.AddElement(new Phrase(" ", FontFactory.GetFont("Arial", 8f)));
            }

            return cell;
        }

        /// <summary>
        /// Same layout as CreateSignatureCell, but the image bytes come from the caller instead of
        /// an inspector lookup.
        /// </summary>
        private PdfPCell CreateSignatureManagerCell(byte[] singImageManagerBinary)
        {
            PdfPCell cell = new PdfPCell
            {
                FixedHeight = 60f,
                Padding = 4f,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };

            if (singImageManagerBinary != null && singImageManagerBinary.Length > 0)
            {
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(singImageManagerBinary);
                img.ScaleToFit(90f, 40f);
                img.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                cell.AddElement(img);
            }
            else
            {
                cell.AddElement(new Phrase(" ", FontFactory.GetFont("Arial", 8f)));
            }

            return cell;
        }


        /// <summary>
        /// Exports the rope access register after making sure the grid holds saved, complete rows.
        /// The body is written by InsertRopeAccessDataAsync on a background task, which reports
        /// progress through a callback.
        /// </summary>
        private async void ExecuteAddRopeAccessRegister(object obj)
        {
            // An empty source list ends the export before any dialog or file is created.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Rope Access Data Found.");
                return;
            }            

            //-1. -Check for Invalid Data (Empty Required Fields)
            var invalidItem = ItemsCollection
                .FirstOrDefault(x =>
                    string.IsNullOrWhiteSpace(x.SerialNo) ||
                    x.ItemType <= 0 ||
                    x.ManufacturerId <= 0 ||
                    x.LocationId <= 0 ||
                    x.InspectorId <= 0);

            // Rows missing a serial number or having a non-positive item type, manufacturer,
            // location or inspector id block the export with a prompt to save first.
            if (invalidItem != null)
            {
                var message = new frmMessageBox()
                {
                    Message = "There is unsaved data in the grid. Please click the Save button to store the data.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                };
                message.ShowDialog();
                return;
            }

            //-2-Check for Modified or New Rows Not Yet Saved
            var UnsavedItems = ItemsCollection.FirstOrDefault(x => x.IsModified || x.Id == 0);

            // Rows flagged as modified, or with Id 0, block the export with the same prompt, so
            // the PDF reflects saved data only.
            if (UnsavedItems != null)
            {
                var message = new frmMessageBox()
                {
                    Message = "There is unsaved data in the grid. Please click the Save button to store the data.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                };
                message.ShowDialog();
                return;
            }

            // 2. ***** File Save Dialog *****
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff"); //For exact time when we exported
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = $"Rope_Access_Inspection_Register{timestamp}.pdf"
            };
            if (dlg.ShowDialog() != true) return;

            // At 72 points per inch this page is 10.5 by 14.5 inches, portrait, rather than the
            // rotated A4 used by the other registers.
            float width = 756f;
            float height = 1044f;
            // Margins are 20 points left and right and 10 at the top and bottom.
            Document doc = new Document(new iTextSharp.text.Rectangle(width, height), 20, 20, 10, 10);
            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // ***** Font and cursor setup *****
            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var bold = FontFactory.GetFont("Helvetica-Bold", 10);
            var normal = FontFactory.GetFont("Helvetica", 10);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 9);
            var smallNormal = FontFactory.GetFont("Helvetica", 9);

            var info = GetJobContextInfo();
            // A second context object is fetched alongside the job info and passed through to the
            // body writer.
            var jobInfo = GetJobEquipementContextInfo();

            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            await Task.Run(async () =>
            {
                // Progress values from the writer are marshalled onto the UI thread through the
                // window's Dispatcher before they are applied.
                await InsertRopeAccessDataAsync(doc, info, jobInfo, insInfo, p => progressBar.Dispatcher.Invoke(() => progressBar.Progress = p));
            });

            // Closed only after InsertRopeAccessDataAsync has finished writing into the document.
            doc.Close();

            // ******* Update progress bar for 100% *******
            progressBar.Progress = 100;
            progressBar.Close();

            // ***** Open file *****
            Process.Start(dlg.FileName);
        }

        /// <summary>
        /// Borderless text cell used for header label/value pairs; blank or whitespace text becomes
        /// "N/A", and the alignment can be overridden per call.
        /// </summary>
        private PdfPCell CreateCell(string text, iTextSharp.text.Font font, int align = Element.ALIGN_CENTER)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "N/A" : text, font))
            {
                Border = PdfPCell.NO_BORDER,
                Padding = 4f,
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }

        /// <summary>
        /// Same as CreateCell but boxed on all sides, for grid-style rope access tables.
        /// </summary>
        private PdfPCell CreateCellForRopeAccess(string text, iTextSharp.text.Font font, int align = Element.ALIGN_CENTER)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "N/A" : text, font))
            {
                Border = PdfPCell.BOX,
                Padding = 4f,
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }

        /// <summary>
        /// Boxed data cell with fixed centre alignment, used for register rows; blank or whitespace
        /// text becomes "N/A", while non-blank placeholders such as "0" print as given.
        /// </summary>
        private PdfPCell CreateCellForRegister(string text, iTextSharp.text.Font font)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text)? "N/A" : text, font))
            {
                Border = PdfPCell.BOX, // add border
                Padding = 4f,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }            
    }
}
