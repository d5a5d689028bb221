/*
 * Exports the inspection list held in OriginalList to a landscape A4 PDF file chosen through a
 * save dialog. The table layout depends on the name of the first selected category. The UI thread
 * shows the dialog and a progress window, then a task writes the document with iTextSharp: it
 * picks the page title and one of two header routines, then builds that category's table. Each
 * branch fills its table row by row, sends a percentage to the progress window through the
 * dispatcher and closes the document. Back on the UI thread it then closes the progress window,
 * shows a confirmation box and starts the saved file. The photo layouts first download thumbnail
 * bytes into each item in parallel when a connection check passes. An exception in the try block
 * closes the progress window and shows an error box, and the finally block closes the document on
 * every path.
 */
#region Using Directives
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
#endregion
namespace LiftingGear_Windows.ViewModels
{
    #region class ItemInspectionViewModel
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Private Methods
        /// <summary>
        /// Command handler for the export action; obj is not read. It returns on the UI thread as
        /// soon as the task is started, so the caller gets no signal when the PDF is finished.
        /// Success and failure are reported only through the message boxes shown later from inside
        /// the task.
        /// </summary>
        private void ExecuteAddExport(object obj)
        {
            // A null or empty list stops here with a plain message, before any dialog is shown or
            // file is created. This guard is also what lets the progress calculations later divide
            // by OriginalList.Count.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }
            // The filter string holds two display/pattern pairs separated by bars. The dialog
            // starts on the first pair, so only .pdf files are listed unless the user switches to
            // All files.
            SaveFileDialog sfdPDF = new SaveFileDialog();
            sfdPDF.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";
            FetchDataDetails fetchDataDetails = new FetchDataDetailsSession().GetDetail();
            // ShowDialog returns a nullable bool. Comparing with true treats both a cancelled
            // dialog (false) and a null result as no export, so nothing further happens and no
            // progress window appears.
            if (sfdPDF.ShowDialog() == true)
            {
                // The progress window is created and shown on the UI thread, which owns it. That
                // is why the task below sets its Progress and closes it only through
                // Application.Current.Dispatcher.
                frmProgressBar frmProgressBar = new frmProgressBar();
                frmProgressBar.Progress = 0; // Initialize progress
                frmProgressBar.Show();
                frmProgressBar.Start();
                // The whole document build runs as a separate task so the dialog thread is not
                // held while rows are written. The returned task is not kept, so everything after
                // this point, including errors, is handled inside the lambda.
                Task.Factory.StartNew(() =>
                {
                    // Rotate swaps the A4 width and height, giving a landscape page. The four
                    // margins are left, right, top and bottom in points: 36 at each side, 72 at
                    // the bottom and 130 at the top, the largest, so table content starts well
                    // below the top edge. The document is created outside the try so the finally
                    // clause can reach it.
                    Document document = new Document(iTextSharp.text.PageSize.A4.Rotate(), 36f, 36f, 130f, 72f);
                    try
                    {
                        // FileMode.Create makes a new file or truncates an existing one at the
                        // chosen path. If the file is locked or the folder cannot be written, the
                        // FileStream constructor throws and the catch block reports it before any
                        // content is built.
                        var writer = PdfWriter.GetInstance(document, new FileStream(sfdPDF.FileName, FileMode.Create));
                        // The page event handler is attached before Open, so it is in place for
                        // the first page as well as every later one.
                        writer.PageEvent = new CustomWatermarkEventHandler();
                        // Open must come before every document.Add below, because iTextSharp
                        // refuses content added to a document that is not open.
                        document.Open();

                        // Add a title to the PDF
                        string pdfTitle = SelectedCategories.FirstOrDefault().CategoryName + " Register";

                        // Example: the category "Crane Inspection" gives the title "Crane
                        // Inspection Register". A SelectedSubCategory of 1 or 2 replaces it with
                        // one of the two fixed register titles whatever the category is. Any other
                        // value, such as 0, keeps the category-based title.
                        if (SelectedSubCategory == 1)
                        {
                            pdfTitle = "LIFTING EQUIPMENT VISUAL INSPECTION REGISTER";
                        }
                        else if (SelectedSubCategory == 2)
                        {
                            pdfTitle = "LIFTING EQUIPMENT TEST INSPECTION REGISTER";
                        }

                        // The alternative header is used only when IsDORVERIXTracks is false and the
                        // category is Test & Visual Items, Rejected Items or Quarantine Items. The
                        // subcategory never changes this choice.
                        bool showSolnoLorValues = !IsDORVERIXTracks;
                        // Only the first selected category drives this export. Any further entries
                        // in SelectedCategories play no part in the title, the header or the
                        // choice of table.
                        var selectedCategory = SelectedCategories.FirstOrDefault();

                        // Trace: with IsDORVERIXTracks false and the first category "Rejected
                        // Items", showSolnoLorValues is true and the name matches, so the flag is
                        // true. With IsDORVERIXTracks true, the && stops at its first operand and
                        // the flag is false for every category. A null selectedCategory makes each
                        // ?. comparison false.
                        bool showSolnoLorOnly =
                            showSolnoLorValues &&
                            (
                                selectedCategory?.CategoryName == "Test & Visual Items" ||
                                selectedCategory?.CategoryName == "Rejected Items" ||
                                selectedCategory?.CategoryName == "Quarantine Items" ||
                                (selectedCategory?.CategoryName == "Test & Visual Items" &&
                                 (SelectedSubCategory == 1 || SelectedSubCategory == 2))
                            );

                        // One of the two header routines runs, with the same writer, document and
                        // title either way. The category table is added only after this call, so
                        // the header work always comes before any table content.
                        if (showSolnoLorOnly)
                        {
                            SetHeaderForSolnoLor(writer, document, pdfTitle);
                        }
                        else
                        {
                            SetHeader(writer, document, pdfTitle);
                        }

                        // The category branches below are separate if statements rather than an
                        // else chain. They all test the same first category against different
                        // names, so at most one of them builds a table in a single export.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Quarantine Items")
                        {


                            // Ten columns, and each row below adds exactly ten cells. PdfPTable
                            // places cells left to right and wraps after the tenth, so adding or
                            // removing a cell in one place shifts every later value into the wrong
                            // column.
                            PdfPTable table = new PdfPTable(10) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 7f, 15f, 15f, 8f, 10f, 10f, 10f, 10f, 10f, 12f };
                            // SetWidths takes relative proportions, and their count must equal the
                            // column count. These sum to 107, so the 7f serial-number column gets
                            // about 6.5% of the table width and each 15f description column about
                            // 14%.
                            table.SetWidths(widths);
                            // Add header cells
                            table.AddCell(CreateHeaderCell("S. No."));
                            table.AddCell(CreateHeaderCell("Short Description"));
                            table.AddCell(CreateHeaderCell("Description"));
                            table.AddCell(CreateHeaderCell("SWL"));
                            table.AddCell(CreateHeaderCell("Serial No."));
                            table.AddCell(CreateHeaderCell("Manufacture"));
                            table.AddCell(CreateHeaderCell("Inspection Standard"));
                            table.AddCell(CreateHeaderCell("Location"));
                            table.AddCell(CreateHeaderCell("Inspected On"));
                            table.AddCell(CreateHeaderCell("Comments"));

                            // totalCount is read once before the loop and is the divisor for the
                            // percentage. currentIndex counts rows already written, and slnumber
                            // is always currentIndex + 1, which gives the 1-based S. No. column.
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;
                            int slnumber = 1;
                            Font dataFontq = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                            // Add data rows
                            foreach (var item in OriginalList)
                            {
                                // Example: SafeLoad "5" with SWLUnit "T" shows "5 T". A null or
                                // empty unit shows the load alone, with no trailing space.
                                var safeLoadDisplay = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;
                                // The S. No. cell comes from the running counter, not from any
                                // item field, so numbering starts at 1 in each export and follows
                                // the list order.
                                table.AddCell(CreateDataCell(slnumber.ToString()));
                                table.AddCell(CreateDataCell(item.ItemTypeName));
                                table.AddCell(CreateDataCell(item.Description));
                                table.AddCell(CreateDataCell(safeLoadDisplay));
                                table.AddCell(CreateDataCell(item.SerialNo));
                                table.AddCell(CreateDataCell(item.ManufactureName));
                                table.AddCell(CreateDataCell(item.StandardName));
                                table.AddCell(CreateDataCell(item.LocationName));
                                // The inspection date goes through ParseDate before display. The
                                // Anomaly layouts, by contrast, print InspectDate unchanged.
                                table.AddCell(CreateDataCell(ParseDate(item.InspectDate)));
                                table.AddCell(CreateDataCell(item.Comments));
                                // The integer percentage is computed before currentIndex is
                                // incremented. With 4 rows the window receives 0, 25, 50 and 75;
                                // it does not get 100 from this loop and is closed after the loop
                                // instead. The product currentIndex * 100 stays in int range for
                                // lists below about 21 million rows.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Dispatcher.Invoke is synchronous, so the worker waits for
                                    // the UI thread to apply each value. The lambda captures the
                                    // progress variable declared inside this iteration, so each
                                    // update carries the value computed for its own row.
                                    frmProgressBar.Progress = progress;
                                });
                                slnumber++;
                                currentIndex++;
                            }
                            // The table is added in one call after every row is built, and
                            // iTextSharp splits it across pages as needed. HeaderRows is not set,
                            // so the header cells appear once, at the top of the first page, and
                            // are not repeated on later pages.
                            document.Add(table);
                            // Close is called here, before the UI-thread block below, so the PDF
                            // is complete on disk when its path is handed to Process.Start.
                            document.Close();
                            // The closing steps run on the UI thread in this order: the progress
                            // window closes, the confirmation box is shown modally, and only after
                            // it is dismissed is the saved file started. The worker thread stays
                            // blocked in Invoke until all three are done.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                // The box is given Ok and Cancel labels, but the result of
                                // ShowDialog is not read, so the file is started whichever button
                                // closes the box.
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Uses the same ten columns and cell order as the Quarantine table; only
                        // the width proportions differ.
                        if (SelectedCategories.FirstOrDefault()?.CategoryName == "Rejected Items")
                        {


                            PdfPTable table = new PdfPTable(10) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 7f, 15f, 15f, 8f, 10f, 10f, 10f, 10f, 14f, 8f };
                            // These proportions also sum to 107. Compared with the Quarantine
                            // layout, the Inspected On column widens to 14f (about 13%) and
                            // Comments narrows to 8f (about 7.5%).
                            table.SetWidths(widths);
                            // Add header cells
                            table.AddCell(CreateHeaderCell("S. No."));
                            table.AddCell(CreateHeaderCell("Short Description"));
                            table.AddCell(CreateHeaderCell("Description"));
                            table.AddCell(CreateHeaderCell("SWL"));
                            table.AddCell(CreateHeaderCell("Serial No."));
                            table.AddCell(CreateHeaderCell("Manufacture"));
                            table.AddCell(CreateHeaderCell("Inspection Standard"));
                            table.AddCell(CreateHeaderCell("Location"));
                            table.AddCell(CreateHeaderCell("Inspected On"));
                            table.AddCell(CreateHeaderCell("Comments"));

                            // Same progress and numbering scheme as the Quarantine loop. With 3
                            // rows, progress goes 0, 33, 66 and S. No. goes 1, 2, 3.
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;
                            int slnumber = 1;
                            // Add data rows
                            foreach (var item in OriginalList)
                            {
                                var safeLoadDisplay = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;
                                table.AddCell(CreateDataCell(slnumber.ToString()));
                                table.AddCell(CreateDataCell(item.ItemTypeName));
                                table.AddCell(CreateDataCell(item.Description));
                                table.AddCell(CreateDataCell(safeLoadDisplay));
                                table.AddCell(CreateDataCell(item.SerialNo));
                                table.AddCell(CreateDataCell(item.ManufactureName));
                                table.AddCell(CreateDataCell(item.StandardName));
                                table.AddCell(CreateDataCell(item.LocationName));
                                table.AddCell(CreateDataCell(ParseDate(item.InspectDate)));
                                table.AddCell(CreateDataCell(item.Comments));

                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                slnumber++;
                                currentIndex++;

                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // This layout hands column count, headers and rows to helper methods. It
                        // chooses between them by the display name of the subcategory rather than
                        // by its id.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Test & Visual Items")
                        {

                            // A second reference to the same first category. It goes to the header
                            // helper and to the CategoryId filter below, and it is not null here
                            // because the name test above has already matched.
                            var selectedCategories = SelectedCategories.FirstOrDefault();
                            int selectedSubCat = SelectedSubCategory;
                            // The id is turned into a name, and the two register flags are set by
                            // exact string comparison. A name that matches neither string leaves
                            // both flags false.
                            string subCategoryName = GetSubCategoryNameById(selectedSubCat);

                            bool isTestItemsRegister = subCategoryName == "Test Item Register";
                            bool isVisualItemsRegister = subCategoryName == "Visual Items Register";
                            // The same two flags go to DetermineColumnCount, AddHeaderCells and
                            // AddDataRows. The column count and the cells added per row stay in
                            // step only as long as all three helpers branch on the flags the same
                            // way.
                            int numberOfColumns = DetermineColumnCount(isTestItemsRegister, isVisualItemsRegister);
                            PdfPTable table = new PdfPTable(numberOfColumns) { WidthPercentage = 100 };

                            List<float> columnWidths = GetColumnWidths(isVisualItemsRegister);
                            AddHeaderCells(table, isTestItemsRegister, isVisualItemsRegister, selectedCategories);

                            // Unlike the other layouts, this one filters and sorts. It keeps items
                            // whose CategoryId equals the first category's id and, when
                            // selectedSubCat is non-zero, whose SubCategoryId equals it, then
                            // orders them by CertId ascending. Example: subcategory 2 keeps only
                            // items with SubCategoryId 2, while 0 keeps every item of the
                            // category.
                            var orderedData = OriginalList
                                .Where(item =>
                                    item.CategoryId == selectedCategories?.CategoryId &&
                                    (selectedSubCat == 0 || item.SubCategoryId == selectedSubCat))
                                .OrderBy(item => item.CertId)
                                .ToList();

                            // ToList produces the list once, so AddDataRows works on a fixed set.
                            // That list can be empty even though OriginalList is not, when no item
                            // matches both the category and the subcategory.
                            AddDataRows(table, orderedData, isTestItemsRegister, isVisualItemsRegister);
                            // The progress window is a local of this method and is not passed to
                            // the helpers, so for this layout it stays at its initial 0 until it
                            // is closed below.
                            document.Add(table);
                            document.Close();

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Photo layout: the first column holds an image for each item, and the
                        // other nine cells are text phrases placed in the table's default cell
                        // style.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Dye pen Items")
                        {

                            PdfPTable table = new PdfPTable(10) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 10f, 16f, 10f, 10f, 10f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // Ten proportions summing to 111. The 15f photo column gets about
                            // 13.5% of the width and the 16f Item Type column about 14.4%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont1 = new Font(Font.HELVETICA, 9, Font.BOLD);
                            // Header cells are built one by one with a bold 9pt font and a light
                            // grey background. Their order sets the column order and must match
                            // the data loop: photo, certificate, serial, item type, description,
                            // location, installation, acceptance criteria, date, result.
                            PdfPCell photoHeaderCell = new PdfPCell(new Phrase("Photo", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(photoHeaderCell);


                            PdfPCell certNoHeaderCell = new PdfPCell(new Phrase("Visual Certificate No.", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(certNoHeaderCell);
                            PdfPCell serialNo = new PdfPCell(new Phrase("Serial No.", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialNo);

                            PdfPCell itemTypeHeaderCell = new PdfPCell(new Phrase("Item Type", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(itemTypeHeaderCell);

                            PdfPCell descriptionHeaderCell = new PdfPCell(new Phrase("Description", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(descriptionHeaderCell);

                            PdfPCell locationHeaderCell = new PdfPCell(new Phrase("Location", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(locationHeaderCell);

                            // This column is filled from item.Installation in the data rows.
                            PdfPCell demagHeaderCell = new PdfPCell(new Phrase("Installation", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(demagHeaderCell);

                            PdfPCell acceptCritHeaderCell = new PdfPCell(new Phrase("Acceptance Criteria", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(acceptCritHeaderCell);



                            PdfPCell DateHeaderCell = new PdfPCell(new Phrase("Inspected On", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(DateHeaderCell);

                            PdfPCell resultHeaderCell = new PdfPCell(new Phrase("Result", headerFont1)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(resultHeaderCell);

                            // Add data rows with filtered data
                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows
                                                                                                  //for downlode  the image from the server
                            var check = InternetChecker.CheckForInternetConnection();
                            // Thumbnails are fetched only when the connection check succeeds.
                            // Otherwise each item keeps whatever ItemImageBinary it already holds,
                            // and items without bytes get the placeholder image in the loop below.
                            if (check)
                            {

                                // Parallel.ForEach downloads the thumbnail for each item
                                // concurrently and returns only after every iteration has
                                // finished, so the loop that follows sees all results. Each
                                // iteration writes only its own item's ItemImageBinary. An
                                // exception from a download ends the loop with an
                                // AggregateException, which lands in the catch block.
                                Parallel.ForEach(OriginalList, item =>
                                {
                                    // With ?., a null picture list makes the comparison null > 0,
                                    // which is false, so such items are skipped. When an item has
                                    // several pictures, only the one at index 0 is used.
                                    if (item.InspectionItemPictures?.Count > 0)
                                    {
                                        item.ItemImageBinary = CommonMethods.DownloadLogoImage(item.InspectionItemPictures[0].ThumbnailPath);
                                    }
                                });
                            }
                            // Rows are written in OriginalList order, unfiltered and unsorted, one
                            // row per item.
                            foreach (var item in OriginalList)
                            {
                                // Add the image to the first cell of the row
                                if (item.InspectionItemPictures?.Count > 0 && item.ItemImageBinary != null)
                                {
                                    // Image.GetInstance decodes the downloaded bytes. Bytes in a
                                    // format iTextSharp does not recognise throw, which ends the
                                    // export through the catch block.
                                    var imageFile = Image.GetInstance(item.ItemImageBinary);
                                    // The image is added straight to the table, so its cell comes
                                    // from the table's default cell with no explicit size. The
                                    // Visual Inspection and Ultrasonic layouts instead scale
                                    // theirs to 60 by 60 points.
                                    table.AddCell(imageFile);
                                }
                                else
                                {
                                    // Handle cases with no image
                                    var imageFile = Image.GetInstance("Assets\\notfound.png");
                                    // The placeholder path is relative, so it resolves against the
                                    // process's current directory. If Assets\notfound.png is not
                                    // found there, GetInstance throws and the export ends in the
                                    // catch block.
                                    table.AddCell(imageFile);
                                }
                                // CertId is converted with ToString because Phrase takes text.
                                // With the image, each row has ten cells, matching the ten
                                // headers.
                                table.AddCell(new Phrase(item.CertId.ToString(), dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.Description, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                table.AddCell(new Phrase(item.Installation, dataFont));
                                table.AddCell(new Phrase(item.AcceptCriteria, dataFont));
                                table.AddCell(new Phrase(ParseDate(item.InspectDate), dataFont));
                                table.AddCell(new Phrase(item.Result, dataFont));

                                // With 10 items the window shows 0, 10, 20 and so on up to 90
                                // before it is closed.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Photo layout whose header row is generated from a label array and whose
                        // image cells are scaled to a fixed size. The Dye pen, MPI and Eddy
                        // Current layouts add their images without an explicit size.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Visual Inspection Items")
                        {
                            // Create a table with 9 columns
                            PdfPTable table = new PdfPTable(9) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 10f, 16f, 10f, 10f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 101, so each 10f column is just under 10% of
                            // the width and the 15f photo column about 14.9%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            // The array order alone sets the column order, and its nine entries
                            // must equal the table's column count. The data loop adds the image
                            // plus eight text cells in that same order.
                            var columns = new[] { "Photo", "Visual Certificate No.", "Serial No.", "Item Type", "Description", "Location", "Demagnetisation", "Inspected On", "Result" };

                            foreach (var col in columns)
                            {
                                // These header cells are centred both horizontally and vertically,
                                // which the individually built headers of the Dye pen and MPI
                                // layouts are not.
                                PdfPCell headerCell = new PdfPCell(new Phrase(col, headerFont))
                                {
                                    BackgroundColor = BaseColor.LightGray,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE
                                };
                                table.AddCell(headerCell);
                            }

                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);
                            // Add data rows
                            //for downlode  the image from the server
                            var check = InternetChecker.CheckForInternetConnection();
                            // Same conditional thumbnail download as in the Dye pen layout, run
                            // again for this export.
                            if (check)
                            {

                                Parallel.ForEach(OriginalList, item =>
                                {
                                    if (item.InspectionItemPictures?.Count > 0)
                                    {
                                        item.ItemImageBinary = CommonMethods.DownloadLogoImage(item.InspectionItemPictures[0].ThumbnailPath);
                                    }
                                });
                            }
                            foreach (var item in OriginalList)
                            {
                                Image image;
                                // The placeholder is used whenever either the picture list or the
                                // downloaded bytes are null. That includes each item that had no
                                // bytes set when the connection check failed.
                                if (item.InspectionItemPictures != null && item.ItemImageBinary != null)
                                {
                                    image = Image.GetInstance(item.ItemImageBinary);
                                }
                                else
                                {
                                    image = Image.GetInstance("Assets\\notfound.png");
                                }

                                // ScaleAbsolute forces exactly 60 by 60 points whatever the
                                // image's own proportions, so wide or tall photos are stretched
                                // into a square and each row's photo has the same size.
                                image.ScaleAbsolute(60f, 60f);
                                // Padding of 5 points around the 60-point image makes the photo
                                // cell content at least 70 points tall (60 plus 5 above and 5
                                // below), which sets the minimum height of each data row.
                                var imageCell = new PdfPCell(image)
                                {
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    Padding = 5f
                                };
                                table.AddCell(imageCell);

                                // The data cells are wrapped in explicit PdfPCell objects, so they
                                // take PdfPCell defaults rather than the table's default cell
                                // settings.
                                table.AddCell(new PdfPCell(new Phrase(item.CertId.ToString(), dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.SerialNo, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.ItemTypeName, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.Description, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.LocationName, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.Demagnetisation, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(ParseDate(item.InspectDate), dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.Result, dataFont)));
                                // Single-line form of the same progress update. The value is
                                // computed before the increment, so the first row reports 0.
                                int progress = (currentIndex * 100) / totalCount;
                                Application.Current.Dispatcher.Invoke(() => frmProgressBar.Progress = progress);
                                currentIndex++;
                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Eight columns with an 8pt header and data font, one point smaller than
                        // the other layouts, and no Result column.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "ULTRASONIC FLAW INSPECTION")
                        {
                            // Create a table with 8 columns
                            PdfPTable table = new PdfPTable(8) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 10f, 16f, 10f, 10f, 10f, 10f};
                            // The proportions sum to 91, so the 15f photo column gets about 16.5%
                            // and the 16f Item Type column about 17.6%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 8, Font.BOLD);
                            // Eight labels for eight cells per row: the image plus seven text
                            // cells, the last being the parsed inspection date.
                            var columns = new[] { "Photo", "Certificate No.", "Serial No.", "Item Type", "Description", "Location", "Acceptance Criteria", "Inspected On" };

                            foreach (var col in columns)
                            {
                                PdfPCell headerCell = new PdfPCell(new Phrase(col, headerFont))
                                {
                                    BackgroundColor = BaseColor.LightGray,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE
                                };
                                table.AddCell(headerCell);
                            }

                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 8, Font.NORMAL);
                            // Add data rows
                            //for downlode  the image from the server
                            var check = InternetChecker.CheckForInternetConnection();
                            if (check)
                            {

                                Parallel.ForEach(OriginalList, item =>
                                {
                                    if (item.InspectionItemPictures?.Count > 0)
                                    {
                                        item.ItemImageBinary = CommonMethods.DownloadLogoImage(item.InspectionItemPictures[0].ThumbnailPath);
                                    }
                                });
                            }
                            foreach (var item in OriginalList)
                            {
                                Image image;
                                if (item.InspectionItemPictures != null && item.ItemImageBinary != null)
                                {
                                    image = Image.GetInstance(item.ItemImageBinary);
                                }
                                else
                                {
                                    image = Image.GetInstance("Assets\\notfound.png");
                                }

                                // Same 60-point square scaling and 5-point padding as the Visual
                                // Inspection layout, which gives the same minimum row height.
                                image.ScaleAbsolute(60f, 60f);
                                var imageCell = new PdfPCell(image)
                                {
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    Padding = 5f
                                };
                                table.AddCell(imageCell);

                                table.AddCell(new PdfPCell(new Phrase(item.CertId.ToString(), dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.SerialNo, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.ItemTypeName, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.Description, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.LocationName, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(item.AcceptCriteria, dataFont)));
                                table.AddCell(new PdfPCell(new Phrase(ParseDate(item.InspectDate), dataFont)));
                                // With 8 items this reports 0, 12, 25, 37, 50, 62, 75 and 87.
                                // Integer division drops the fractional half in 12.5, 37.5, 62.5
                                // and 87.5.
                                int progress = (currentIndex * 100) / totalCount;
                                Application.Current.Dispatcher.Invoke(() => frmProgressBar.Progress = progress);
                                currentIndex++;
                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }


                        // Nine columns with the photo first. As in the Dye pen layout, the header
                        // cells are built one by one, in the order the data loop fills them.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "MPI Items")
                        {
                            // Create a table with 9 columns
                            PdfPTable table = new PdfPTable(9) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 10f, 16f, 16f, 10f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 107, so the 16f Item Type and Description
                            // columns each get about 15% of the width.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell photoHeaderCell = new PdfPCell(new Phrase("Photo", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(photoHeaderCell);


                            PdfPCell certNoHeaderCell = new PdfPCell(new Phrase("MPI Certificate No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(certNoHeaderCell);
                            PdfPCell serialNo = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialNo);

                            PdfPCell itemTypeHeaderCell = new PdfPCell(new Phrase("Item Type", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(itemTypeHeaderCell);

                            PdfPCell descriptionHeaderCell = new PdfPCell(new Phrase("Description", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(descriptionHeaderCell);

                            PdfPCell locationHeaderCell = new PdfPCell(new Phrase("Location", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(locationHeaderCell);

                            PdfPCell demagHeaderCell = new PdfPCell(new Phrase("Demagnetisation", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(demagHeaderCell);


                            // The Area Of Testing column is filled from item.AcceptCriteria in the
                            // data loop.
                            PdfPCell areaOfTestingHeaderCell = new PdfPCell(new Phrase("Area Of Testing", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(areaOfTestingHeaderCell);

                            PdfPCell resultHeaderCell = new PdfPCell(new Phrase("Result", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(resultHeaderCell);

                            // Add data rows with filtered data
                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows
                                                                                                  //for downlode  the image from the server
                            var check = InternetChecker.CheckForInternetConnection();
                            if (check)
                            {

                                Parallel.ForEach(OriginalList, item =>
                                {
                                    if (item.InspectionItemPictures?.Count > 0)
                                    {
                                        item.ItemImageBinary = CommonMethods.DownloadLogoImage(item.InspectionItemPictures[0].ThumbnailPath);
                                    }
                                });
                            }
                            foreach (var item in OriginalList)
                            {
                                // Add the image to the first cell of the row
                                if (item.InspectionItemPictures?.Count > 0 && item.ItemImageBinary != null)
                                {
                                    var imageFile = Image.GetInstance(item.ItemImageBinary);
                                    table.AddCell(imageFile);
                                }
                                else
                                {
                                    // Handle cases with no image
                                    var imageFile = Image.GetInstance("Assets\\notfound.png");
                                    table.AddCell(imageFile);
                                }
                                // Nine cells per row with the image: certificate id, serial, item
                                // type, description, location, demagnetisation, acceptance
                                // criteria and result. This layout has no date column.
                                table.AddCell(new Phrase(item.CertId.ToString(), dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.Description, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                table.AddCell(new Phrase(item.Demagnetisation, dataFont));
                                table.AddCell(new Phrase(item.AcceptCriteria, dataFont));
                                table.AddCell(new Phrase(item.Result, dataFont));

                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Eight columns: photo, certificate, serial, item type, description,
                        // location, manufacturer and result.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Eddy Current Items")
                        {

                            PdfPTable table = new PdfPTable(8) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 10f, 16f, 16f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 97, so each 10f column gets about 10.3% and
                            // the two 16f columns about 16.5% each.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell photoHeaderCell = new PdfPCell(new Phrase("Photo", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(photoHeaderCell);


                            // The certificate column carries the Visual Certificate No. label and
                            // is filled from item.CertId.
                            PdfPCell certNoHeaderCell = new PdfPCell(new Phrase("Visual Certificate No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(certNoHeaderCell);
                            PdfPCell serialNo = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialNo);

                            PdfPCell itemTypeHeaderCell = new PdfPCell(new Phrase("Item Type", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(itemTypeHeaderCell);

                            PdfPCell descriptionHeaderCell = new PdfPCell(new Phrase("Description", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(descriptionHeaderCell);

                            PdfPCell locationHeaderCell = new PdfPCell(new Phrase("Location", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(locationHeaderCell);

                            PdfPCell Manufacturer = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(Manufacturer);

                            PdfPCell resultHeaderCell = new PdfPCell(new Phrase("Result", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(resultHeaderCell);

                            // Add data rows with filtered data
                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                            // Add data rows
                            //for downlode  the image from the server
                            var check = InternetChecker.CheckForInternetConnection();
                            // Nothing checks whether an item already holds bytes. Each run
                            // downloads again whenever the connection check passes, and the new
                            // bytes replace the old ones.
                            if (check)
                            {

                                Parallel.ForEach(OriginalList, item =>
                                {
                                    if (item.InspectionItemPictures?.Count > 0)
                                    {
                                        item.ItemImageBinary = CommonMethods.DownloadLogoImage(item.InspectionItemPictures[0].ThumbnailPath);
                                    }
                                });
                            }
                            foreach (var item in OriginalList)
                            {
                                // Add the image to the first cell of the row
                                if (item.InspectionItemPictures?.Count > 0 && item.ItemImageBinary != null)
                                {
                                    var imageFile = Image.GetInstance(item.ItemImageBinary);
                                    table.AddCell(imageFile);
                                }
                                else
                                {
                                    // Handle cases with no image
                                    var imageFile = Image.GetInstance("Assets\\notfound.png");
                                    table.AddCell(imageFile);
                                }
                                table.AddCell(new Phrase(item.CertId.ToString(), dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.Description, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                // The Manufacturer column shows ManufactureName, giving eight
                                // cells per row with the image.
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                table.AddCell(new Phrase(item.Result, dataFont));

                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Text-only layout with no photo download. It has seven columns, and the
                        // Parameter column is built from three flags on each item.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Derrick Survey Inspection")
                        {
                            PdfPTable table = new PdfPTable(7) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 10f, 10f, 10f, 10f, 10f, 16f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 76, so the 16f Parameter column gets about
                            // 21% and each 10f column about 13%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);


                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);
                            PdfPCell heightHeaderCell = new PdfPCell(new Phrase("Height", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(heightHeaderCell);

                            // The Max Static Hook Load column is filled from item.ProofLoad, and
                            // Max Rated Wind Velocity from item.WindVelocity. The units appear
                            // only in the labels; the values are printed as stored.
                            PdfPCell maxstatichookLoadHeaderCell = new PdfPCell(new Phrase("Max Static Hook Load (lbs)", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(maxstatichookLoadHeaderCell);

                            PdfPCell maxRatedWindVelocityHeaderCell = new PdfPCell(new Phrase("Max Rated Wind Velocity (knots)", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(maxRatedWindVelocityHeaderCell);

                            // This column receives the multi-line flag text built in the data
                            // loop, not a location.
                            PdfPCell LocationHeaderCell = new PdfPCell(new Phrase("Parameter", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(LocationHeaderCell);

                            PdfPCell MastPositionHeaderCell = new PdfPCell(new Phrase("Mast Position", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(MastPositionHeaderCell);

                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                            // Add data rows

                            foreach (var item in OriginalList)
                            {
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                // Null, blank or whitespace-only Height, ProofLoad and
                                // WindVelocity values are replaced with "" before they reach
                                // Phrase, which leaves an empty cell.
                                table.AddCell(new Phrase(!string.IsNullOrWhiteSpace(item.Height) ? item.Height : "", dataFont));
                                table.AddCell(new Phrase(!string.IsNullOrWhiteSpace(item.ProofLoad) ? item.ProofLoad : "", dataFont));
                                table.AddCell(new Phrase(!string.IsNullOrWhiteSpace(item.WindVelocity) ? item.WindVelocity : "", dataFont));
                                // Example: IsNameplate true, IsManufDrawing false and
                                // IsEquipInstalled true give "Nameplate On Structure\nComp.
                                // Numbers Present", two lines in one cell. All three false give an
                                // empty cell. The first two entries end in a newline so the next
                                // entry starts on its own line; the last has none, so no blank
                                // line trails the text.
                                string determineParam = "";
                                if (item.IsNameplate) determineParam += "Nameplate On Structure\n";
                                if (item.IsManufDrawing) determineParam += "Man. Drawing Available\n";
                                // IsEquipInstalled goes through Convert.ToBoolean, while the other
                                // two flags are used directly. A null value converts to false, so
                                // its line is left out.
                                if (Convert.ToBoolean(item.IsEquipInstalled)) determineParam += "Comp. Numbers Present";
                                table.AddCell(new Phrase(determineParam, dataFont));
                                table.AddCell(new Phrase(item.MastPosition, dataFont));
                                // Same truncating percentage. With 6 items the values are 0, 16,
                                // 33, 50, 66 and 83.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Twelve text columns and no photos. Several labels draw on fields whose
                        // names differ from the label; the mapping is given at the data loop.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Winch Inspection")
                        {
                            // Create a table with 12 columns
                            PdfPTable table = new PdfPTable(12) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f }; // Adjust proportions if necessary
                            // Twelve equal 7f proportions, so each column gets one twelfth of the
                            // width, about 8.3%. Only the ratio matters, not the value 7.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);


                            PdfPCell modelHeaderCell = new PdfPCell(new Phrase("Model", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(modelHeaderCell);
                            PdfPCell LocationHeaderCell = new PdfPCell(new Phrase("Location", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(LocationHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);

                            PdfPCell SWLHeaderCell = new PdfPCell(new Phrase("SWL", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(SWLHeaderCell);

                            PdfPCell wireRopeDiaHeaderCell = new PdfPCell(new Phrase("Wire Rope Dia", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(wireRopeDiaHeaderCell);

                            PdfPCell recommendedDueDateHeaderCell = new PdfPCell(new Phrase("Recommended Due Date", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(recommendedDueDateHeaderCell);

                            PdfPCell mountedVehicleRegistrationHeaderCell = new PdfPCell(new Phrase("Mounted Vehicle Registration No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(mountedVehicleRegistrationHeaderCell);

                            PdfPCell previousInspectionDateHeaderCell = new PdfPCell(new Phrase("Previous Inspection Date", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(previousInspectionDateHeaderCell);

                            PdfPCell referenceProcedureHeaderCell = new PdfPCell(new Phrase("Reference Procedure", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(referenceProcedureHeaderCell);

                            PdfPCell binnialColorHeaderCell = new PdfPCell(new Phrase("Binnial Color", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(binnialColorHeaderCell);

                            PdfPCell inspectionResultHeaderCell = new PdfPCell(new Phrase("Inspection Result", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(inspectionResultHeaderCell);


                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {

                                // Label-to-field mapping, in order: Serial No. SerialNo, Model
                                // ModelNo, Location LocationName, Manufacturer ManufactureName,
                                // SWL SafeLoad, Wire Rope Dia WireRopeDia, Recommended Due Date
                                // DateNextThExam, Mounted Vehicle Registration No. IMONumber,
                                // Previous Inspection Date DateLastThInspection, Reference
                                // Procedure AcceptCriteria, Binnial Color ClassNo, Inspection
                                // Result Result. The dates are printed as stored.
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ModelNo, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                table.AddCell(new Phrase(item.SafeLoad, dataFont));
                                table.AddCell(new Phrase(item.WireRopeDia, dataFont));
                                table.AddCell(new Phrase(item.DateNextThExam, dataFont));
                                table.AddCell(new Phrase(item.IMONumber, dataFont));
                                table.AddCell(new Phrase(item.DateLastThInspection, dataFont));
                                table.AddCell(new Phrase(item.AcceptCriteria, dataFont));
                                table.AddCell(new Phrase(item.ClassNo, dataFont));
                                table.AddCell(new Phrase(item.Result, dataFont));
                                // With 12 items the values run 0, 8, 16, 25 and so on up to 91,
                                // each truncated down by integer division.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Six text columns: Serial No., Container Type, Location, Manufacturer,
                        // Pay Load and Examination Type.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Container Inspection")
                        {
                            // Create a table with 6 columns
                            PdfPTable table = new PdfPTable(6) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 10f, 15f, 16f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 71, so the 15f and 16f columns get about 21%
                            // and 22.5% and each 10f column about 14%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);

                            PdfPCell containetTypeHeaderCell = new PdfPCell(new Phrase("Container Type", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(containetTypeHeaderCell);
                            PdfPCell LocationHeaderCell = new PdfPCell(new Phrase("Location", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(LocationHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);

                            PdfPCell payLoadHeaderCell = new PdfPCell(new Phrase("Pay Load", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(payLoadHeaderCell);

                            PdfPCell ExaminationtypeHeaderCell = new PdfPCell(new Phrase("Examination Type", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(ExaminationtypeHeaderCell);


                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {



                                // Container Type comes from ItemTypeName, Pay Load from SafeLoad
                                // and Examination Type from Type.
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                table.AddCell(new Phrase(item.SafeLoad, dataFont));
                                table.AddCell(new Phrase(item.Type, dataFont));
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }

                        // Six columns with the same width proportions as the Container layout,
                        // filled with model, manufacturer, SWL and the two boom values.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Crane Inspection")
                        {
                            // Create a table with 6 columns
                            PdfPTable table = new PdfPTable(6) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 10f, 15f, 16f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);
                            PdfPCell modelHeaderCell = new PdfPCell(new Phrase("Model", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(modelHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);

                            PdfPCell payLoadHeaderCell = new PdfPCell(new Phrase("SWL", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(payLoadHeaderCell);

                            PdfPCell ExeamtypeHeaderCell = new PdfPCell(new Phrase("Boom", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(ExeamtypeHeaderCell);
                            PdfPCell typeHeaderCell = new PdfPCell(new Phrase("Boom Type", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(typeHeaderCell);


                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {



                                // Model comes from ModelNo, SWL from SafeLoad, and Boom and Boom
                                // Type from Boom and BoomType.
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ModelNo, dataFont));
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                table.AddCell(new Phrase(item.SafeLoad, dataFont));
                                table.AddCell(new Phrase(item.Boom, dataFont));
                                table.AddCell(new Phrase(item.BoomType, dataFont));
                                // With 5 items the values are 0, 20, 40, 60 and 80.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Eight text columns. The header variables carry other names, so the label
                        // strings alone set each column's title, and the data loop fills the
                        // columns in the same order.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Planned Inspection")
                        {
                            // Create a table with 8 columns
                            PdfPTable table = new PdfPTable(8) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 15f, 16f, 10f, 10f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 96, so the two 15f columns get about 15.6%
                            // each, the 16f Manufacturer column about 16.7% and the 10f columns
                            // about 10.4%.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Item Type.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);


                            PdfPCell ResultHeaderCell = new PdfPCell(new Phrase("Serial No.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(ResultHeaderCell);

                            PdfPCell modelHeaderCell = new PdfPCell(new Phrase("Model", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(modelHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Manufacturer", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);


                            PdfPCell areaOfTestHeaderCell = new PdfPCell(new Phrase("InternalID", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(areaOfTestHeaderCell);


                            PdfPCell residualMagHeaderCell = new PdfPCell(new Phrase("Invoice", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(residualMagHeaderCell);


                            PdfPCell magneticHeaderCell = new PdfPCell(new Phrase("Norm", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(magneticHeaderCell);

                            PdfPCell thicknessHeaderCell = new PdfPCell(new Phrase("Result", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(thicknessHeaderCell);


                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {



                                // ItemTypeName, SerialNo, ModelNo, ManufactureName, InternalId,
                                // Invoice, Norm and Result fill the eight labels in order.
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.ModelNo, dataFont));
                                table.AddCell(new Phrase(item.ManufactureName, dataFont));
                                table.AddCell(new Phrase(item.InternalId, dataFont));
                                table.AddCell(new Phrase(item.Invoice, dataFont));
                                table.AddCell(new Phrase(item.Norm, dataFont));
                                table.AddCell(new Phrase(item.Result, dataFont));
                                // With 7 items the values are 0, 14, 28, 42, 57, 71 and 85.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Six text columns, filled from general item fields: Structure Name from
                        // ItemTypeName, Report Reference from SerialNo, Location on Board from
                        // LocationName, Inspection Date from InspectDate, Further Investigation
                        // from Comments and Item Where Problem Found from Description.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Anomaly Inspection")
                        {
                            // Create a table with 6 columns
                            PdfPTable table = new PdfPTable(6) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 15f, 16f, 10f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 76, so 15f is about 19.7%, 16f about 21% and
                            // 10f about 13.2% of the width.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Structure Name.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);


                            PdfPCell ResultHeaderCell = new PdfPCell(new Phrase("Report Reference #", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(ResultHeaderCell);

                            PdfPCell modelHeaderCell = new PdfPCell(new Phrase("Location on Board", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(modelHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Inspection Date", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);

                            PdfPCell areaOfTestHeaderCell = new PdfPCell(new Phrase("Further Investigation", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(areaOfTestHeaderCell);

                            PdfPCell residualMagHeaderCell = new PdfPCell(new Phrase("Item Where Problem Found", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(residualMagHeaderCell);
                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                // InspectDate is printed as stored, without ParseDate, so it
                                // appears in whatever text form the item holds.
                                table.AddCell(new Phrase(item.InspectDate, dataFont));
                                table.AddCell(new Phrase(item.Comments, dataFont));
                                table.AddCell(new Phrase(item.Description, dataFont));
                                // With 2 items the values are 0 and 50.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }
                        // Five text columns: Structure Name from ItemTypeName, CVI_ID from
                        // SerialNo, Location on Board, Inspection Date as stored, and Status.
                        if (SelectedCategories.FirstOrDefault().CategoryName == "Anomaly Visual Inspection")
                        {
                            // Create a table with 5 columns
                            PdfPTable table = new PdfPTable(5) { WidthPercentage = 100 };
                            // Set column widths
                            float[] widths = new float[] { 15f, 10f, 15f, 16f, 10f }; // Adjust proportions if necessary
                            // The proportions sum to 66, so 15f is about 22.7%, 16f about 24.2%
                            // and 10f about 15.2% of the width.
                            table.SetWidths(widths);
                            // Table headers with light grey background
                            Font headerFont = new Font(Font.HELVETICA, 9, Font.BOLD);
                            PdfPCell serialHeaderCell = new PdfPCell(new Phrase("Structure Name.", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(serialHeaderCell);


                            PdfPCell ResultHeaderCell = new PdfPCell(new Phrase("CVI_ID #", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(ResultHeaderCell);

                            PdfPCell modelHeaderCell = new PdfPCell(new Phrase("Location on Board", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(modelHeaderCell);

                            PdfPCell manufacturerHeaderCell = new PdfPCell(new Phrase("Inspection Date", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(manufacturerHeaderCell);

                            PdfPCell areaOfTestHeaderCell = new PdfPCell(new Phrase("Status if Ok/Not Ok", headerFont)) { BackgroundColor = BaseColor.LightGray };
                            table.AddCell(areaOfTestHeaderCell);


                            // Variables for progress calculation
                            int totalCount = OriginalList.Count;
                            int currentIndex = 0;

                            // Data row font
                            Font dataFont = new Font(Font.HELVETICA, 9, Font.NORMAL);  // Adjust the size as needed
                                                                                                  // Add data rows

                            foreach (var item in OriginalList)
                            {
                                table.AddCell(new Phrase(item.ItemTypeName, dataFont));
                                table.AddCell(new Phrase(item.SerialNo, dataFont));
                                table.AddCell(new Phrase(item.LocationName, dataFont));
                                table.AddCell(new Phrase(item.InspectDate, dataFont));
                                // The Status text is passed through unchanged; nothing here limits
                                // it to Ok or Not Ok.
                                table.AddCell(new Phrase(item.Status, dataFont));
                                // With a single item the only value sent is 0 before the window
                                // closes.
                                int progress = (currentIndex * 100) / totalCount;
                                // Update the UI on the main thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    frmProgressBar.Progress = progress;
                                });
                                currentIndex++;


                            }
                            document.Add(table);
                            document.Close();
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Close the progress bar window
                                frmProgressBar.Close();
                                var messageBox = new frmMessageBox
                                {
                                    Message = "PDF created successfully.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };


                                messageBox.ShowDialog();
                                Process.Start(sfdPDF.FileName);
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        // This catch receives any exception thrown in the try block, whether from
                        // file creation, image loading, a download or a helper call. The progress
                        // window is closed and the error box shown on the UI thread, which owns
                        // both. The box shows only ex.Message, and the partly written file stays
                        // on disk.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            frmProgressBar.Close();
                            MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                        });
                    }
                    finally
                    {
                        // Close runs on success and failure alike. It finishes the PDF and
                        // releases the output file opened by the FileStream above, unless an
                        // earlier Close already did so.
                        document.Close();
                    }
                });
            }
        }
        #endregion
    }
    #endregion
}
