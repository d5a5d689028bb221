/*
 * Writes a multi-page PDF report for a liquid penetrant test, one A4 page per record in
 * OriginalList. Each page is built from a stack of full-width iTextSharp tables added in a fixed
 * order, top to bottom: header, item, material, consumables, procedure, comments, result,
 * signature blocks and a fine-print footer paragraph. The layout loop runs on a thread-pool thread
 * through Task.Run. Progress is pushed back to a WPF window through the application dispatcher.
 * The document is closed only after that loop has finished, which completes and writes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using Image = iTextSharp.text.Image;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Creates or overwrites fileName with the report and completes after the document is
        /// closed. Job-wide values come from GetJobContextInfo, and technician values come from
        /// GetInspectorInfoById for each record's InspectorId.
        /// </summary>
        public async Task GenerateItemInspectionReportPDFAsync(string fileName)
        {
            // Returning here, before the FileStream is opened, means an empty or null list leaves
            // no file on disk at all, not even an empty one.
            if (OriginalList == null || OriginalList.Count == 0)
                return;

            // This flag is captured by the loop lambda and cleared after the first record, so a
            // page break is only inserted between records and never before the first page.
            bool isFirstItem = true;

            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                // A4 with 48pt margins on every side; every table below uses WidthPercentage 100,
                // so it spans the page width inside these margins.
                var doc = new Document(PageSize.A4, 48f, 48f, 48f, 48f);                
                // The writer must be bound to the document and stream before Open, otherwise
                // nothing added later reaches the file.
                var writer = PdfWriter.GetInstance(doc, fs);

                //Footer
                writer.PageEvent = new FooterCommon();
                // The page event is registered before Open, so the writer raises it for the first
                // page as well as every page that NewPage starts later.
                doc.Open();

                // Fonts
                var bold = FontFactory.GetFont("Arial", 9, Font.BOLD, new BaseColor(0xd9, 0x54, 0x25));
                // The fonts are created once and shared by every page: bold, with its custom
                // colour, is used for labels, normal for values, heading for the test title,
                // valueFont for signature placeholders and valueFont5 for the footer text.
                var normal = FontFactory.GetFont("Arial", 9, Font.NORMAL, BaseColor.Black);
                var heading = FontFactory.GetFont("Arial", 12, Font.BOLD, BaseColor.Black);
                var valueFont = FontFactory.GetFont("Arial", 10, Font.BOLD);
                // 5pt font used only for the reportFooter paragraph at the bottom of each page.
                var valueFont5 = FontFactory.GetFont("Arial", 5, Font.UNDEFINED, BaseColor.Black);

                // The progress window is created and shown here on the calling thread, before
                // Task.Run, so it belongs to the UI thread; later updates must go through the
                // dispatcher.
                var progressBar = new frmProgressBar();
                progressBar.Show();

                int totalItems = OriginalList.Count;
                // This keeps the progress divisor non-zero; with the early return above, Count is
                // at least 1 when this line runs.
                if (totalItems <= 0) totalItems = 1;
                int currentItem = 0;
                try
                {
                // All layout work runs on a pool thread so the UI stays responsive. The document
                // is only touched from this thread until the await returns and Close runs.
                await Task.Run(() =>
                {
                    foreach (var currentItemRecord in OriginalList)
                    {
                        // Every record after the first starts on a fresh page, so each item gets
                        // its own page even if the previous one ended part-way down.
                        if (!isFirstItem)
                        {
                            doc.NewPage(); // New page for every new item
                        }
                        isFirstItem = false;

                        // ----------------- HEADER TABLE ------------------------
                        // Outer table with 2 columns - left (70%) and right (30%)
                        var Main_upper_row_table = new PdfPTable(2) { WidthPercentage = 100 };
                        // Relative widths: 70 and 30 split the full table width, so the left block
                        // takes 70% and the right block 30%.
                        Main_upper_row_table.SetWidths(new float[] { 70, 30 });

                        // Get all context data at once - FAST!
                        var jobContext = GetJobContextInfo();
                        // This can return null. The technician name and signature sections below
                        // check for that and print "Not assigned" or "Signature Not Available"
                        // instead.
                        var inspectorInfo = GetInspectorInfoById(currentItemRecord.InspectorId);

                        #region Main 2 column table For Left table           
                        var leftTable = new PdfPTable(2) { WidthPercentage = 100 };
                        // Inner 2-column grid for customer, project, location and PO, with labels
                        // in the 35% column and values in the 65% column.
                        leftTable.SetWidths(new float[] { 35, 65 });

                        // Helper function to add row
                        void AddRightRow(string label, string value)
                        {
                            // AddRightRow writes into leftTable. The cells are borderless, so only
                            // the border of the wrapping leftCell shows around the whole block.
                            leftTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = Rectangle.NO_BORDER });
                            leftTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = Rectangle.NO_BORDER });
                        }

                        AddRightRow("CUSTOMER:", SafeText(jobContext.ClientName));
                        AddRightRow("PROJECT/RIG:", SafeText(jobContext.RigName));
                        AddRightRow("LOCATION:", SafeText(currentItemRecord.LocationName));
                        AddRightRow("PO NO:", SafeText(jobContext.PoNumber));

                        // Wrap left table into one cell
                        var leftCell = new PdfPCell(leftTable)
                        {
                            Padding = 5,                        
                        };
                        #endregion

                        #region Main 2 column table for right table
                        var rightTable = new PdfPTable(2) { WidthPercentage = 100 };
                        rightTable.SetWidths(new float[] { 45, 55 });

                        // AddLeftRow writes into rightTable, which holds the job number and report
                        // date.
                        void AddLeftRow(string label, string value)
                        {
                            rightTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = Rectangle.NO_BORDER });
                            rightTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = Rectangle.NO_BORDER });
                        }

                        AddLeftRow("JOB NO:", SafeText(jobContext.JobNumber));
                        // The report date is the generation time on this machine, independent of
                        // the record's inspection date.
                        AddLeftRow("DATE OF REPORT:", SafeText(DateTime.Now.ToString("dd-MMM-yyyy")));

                        // right table
                        var rightCell = new PdfPCell(rightTable)
                        {
                            Padding = 5,
                        };
                        #endregion

                        // Add both tables inside outer table
                        Main_upper_row_table.AddCell(leftCell);
                        // Cells fill left to right, so leftCell must be added first to land in the
                        // 70% column.
                        Main_upper_row_table.AddCell(rightCell);

                        // Add table to doc
                        doc.Add(Main_upper_row_table);

                        //---------------------------------------------------------------------------------------

                        //---------------------------------- Item Type / Asset ID ---------------------------
                        // Item_asset_row_table with 2 columns - left (70%) and right (30%)
                        var item_asset_row_table = new PdfPTable(2) { WidthPercentage = 100 };
                        item_asset_row_table.SetWidths(new float[] { 70, 30 });

                        // Left Cell with Multiple Chunks
                        PdfPCell leftHeaderRow = new PdfPCell(new Phrase())
                        {
                            Padding = 6,
                        };
                        // Calling AddElement switches the cell to composite mode, in which the
                        // empty Phrase passed to the constructor is ignored. Each added element is
                        // then laid out as its own block, so the label and value sit one above the
                        // other rather than on one line.
                        leftHeaderRow.AddElement(new Chunk("Item Type / Description: ", bold));
                        leftHeaderRow.AddElement(new Chunk(SafeText(currentItemRecord.Description), normal));

                        // Right Cell with Multiple Chunks
                        PdfPCell rightHeaderRow = new PdfPCell(new Phrase())
                        {
                            Padding = 6,
                        };
                        rightHeaderRow.AddElement(new Chunk("Asset ID: ", bold));
                        rightHeaderRow.AddElement(new Chunk(SafeText(currentItemRecord.AssetID), normal));

                        // Add to table
                        item_asset_row_table.AddCell(leftHeaderRow);
                        item_asset_row_table.AddCell(rightHeaderRow);
                        doc.Add(item_asset_row_table);

                        //-----------------------------------------------------------------------------------------

                        //------------------------------- Material | Surface condition | Test Temperature ------
                        // info_row_table with 4 columns - 25 * 4
                        var material_row_table = new PdfPTable(4) { WidthPercentage = 100 };
                        // Four equal columns, filled two label/value pairs per row; the 12 cells
                        // below make 3 rows.
                        material_row_table.SetWidths(new float[] { 25, 25, 25, 25 });
                        // Row 1 – Labels
                        material_row_table.AddCell(new PdfPCell(new Phrase("MATERIAL:", bold)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.Material), normal)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase("Surface Condition:", bold)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.Condition), normal)) { Padding = 5 });

                        // Row 2 – Values
                        material_row_table.AddCell(new PdfPCell(new Phrase("Test Temperature:", bold)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.Temperature), normal)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase("Inspection Date:", bold)) { Padding = 5 });                    
                        // Parsable dates are reformatted to dd-MMM-yyyy using the current
                        // culture's parsing rules. A non-blank value that fails to parse, such as
                        // "TBC", is printed verbatim, and a null or whitespace value prints "NA".
                        string formattedDate = DateTime.TryParse(currentItemRecord.InspectDate, out DateTime inspectDateValue) ? inspectDateValue.ToString("dd-MMM-yyyy") : string.IsNullOrWhiteSpace(currentItemRecord.InspectDate) ? "NA" : currentItemRecord.InspectDate;                    
                        material_row_table.AddCell(new PdfPCell(new Phrase(formattedDate, normal)) { Padding = 5 });                    
                        
                        material_row_table.AddCell(new PdfPCell(new Phrase("Illumination:", bold)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.Installation), normal)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase("Serial Number:", bold)) { Padding = 5 });
                        material_row_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.SerialNo), normal)) { Padding = 5 });
                        doc.Add(material_row_table);
                        //------------------------------------------------------------------------------

                        //----------------------- Liquid Penetrant Test ---------------------------------
                        var penetrant_row_table = new PdfPTable(1) { WidthPercentage = 100 };
                        // The title is a single centred cell in its own one-column table, so it
                        // gets a full-width bordered band.
                        PdfPCell headerCell = new PdfPCell(new Phrase("Liquid Penetrant Test", heading))
                        {
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            Padding = 8
                        };
                        penetrant_row_table.AddCell(headerCell);
                        doc.Add(penetrant_row_table);

                        var material_row1_table = new PdfPTable(5) { WidthPercentage = 100 };
                        // Five equal columns. Row 1 holds the three column headers plus the
                        // surface preparation label and value. The three Rowspan=3 cells then fill
                        // columns 1 to 3 of rows 2 to 4. The label/value pairs for dwell time,
                        // removal method and developing time land in columns 4 and 5 of those
                        // three rows.
                        material_row1_table.SetWidths(new float[] { 20, 20, 20, 20, 20 });
                        // Column headers
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Consumables", bold)) { Padding = 5 });
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Make/Type", bold)) { Padding = 5 });
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Batch No.", bold)) { Padding = 5 });
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Surface preparations", bold)) { Padding = 5 });
                        // This value cell completes row 1; without it the rowspan cells would
                        // start in column 5 and the grid would shift.
                        material_row1_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.Preperation), normal)) { Padding = 5 });

                        // Consumables column merged vertically (rowspan=3)
                        var developerCell = new PdfPCell(new Phrase(SafeText(currentItemRecord.Consumables), normal))
                        {
                            // Spanning three rows makes this cell as tall as the dwell, removal
                            // and developing rows combined, with the text vertically centred.
                            Rowspan = 3,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            Padding = 5
                        };
                        material_row1_table.AddCell(developerCell);

                        // Make/Type column merged vertically
                        var developerMakeCell = new PdfPCell(new Phrase(SafeText(currentItemRecord.MakeType), normal))
                        {
                            Rowspan = 3,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            Padding = 5
                        };
                        material_row1_table.AddCell(developerMakeCell);

                        // Batch No column merged vertically
                        var developerBatchCell = new PdfPCell(new Phrase(SafeText(currentItemRecord.BatchNumber), normal))
                        {
                            Rowspan = 3,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            Padding = 5
                        };
                        material_row1_table.AddCell(developerBatchCell);

                        // Dwell Time row (label + value next to merged cell)
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Dwell Time", bold)) { Padding = 5 });
                        // These two cells sit in columns 4 and 5 because columns 1 to 3 of this
                        // row are already occupied by the merged cells.
                        material_row1_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.DwellTime), normal)) { Padding = 5 });

                        // Excess Penetrant Removal Method row
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Excess Penetrant Removal Method", bold)) { Padding = 5 });
                        material_row1_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.RemovalMethod), normal)) { Padding = 5 });

                        // Developing time row
                        material_row1_table.AddCell(new PdfPCell(new Phrase("Developing time", bold)) { Padding = 5 });
                        material_row1_table.AddCell(new PdfPCell(new Phrase(SafeText(currentItemRecord.DevTime), normal)) { Padding = 5 });

                        // Add table to doc
                        doc.Add(material_row1_table);
                        //-------------------------------------------------------------------

                        //--------------------------  Procedure | Technique | Other ----------
                        var technique_procedure_row_table = new PdfPTable(1) { WidthPercentage = 100 };

                        // Chunks added to one Phrase flow on the same line, unlike the AddElement
                        // cells above, so label and value appear side by side.
                        Phrase procedurePhrase = new Phrase();
                        procedurePhrase.Add(new Chunk("Procedure No.: ", bold));
                        procedurePhrase.Add(new Chunk(SafeText(currentItemRecord.TestProcedureNumber), normal));
                        technique_procedure_row_table.AddCell(new PdfPCell(procedurePhrase) { Padding = 5 });

                        Phrase techniquePhrase = new Phrase();
                        techniquePhrase.Add(new Chunk("Technique: ", bold));
                        techniquePhrase.Add(new Chunk(SafeText(currentItemRecord.Technique), normal));
                        technique_procedure_row_table.AddCell(new PdfPCell(techniquePhrase) { Padding = 5 });

                        Phrase otherPhrase = new Phrase();
                        otherPhrase.Add(new Chunk("Other: ", bold));
                        // "Other" and "Scope of work" always print the fixed text "NA"; no record
                        // field feeds them.
                        otherPhrase.Add(new Chunk("NA", normal));
                        technique_procedure_row_table.AddCell(new PdfPCell(otherPhrase) { Padding = 5 });

                        Phrase scopePhrase = new Phrase();
                        scopePhrase.Add(new Chunk("Scope of work: ", bold));
                        scopePhrase.Add(new Chunk("NA", normal));
                        technique_procedure_row_table.AddCell(new PdfPCell(scopePhrase) { Padding = 5 });

                        doc.Add(technique_procedure_row_table);
                        //-----------------------------------------------------------------------

                        //-------------------------------- Drawing & Comments -------------------
                        var drawing_row_table = new PdfPTable(1) { WidthPercentage = 100 };
                        // Only the "DRAWING" label is written here; no image or drawing content is
                        // added to this table.
                        drawing_row_table.AddCell(new PdfPCell(new Phrase("DRAWING", bold)) { Padding = 5 });
                        Phrase commentsPhrase = new Phrase();
                        commentsPhrase.Add(new Chunk("Comments: ", bold));
                        commentsPhrase.Add(new Chunk(SafeText(currentItemRecord.Comments), normal));
                        // MinimumHeight keeps the comments box at least 40pt tall even when
                        // Comments is empty; longer text grows the cell.
                        drawing_row_table.AddCell(new PdfPCell(commentsPhrase) { Padding = 5, MinimumHeight = 40 });
                        doc.Add(drawing_row_table);
                        //-------------------------------------------------------------------------

                        //---------------------------------- Result Row ---------------------------
                        var result_row_table = new PdfPTable(1) { WidthPercentage = 100 };
                        Phrase resultPhrase = new Phrase();
                        resultPhrase.Add(new Chunk("Result: ", bold));
                        resultPhrase.Add(new Chunk(SafeText(currentItemRecord.Result), normal));
                        result_row_table.AddCell(new PdfPCell(resultPhrase) { Padding = 5 });
                        doc.Add(result_row_table);
                        //---------------------------------------------------------------------------

                        //---------------------------------------------------------------------------
                        var twoColTable = new PdfPTable(2) { WidthPercentage = 100 };
                        // The page bottom is split evenly: the technician block goes on the left
                        // and the client representative block on the right.
                        twoColTable.SetWidths(new float[] { 50f, 50f });
                        //------------------------- Technician -------------------
                        var leftSection = new PdfPTable(1);
                        leftSection.WidthPercentage = 100;

                        // Technician row
                        PdfPCell technicianCell = new PdfPCell
                        {
                            Padding = 5,
                            Border = Rectangle.BOX,
                        };

                        // The label and name share one Phrase, which is then added to a composite
                        // cell, so both stay on one line.
                        Phrase technicianPhrase = new Phrase();
                        technicianPhrase.Add(new Chunk("Technician: ", bold));

                        if (inspectorInfo != null)
                        {
                            technicianPhrase.Add(new Chunk(SafeText(inspectorInfo.InspectorName), normal));
                        }
                        else
                        {
                            technicianPhrase.Add(new Chunk("Not assigned", normal));
                        }

                        technicianCell.AddElement(technicianPhrase);
                        leftSection.AddCell(technicianCell);

                        // The presence of SignatureUrl decides whether a signature image is
                        // attempted, but the image itself is built from the in-memory
                        // SingImageBinary bytes; no URL is fetched here.
                        if (inspectorInfo != null && !string.IsNullOrWhiteSpace(inspectorInfo.SignatureUrl))
                        {
                            try
                            {
                                // ScaleToFit keeps the aspect ratio. For example, a 300x100 image
                                // scales by min(120/300, 60/100) = 0.4, giving 120x40.
                                Image signImage = Image.GetInstance(inspectorInfo.SingImageBinary);
                                signImage.ScaleToFit(120f, 60f);
                                signImage.Alignment = Image.ALIGN_CENTER;
                                var technicianImageCell = new PdfPCell(signImage)
                                {
                                    Border = Rectangle.BOX,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    MinimumHeight = 80f,
                                    Padding = 5f
                                };

                                leftSection.AddCell(technicianImageCell);
                            }
                            catch
                            {
                                // Any failure while building the image, such as unreadable or
                                // empty bytes, is caught and shown as a placeholder. The page is
                                // still produced.
                                leftSection.AddCell(new PdfPCell(new Phrase("Signature Not Available", valueFont))
                                {
                                    Border = Rectangle.BOX,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    MinimumHeight = 80f,
                                    Padding = 5f
                                });
                            }
                        }
                        else
                        {
                            // This placeholder uses the same 80pt minimum height as the image
                            // cell, so the technician block keeps the same height whether or not a
                            // signature is shown.
                            leftSection.AddCell(new PdfPCell(new Phrase("Signature Not Available", valueFont))
                            {
                                Border = Rectangle.BOX,
                                HorizontalAlignment = Element.ALIGN_CENTER,
                                VerticalAlignment = Element.ALIGN_MIDDLE,
                                MinimumHeight = 80f,
                                Padding = 5f
                            });
                        }

                        // ASNT cert number row
                        PdfPCell certCell = new PdfPCell
                        {
                            Padding = 5,
                            Border = Rectangle.BOX,
                        };
                        Phrase certPhrase = new Phrase();
                        certPhrase.Add(new Chunk("ASNT Level II Cert. No.: ", bold));
                        certPhrase.Add(new Chunk(SafeText(currentItemRecord.TestCertNum), normal));

                        certCell.AddElement(certPhrase);
                        leftSection.AddCell(certCell);

                        // ASNT cert validity row
                        PdfPCell certValidityCell = new PdfPCell
                        {
                            Padding = 5,
                            Border = Rectangle.BOX,
                        };

                        Phrase certValidityPhrase = new Phrase();
                        certValidityPhrase.Add(new Chunk("ASNT Level II Cert. Validity: ", bold));
                        // Certificate validity always prints "NA".
                        certValidityPhrase.Add(new Chunk("NA", normal));

                        certValidityCell.AddElement(certValidityPhrase);
                        leftSection.AddCell(certValidityCell);

                        // The one-column leftSection becomes a single cell, so its four stacked
                        // rows occupy the left half as one bordered unit.
                        twoColTable.AddCell(new PdfPCell(leftSection)
                        {
                            Border = Rectangle.BOX,
                        });
                        //---------------------------------------------------------------
                        //---------------------------- Client Rep -------------------------
                        // Right Section (Client Rep)
                        var rightSection = new PdfPTable(1);

                        // Date row    
                        PdfPCell dateCell = new PdfPCell();
                        // Both Phrases are added as separate composite elements, so "Date:" and
                        // the generation date appear on two lines.
                        dateCell.AddElement(new Phrase(new Chunk("Date: ", bold)));
                        dateCell.AddElement(new Phrase(DateTime.Now.ToString("dd-MMM-yyyy"), normal));
                        dateCell.Padding = 5;
                        dateCell.Border = PdfPCell.BOX;
                        rightSection.AddCell(dateCell);

                        PdfPCell clientRepNameCell = new PdfPCell();
                        clientRepNameCell.AddElement(new Phrase(new Chunk("Client’s Rep: ", bold)));
                        clientRepNameCell.AddElement(new Phrase(SafeText(jobContext.ClientRepName), normal));
                        clientRepNameCell.Padding = 5;
                        clientRepNameCell.Border = PdfPCell.BOX;
                        rightSection.AddCell(clientRepNameCell);

                        //------------------- Client rep image ---------------------------------
                        PdfPCell clientReptImageCell = new PdfPCell();
                        clientReptImageCell.Padding = 5;
                        clientReptImageCell.Border = PdfPCell.BOX;
                        clientReptImageCell.AddElement(new Phrase(new Chunk("Sign: ", bold)));

                        // client
                        string client_Signature = jobContext?.ClientRepSignatureUrl;
                        // Backslashes are turned into forward slashes before the URI check, so the
                        // value is treated the same whether it was stored with Windows or URL
                        // separators.
                        client_Signature = client_Signature?.Replace("\\", "/");
                        // The signature is only attempted when the connectivity check passes.
                        // Otherwise the cell keeps just the "Sign:" label with no placeholder
                        // text, even for a local file path.
                        if (InternetChecker.CheckForInternetConnection())
                        {
                            if (!string.IsNullOrWhiteSpace(client_Signature))
                            {
                                try
                                {
                                    byte[] imageBytes;

                                    // Check if it is a URL or local file path
                                    if (Uri.IsWellFormedUriString(client_Signature, UriKind.Absolute))
                                    {
                                        // Download from API URL
                                        using (WebClient client = new WebClient())
                                        {
                                            // This is a synchronous download. It blocks this pool
                                            // thread, and therefore the rest of this page, until
                                            // the data arrives or an exception is thrown.
                                            imageBytes = client.DownloadData(client_Signature);
                                        }
                                    }
                                    else
                                    {
                                        // Read from local file path
                                        imageBytes = System.IO.File.ReadAllBytes(client_Signature);
                                    }

                                    // Convert to iTextSharp Image
                                    using (MemoryStream ms = new MemoryStream(imageBytes))
                                    {
                                        // The Image is created and scaled while the stream is
                                        // still open; ScaleToFit(130, 60) keeps the aspect ratio
                                        // within a 130x60 box.
                                        Image signature_Image = Image.GetInstance(ms);
                                        signature_Image.ScaleToFit(130f, 60f);
                                        signature_Image.Alignment = Element.ALIGN_CENTER;
                                        clientReptImageCell.AddElement(signature_Image);
                                    }
                                }
                                catch
                                {
                                    // A failed download, missing file or unreadable image is
                                    // caught here and shown as text, so one bad signature does not
                                    // abort the report.
                                    clientReptImageCell.AddElement(new Phrase("Signature Not Available", normal));
                                }
                            }
                            else
                            {
                                clientReptImageCell.AddElement(new Phrase("Signature Not Available", normal));
                            }
                        }
                        rightSection.AddCell(clientReptImageCell);
                        //-------------------------------------------------------------------------

                        //------------------------------ Position row ------------------------------
                        PdfPCell postionCell = new PdfPCell();
                        // The Position row and the second Date row contain only labels, leaving
                        // blank boxes on the printed page.
                        postionCell.AddElement(new Phrase(new Chunk("Position: ", bold)));
                        postionCell.Padding = 5;
                        postionCell.Border = PdfPCell.BOX;
                        rightSection.AddCell(postionCell);
                        // ------------------------------------------------------------------------
                        // DateClient row    
                        PdfPCell dateClientCell = new PdfPCell();
                        dateClientCell.AddElement(new Phrase(new Chunk("Date: ", bold)));
                        dateClientCell.Padding = 5;
                        dateClientCell.Border = PdfPCell.BOX;
                        rightSection.AddCell(dateClientCell);
                        
                        // The client section forms the right half; twoColTable now has its two
                        // cells and one complete row.
                        twoColTable.AddCell(new PdfPCell(rightSection)
                        {
                            Border = Rectangle.BOX
                        });

                        doc.Add(twoColTable);
                        //-----------------------------------------------------------------------
                        #region result

                        // Create a full-width, bordered table
                        PdfPTable nameTable = new PdfPTable(1)
                        {
                            WidthPercentage = 100,
                        };

                        // Create a cell with a border and padding
                        PdfPCell borderedNameCell = new PdfPCell()
                        {
                            Border = Rectangle.BOX,
                            Padding = 8
                        };

                        // Add the short proprietary paragraph with regular font
                        borderedNameCell.AddElement(new Paragraph(reportFooter, valueFont5));

                        // Add the cell to the table
                        nameTable.AddCell(borderedNameCell);

                        // Add the table to the document
                        doc.Add(nameTable);

                        #endregion
                        // Update progress
                        currentItem++;
                        // The value is truncated when cast to int. With 3 items the bar goes 33,
                        // 66 and then 100, since 1*100/3 = 33.3 and 2*100/3 = 66.7.
                        double progressPercent = currentItem * 100d / totalItems;

                        int progressValue = (int)progressPercent;

                        // Invoke marshals the update to the UI thread that owns the window and
                        // blocks this loop until the update has run.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = progressValue;
                        });
                    }
                });
                }
                finally
                {
                    progressBar.Close();

                    // Close runs only after the awaited loop has ended. It completes the last page
                    // and writes the PDF trailer; the using block then disposes the stream.
                    doc.Close();
                }
            }
        }        
    }
}
