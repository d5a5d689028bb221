/*
 * Writes a multi-page PDF report for a magnetic particle inspection, one A4 page per record in
 * OriginalList. Job values come from GetJobContextInfo and inspector values from
 * GetInspectorInfoById. These feed a fixed stack of tables: details, technique and media, item
 * result, remarks, and signatures with a footer paragraph. Layout runs inside Task.Run, and
 * progress is marshalled to a WPF window through the dispatcher. The document is closed only after
 * the loop completes.
 */
using System;
using System.IO;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using System.Threading.Tasks;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Windows.Controls;
using Image = iTextSharp.text.Image;
using System.Windows;


namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Creates or overwrites fileName and completes after the PDF is closed. A null or empty
        /// OriginalList returns before any file is created.
        /// </summary>
        public async Task GenerateMagneticParticleReportPDFAsync(string fileName)
        {
            if (OriginalList == null || OriginalList.Count == 0)
                return;

            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                var doc = new Document(PageSize.A4, 38f, 38f, 38f, 38f);
                // SetMargins replaces the constructor's 38pt values before Open, so every page
                // uses 50pt left and right margins and 120pt top and bottom margins.
                doc.SetMargins(50, 50, 120, 120);
                var writer = PdfWriter.GetInstance(doc, fs);
                // No page event is registered on this writer, so the only per-page footer content
                // is the reportFooter table added inside the loop.
                doc.Open();

                var headerFont = FontFactory.GetFont("Arial", 10, Font.BOLD);
                var valueFont = FontFactory.GetFont("Arial", 10);
                // Shared styling for every page: the light grey is the header cell background and
                // the mid grey colours the 0.5pt cell borders.
                var lightGrey = new BaseColor(240, 240, 240);
                var borderColor = new BaseColor(200, 200, 200);

                // Created on the calling UI thread before Task.Run, so later progress updates go
                // through Application.Current.Dispatcher.
                var progressBar = new frmProgressBar();
                progressBar.Show();

                int totalItems = OriginalList.Count;
                if (totalItems <= 0) totalItems = 1;
                int currentItem = 0;

                await Task.Run(() =>
                {
                    foreach (var currentItemRecord in OriginalList)
                    {
                        // A page break is inserted for any record whose position, as found by
                        // IndexOf, is past the first. IndexOf returns the first matching position
                        // in the list.
                        if (OriginalList.IndexOf(currentItemRecord) > 0)
                        {
                            doc.NewPage();
                        }

                        var infoTable = new PdfPTable(4) { WidthPercentage = 100 };
                        infoTable.SetWidths(new float[] { 25f, 25f, 25f, 25f });

                        // Get all context data at once - FAST!
                        var jobContext = GetJobContextInfo();
                        var inspectorInfo = GetInspectorInfoById(currentItemRecord.InspectorId);

                        //---------------- Formatting date --------------------------                    
                        string formattedDate = DateTime.TryParse(currentItemRecord.InspectDate, out DateTime inspectDateValue) ? inspectDateValue.ToString("dd-MMM-yyyy") : string.IsNullOrWhiteSpace(currentItemRecord.InspectDate) ? "NA" : currentItemRecord.InspectDate;
                        // ---------------------------------------------------------

                        void AddRow(string label1, string value1, string label2, string value2)
                        {
                            string[] texts = { label1, value1, label2, value2 };
                            for (int i = 0; i < texts.Length; i++)
                                infoTable.AddCell(new PdfPCell(new Phrase(texts[i], i % 2 == 0 ? headerFont : valueFont))
                                { BackgroundColor = i % 2 == 0 ? lightGrey : null, Padding = 8, BorderWidth = 0.5f, BorderColor = borderColor });
                        }

                        AddRow("Project No.", SafeValue(jobContext.JobNumber), "Report No.", SafeValue(jobContext.JobNumber));
                        AddRow("Client", SafeValue(jobContext.ClientName), "Date of Inspection", SafeValue(formattedDate));
                        AddRow("Lighting Method", SafeValue(currentItemRecord.Particles), "Reference Procedure", SafeValue(currentItemRecord.TestProcedureNumber));
                        AddRow("White Contrast Paint batch#", SafeValue(currentItemRecord.BatchNumber), "Acceptance Criteria", SafeValue(currentItemRecord.AcceptCriteria));
                        AddRow("Black Magnatic Ink", SafeValue(currentItemRecord.BatchNo), "Light Intensity", SafeValue(currentItemRecord.LightIntensity));
                        AddRow("Cleaner, Batch No.", SafeValue(currentItemRecord.CleanerBatchNo), "Light Meter, S/N", SafeValue(currentItemRecord.LightMeterSN));
                        AddRow("Drawing Reference ", SafeValue(currentItemRecord.DrawingRefNo), "Surface Condition ", SafeValue(currentItemRecord.Condition));

                        // infoTable is written to the document right after the AddRow calls above,
                        // before the technique section.
                        doc.Add(infoTable);

                        // --- Technique + Detection Media Sections ---
                        var techDetectTable = new PdfPTable(2) { WidthPercentage = 100 };
                        techDetectTable.SetWidths(new float[] { 50, 50 });
                        // Header
                        PdfPCell techHeader = new PdfPCell(new Phrase("Technique", headerFont))
                        {
                            BackgroundColor = lightGrey,
                            Padding = 8,
                            BorderWidth = 0.5f,
                            BorderColor = borderColor,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                        };
                        PdfPCell mediaHeader = new PdfPCell(new Phrase("Detection Media", headerFont))
                        {
                            BackgroundColor = lightGrey,
                            Padding = 8,
                            BorderWidth = 0.5f,
                            BorderColor = borderColor,
                            HorizontalAlignment = Element.ALIGN_CENTER
                        };

                        // Content - Technique   
                        PdfPCell techData = new PdfPCell
                        {
                            Padding = 8,
                            BorderWidth = 0.5f,
                            BorderColor = borderColor
                        };

                        // Content - Detection Media
                        PdfPCell mediaData = new PdfPCell
                        {
                            Padding = 8,
                            BorderWidth = 0.5f,
                            BorderColor = borderColor
                        };

                        // A blank Technique gives an empty array, and otherwise a one-entry array,
                        // so CreateBulletList receives at most one item.
                        string[] techArray = string.IsNullOrWhiteSpace(currentItemRecord.Technique)
                        ? new string[] { }
                        : new string[] { currentItemRecord.Technique };
                        techData.AddElement(CreateBulletList(techArray));

                        string[] mediaArray = string.IsNullOrWhiteSpace(currentItemRecord.DetectionMedia)
                        ? new string[] { }
                        : new string[] { currentItemRecord.DetectionMedia };
                        mediaData.AddElement(CreateBulletList(mediaArray));

                        // Add to table
                        techDetectTable.AddCell(techHeader);
                        // Cells fill left to right, so the two headers form row 1 and the two data
                        // cells form row 2 beneath their matching header.
                        techDetectTable.AddCell(mediaHeader);
                        techDetectTable.AddCell(techData);
                        techDetectTable.AddCell(mediaData);

                        doc.Add(techDetectTable);

                        // Create 3-column table
                        var table = new PdfPTable(3) { WidthPercentage = 100 };
                        // Relative widths 30/50/20: item ID, description and accept/reject share
                        // the full width in that ratio.
                        table.SetWidths(new float[] { 30f, 50f, 20f }); // Adjust column widths

                        // Add headers
                        table.AddCell(FSHeader("Item ID"));
                        table.AddCell(FSHeader("Item Description"));
                        table.AddCell(FSHeader("Accept/Reject"));

                        // Add row
                        table.AddCell(FSCell(SafeValue(currentItemRecord.SerialNo)));                    
                        table.AddCell(FSCell(SafeValue(currentItemRecord.Description)));
                        table.AddCell(FSCell(SafeValue(currentItemRecord.Result)));

                        // Add table to document
                        doc.Add(table);

                        //---------------------------
                        // Create 1-column table
                        var materials_depth_table = new PdfPTable(1) { WidthPercentage = 100 };
                        // With one column, each AddResultRow call produces two stacked rows: a
                        // grey label band above the value.
                        materials_depth_table.SetWidths(new float[] { 100f });

                        void AddResultRow(string label, string value)
                        {
                           materials_depth_table.AddCell(new PdfPCell(new Phrase(label, headerFont))
                            {
                                BackgroundColor = lightGrey,
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor,
                            });

                            materials_depth_table.AddCell(new PdfPCell(new Phrase(value, valueFont))
                            {
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor
                            });
                        }
                        AddResultRow("Inspection Result / Remarks", SafeValue(currentItemRecord.Comments));

                        doc.Add(materials_depth_table);

                        var twoColTable = new PdfPTable(2) { WidthPercentage = 100 };
                        twoColTable.SetWidths(new float[] { 50f, 50f });

                        twoColTable.AddCell(new PdfPCell(CreateSection("Inspected By:", SafeValue(inspectorInfo.InspectorName), "NDT Level II", ""))
                        {
                            Border = Rectangle.BOX,
                            Padding = 5
                        });

                        // The approver section is printed with empty values, leaving the name to
                        // be filled in by hand.
                        twoColTable.AddCell(new PdfPCell(CreateSection("Approved By:", "", "NDT Level III", ""))
                        {
                            Border = Rectangle.BOX,
                            Padding = 5
                        });

                        // Nested table for Sign & Date
                        var signDateTable = new PdfPTable(2) { WidthPercentage = 100 };
                        // The "Sign & Date:" label takes 30% of the nested table and the signature
                        // image takes the remaining 70%.
                        signDateTable.SetWidths(new float[] { 30f, 70f });

                        PdfPCell signLabel = new PdfPCell(new Phrase("Sign & Date:", headerFont))
                        {
                            Border = Rectangle.NO_BORDER,
                            Padding = 5,
                            VerticalAlignment = Element.ALIGN_MIDDLE
                        };
                        signDateTable.AddCell(signLabel);

                        PdfPCell signImageCell = new PdfPCell
                        {
                            Border = Rectangle.NO_BORDER,
                            Padding = 5,
                            MinimumHeight = 60
                        };

                        string _signature = inspectorInfo?.SignatureUrl;
                        _signature = _signature?.Replace("\\", "/");
                        // Only the presence of a non-blank SignatureUrl gates the attempt; the
                        // image comes from SingImageBinary. Any exception leaves the cell empty.
                        if (!string.IsNullOrWhiteSpace(_signature))
                        {
                            try
                            {
                                Image signImage = Image.GetInstance(inspectorInfo.SingImageBinary);
                                signImage.ScaleToFit(120f, 60f);
                                signImage.Alignment = Image.ALIGN_RIGHT;
                                signImageCell.AddElement(signImage);
                            }
                            catch
                            {

                            }
                        }
                        // The cell is added whether or not an image loaded, and MinimumHeight
                        // reserves 60pt so the signature box keeps its size.
                        signDateTable.AddCell(signImageCell);

                        // Add nested table to the outer cell (with border)
                        twoColTable.AddCell(new PdfPCell(signDateTable)
                        {
                            Border = Rectangle.BOX,
                            Padding = 5
                        });

                        // This is the fourth cell of twoColTable, so it completes the second row,
                        // sitting beside the signature block.
                        twoColTable.AddCell(new PdfPCell(CreateSection("Name & Address of the Employer:", SafeValue(jobContext.CompanyAddress), "", ""))
                        {
                            Border = Rectangle.BOX,
                            Padding = 5
                        });
                        doc.Add(twoColTable);

                        // Wrap content inside a 1x1 table with border
                        PdfPTable nameTable = new PdfPTable(1)
                        {
                            WidthPercentage = 100
                        };

                        // Unlike the penetrant layout, the footer text here uses the 10pt
                        // valueFont.
                        PdfPCell borderedNameCell = new PdfPCell()
                        {
                            Border = Rectangle.BOX,
                            Padding = 8
                        };

                        // Add the regular-width footer text
                        borderedNameCell.AddElement(new Paragraph(reportFooter, valueFont));

                        // Add cell to the table
                        nameTable.AddCell(borderedNameCell);

                        // Add this table to the document
                        doc.Add(nameTable);

                        // Update progress
                        currentItem++;
                        // The integer progress is truncated, so 3 items show 33, 66 and 100.
                        double progressPercent = currentItem * 100d / totalItems;

                        int progressValue = (int)progressPercent;

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = progressValue;
                        });
                    }
                });

                // Close runs only after the awaited layout loop has finished, completing the last
                // page and writing the PDF before the stream is disposed.
                doc.Close();
            }                            
        }
    }
}
