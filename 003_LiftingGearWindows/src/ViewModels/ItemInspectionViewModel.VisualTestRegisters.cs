/*
 * Exports the date-filtered inspection items as PDF registers. One method writes the visual
 * inspection register and the other the test inspection register, each after the user picks a save
 * path. Both build an iTextSharp document on the chosen file stream, hook a page-event handler,
 * and resolve job and inspector details on the UI thread. Inside Task.Run they then lay out a
 * three-block header, the item table and a footer, updating a progress window through its
 * dispatcher. On failure they log, close the window and release the document and stream; on
 * success they close the document and start the saved file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using Microsoft.Win32;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Builds the visual register from ApplyDateFilterToList(OriginalList), so only the items
        /// that filter returns are printed, numbered 1..n in list order. The method returns early
        /// on a cancelled dialog before any file is created. Exceptions thrown inside the awaited
        /// Task.Run surface at the await and are handled by the catch block further down.
        /// </summary>
        private async void ExecuteAddVisualRegister(object obj)
        {
            // The default name appends a timestamp down to milliseconds (yyyy-MM-dd_HHmmssfff), so
            // repeated exports propose distinct names; the filter limits the dialog to .pdf files.
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Lifting_Equipment_Visual_Inspection_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            // ShowDialog returns bool?, so comparing with true treats both false and null as
            // cancel; nothing is written in that case.
            if (dlg.ShowDialog() != true)
                return;

            // Custom page size in PDF points; with 10-point margins on each side the usable width
            // is 972 - 20 = 952 points, which the 100% tables below stretch across.
            float width = 972f;
            float height = 1044f;

            iTextSharp.text.Document doc = new iTextSharp.text.Document(
                 new iTextSharp.text.Rectangle(width, height),
                 10f,  // left margin
                 10f,  // right margin
                 10f,  // top margin
                 10f   // bottom margin
             );
            // FileMode.Create truncates an existing file of the same name. The writer is bound to
            // this stream before doc.Open, so all document content is written into the chosen
            // file.
            var fileStream = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create);
            var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fileStream);
            // The handler is attached before Open so its page callbacks fire for each page,
            // including pages created by NewPage and by tables overflowing.
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // Fonts
            var titleFont = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 14f);
            var bold = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 9f);
            var normal = iTextSharp.text.FontFactory.GetFont("Helvetica", 9f);
            var smallBold = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 8f);
            var smallNormal = iTextSharp.text.FontFactory.GetFont("Helvetica", 8f);
            // Get organization details from job context
            var info = GetJobContextInfo();


            // FirstOrDefault over an int projection yields 0 when ItemsCollection is empty, so the
            // lookup then receives 0. The header shows only the first item's inspector, and it
            // comes from ItemsCollection while the table rows come from the filtered OriginalList.
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            InspectorInfo insInfo = GetInspectorInfoById(inspId);

            // ===== Show Progress Bar =====
            Views.frmProgressBar progressBar = new Views.frmProgressBar();
            // The progress window is created and shown on the UI thread before the background work
            // starts; the worker touches it only through its Dispatcher.
            progressBar.Progress = 0;
            progressBar.Show();

            try
            {
            // Layout runs on a thread-pool thread so the UI stays responsive; fonts, info and
            // insInfo were resolved above on the UI thread and are captured by the lambda.
            await Task.Run(async () =>
            {
                // ===== PDF Generation =====
                // HEADER
                var headerTable = new iTextSharp.text.pdf.PdfPTable(3) { WidthPercentage = 100 };
                // Relative widths: 22/58/20 of the full width for the details, logo/title and date
                // blocks.
                headerTable.SetWidths(new float[] { 22f, 58f, 20f });

                iTextSharp.text.Font labelFont = iTextSharp.text.FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.BOLD);
                iTextSharp.text.Font valueFont = iTextSharp.text.FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.NORMAL);

                //  Left Block
                var col1Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                // Each header block is a nested table inside a borderless cell; this two-column
                // table pairs a bold label with its value, so cells must be added label first,
                // then value.
                var col1Table = new iTextSharp.text.pdf.PdfPTable(2);
                col1Table.WidthPercentage = 100;
                col1Table.SetWidths(new float[] { 30f, 70f });

                col1Table.AddCell(CreateCell("Rig:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.RigName, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell("Inspector:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(insInfo.InspectorName, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell("JobNo:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.JobNumber, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));

                col1Cell.AddElement(col1Table);
                headerTable.AddCell(col1Cell);

                //  Middle Block
                var col2Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                var col2Table = new iTextSharp.text.pdf.PdfPTable(1);
                col2Table.WidthPercentage = 100;
                col2Table.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;

                // ===== Logo Cell =====
                iTextSharp.text.pdf.PdfPCell logoCell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = iTextSharp.text.Rectangle.NO_BORDER,
                    HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM,
                    PaddingBottom = 5f
                };

                // Logo loading is isolated so a missing or unreadable image only logs and leaves
                // the cell empty; the header still renders and the cell is still added below.
                try
                {
                    iTextSharp.text.Image logo = null;
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();

                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logo = iTextSharp.text.Image.GetInstance(logoBytes);
                        // ScaleToFit keeps the aspect ratio within the box; a 400x200 image scales
                        // by min(700.95/400, 70/200) = 0.35 to 140x70, so the 70-point height
                        // usually decides.
                        logo.ScaleToFit(700.95f, 70f);
                        logo.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                        logoCell.AddElement(logo);
                    }
                    else
                    {
                        // When no logo bytes are available an empty phrase is added, so the cell
                        // holds an element in both branches.
                        logoCell.AddElement(new iTextSharp.text.Phrase(""));
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "PDF Logo Load");
                }

                col2Table.AddCell(logoCell);

                // ===== Title Cell =====
                var headerCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("LIFTING EQUIPMENT VISUAL INSPECTION REGISTER", titleFont))
                {
                    Border = iTextSharp.text.Rectangle.NO_BORDER,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_TOP,
                    PaddingTop = 0f                      // remove gap between logo and title
                };

                // The logo cell is added before the title cell, so the single-column table stacks
                // the title directly under the logo.
                col2Table.AddCell(headerCell);

                col2Cell.AddElement(col2Table);
                headerTable.AddCell(col2Cell);

                //  Right Block
                var col3Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                var col3Table = new iTextSharp.text.pdf.PdfPTable(2);
                col3Table.WidthPercentage = 100;
                col3Table.SetWidths(new float[] { 40f, 60f });
                col3Table.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;

                col3Table.AddCell(CreateCell("Date:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT));
                // The printed date is the export moment in day, three-letter month, four-digit
                // year form, not any item's inspection date.
                col3Table.AddCell(CreateCell(string.Format("{0:dd-MMM-yyyy}", DateTime.Now), valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));

                col3Table.AddCell(CreateCell("Color Code:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT));
                // A null colour prints as NA; an empty string is printed as it is.
                col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor ?? "NA", valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));

                col3Cell.AddElement(col3Table);
                headerTable.AddCell(col3Cell);

                // The page header is added once, before the first batch, so it appears only at the
                // top of the first page; later pages carry just the table header rows.
                doc.Add(headerTable);
                // A newline paragraph adds vertical space between the header block and the table.
                doc.Add(new iTextSharp.text.Paragraph("\n"));

                // TABLE
                int columnCount = 15;

                // Relative widths for the 15 columns, in header order; they total 97, so S.No gets
                // 3/97 of the width. SetWidths expects one value per column, and each row must add
                // exactly 15 cells or values shift into the wrong columns.
                float[] columnWidths = new float[] {
                3f,  // S.No
                6f, // Visual Certificate No.
                7f,
                10f,
                4f,
                6f,
                7f,
                6f,
                 7f,
                7f,
                7f,
                6f,
                7f,
                5f, // Status
                9f
            };


                // Job details are fetched on the worker thread; JobNo prefixes every certificate
                // number below.
                FetchDataDetails JobInfo = new DAL.FetchDataDetailsSession().GetDetail();
                int subCategoryId = 1;
                List<ItemInspectionDataModel> allItems = ApplyDateFilterToList(OriginalList);

                int total = allItems.Count;
                int itemsProcessed = 0;
                int batchSize = 50;
                // Ceiling rounds a partial last batch up: 120 items give 3 batches of 50, 50 and
                // 20. With 0 items there are 0 batches, so no table is added and the progress
                // division never runs.
                int batchCount = (int)Math.Ceiling((double)total / batchSize);

                // ===== BATCH GENERATION =====
                for (int batch = 0; batch < batchCount; batch++)
                {
                    // New page for each batch (except first)
                    if (batch > 0)
                    {
                        // Each batch after the first starts on a fresh page; a batch taller than
                        // one page still overflows onto further pages.
                        doc.NewPage();
                    }

                    // Create NEW table for each batch
                    iTextSharp.text.pdf.PdfPTable table = new iTextSharp.text.pdf.PdfPTable(columnCount)
                    {
                        WidthPercentage = 100,
                        HeaderRows = 1  // Repeat header on each new page
                    };
                    // A new table per batch gets its own header row, and HeaderRows = 1 repeats
                    // that row if the batch overflows a page.
                    table.SetWidths(columnWidths);

                    // Add headers
                    string[] headers = new string[] {
                        "S.No", "Visual Certificate No.", "Short Description", "Description", "SWL",
                        "Serial No.", "Manufacture", "Date of Manufacture", "COC / Test Cert No.",
                        "Date of COC/Test", "Inspection Standard", "Inspected On",
                        "Location", "Status", "Comments"
                    };

                    foreach (string h in headers)
                    {
                        var hc = CreateCell(h, smallBold, iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER);
                        hc.BackgroundColor = iTextSharp.text.BaseColor.LightGray;
                        // Header cells get all four borders by OR-ing the border flags together.
                        hc.Border = iTextSharp.text.pdf.PdfPCell.TOP_BORDER | iTextSharp.text.pdf.PdfPCell.BOTTOM_BORDER | iTextSharp.text.pdf.PdfPCell.RIGHT_BORDER | iTextSharp.text.pdf.PdfPCell.LEFT_BORDER;
                        table.AddCell(hc);
                    }

                    // Calculate batch end
                    int startIndex = batch * batchSize;
                    // Math.Min caps the last batch at total: for 120 items, batch 2 covers indexes
                    // 100 to 119.
                    int endIndex = Math.Min(startIndex + batchSize, total);

                    // Add items for current batch (GLOBAL numbering)
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        ItemInspectionDataModel item = allItems[i];

                        // The unit is appended only when present: SafeLoad "5" with unit "T" gives
                        // "5 T", and with no unit just "5".
                        string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ?
                            item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;

                        // The certificate number follows each item's own SubCategoryId: 2 gives
                        // JobNo/TR/CertId, 1 gives JobNo/VR/CertId, and any other value gives an
                        // empty cell. For example, JobNo J1 with CertId 7 in sub-category 1 gives
                        // J1/VR/7.
                        string certNo = item.SubCategoryId == 2 ? $"{JobInfo.JobNo}/TR/{item.CertId}" :
                                       item.SubCategoryId == 1 ? $"{JobInfo.JobNo}/VR/{item.CertId}" : "";

                        // GLOBAL serial number (continuous across batches)
                        int globalSrNo = i + 1;

                        // Fifteen cells in header order make one row. The index-based number keeps
                        // counting across batches, so the first row of batch 2 is 51.
                        table.AddCell(CreateCellForRegister(globalSrNo.ToString(), smallNormal));
                        table.AddCell(CreateCellForRegister(certNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.ItemTypeName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Description, smallNormal));
                        table.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                        table.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.ManufactureName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.ManufactureDate, smallNormal));
                        table.AddCell(CreateCellForRegister(item.TestCertNum, smallNormal));
                        table.AddCell(CreateCellForRegister(item.TestCertDate, smallNormal));
                        table.AddCell(CreateCellForRegister(item.StandardName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                        table.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Result, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Comments, smallNormal));

                        itemsProcessed++;

                        // Update progress
                        progressBar.Dispatcher.Invoke(() =>
                        {
                            // Integer percent of all items: 37 of 120 gives 3700 / 120 = 30.
                            // Invoke blocks the worker until the UI thread, which owns the window,
                            // applies the value.
                            progressBar.Progress = itemsProcessed * 100 / total;
                        });
                    }

                    // Add batch table to document
                    doc.Add(table);
                }
                // FOOTER
                var footerTable = new iTextSharp.text.pdf.PdfPTable(1) { WidthPercentage = 100, HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                // The footer text comes from the reportFooter member and is added once after the
                // last table, so it follows the final row rather than repeating on every page.
                var footerCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(reportFooter, valueFont))
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE,
                    PaddingTop = 20f
                };
                footerTable.AddCell(footerCell);
                doc.Add(footerTable);
            });
            }
            catch (Exception ex)
            {
                // After a failure the window is closed, and closing the document is wrapped in its
                // own try so an error during close is also logged. The stream is disposed in
                // finally either way, and the method returns without opening the file.
                CommonMethods.LogError(ex.Message, "PDF Visual Register");
                progressBar.Close();
                try
                {
                    doc.Close();
                }
                catch (Exception closeEx)
                {
                    CommonMethods.LogError(closeEx.Message, "PDF Visual Register");
                }
                finally
                {
                    fileStream.Dispose();
                }
                return;
            }

            // Execution is back on the UI thread after the await; closing the document finishes
            // writing the PDF and must happen before the file is opened.
            doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();

            // Starts the saved path with Process.Start to open the finished register.
            System.Diagnostics.Process.Start(dlg.FileName);
        }

        /// <summary>
        /// Follows the same flow as the visual register but uses landscape A4 and 12 columns. It
        /// builds one table for all filtered items and leaves page breaks to iTextSharp.
        /// </summary>
        private async void ExecuteAddTestRegister(object obj)
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Lifting_Equipment_Test_Inspection_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            if (dlg.ShowDialog() != true)
                return;

            // PageSize.A4.Rotate() gives landscape A4; the margins are left 36, right 36, top 50
            // and bottom 36 points.
            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate(), 36f, 36f, 50f, 36f);
            var fileStream = new System.IO.FileStream(dlg.FileName, System.IO.FileMode.Create);
            var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fileStream);
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // Fonts
            var titleFont = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 14f);
            var bold = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 9f);
            var normal = iTextSharp.text.FontFactory.GetFont("Helvetica", 9f);
            var smallBold = iTextSharp.text.FontFactory.GetFont("Helvetica-Bold", 8f);
            var smallNormal = iTextSharp.text.FontFactory.GetFont("Helvetica", 8f);

            // Get organization details from job context
            var info = GetJobContextInfo();

            // As in the visual register, the inspector shown comes from the first entry of
            // ItemsCollection, or id 0 when it is empty.
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            InspectorInfo insInfo = GetInspectorInfoById(inspId);

            // ===== Show Progress Bar =====
            Views.frmProgressBar progressBar = new Views.frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            try
            {
            // Layout again runs off the UI thread; only the progress window is touched, back
            // through its dispatcher.
            await Task.Run(async () =>
            {
                // ===== PDF Generation =====
                // HEADER
                var headerTable = new iTextSharp.text.pdf.PdfPTable(3) { WidthPercentage = 100 };
                headerTable.SetWidths(new float[] { 22f, 58f, 20f });

                iTextSharp.text.Font labelFont = iTextSharp.text.FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.BOLD);
                iTextSharp.text.Font valueFont = iTextSharp.text.FontFactory.GetFont("Arial", 8, iTextSharp.text.Font.NORMAL);

                //  Left Block
                var col1Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                var col1Table = new iTextSharp.text.pdf.PdfPTable(2);
                col1Table.WidthPercentage = 100;
                col1Table.SetWidths(new float[] { 30f, 70f });

                col1Table.AddCell(CreateCell("Rig:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.RigName, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell("Inspector:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(insInfo.InspectorName, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell("JobNo:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.JobNumber, valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));

                col1Cell.AddElement(col1Table);
                headerTable.AddCell(col1Cell);

                //  Middle Block
                var col2Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                var col2Table = new iTextSharp.text.pdf.PdfPTable(1);
                col2Table.WidthPercentage = 100;
                col2Table.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;

                // ===== Logo Cell =====
                iTextSharp.text.pdf.PdfPCell logoCell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border =  iTextSharp.text.Rectangle.NO_BORDER,
                    HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.Element.ALIGN_BOTTOM,
                    PaddingBottom = 5f
                };

                try
                {
                    iTextSharp.text.Image logo = null;
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();

                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logo = iTextSharp.text.Image.GetInstance(logoBytes);
                        // The logo box here is 100 by 40 points; a 400x200 image scales by
                        // min(0.25, 0.2) = 0.2 to 80x40.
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

                // ===== Title Cell =====
                var headerCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase("LIFTING EQUIPMENT TEST INSPECTION REGISTER", titleFont))
                {
                    Border = iTextSharp.text.Rectangle.NO_BORDER,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_TOP,
                    PaddingTop = 0f                      // remove gap between logo and title
                };
                col2Table.AddCell(headerCell);

                col2Cell.AddElement(col2Table);
                headerTable.AddCell(col2Cell);

                //  Right Block
                var col3Cell = new iTextSharp.text.pdf.PdfPCell
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE
                };

                var col3Table = new iTextSharp.text.pdf.PdfPTable(2);
                col3Table.WidthPercentage = 100;
                col3Table.SetWidths(new float[] { 40f, 60f });
                col3Table.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;

                col3Table.AddCell(CreateCell("Date:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT));
                col3Table.AddCell(CreateCell(string.Format("{0:dd-MMM-yyyy}", DateTime.Now), valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));
                col3Table.AddCell(CreateCell("Color Code:", labelFont, iTextSharp.text.pdf.PdfPCell.ALIGN_RIGHT));
                col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor ?? "NA", valueFont, iTextSharp.text.pdf.PdfPCell.ALIGN_LEFT));

                col3Cell.AddElement(col3Table);
                headerTable.AddCell(col3Cell);

                doc.Add(headerTable);
                doc.Add(new iTextSharp.text.Paragraph("\n"));

                // TABLE
                int columnCount = 12;

                // Relative widths for the 12 columns, in header order; they total 100, so each
                // value reads as a percent of table width, e.g. S.No gets 3%.
                float[] columnWidths = new float[] {
                3f,  // S.No
                10f, // Test Certificate No.
                10f,
                10f,
                7f,
                8f, // Serial No. (slightly bigger)
                10f,
                10f,
                8f,
                10f,
                5f, // Status
                9f
            };

                FetchDataDetails JobInfo = new DAL.FetchDataDetailsSession().GetDetail();
                int subCategoryId = 2;

                // Rows come from the same date-filtered OriginalList as the visual register, not
                // from ItemsCollection.
                List<ItemInspectionDataModel> allItems = ApplyDateFilterToList(OriginalList);

                int total = allItems.Count;
                int itemsProcessed = 0;

                // One table holds every row, and HeaderRows repeats the header row on each page.
                // SplitLate = false lets a row that does not fit start on the current page and
                // split there, and SplitRows = true allows rows to be broken across pages.
                iTextSharp.text.pdf.PdfPTable mainTable = new iTextSharp.text.pdf.PdfPTable(columnCount)
                {
                    WidthPercentage = 100,
                    HeaderRows = 1,//  This ensures header repeats on each new page
                    SplitLate = false,
                    SplitRows = true
                };
                mainTable.SetWidths(columnWidths);

                string[] headers = new string[] {
                    "S.No", "Test Certificate No.", "Short Description", "Description", "SWL", "Serial No.",
                    "Location", "Manufacture", "Proof Load", "Inspection Standard", "Status", "Comments"
                };

                // Header labels are added first so they form the row that HeaderRows repeats. The
                // column order differs from the visual register, with Location sixth and Proof
                // Load ninth.
                foreach (string h in headers)
                {
                    var hc = CreateCell(h, smallBold, iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER);
                    hc.BackgroundColor = iTextSharp.text.BaseColor.LightGray;
                    hc.Border = iTextSharp.text.pdf.PdfPCell.TOP_BORDER | iTextSharp.text.pdf.PdfPCell.BOTTOM_BORDER | iTextSharp.text.pdf.PdfPCell.RIGHT_BORDER | iTextSharp.text.pdf.PdfPCell.LEFT_BORDER;
                    mainTable.AddCell(hc);
                }

                // THIS WILL PROCESS ALL DATA WITHOUT LIMITS 
                for (int i = 0; i < total; i++)
                {
                    // Rows are numbered i + 1 by list index, so the numbering matches the order
                    // ApplyDateFilterToList returns.
                    ItemInspectionDataModel item = allItems[i];

                    string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ?
                        item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;

                    // The certificate rule is the same as in the visual register: sub-category 2
                    // uses TR, 1 uses VR, and other values leave the cell empty.
                    string certNo = item.SubCategoryId == 2 ? $"{JobInfo.JobNo}/TR/{item.CertId}" :
                                   item.SubCategoryId == 1 ? $"{JobInfo.JobNo}/VR/{item.CertId}" : "";

                    // GLOBAL serial number continues from already added items
                    int globalSrNo = i + 1;

                    mainTable.AddCell(CreateCellForRegister(globalSrNo.ToString(), smallNormal));
                    mainTable.AddCell(CreateCellForRegister(certNo, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.ItemTypeName, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.Description, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.ManufactureName, smallNormal));

                    string proofLoad = string.Empty;

                    // Proof Load is taken straight from item.ProofLoad; twelve cells per item keep
                    // rows aligned with the twelve headers.
                    mainTable.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.StandardName, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.Result, smallNormal));
                    mainTable.AddCell(CreateCellForRegister(item.Comments, smallNormal));

                    itemsProcessed++;

                    // Update progress
                    progressBar.Dispatcher.Invoke(() =>
                    {
                        // The percentage uses the same integer formula as the visual register;
                        // with total 0 the loop body never runs, so no division by zero occurs.
                        progressBar.Progress = itemsProcessed * 100 / total;
                    });
                }

                // Add table to document (will auto-split across pages)
                doc.Add(mainTable);

                // FOOTER
                var footerTable = new iTextSharp.text.pdf.PdfPTable(1) { WidthPercentage = 100, HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER };
                // The footer is added once, after the table has finished and after any automatic
                // page splits.
                var footerCell = new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(reportFooter, valueFont))
                {
                    Border = 0,
                    HorizontalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_CENTER,
                    VerticalAlignment = iTextSharp.text.pdf.PdfPCell.ALIGN_MIDDLE,
                    PaddingTop = 20f
                };
                footerTable.AddCell(footerCell);
                doc.Add(footerTable);

            });
            }
            catch (Exception ex)
            {
                // Failure handling matches the visual register: it logs, closes the window and
                // attempts to close the document while logging any close error. The stream is
                // always disposed and the file is not opened.
                CommonMethods.LogError(ex.Message, "PDF Test Register");
                progressBar.Close();
                try
                {
                    doc.Close();
                }
                catch (Exception closeEx)
                {
                    CommonMethods.LogError(closeEx.Message, "PDF Test Register");
                }
                finally
                {
                    fileStream.Dispose();
                }
                return;
            }

            // The document is closed only after the await returns, so all content from the
            // background work is in place before the PDF is finished.
            doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();

            // Opens the finished test register via Process.Start on the chosen path.
            System.Diagnostics.Process.Start(dlg.FileName);
        }
        #endregion
    }
}
