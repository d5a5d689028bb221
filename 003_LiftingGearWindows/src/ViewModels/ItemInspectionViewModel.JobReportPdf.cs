/*
 * Builds a PDF inspection report for one job and saves it in the chosen folder, named after the
 * job number, with each inspected item starting on a new page. Company and report settings come
 * from XMLReader, job details come from GetJobContextInfoById, and item rows come from
 * ItemInspectionService over a short-lived SQLite connection. Those rows replace OriginalList,
 * which a background task then walks to lay out each item. A frmProgressBar window owned by the
 * main window shows progress, updated through the dispatcher. When no rows come back, no PDF is
 * written and a message box tells the user instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using iTextSharp.text;
using iTextSharp.text.pdf;


namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Being async void, the method returns to its caller at the first await, which starts the
        /// page-building loop, so the caller cannot wait for the PDF to be finished.
        /// </summary>
        public async void CreateInspectionReportPdfByJobNumber(string projectId, string savePath, string jobId)
        {
            // The progress window is shown before any work starts and is closed at the end of both
            // the data and no-data branches.
            var notification = new frmProgressBar();
            notification.Owner = Application.Current.MainWindow;
            notification.Progress = 0;
            notification.Show();

            // The target folder is created even when the job later turns out to have no items, so
            // an empty folder can be left behind.
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            XMLReader reader = new XMLReader();
            CompanyName = reader.CompanyName();
            CompanyAddress = reader.CompanyAddress();
            // Address text is only cleaned when a value was read; tab and newline characters are
            // stripped, so a multi-line address becomes one continuous line.
            if (CompanyAddress != null)
            {
                CompanyAddress = CompanyAddress.Replace("\t", "");
                CompanyAddress = CompanyAddress.Replace("\n", "");
            }
            CompanyContactNo = reader.CompanyContactNo();
            CompanyEmailId = reader.CompanyEmail();
            CompanyWebsite = reader.CompanyWebsite();
            CompanyRegistrationNo = reader.CompanyRegNo();
            // reportFooter is printed below every item's signature block further down, not as a
            // page footer.
            reportHeader = reader.PrintHeaderTitle();
            reportFooter = reader.PrintFooter();


            var inspectionService = new ItemInspectionService();
            var connection = new SQLiteConnection(DbConnection.connectionString);
            connection.Open();


            // Job details are loaded once and shared by every item's header block; JobNumber also
            // becomes the output file name.
            var info = GetJobContextInfoById(jobId);

            // The query runs on a thread-pool thread, but reading Result blocks the current thread
            // until it finishes, so the connection is only disposed after the rows are in memory.
            var itemResults = Task.Run(() =>
                inspectionService.GetItemResultsByJobNumber(projectId, jobId, connection)
            );
            var filterResults = itemResults.Result;
            connection.Dispose();

            // The loop below iterates OriginalList, not filterResults, so this assignment must
            // happen before the page-building task starts.
            OriginalList = new ObservableCollection<ItemInspectionDataModel>(filterResults);

            // With zero rows no Document or FileStream is created, so any existing PDF with the
            // same name is left untouched.
            if (filterResults.Count != 0)
            {
                string saveFileName = info.JobNumber + ".pdf";


                var results = OriginalList.ToList();

                // FileMode.Create on this path replaces an existing report for the same job number
                // without asking.
                string fileName = Path.Combine(savePath, saveFileName);

                string previewPath = ConfigurationManager.GetPathConfig("PreviewPath");

                ToggleProgressBarWindow(operationType: false);

                // A4 page with 20-point margins on the left, right, top and bottom.
                Document document = new Document(iTextSharp.text.PageSize.A4, 20, 20, 20, 20);

                PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(fileName, FileMode.Create));

                // The page event handler is attached before document.Open so that it receives
                // events from the first page onward.
                writer.PageEvent = new FooterWaterMarkCanvasText();

                document.Open();

                // The fonts and colours are created once and captured by the local helper
                // functions inside the loop, so every item uses the same styling. The 11-point
                // fonts are for the testing-details grid and the 10-point fonts for the key-value
                // and signature blocks.
                Font headerFont = FontFactory.GetFont("Arial", 11, Font.BOLD);
                Font valueFont = FontFactory.GetFont("Arial", 11, Font.NORMAL);
                BaseColor lightGrey = new BaseColor(230, 230, 230);
                BaseColor borderColor = new BaseColor(150, 150, 150);
                Font bold = FontFactory.GetFont("Arial", 10, Font.BOLD);
                Font normal = FontFactory.GetFont("Arial", 10, Font.NORMAL);
                Font heading = FontFactory.GetFont("Arial", 12, Font.BOLD);


                // currentItem is only incremented inside the background task, and totalItems is
                // fixed before the task starts.
                int currentItem = 0;
                int totalItems = this.OriginalList.Count;
                await Task.Run(() =>
                {
                    foreach (var item in this.OriginalList)
                    {
                        // A page break is forced before every item except the one at index 0, so
                        // each item's section begins at the top of a page.
                        if (this.OriginalList.IndexOf(item) > 0)
                            document.NewPage();

                        var inspectorInfo = GetInspectorInfoById(item.InspectorId);


                        // The left header block is a borderless two-column label/value table with
                        // widths in a 35:65 ratio. Each call to the local helper adds exactly one
                        // full row.
                        PdfPTable leftTable = new PdfPTable(2) { WidthPercentage = 100 };
                        leftTable.SetWidths(new float[] { 35f, 65f });
                        void AddKeyValueRowLeft(string label, string value)
                        {
                            leftTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = Rectangle.NO_BORDER });
                            leftTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = Rectangle.NO_BORDER });
                        }
                        // The customer, project, location and PO values come from the job, not the
                        // item, so this header repeats unchanged on every item's page.
                        AddKeyValueRowLeft("CUSTOMER:", notEmpty(info.ClientName));
                        AddKeyValueRowLeft("PROJECT/RIG:", notEmpty(info.RigName));
                        AddKeyValueRowLeft("LOCATION:", notEmpty(info.RigLocation));
                        AddKeyValueRowLeft("PO NO:", notEmpty(info.PoNumber));
                        PdfPCell leftCell = new PdfPCell(leftTable) { Padding = 5 };

                        PdfPTable rightTable = new PdfPTable(2) { WidthPercentage = 100 };
                        rightTable.SetWidths(new float[] { 45f, 55f });
                        void AddKeyValueRowRight(string label, string value)
                        {
                            rightTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = Rectangle.NO_BORDER });
                            rightTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = Rectangle.NO_BORDER });
                        }
                        string formattedReportIssueDate;
                        // Parsing uses the current culture. A recognised date is shown as a
                        // two-digit day, an abbreviated month name and a four-digit year.
                        // Unparseable text is printed as-is, and blank or null text becomes "NA".
                        if (DateTime.TryParse(info.ReportIssueDate, out var reportDateParsed))
                                formattedReportIssueDate = reportDateParsed.ToString("dd-MMM-yyyy");
                        else
                            formattedReportIssueDate = string.IsNullOrWhiteSpace(info.ReportIssueDate) ? "NA": info.ReportIssueDate;

                        // JOB NO and Report No. both show the job number.
                        AddKeyValueRowRight("JOB NO:",          notEmpty(info.JobNumber));
                        AddKeyValueRowRight("DATE OF REPORT:",  notEmpty(formattedReportIssueDate));
                        AddKeyValueRowRight("W.O.NO.:",         notEmpty(info.WONumber));
                        AddKeyValueRowRight("Report No.:",      notEmpty(info.JobNumber));

                        PdfPCell rightCell = new PdfPCell(rightTable) { Padding = 5 };

                        // The two header tables are nested as cells of a 60:40 outer table so that
                        // they sit side by side inside bordered boxes.
                        PdfPTable topTable = new PdfPTable(2) { WidthPercentage = 100 };
                        topTable.SetWidths(new float[] { 60f, 40f });
                        topTable.AddCell(leftCell);
                        topTable.AddCell(rightCell);

                        document.Add(topTable);

                        PdfPTable Tabletesting = new PdfPTable(1) { WidthPercentage = 100 };
                        PdfPCell celltesting = new PdfPCell(new Phrase("Testing Details", heading)) { HorizontalAlignment = Element.ALIGN_CENTER, Padding = 8};
                        Tabletesting.AddCell(celltesting);
                        document.Add(Tabletesting);

                        // The testing grid has four equal columns holding alternating header and
                        // value cells. Each AddInfoTableRow2 call adds four cells, so it always
                        // fills exactly one row.
                        PdfPTable infoTable2 = new PdfPTable(4) { WidthPercentage = 100 };
                        infoTable2.SetWidths(new float[] { 25f, 25f, 25f, 25f });

                        string DateInspectDate;
                        // The inspection date uses the same fallback as the report date: a parsed
                        // value is reformatted, raw text is kept, and blank text becomes "NA".
                        if (DateTime.TryParse(item.InspectDate, out var InspectDateParsed))
                            DateInspectDate = InspectDateParsed.ToString("dd-MMM-yyyy");
                        else
                            DateInspectDate = string.IsNullOrWhiteSpace(item.InspectDate) ? "NA": item.InspectDate;


                        void AddInfoTableRow2(string header1, string value1, string header2, string value2)
                        {
                            PdfPCell h1 = new PdfPCell(new Phrase(header1, headerFont)) { BackgroundColor = lightGrey, Padding = 8, BorderWidth = 0.5f, BorderColor = borderColor };
                            PdfPCell v1 = new PdfPCell(new Phrase(value1, valueFont)) { Padding = 8, BorderWidth = 0.5f, BorderColor = borderColor };
                            PdfPCell h2 = new PdfPCell(new Phrase(header2, headerFont)) { BackgroundColor = lightGrey, Padding = 8, BorderWidth = 0.5f, BorderColor = borderColor };
                            PdfPCell v2 = new PdfPCell(new Phrase(value2, valueFont)) { Padding = 8, BorderWidth = 0.5f, BorderColor = borderColor };
                            infoTable2.AddCell(h1);
                            infoTable2.AddCell(v1);
                            infoTable2.AddCell(h2);
                            infoTable2.AddCell(v2);
                        }

                        AddInfoTableRow2("Item Type", notEmpty(item.ItemTypeName), "Inspection Date", notEmpty(DateInspectDate));
                        AddInfoTableRow2("Material", notEmpty(item.Material), "Surface Condition", notEmpty(item.Condition));
                        AddInfoTableRow2("Procedure No", notEmpty(item.TestProcedureNumber), "Technique", notEmpty(item.Technique));
                        AddInfoTableRow2("Type of Instrument", notEmpty(item.Type), "Serial Number", notEmpty(item.SerialNo));
                        AddInfoTableRow2("Calibration Due on", notEmpty(item.CalibrationDueDate), "Calibration", notEmpty(item.Calibration));
                        AddInfoTableRow2("Probe", notEmpty(item.Probe), "Sensitivity", notEmpty(item.RelativeSensitivity));
                        AddInfoTableRow2("Current", notEmpty(item.Current), "Gain", notEmpty(item.Gain));
                        AddInfoTableRow2("Phase Angle", notEmpty(item.Phase), "Frequency", notEmpty(item.Frequency));
                        // The Location row is padded with an empty header and value so that the
                        // last row is complete; PdfPTable does not render a partial final row.
                        AddInfoTableRow2("Location", notEmpty(item.LocationName), "", "");

                        document.Add(infoTable2);

                        PdfPTable descTable = new PdfPTable(1) { WidthPercentage = 100 };
                        Phrase ph = new Phrase();
                        ph.Add(new Chunk("Description: ", bold));
                        ph.Add(new Chunk(notEmpty(item.Description), normal));
                        // Description and Observation share one single-column table, giving two
                        // stacked bordered rows.
                        descTable.AddCell(new PdfPCell(ph) { Padding = 5 });

                        Phrase p222 = new Phrase();
                        p222.Add(new Chunk("Observation: ", bold));
                        p222.Add(new Chunk(notEmpty(item.Observation), normal));

                        descTable.AddCell(new PdfPCell(p222) { Padding = 5 });
                        document.Add(descTable);

                        PdfPTable commentsTable = new PdfPTable(1) { WidthPercentage = 100 };
                        Phrase p333 = new Phrase();
                        p333.Add(new Chunk("Comments: ", bold));
                        p333.Add(new Chunk(notEmpty(item.Comments), normal));
                        // MinimumHeight of 40 keeps the comments box tall even when the text is
                        // short or "NA".
                        commentsTable.AddCell(new PdfPCell(p333) { Padding = 5, MinimumHeight = 40 });
                        document.Add(commentsTable);


                        PdfPTable resultTable = new PdfPTable(1) { WidthPercentage = 100 };
                        Phrase p444 = new Phrase();
                        p444.Add(new Chunk("Result: ", bold));
                        p444.Add(new Chunk(notEmpty(item.Result), normal));
                        resultTable.AddCell(new PdfPCell(p444) { Padding = 5 });
                        document.Add(resultTable);


                        PdfPTable signTable = new PdfPTable(2) { WidthPercentage = 100 };
                        signTable.SetWidths(new float[] { 50f, 50f });

                        // The left signature column stacks four boxed rows: technician name, the
                        // signature image or a placeholder, certificate number, and certificate
                        // validity, which is always printed as "NA".
                        PdfPTable signTableLeft = new PdfPTable(1);
                        signTableLeft.WidthPercentage = 100;

                        PdfPCell signCellFrom = new PdfPCell()
                        {
                            Padding = 5,
                            Border = Rectangle.BOX
                        };
                        Phrase sffrom = new Phrase();
                        sffrom.Add((new Chunk("Technician: ", bold)));
                        sffrom.Add(new Chunk(notEmpty(inspectorInfo.InspectorName), normal));
                        signCellFrom.AddElement(sffrom);
                        signTableLeft.AddCell(signCellFrom);

                        string fileUrl = inspectorInfo.SignatureUrl;
                        // SignatureUrl only decides whether an image is attempted; the image
                        // itself is built from inspectorInfo.SingImageBinary. Any exception while
                        // creating or scaling it falls back to the placeholder text.
                        if (!string.IsNullOrWhiteSpace(fileUrl))
                        {
                            try
                            {
                                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(inspectorInfo.SingImageBinary);
                                // ScaleToFit keeps the aspect ratio within a 120 by 60 point box.
                                // For example, a 600 by 200 image becomes 120 by 40.
                                img.ScaleToFit(120f, 60f);
                                img.Alignment = Element.ALIGN_CENTER;
                                PdfPCell sc = new PdfPCell(img)
                                {
                                    Border = Rectangle.BOX,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    MinimumHeight = 80,
                                    Padding = 5
                                };
                                signTableLeft.AddCell(sc);
                            }
                            catch
                            {
                                // The placeholder cell copies the image cell's border, alignment
                                // and 80-point minimum height, so the row keeps the same size
                                // whether or not a signature is shown.
                                signTableLeft.AddCell(new PdfPCell(new Phrase("Signature Not Available", valueFont))
                                {
                                    Border = Rectangle.BOX,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    MinimumHeight = 80,
                                    Padding = 5
                                });
                            }
                        }
                        else
                        {
                            signTableLeft.AddCell(new PdfPCell(new Phrase("Signature Not Available", valueFont))
                            {
                                Border = Rectangle.BOX,
                                HorizontalAlignment = Element.ALIGN_CENTER,
                                VerticalAlignment = Element.ALIGN_MIDDLE,
                                MinimumHeight = 80,
                                Padding = 5
                            });
                        }

                        PdfPCell signArea1 = new PdfPCell()
                        {
                            Padding = 5,
                            Border = Rectangle.BOX
                        };
                        Phrase p12 = new Phrase();
                        p12.Add(new Chunk("ASNT Level II Cert. No.: ", bold));
                        p12.Add(new Chunk(notEmpty(item.TestCertNum), normal));
                        signArea1.AddElement(p12);
                        signTableLeft.AddCell(signArea1);

                        PdfPCell signArea2 = new PdfPCell()
                        {
                            Padding = 5,
                            Border = Rectangle.BOX
                        };
                        Phrase p14 = new Phrase();
                        p14.Add(new Chunk("ASNT Level II Cert. Validity: ", bold));
                        p14.Add(new Chunk("NA", normal));
                        signArea2.AddElement(p14);
                        signTableLeft.AddCell(signArea2);

                        signTable.AddCell(new PdfPCell(signTableLeft) { Border = Rectangle.BOX });

                        // The right signature column holds five boxed rows: today's date, the
                        // client representative's name, the client's signature, and Position and
                        // Date cells that contain only a label.
                        PdfPTable signTableRight = new PdfPTable(1);

                        PdfPCell c11 = new PdfPCell();
                        c11.AddElement(new Phrase(new Chunk("Date: ", bold)));
                        // This is the date the PDF is generated, not the inspection date or the
                        // report issue date.
                        c11.AddElement(new Phrase(DateTime.Now.ToString("dd-MMM-yyyy"), normal));
                        c11.Padding = 5;
                        c11.Border = Rectangle.BOX;
                        signTableRight.AddCell(c11);

                        PdfPCell c13 = new PdfPCell();
                        c13.AddElement(new Phrase(new Chunk("Client’s Rep: ", bold)));
                        c13.AddElement(new Phrase(notEmpty(info.ClientRepName), normal));
                        c13.Padding = 5;
                        c13.Border = Rectangle.BOX;
                        signTableRight.AddCell(c13);

                        PdfPCell c15 = new PdfPCell();
                        c15.Padding = 5;
                        c15.Border = Rectangle.BOX;
                        c15.AddElement(new Phrase(new Chunk("Sign: ", bold)));
                        // Backslashes are turned into forward slashes before the value is tested
                        // as a URI; the null-conditional leaves a missing URL as null, which takes
                        // the placeholder branch.
                        var fileUrli = info.ClientRepSignatureUrl?.Replace("\\", "/");
                        if (!string.IsNullOrWhiteSpace(fileUrli))
                        {
                            try
                            {
                                byte[] imageBytes;
                                // A string that passes as a well-formed absolute URI is downloaded
                                // with WebClient, and anything else is read as a local file path.
                                // A failed download, a missing file or bad image data all end in
                                // the catch block and the placeholder text.
                                if (Uri.IsWellFormedUriString(fileUrli, UriKind.Absolute))
                                {
                                    using (WebClient client = new WebClient())
                                    {
                                        imageBytes = client.DownloadData(fileUrli);
                                    }
                                }
                                else
                                {
                                    imageBytes = System.IO.File.ReadAllBytes(fileUrli);
                                }

                                using (MemoryStream msImg = new MemoryStream(imageBytes))
                                {
                                    var sign = iTextSharp.text.Image.GetInstance(msImg);
                                    // The client signature is allowed a slightly wider box than
                                    // the technician's, 130 by 60 points, again keeping its aspect
                                    // ratio.
                                    sign.ScaleToFit(130f, 60f);
                                    sign.Alignment = Element.ALIGN_CENTER;
                                    c15.AddElement(sign);
                                }
                            }
                            catch
                            {
                                c15.AddElement(new Phrase("Signature Not Available", normal));
                            }
                        }
                        else
                        {
                            c15.AddElement(new Phrase("Signature Not Available", normal));
                        }
                        signTableRight.AddCell(c15);

                        PdfPCell c17 = new PdfPCell();
                        c17.AddElement(new Phrase(new Chunk("Position: ", bold)));
                        c17.Padding = 5;
                        c17.Border = Rectangle.BOX;
                        signTableRight.AddCell(c17);


                        PdfPCell c18 = new PdfPCell();
                        c18.AddElement(new Phrase(new Chunk("Date: ", bold)));
                        c18.Padding = 5;
                        c18.Border = Rectangle.BOX;
                        signTableRight.AddCell(c18);

                        signTable.AddCell(new PdfPCell(signTableRight) { Border = Rectangle.BOX });
                        document.Add(signTable);
                        
                        // The configured footer text is added to the page content after the
                        // signature table. It therefore follows each item's content wherever that
                        // ends, rather than being pinned to the page bottom.
                        PdfPTable footerTable = new PdfPTable(1) { WidthPercentage = 100 };
                        PdfPCell footerCell = new PdfPCell()
                        {
                            Border = Rectangle.BOX,
                            Padding = 8
                        };

                        Font footerFont = FontFactory.GetFont("Arial", 9, Font.BOLD);
                        footerCell.AddElement(new Paragraph(this.reportFooter, footerFont));

                        footerTable.AddCell(footerCell);
                        document.Add(footerTable);

                        currentItem++;
                        // The division is done in double and then truncated. With three items the
                        // bar reads 33, 66 and then 100, and the last item always gives exactly
                        // 100.
                        int progressValue = (int)(currentItem * 100d / totalItems);
                        // The loop runs on a thread-pool thread, while the progress window belongs
                        // to the UI thread, so the update is marshalled through the dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            notification.Progress = progressValue;
                        }));
                    }
                });

                // Close runs only after the awaited loop has finished every item; it completes the
                // PDF and writes it to the file stream created earlier.
                document.Close();

                // If a file exists at the configured PreviewPath, the new PDF is opened with its
                // default associated program. Otherwise only a success message is shown.
                if (File.Exists(previewPath))
                {
                    System.Diagnostics.Process.Start(fileName);
                }
                else
                {
                    MessageBox.Show("Inspection report generated successfully!", "Save", MessageBoxButton.OK, MessageBoxImage.Information);
                }


            }
            else
            {
                // The no-data branch shows its message and then falls through to close the
                // progress window, like the success path.
                ToggleProgressBarWindow(operationType: false);
                MessageBox.Show("The inspection report cannot be generated while there is no data.", "package test", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            notification.Close();
            notification = null;

        }
    }
}
