using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Color = System.Drawing.Color;
using Image = iTextSharp.text.Image;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Security.Policy;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel,IDisposable
    {
        #region pdf export 
        private void Header2(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            FetchDataDetailsSession fetchData = new FetchDataDetailsSession();
            FetchDataDetails selectedRowData = fetchData.GetDetail();
            PdfPTable headerTable = new PdfPTable(1);

            Phrase headerTextPhrase = new Phrase();
            headerTextPhrase.Add(new Chunk("DRAFT\nLOAD TEST REPORT",
               new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 18, iTextSharp.text.Font.BOLD, BaseColor.Black)));

            PdfPCell headerTextCell = new PdfPCell(headerTextPhrase);
            headerTextCell.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTextCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            headerTextCell.Border = PdfPCell.NO_BORDER;

            // Set the fixed height for the cell to increase the height of the header
            float fixedHeaderHeight = 40f; // Adjust the value as needed
            // The fixed height also becomes the table's TotalHeight, which is what the Y offset
            // below depends on.
            headerTextCell.FixedHeight = fixedHeaderHeight;

            headerTable.AddCell(headerTextCell);
            // TotalWidth must be set before the table is written, because absolute writes need it
            // and TotalHeight is measured at this width.
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // WriteSelectedRows takes the top edge of the table, so adding TotalHeight puts the
            // header inside the top margin with its bottom on the margin line. On A4 with a 72 pt
            // top margin and a 40 pt header, the top is 842 - 72 + 40 = 810 and the bottom is 770.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);
        }
        private void BodySectionWithTwoColumns11(PdfWriter writer, iTextSharp.text.Document doc, string title, ItemInspectionDataModel data)
        {
            FetchDataDetailsSession fetchData = new FetchDataDetailsSession();
            FetchDataDetails selectedRowData = fetchData.GetDetail();

            // Main table with one column
            PdfPTable mainTable = new PdfPTable(1);
            mainTable.WidthPercentage = 100;

            // Cell to hold the nested table
            PdfPCell mainCell = new PdfPCell();
            mainCell.Border = PdfPCell.NO_BORDER;

            // Nested table with two columns and a fixed cell height
            PdfPTable nestedTable = new PdfPTable(2);
            nestedTable.WidthPercentage = 100;
            float fixedRowHeight = 30; // Set the fixed height for each row
            nestedTable.DefaultCell.FixedHeight = fixedRowHeight;

            // First row
            PdfPCell cell1 = new PdfPCell(new Phrase("Project No:"));
            cell1.VerticalAlignment = Element.ALIGN_TOP;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            nestedTable.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase("Report No:"));
            cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell2.HorizontalAlignment = Element.ALIGN_LEFT;
            nestedTable.AddCell(cell2);

            // Add the nested table to the main cell
            mainCell.AddElement(nestedTable);

            // Add the main cell to the main table
            mainTable.AddCell(mainCell);

            // Add another cell with some content below the nested table
            PdfPCell bottomCell = new PdfPCell(new Phrase("Additional Content Below Nested Table"));
            mainTable.AddCell(bottomCell);

            // Add the main table to the document
            doc.Add(mainTable);
        }
        private void CreatePdfTableWithSixRowsAndTwoCells(PdfWriter writer, iTextSharp.text.Document doc, string title, ItemInspectionDataModel data)
        {
            FetchDataDetailsSession fetchData = new FetchDataDetailsSession();
            FetchDataDetails selectedRowData = fetchData.GetDetail();

            // Table with six rows and two columns
            PdfPTable table = new PdfPTable(2);
            // Cells fill left to right in pairs. Twelve cells make six complete rows, so every row
            // needs exactly two cells, including the blank ones.
            table.WidthPercentage = 100;

            // Row 1
            table.AddCell(new PdfPCell(new Phrase("Project No:")));
            table.AddCell(new PdfPCell(new Phrase("Report No:")));

            // Row 2
            table.AddCell(new PdfPCell(new Phrase("Client:" +selectedRowData.Rig)));
            // The blank cell keeps the following labels in their own rows.
            table.AddCell("");// no column so blank

            // Row 3
            table.AddCell(new PdfPCell(new Phrase("Vessel / Item:")));
            table.AddCell(new PdfPCell(new Phrase("Date of Test:" +data.InspectDate)));

            // Row 4
            table.AddCell(new PdfPCell(new Phrase("Location of Test:" +data.LocationName)));
            table.AddCell(new PdfPCell(new Phrase("Load Cell / Pressure Gauge:N/A")));

            // Row 5
            table.AddCell(new PdfPCell(new Phrase("Reference Procedure:")));
            table.AddCell(new PdfPCell(new Phrase("Measurement Reading:N/A")));

            // Row 6
            table.AddCell(new PdfPCell(new Phrase("Drawing Reference:N/A")));
            table.AddCell(new PdfPCell(new Phrase("")));

            // Add the table to the document
            doc.Add(table);
        }
        private void BodySectionPdf11(PdfWriter writer, iTextSharp.text.Document doc, string title, ItemInspectionDataModel data)
        {
            // Calculate the top position of the second table using the height of the first table
                float yPosition = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight211() - 20; // Adjust the gap as needed

            PdfPTable table = new PdfPTable(5); // Five columns
            table.WidthPercentage = 100;

            float headerCellHeight = 20f; // Adjust the header cell height as needed
            float dataCellHeight = 100f; // Adjust the data cell height as needed

            iTextSharp.text.Font headerFont = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 9, iTextSharp.text.Font.BOLD);
            // Create the table with the headers
            float[] columnWidths = new float[] { 2f, 1f, 3f, 2f, 3f }; // Adjust the widths as per your requirement
            PdfPTable headerTable = new PdfPTable(columnWidths);
            table.WidthPercentage = 100;

            // Add headers
            PdfPCell cell1 = new PdfPCell(new Phrase("Equipment ID", headerFont));
            cell1.FixedHeight = headerCellHeight;
            cell1.HorizontalAlignment = Element.ALIGN_CENTER;
            // Header cells go in the same column order as the data cells below: ID, description,
            // SWL, percentage and proof load.
            table.AddCell(cell1);
            PdfPCell cell2 = new PdfPCell(new Phrase("Description of Items Inspected", headerFont));
            cell2.FixedHeight = headerCellHeight;
            cell2.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell2);
            PdfPCell cell3 = new PdfPCell(new Phrase("SWL", headerFont));
            cell3.FixedHeight = headerCellHeight;
            cell3.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase("% Above SWL", headerFont));
            cell4.FixedHeight = headerCellHeight;
            cell4.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell4);
            PdfPCell cell5 = new PdfPCell(new Phrase("Proof Load Applied", headerFont));
            cell5.FixedHeight = headerCellHeight;
            cell5.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell5);
            // Add data cells
            PdfPCell cell6 = new PdfPCell(new Phrase(""));
            cell6.FixedHeight = dataCellHeight;
            table.AddCell(cell6);
            PdfPCell cell7 = new PdfPCell(new Phrase(data.Description));
            cell7.FixedHeight = dataCellHeight;
            table.AddCell(cell7);
            PdfPCell cell8 = new PdfPCell(new Phrase(data.SafeLoad));
            cell8.FixedHeight = dataCellHeight;
            table.AddCell(cell8);
            PdfPCell cell9 = new PdfPCell(new Phrase(data.PctSafeLoad));
            cell9.FixedHeight = dataCellHeight;
            table.AddCell(cell9);
            PdfPCell cell10 = new PdfPCell(new Phrase(data.ProofLoad));
            cell10.FixedHeight = dataCellHeight;
            table.AddCell(cell10);

            // Set the width of the table
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the table to the document
            table.WriteSelectedRows(0, -1, doc.LeftMargin, yPosition, writer.DirectContent);
        }
        private float CalculateHeaderHeight211()
        {
            float cellHeight = 20; // Adjust the cell height as needed
            // Four header rows at 20 pt each.
            float rowCount = 4; // Number of rows in the header
            float tableSpacingBefore = 2; // Adjust the spacing as needed

            // Gives 20 * 4 + 2 = 82 pt reserved for the header block above the load table.
            return (cellHeight * rowCount) + tableSpacingBefore;
        }
        private void CreateBodySectionWithImages(iTextSharp.text.Document doc, PdfWriter writer, ItemInspectionDataModel data)
        {
            // Calculate the top position of the second table using the height of the first table
            float yPosition = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight212() - 20; // Adjust the gap as needed

            // Create a new PdfPTable with one column
            PdfPTable table = new PdfPTable(1);
            // The width is set before any rows are added, so TotalHeight is available at the
            // result table's placement below.
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create the outer table with one column for rows
            foreach (var item in new[] { data })
            {
                // Create the inner table with two columns for cells
                PdfPTable innerTable = new PdfPTable(2);

                // Loop through each picture
                int totalPictures = item.InspectionItemPictures.Count;
                // Two pictures per row, rounded up. For example, 5 pictures give 3 rows and leave
                // the last right-hand slot for the else branch. 0 pictures give no rows.
                int rows = (int)Math.Ceiling(totalPictures / 2.0);

                for (int i = 0; i < rows; i++)
                {
                    // Rows are built directly as PdfPRow and bypass AddCell. A slot left unset
                    // stays null, which happens when a thumbnail path is null or empty.
                    PdfPRow row = new PdfPRow(new PdfPCell[2]);

                    int index1 = i * 2;
                    if (index1 < totalPictures)
                    {
                        string imagePath1 = item.InspectionItemPictures[index1].ThumbnailPath;
                        if (!string.IsNullOrEmpty(imagePath1))
                        {
                            Image image1 = Image.GetInstance(imagePath1);
                            // ScaleToFit keeps the aspect ratio. The longer side becomes at most
                            // 150 pt, so row height follows the tallest picture in the row.
                            image1.ScaleToFit(150, 150); // Resize image to fit the cell

                            PdfPCell picCell1 = new PdfPCell(image1);
                            picCell1.Padding = 5; // Add padding to the cell
                            row.GetCells()[0] = picCell1;
                        }
                    }
                    else
                    {
                        // Add an empty cell if there are not enough pictures for the row
                        PdfPCell emptyCell = new PdfPCell(new Phrase());
                        emptyCell.Padding = 5; // Add padding to the cell
                        row.GetCells()[1] = emptyCell;
                    }

                    int index2 = i * 2 + 1;
                    if (index2 < totalPictures)
                    {
                        string imagePath2 = item.InspectionItemPictures[index2].ThumbnailPath;
                        if (!string.IsNullOrEmpty(imagePath2))
                        {
                            Image image2 = Image.GetInstance(imagePath2);
                            image2.ScaleToFit(150, 150); // Resize image to fit the cell

                            PdfPCell picCell2 = new PdfPCell(image2);
                            picCell2.Padding = 5; // Add padding to the cell
                            row.GetCells()[1] = picCell2;
                        }
                    }
                    else
                    {
                        // Add an empty cell if there are not enough pictures for the row
                        PdfPCell emptyCell = new PdfPCell(new Phrase());
                        emptyCell.Padding = 5; // Add padding to the cell
                        row.GetCells()[1] = emptyCell;
                    }

                    innerTable.Rows.Add(row);
                }

                // Wrap the inner table in a cell and add it to the main table
                PdfPCell wrapperCell = new PdfPCell(innerTable);
                wrapperCell.Border = PdfPCell.NO_BORDER;
                table.AddCell(wrapperCell);
            }

            // Everything on this page is written at absolute positions, so it never causes a page
            // break. A taller picture table pushes the result, inspector and footer blocks further
            // down the same page.
            table.WriteSelectedRows(0, -1, doc.LeftMargin, yPosition, writer.DirectContent);

            // Create a new table for the result paragraph
            PdfPTable resultTable = new PdfPTable(1);
            resultTable.WidthPercentage = 100;
            PdfPCell resultCell = new PdfPCell();
            resultCell.FixedHeight = 80; // Adjust the fixed height as needed
            resultCell.AddElement(new Paragraph("Inspection Result / Remarks:\nSatisfactory \n\nComments:\nFunction test performed",
                new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 10, iTextSharp.text.Font.NORMAL)));
            resultTable.AddCell(resultCell);

            resultTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The result box sits 6 pt below the bottom of the picture table and is 80 pt tall.
            resultTable.WriteSelectedRows(0, -1, doc.LeftMargin, yPosition - table.TotalHeight - 6, writer.DirectContent);

            // 90 = 6 pt gap + 80 pt result box + 4 pt gap. The inspector block starts just below
            // the result box.
            float yPosition2 = yPosition - table.TotalHeight - 90;


           

            // Create a new table for the inspector details
            PdfPTable imageTable1 = new PdfPTable(1);
            imageTable1.WidthPercentage = 100;

            // Create a nested table for the name and signature cells
            PdfPTable nestedTable = new PdfPTable(2);
            iTextSharp.text.Font f = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 10, iTextSharp.text.Font.NORMAL);
            nestedTable.WidthPercentage = 100;
            float cellHeight1 = 70; // Adjust the cell height as needed
            // Left cell
            PdfPCell leftCell = new PdfPCell();
            leftCell.FixedHeight = cellHeight1;
            // Right cell
    
            PdfPCell rightCell = new PdfPCell();
            rightCell.FixedHeight = cellHeight1;


            // Add the inspector's name and qualification to the left cell
            leftCell.AddElement(new Paragraph("Name    :    John Sample\nQualification     :     Inspector", f));
           // Add the signature and date to the right cell
            rightCell.AddElement(new Paragraph("Sign: " +"\n\nDate:" +data.InspectDate, f));
            nestedTable.AddCell(leftCell);
            nestedTable.AddCell(rightCell);
            imageTable1.AddCell(nestedTable);

            // Set the width of the table
            imageTable1.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the table to the document
            imageTable1.WriteSelectedRows(0, -1, doc.LeftMargin, yPosition2, writer.DirectContent);
            // 170 = 90 to the inspector block + 70 pt inspector cells + 10 pt gap. With no items,
            // the picture table height is 0 and this lands at 550 - 170 = 380.
            float yPosition3 = yPosition - table.TotalHeight - 170;

            // Create a new table for the employer address and footer
            PdfPTable imageTable = new PdfPTable(1);
            imageTable1.WidthPercentage = 100;

            PdfPCell cell1 = new PdfPCell();
            cell1.FixedHeight = 25; // Adjust the fixed height as needed
   
            cell1.AddElement(new Paragraph("Name & Address of the Employer   :    Northgate Business Park, Unit 7",
                new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 9, iTextSharp.text.Font.NORMAL)));
            imageTable.AddCell(cell1);

    
            PdfPCell cell2 = new PdfPCell();
      
            cell2.FixedHeight = 40; // Adjust the fixed height as needed
            cell2.AddElement(new Paragraph("report footer statement.\ncopyright & term condition details.\ndetails here to put at the certificates bottom",
                new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 7, iTextSharp.text.Font.NORMAL)));
            imageTable.AddCell(cell2);

            // Set the width of the table
            imageTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the table to the document
            imageTable.WriteSelectedRows(0, -1, doc.LeftMargin, yPosition3, writer.DirectContent);
        }
        private float CalculateHeaderHeight212()
        {
            float pictureTableHeight = 200; // Adjust the height as needed

            return pictureTableHeight;
        }
        #endregion
        #region Pdf export
        private void ExecuteAddpdf22(object obj)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                LiftingGear_Windows.Views.frmProgressBar progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();

                // Create a new PDF document
                iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 36, 36, 72, 72);
                // FileMode.Create overwrites an existing file of the same name. The stream is
                // closed by document.Close at the end of the export.
                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(saveFileDialog.FileName, FileMode.Create));
                // The document is opened on the UI thread before the background task starts. Every
                // layout method below writes into this one open document.
                document.Open();

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string documentTitle = "Corrective Action Reports";
                        foreach (var item in ItemsCollection)
                        {
                            // Subcategory ids 2 and 39 each select their own section sequence. Any
                            // other id falls through to the default layout. Id 39 is the load-test
                            // layout.
                            if (SelectedSubCategory == 2)
                            {
                                Header1(writer, document, documentTitle);
                                BodySectionWithThreeColumns(writer, document, documentTitle, item);
                                BodySectionWithTwoColumns(writer, document, documentTitle, item);
                                BodySectionWithTwoColumns1(writer, document, documentTitle, item);
                                BodySectionPdf(writer, document, documentTitle, item);
                                BodySectionPdf1(writer, document, documentTitle, item);
                                BodySectionWithTwoRows(writer, document, documentTitle);
                            }
                            else if (SelectedSubCategory == 39)
                            {
                                Header2(writer, document, documentTitle);
                                CreatePdfTableWithSixRowsAndTwoCells(writer, document, documentTitle, item);
                                BodySectionPdf11(writer, document, documentTitle, item);
                                CreateBodySectionWithImages(document, writer, item);
                            }
                            else
                            {
                                Header(writer, document, documentTitle);
                                BodySection(writer, document, documentTitle, item);
                                BodySection1(writer, document, documentTitle);
                                BodySection2(writer, document, documentTitle, item);
                                BodySection3(writer, document, documentTitle);
                                BodySection4(writer, document, documentTitle);
                                BodySection5(writer, document, documentTitle);
                                BodySection6(writer, document, documentTitle);
                                BodySection7(writer, document, documentTitle);
                                BodySection8(writer, document, documentTitle);
                                BodySection9(writer, document, documentTitle);
                                BodySection10(writer, document, documentTitle);
                                BodySection11(writer, document, documentTitle);
                            }

                            // A new page is started only between items, so the last item does not
                            // leave a trailing blank page. IndexOf returns the first match, so
                            // this test relies on each item appearing once.
                            if (ItemsCollection.IndexOf(item) < ItemsCollection.Count - 1)
                            {
                                document.NewPage();
                            }
                        }

                        // Close flushes and closes the file. It must happen before Process.Start
                        // opens it.
                        document.Close();
                        // The progress window and message box belong to the UI thread, so they are
                        // touched only through the dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox mbox = new frmMessageBox
                            {
                                Message = "PDF created successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            mbox.ShowDialog();
                            // Opens the saved file with the program registered for its extension.
                            // This runs only after the message box is dismissed.
                            Process.Start(saveFileDialog.FileName);
                        });
                    }
                    catch (Exception ex)
                    {
                        if (document.IsOpen())
                        {
                            try { document.Close(); } catch (Exception) { }
                        }
                        Application.Current.Dispatcher.Invoke(() => progressBar.Close());
                        MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                    }
                });
            }
        }
        #endregion
        private void ExecuteGenerateCertificate(object obj)
        {
            // Only the first selected category is checked. A null selection list is treated the
            // same as nothing selected.
            var selectedCategory = SelectedCategories?.FirstOrDefault();
            var selectedSubCategory = SelectedSubCategory;

            if (selectedCategory == null )
            {
                MessageBox.Show("Please select Category and Subcategory.");
                return;
            }

            // Exact, case-sensitive name match. Any other category stops here.
            if (selectedCategory.CategoryName != "Test & Visual Items")
            {
                MessageBox.Show("Invalid category selected.");
                return;
            }

            // Routing depends on the subcategory's name, not its id. Names other than the two
            // below show the message instead.
            string subCategoryName = GetSubCategoryNameById(selectedSubCategory);

            if (subCategoryName == "Test Item Register")
            {
                ExecuteAddTestPdf(obj);
            }
            else if (subCategoryName == "Visual Items Register")
            {
                ExecuteAddVisualpdf(obj);
            }
            else
            {
                MessageBox.Show("No certificates to display.");
            }
        }


    }
}
