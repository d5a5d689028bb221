/*
 * Builds an inspection docket as an A4 PDF with iTextSharp. ExecuteDocketpdf asks for a file name
 * and shows a progress window. A background task then attaches a PdfWriter, draws the logo header
 * and the item table from CreateBodySection1, and closes the document before launching the saved
 * file. Each drawing helper builds a PdfPTable, sets its total width to the space between the left
 * and right margins, and writes it at an absolute point on the writer's direct content. Vertical
 * positions come from the fixed values returned by the CalculateHeaderHeight methods, not from
 * measured content, so moving one section does not move the others.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.DAL;
using Microsoft.Win32;

// PDF LIBS
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Views;
using ITextFont = iTextSharp.text.Font;                    


namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {

        /// <summary>
        /// Draws a borderless two-column row with a "Signature:" label on the left and a multi-line
        /// signature block on the right. The row is placed at a fixed height below the top margin.
        /// With the A4 page and margins set in ExecuteDocketpdf, the row top is 842 - 72 - 680 - 20
        /// = 70 points above the page bottom. The table width is 595 - 36 - 36 = 523 points, so
        /// each column is about 261.5 points wide.
        /// </summary>
        private void CreateBodySection6(PdfWriter writer, iTextSharp.text.Document doc)
        {
            // WriteSelectedRows needs an absolute TotalWidth, because row heights cannot be
            // measured without one. That is why the width is set here before the table is written.
            PdfPTable table = new PdfPTable(2);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            table.DefaultCell.Border = 0;


            // "Signature:" label
            PdfPCell signatureLabelCell = new PdfPCell(new Phrase("Signature:"));
            signatureLabelCell.Border = 0;
            signatureLabelCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(signatureLabelCell);

            // Signature block
            PdfPCell signatureCell = new PdfPCell(new Phrase("      Signature:\n\n      Client Name: Jordan Smith\n      Client Position: bnhhh"));
            // The block is a single cell. The newlines stack the lines, and the leading spaces
            // indent each line inside the cell.
            signatureCell.Border = 0;
            signatureCell.HorizontalAlignment = Element.ALIGN_LEFT;
            table.AddCell(signatureCell);

            // Position the table where the header ended
            float tableTop = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight114() - 20;
            table.WriteSelectedRows(0, -1, doc.LeftMargin, tableTop, writer.DirectContent);
        }

        /// <summary>
        /// Gives the fixed offset from the top margin used by CreateBodySection6. It is a constant,
        /// not a measurement of what the header actually drew.
        /// </summary>
        private float CalculateHeaderHeight114()
        {
            // Fixed header height
            return 680;
        }

        /// <summary>
        /// Draws the eight-column item table under the header and splits it over as many pages as
        /// needed. Row 0 is a grey bold header. Each entry in ItemsCollection adds exactly eight
        /// cells, so each entry fills one table row. If the collection is empty, only the header
        /// row is written, at y = 615.
        /// </summary>
        private void CreateBodySection1(PdfWriter writer, iTextSharp.text.Document doc)
        {
            // Position the table where the header ended
            float tableTop = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight244() - 20;
            // WidthPercentage has no effect on absolute writing. The TotalWidth set later is what
            // gives the columns their real size.
            PdfPTable table = new PdfPTable(8);  // 8 columns
            table.WidthPercentage = 100;

            // Set the table content here
            // Add the header row
            ITextFont boldFont = new ITextFont(ITextFont.HELVETICA, 7, ITextFont.BOLD);
            PdfPCell headerIndexCell = new PdfPCell(new Phrase("SI.No", boldFont));
            headerIndexCell.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerIndexCell);
            PdfPCell headerDetailsName = new PdfPCell(new Phrase("Details", boldFont));
            headerDetailsName.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerDetailsName);
            PdfPCell headerDetailsSWL = new PdfPCell(new Phrase("RIW #", boldFont));
            headerDetailsSWL.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerDetailsSWL);
            PdfPCell headerDetailsSerialNo = new PdfPCell(new Phrase("Role", boldFont));
            headerDetailsSerialNo.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerDetailsSerialNo);
            PdfPCell headerDetailsLocation = new PdfPCell(new Phrase("Start\r\n Time", boldFont));
            headerDetailsLocation.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerDetailsLocation);
            PdfPCell headerDetailsType = new PdfPCell(new Phrase("Finish\r\n Time", boldFont));
            headerDetailsType.BackgroundColor = BaseColor.LightGray;
            table.AddCell(headerDetailsType);
            PdfPCell SafeLoadCell = new PdfPCell(new Phrase("Meal\r\n Break", boldFont));
            SafeLoadCell.BackgroundColor = BaseColor.LightGray;
            table.AddCell(SafeLoadCell);
            PdfPCell TypeCell = new PdfPCell(new Phrase("Hours\r\n Claimed", boldFont));
            TypeCell.BackgroundColor = BaseColor.LightGray;
            table.AddCell(TypeCell);

            // Add your ItemsCollection entries
            ITextFont DetailFont = new ITextFont(ITextFont.HELVETICA, 7, ITextFont.NORMAL);
            // rowIndex is declared but never read or changed below.
            int rowIndex = 0;
            foreach (var item in ItemsCollection)
            {

                table.AddCell(new Phrase(item.ItemTypeName, DetailFont));
                table.AddCell(new Phrase(item.SafeLoad, DetailFont));
                table.AddCell(new Phrase(item.SerialNo, DetailFont));
                table.AddCell(new Phrase(item.LocationName, DetailFont));
                table.AddCell(new Phrase(item.ItemTypeName, DetailFont));
                table.AddCell(new Phrase(item.SafeLoad, DetailFont));
                table.AddCell(new Phrase(item.SerialNo, DetailFont));
                table.AddCell(new Phrase(item.LocationName, DetailFont));
            }
            // Row heights depend on the column widths, so TotalWidth has to be fixed before the
            // GetRowHeight calls in the loop below. The value is 595 - 36 - 36 = 523 points on
            // this A4 page.
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Rows are drawn downward from tableTop (842 - 72 - 135 - 20 = 615).
            // WriteSelectedRows starts no new page, so rows that would pass the bottom margin are
            // written on a new page from its top margin.
            int rowStart = 0;
            // rowStart is the first row not yet written, and rowTop is the y coordinate where the
            // next batch starts. Together they carry the page-splitting state from one pass to the
            // next.
            float rowTop = tableTop;
            while (rowStart < table.Size)
            {
                int rowEnd = rowStart;
                float y = rowTop;
                // A row is always taken when it is the first of the batch, even if it is taller
                // than the space left. This guarantees progress and prevents an endless loop.
                // Example: starting at 615 with a bottom margin of 72 leaves 543 points. With
                // 20-point rows, 27 rows fit (615 - 540 = 75 ≥ 72), but a 28th would leave 55, so
                // it goes to the next page.
                while (rowEnd < table.Size && (rowEnd == rowStart || y - table.GetRowHeight(rowEnd) >= doc.BottomMargin))
                {
                    y -= table.GetRowHeight(rowEnd);
                    rowEnd++;
                }
                // The end index is exclusive, so rows rowStart through rowEnd - 1 are drawn, with
                // their top edge at rowTop.
                table.WriteSelectedRows(rowStart, rowEnd, doc.LeftMargin, rowTop, writer.DirectContent);
                rowStart = rowEnd;
                if (rowStart < table.Size)
                {
                    // A new page is started only while rows remain. Later rows then begin at 842 -
                    // 72 = 770, which leaves 698 points, or 34 rows of 20 points each.
                    doc.NewPage();
                    rowTop = doc.PageSize.Height - doc.TopMargin;
                }
            }
        }
        /// <summary>
        /// Gives the fixed header height that CreateBodySection1 subtracts from the top margin
        /// line. With the page set up in ExecuteDocketpdf, this puts the first row at 842 - 72 -
        /// 135 - 20 = 615.
        /// </summary>
        private float CalculateHeaderHeight244()
        {
            // Fixed header height
            return 135;
        }
        /// <summary>
        /// Exports the docket PDF to a file the user picks. If the dialog is cancelled, nothing is
        /// created. The progress window is created and shown on the calling UI thread. The PDF
        /// itself is built on a task started with Task.Factory.StartNew, so the window stays
        /// responsive while the file is written.
        /// </summary>
        private void ExecuteDocketpdf(object obj)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";
            if (saveFileDialog.ShowDialog() == true)
            {
                frmProgressBar f = new frmProgressBar();
                f.Progress = 0;
                f.Show();
                f.Start();
                // A4 with left and right margins of 36 points and top and bottom margins of 72
                // points. Every position computed by the section methods assumes these values.
                iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 36f, 36f, 72f, 72f);
                document.Open();
                // The task is not awaited. Any exception is handled inside the task, and the user
                // is told of success or failure from within it.
                Task.Factory.StartNew(() =>
                {
                    // Set only after the body is drawn and the success message has been shown. It
                    // decides in the finally block whether the finished file is launched.
                    bool created = false;
                    try
                    {
                        // FileMode.Create overwrites an existing file of the same name. The writer
                        // has to be attached before any of the drawing helpers run, because they
                        // all draw on writer.DirectContent.
                        PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(saveFileDialog.FileName, FileMode.Create));
                        document.Open();
                        // The logo header is drawn first, and CreateBodySection1 then positions
                        // its table at a fixed 135 points below the top margin to sit under it.
                        LogoHeader(writer, document, 20);

                        CreateBodySection1(writer, document);

                        // The progress window and the message box are WPF objects owned by the UI
                        // thread, so they are reached through the dispatcher from this worker
                        // task. Invoke blocks until the user closes the message box.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            f.Close();
                            frmMessageBox msg = new frmMessageBox { Message = "PDF created successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" };
                            msg.ShowDialog();
                        });
                        created = true;
                       
                    }
                    catch (Exception ex)
                    {
                        // The progress window is closed through the dispatcher, so it is dismissed
                        // on failure too and does not stay open.
                        Application.Current.Dispatcher.Invoke(() => f.Close());
                        MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                    }
                    finally
                    {
                        // Closing the document completes the PDF in the file. The file is launched
                        // with Process.Start only after that, so an incomplete file is never
                        // opened.
                        document.Close();
                        if (created)
                            Process.Start(saveFileDialog.FileName);
                    }
                });
            }
        }
        /// <summary>
        /// Draws the page header in two tables. The first is a three-column boxed band: an empty
        /// cell, a "DRAFT COPY" cell, and a nested cell listing the rig, job and client values read
        /// from the current session details. Below it comes a centred report title with a line of
        /// compliance text. The title parameter is not used; the title text is fixed.
        /// </summary>
        private void Header(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            // Reads the session details once. Rig, JobNo and Client are each appended directly
            // after their label.
            FetchDataDetails data = new FetchDataDetailsSession().GetDetail();

            // RigID, JobID, and ClientID table                  
            // Header section with custom table
            PdfPTable headerTable = new PdfPTable(3); // 3 columns
            headerTable.DefaultCell.BorderColor = BaseColor.Black;


            // Empty cell in the first column
            PdfPCell draftCell = new PdfPCell(new Phrase(""));
            draftCell.HorizontalAlignment = Element.ALIGN_CENTER;
            draftCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            draftCell.BorderColor = BaseColor.Black;
            draftCell.BorderWidth = 1.5f;
            // The empty first cell holds the left third of the band so that the draft notice sits
            // in the centre column.
            headerTable.AddCell(draftCell);

            // Draft cell in the second column
            PdfPCell draftCell1 = new PdfPCell(new Phrase("DRAFT COPY", new ITextFont(ITextFont.HELVETICA, 10, ITextFont.BOLD, BaseColor.Black)));
            draftCell1.HorizontalAlignment = Element.ALIGN_CENTER;
            draftCell1.VerticalAlignment = Element.ALIGN_MIDDLE;
            draftCell1.BorderColor = BaseColor.Black;
            draftCell1.BorderWidth = 1.5f;
            headerTable.AddCell(draftCell1);

            // Inner table for RigID, JobID, and ClientID
            PdfPTable innerTable = new PdfPTable(1); // 3 rows, 1 column
            innerTable.DefaultCell.Border = PdfPCell.NO_BORDER;

            PdfPCell rigCell = new PdfPCell(new Phrase("RigID:" + data.Rig, new ITextFont(ITextFont.HELVETICA, 8, ITextFont.NORMAL, BaseColor.Black)));
            rigCell.HorizontalAlignment = 0; //0=Left, 1=Centre, 2=Right
            rigCell.BorderColor = BaseColor.Black;

            innerTable.AddCell(rigCell);


            // JobID cell in the second row
            PdfPCell jobCell = new PdfPCell(new Phrase("JobID:" + data.JobNo, new ITextFont(ITextFont.HELVETICA, 8, ITextFont.NORMAL, BaseColor.Black)));
            jobCell.HorizontalAlignment = 0; //0=Left, 1=Centre, 2=Right
            jobCell.BorderColor = BaseColor.Black;
            innerTable.AddCell(jobCell);

            // ClientID cell in the third row
            PdfPCell clientCell = new PdfPCell(new Phrase("ClientID:" + data.Client, new ITextFont(ITextFont.HELVETICA, 8, ITextFont.NORMAL, BaseColor.Black)));
            clientCell.HorizontalAlignment = 0; //0=Left, 1=Centre, 2=Right
            clientCell.BorderColor = BaseColor.Black;
            innerTable.AddCell(clientCell);


            // Nesting the three-row table in one cell keeps the IDs in the band's third column. It
            // also lets the thick 1.5-point outer border frame them as a single block.
            PdfPCell combinedCell = new PdfPCell(innerTable);
            combinedCell.BorderColor = BaseColor.Black;
            combinedCell.BorderWidth = 1.5f;
            headerTable.AddCell(combinedCell);

            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The top edge is placed at the top margin line plus the table's own height. The band
            // therefore fills the margin area and its bottom edge rests at 842 - 72 = 770. This
            // works because TotalHeight is available once TotalWidth has been set on the line
            // above.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);

            // Title table below the header
            PdfPTable additionalHeaderTable = new PdfPTable(1);
            additionalHeaderTable.DefaultCell.Border = 0;

            // Creating a new cell for the title inside the additional header table
            PdfPCell titleCell = new PdfPCell(new Phrase("REPORT OF THOROUGH EXAMINATION AND / OR TEST OF LIFTING APPLICATION / ACCESSORY", new ITextFont(ITextFont.HELVETICA, 10, ITextFont.BOLD, BaseColor.Black)));
            titleCell.Border = 0;
            titleCell.HorizontalAlignment = 1;
            additionalHeaderTable.AddCell(titleCell);

            PdfPCell titleCell1 = new PdfPCell(new Phrase("This Report complies with the requirements of the Lifting Operations and Lifting Equipment Regulations 1998,LEEA,ASNT", new ITextFont(ITextFont.HELVETICA, 6, ITextFont.NORMAL, BaseColor.Black)));
            titleCell1.Border = 0;
            titleCell1.HorizontalAlignment = 1;
            additionalHeaderTable.AddCell(titleCell1);


            additionalHeaderTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Writing the additional header table below the existing header
            additionalHeaderTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin - headerTable.TotalHeight - additionalHeaderTable.TotalHeight + 50, writer.DirectContent);
        }
        /// <summary>
        /// Draws the customer box. Six label/value pairs are laid out two per line inside a
        /// bordered cell, using the session client name and the inspection date and location from
        /// data. The work order, report and purchase order values are blank strings, so those lines
        /// show only their labels.
        /// </summary>
        private void BodySection(PdfWriter writer, iTextSharp.text.Document doc, string title, ItemInspectionDataModel data)
        {
            FetchDataDetails siteData = new FetchDataDetailsSession().GetDetail();
            // Create a new header table for the first table
            float tableTop1 = doc.TopMargin - CalculateHeaderHeight() - 20;
            PdfPTable tableLayout = new PdfPTable(1);
            tableLayout.TotalWidth = doc.PageSize.Width-doc.LeftMargin - doc.RightMargin;
            //-----------------------------
            PdfPTable tableLayoutTbl1 = new PdfPTable(new float[] { 1f, 0.1f,1,1, 0.1f, 1f });
            tableLayoutTbl1.TotalWidth = tableLayout.TotalWidth;

            // Add data to the table
            string[][] rowData = new string[][]
            {
                new string[] { "Customer:", siteData.Client },
                new string[] { "Date Of Inspection:", data.InspectDate.ToString() },
                new string[] { "Work Order No:", "" },
                new string[] { "Inspection Report No:", "" },
                new string[] { "Purchased Order No:", "" },
                new string[] { "Work Location:", data.LocationName },
            };

            // Each pair adds three cells, which is half of a six-column row. Consecutive pairs
            // therefore share a line: "Customer:" and "Date Of Inspection:" sit side by side, and
            // the six pairs make three lines.
            foreach (var row in rowData)
            {               
                    // Create cells for columns 1 and 3
                    PdfPCell cell1 = new PdfPCell(new Phrase(row[0], new ITextFont(ITextFont.HELVETICA, 8f)));
                    cell1.Border = PdfPCell.NO_BORDER;
                    tableLayoutTbl1.AddCell(cell1);

                    // Create spacer cell
                    tableLayoutTbl1.AddCell(createSpacerCell());

                    PdfPCell cell2 = new PdfPCell(new Phrase(row[1], new ITextFont(ITextFont.HELVETICA, 8f)));
                    cell2.Border = PdfPCell.NO_BORDER;
                    // Only the value cell gets a 1-point bottom rule, which draws a line under
                    // each value like a form field.
                    cell2.BorderWidthBottom = 1;
                    tableLayoutTbl1.AddCell(cell2);               
            }

            // Wrap the inner table in a bordered cell
            PdfPCell wrapCell = new PdfPCell(tableLayoutTbl1);
            // FixedHeight sets the bordered box to 50 points no matter how tall the three-line
            // inner table actually is.
            wrapCell.FixedHeight = 50;
            wrapCell.BorderWidth = 1;
            tableLayout.AddCell(wrapCell);
            // Write the table
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + tableTop1, writer.DirectContent);

        }
        /// <summary>
        /// Returns a new empty, borderless cell that pads the gap between a label and its value. A
        /// new cell is created on every call, so each table position gets its own instance.
        /// </summary>
        private PdfPCell createSpacerCell()
        {
            PdfPCell cellSpacer = new PdfPCell(new Phrase(""));
            cellSpacer.Border = PdfPCell.NO_BORDER;
            return cellSpacer;
        }
        /// <summary>
        /// Gives the offset used by BodySection. It puts the customer box 90 + 20 points below the
        /// top margin line.
        /// </summary>
        private float CalculateHeaderHeight()
        {
            // Fixed header height
            return 90;
        }

        /// <summary>
        /// Draws one bordered line with a "Type of Inspection:" label and a fixed value of "None".
        /// It uses the same label/spacer/value layout as BodySection, but with three columns. The
        /// title parameter is not used.
        /// </summary>
        private void BodySection1(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            // Create a new header table for the first table
            float tableTop1 = doc.TopMargin - CalculateHeaderHeight1() - 20;
            PdfPTable tableLayout = new PdfPTable(1);
            tableLayout.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            //-----------------------------
            PdfPTable tableLayoutTbl1 = new PdfPTable(new float[] { 1f, 0.1f,1 });
            tableLayoutTbl1.TotalWidth = tableLayout.TotalWidth;

            // Add data to the table
            string[][] rowData = new string[][]
            {
                new string[] { "Type of Inspection:", "None" },
            };

            foreach (var row in rowData)
            {
                // Create cells for columns 1 and 3
                PdfPCell cell1 = new PdfPCell(new Phrase(row[0], new ITextFont(ITextFont.HELVETICA, 8f)));
                cell1.Border = PdfPCell.NO_BORDER;
                cell1.HorizontalAlignment = Element.ALIGN_LEFT;
                cell1.VerticalAlignment = Element.ALIGN_MIDDLE;
                tableLayoutTbl1.AddCell(cell1);

                // Create spacer cell
                tableLayoutTbl1.AddCell(createSpacerCell());

                PdfPCell cell2 = new PdfPCell(new Phrase(row[1], new ITextFont(ITextFont.HELVETICA, 8f)));
                cell2.Border = PdfPCell.NO_BORDER;
                cell2.HorizontalAlignment = Element.ALIGN_LEFT;
                cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
                tableLayoutTbl1.AddCell(cell2);
            }

            // Wrap the inner table in a bordered cell
            PdfPCell wrapCell = new PdfPCell(tableLayoutTbl1);
            // Set to 20 points, which fits a single line of 8-point text. Adding more pairs to
            // rowData would not make the box taller.
            wrapCell.FixedHeight = 20;
            wrapCell.BorderWidth = 1;
            tableLayout.AddCell(wrapCell);
            // Write the table
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + tableTop1, writer.DirectContent);

        }
        /// <summary>
        /// Gives the offset used by BodySection1. It places that box 145 + 20 points below the top
        /// margin line.
        /// </summary>
        private float CalculateHeaderHeight1()
        {
            // Fixed header height
            return 145;
        }

        /// <summary>
        /// Draws the item detail table with five equal columns. A 20-point bold header row
        /// (identification, quantity, description, safe working load, proof load) sits above one
        /// 100-point row filled from data. Unlike the boxed sections, its top comes straight from
        /// the page height: 842 - 72 - 100 - 20 = 650.
        /// </summary>
        private void BodySection2(PdfWriter writer, iTextSharp.text.Document doc, string title, ItemInspectionDataModel data)
        {
            // Create a new header table for the first table
            float tableTop1 = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight2() - 20;
            PdfPTable tableLayout = new PdfPTable(5);
            tableLayout.WidthPercentage = 100;
            float cellFixedHeight = 20;
            float cellFixedHeight1 = 100;
            // Create fonts for header cells
            ITextFont headerFont = new ITextFont(ITextFont.HELVETICA, 9, ITextFont.BOLD);

            // Add headers
            PdfPCell headerInspectedCell = new PdfPCell(new Phrase("I.D.NUMBER", headerFont));
            headerInspectedCell.FixedHeight = cellFixedHeight;
            tableLayout.AddCell(headerInspectedCell);

            PdfPCell headerQtyCell = new PdfPCell(new Phrase("QTY", headerFont));
            headerQtyCell.FixedHeight = cellFixedHeight;
            tableLayout.AddCell(headerQtyCell);

            PdfPCell headerDescCell = new PdfPCell(new Phrase("DESCRIPTION", headerFont));
            headerDescCell.FixedHeight = cellFixedHeight;
            tableLayout.AddCell(headerDescCell);

            PdfPCell headerPassCell = new PdfPCell(new Phrase("SWL/Payload", headerFont));
            headerPassCell.FixedHeight = cellFixedHeight;
            tableLayout.AddCell(headerPassCell);

            PdfPCell headerFailCell = new PdfPCell(new Phrase("PROOF LOAD", headerFont));
            headerFailCell.FixedHeight = cellFixedHeight;
            tableLayout.AddCell(headerFailCell);

            // Add data
            PdfPCell descriptionCell = new PdfPCell(new Phrase(data.SerialNo));
            // The 100-point fixed height leaves room for long descriptions. Text that needs more
            // space than that is not given a taller row.
            descriptionCell.FixedHeight = cellFixedHeight1;
            tableLayout.AddCell(descriptionCell);

            PdfPCell inspectedCell = new PdfPCell(new Phrase(data.Quantity));
            inspectedCell.FixedHeight = cellFixedHeight1;
            tableLayout.AddCell(inspectedCell);

            PdfPCell pass5Cell = new PdfPCell(new Phrase(data.Description));
            pass5Cell.FixedHeight = cellFixedHeight1;
            tableLayout.AddCell(pass5Cell);

            PdfPCell pass6Cell = new PdfPCell(new Phrase(data.SafeLoad));
            pass6Cell.FixedHeight = cellFixedHeight1;
            tableLayout.AddCell(pass6Cell);

            PdfPCell pass5Cell2 = new PdfPCell(new Phrase(data.ProofLoad));
            pass5Cell2.FixedHeight = cellFixedHeight1;
            tableLayout.AddCell(pass5Cell2);
            //----------------------------------------------



            tableLayout.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, tableTop1, writer.DirectContent);
        }
        /// <summary>
        /// Gives the offset used by BodySection2. It puts that table 100 + 20 points below the top
        /// margin line.
        /// </summary>
        private float CalculateHeaderHeight2()
        {
            // Fixed header height
            return 100;
        }

        /// <summary>
        /// Draws a bordered single-line box with a bold "Examined Accordance with:" label and a
        /// fixed reference text as its value. It uses the same three-cell label, spacer and value
        /// layout as BodySection1. The title parameter is not used.
        /// </summary>
        private void BodySection3(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            // Create a new header table for the first table
            float tableTop1 = doc.TopMargin - CalculateHeaderHeight3() - 20;
            PdfPTable tableLayout = new PdfPTable(1);
            tableLayout.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            //-----------------------------
            PdfPTable tableLayoutTbl1 = new PdfPTable(new float[] { 1f, -0.4f,1 });
            tableLayoutTbl1.TotalWidth = tableLayout.TotalWidth;

            // Add data to the table
            string[][] rowData = new string[][]
            {
                new string[] { "Examined Accordance with:", "NORTHWIND RIGGING AND LIFTING OPERATION-SECTION 6.6.5 DEFECTIVE EQUIPMENT" },
            };

            foreach (var row in rowData)
            {
                // The third Font argument is the style, and style 1 is iTextSharp's bold. This
                // makes the label bold while the value stays normal.
                PdfPCell cell1 = new PdfPCell(new Phrase(row[0], new ITextFont(ITextFont.HELVETICA, 8f,1)));
                cell1.Border = PdfPCell.NO_BORDER;
                cell1.HorizontalAlignment = Element.ALIGN_LEFT;
                cell1.VerticalAlignment = Element.ALIGN_MIDDLE;
                tableLayoutTbl1.AddCell(cell1);

                // Create spacer cell
                tableLayoutTbl1.AddCell(createSpacerCell());

                PdfPCell cell2 = new PdfPCell(new Phrase(row[1], new ITextFont(ITextFont.HELVETICA, 8f)));
                cell2.Border = PdfPCell.NO_BORDER;
                cell2.HorizontalAlignment = Element.ALIGN_LEFT;
                cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
                tableLayoutTbl1.AddCell(cell2);
            }

            // Wrap the inner table in a bordered cell
            PdfPCell wrapCell = new PdfPCell(tableLayoutTbl1);
            // 30 points allows for the long reference text wrapping onto a second line within its
            // column.
            wrapCell.FixedHeight = 30;
            wrapCell.BorderWidth = 1;
            tableLayout.AddCell(wrapCell);
            // Write the table
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + tableTop1, writer.DirectContent);
        }
        /// <summary>
        /// Gives the offset used by BodySection3. It places that box 300 + 20 points below the top
        /// margin line.
        /// </summary>
        private float CalculateHeaderHeight3()
        {
            // Fixed header height
            return 300;
        }


        /// <summary>
        /// Draws a bordered box holding one line of five equal, borderless cells taken from a fixed
        /// row of MPI details text. The title parameter is not used.
        /// </summary>
        private void BodySection4(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            // Create a new header table for the first table
            float tableTop1 = doc.TopMargin - CalculateHeaderHeight4() - 20;
            PdfPTable tableLayout = new PdfPTable(1);
            tableLayout.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            //-----------------------------
            PdfPTable tableLayoutTbl1 = new PdfPTable(new float[] { 1, 1, 1, 1, 1 });
            tableLayoutTbl1.TotalWidth = tableLayout.TotalWidth;

            // Add data to the table
            string[][] rowData = new string[][]
            {
                new string[] { "MPI Details:", "Done By:", "N/A", "Certification No:", "MPI Date" },


            };

            foreach (var row in rowData)
            {
                // The loop reads exactly five entries per row, which matches the five columns.
                // Every row array must therefore hold at least five strings, or indexing it
                // throws.
                for (int i = 0; i < 5; i++)
                {                    
                    PdfPCell cell = new PdfPCell(new Phrase(row[i], new ITextFont(ITextFont.HELVETICA, 8f)));
                    cell.Border = PdfPCell.NO_BORDER;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    tableLayoutTbl1.AddCell(cell);
                }
            }

            // Wrap the inner table in a bordered cell
            PdfPCell wrapCell = new PdfPCell(tableLayoutTbl1);
            wrapCell.FixedHeight = 30;
            wrapCell.BorderWidth = 1;
            tableLayout.AddCell(wrapCell);
            // Write the table
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + tableTop1, writer.DirectContent);
        }
        /// <summary>
        /// Gives the offset used by BodySection4. It puts that box 40 points below BodySection3's
        /// box.
        /// </summary>
        private float CalculateHeaderHeight4()
        {
            // Fixed header height
            return 340;
        }
        /// <summary>
        /// Draws a second five-cell MPI line with the same layout as BodySection4 but different
        /// fixed text, in which the two value slots read "N/A". The title parameter is not used.
        /// </summary>
        private void BodySection5(PdfWriter writer, iTextSharp.text.Document doc, string title)
        {
            // Create a new header table for the first table
            float tableTop1 = doc.TopMargin - CalculateHeaderHeight5() - 20;
            PdfPTable tableLayout = new PdfPTable(1);
            tableLayout.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            //-----------------------------
            PdfPTable tableLayoutTbl1 = new PdfPTable(new float[] { 1, 1, 1, 1, 1 });
            tableLayoutTbl1.TotalWidth = tableLayout.TotalWidth;

            // Add data to the table
            string[][] rowData = new string[][]
            {
                new string[] { "MPI Details:", "N/A", "Certification No:", "N/A", "MPI Date" },

            };

            foreach (var row in rowData)
            {
                // As in BodySection4, the loop reads exactly five entries, so each row array needs
                // at least five strings.
                for (int i = 0; i < 5; i++)
                {
                    PdfPCell cell = new PdfPCell(new Phrase(row[i], new ITextFont(ITextFont.HELVETICA, 8f)));
                    cell.Border = PdfPCell.NO_BORDER;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                    tableLayoutTbl1.AddCell(cell);
                }
            }

            // Wrap the inner table in a bordered cell
            PdfPCell wrapCell = new PdfPCell(tableLayoutTbl1);
            wrapCell.FixedHeight = 30;
            wrapCell.BorderWidth = 1;
            tableLayout.AddCell(wrapCell);
            // Write the table
            tableLayout.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + tableTop1, writer.DirectContent);
        }
        /// <summary>
        /// Gives the offset used by BodySection5. Each of these constants is 40 points more than
        /// the one before it (300, 340, 380), which stacks the 30-point boxes with a 10-point gap
        /// between them.
        /// </summary>
        private float CalculateHeaderHeight5()
        {
            // Fixed header height
            return 380;
        }
    }
}
