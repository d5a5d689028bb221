/*
 * Builds the PDF certificates (test, liquid penetrant, magnetic particle and eddy current) for
 * every item in the view model's OriginalList, and holds the SQLite lookups and table-cell helpers
 * they use. Each exporter runs the same sequence on the UI thread. It checks that the list is
 * non-empty, asks for a save path, creates an iTextSharp Document and PdfWriter with a page event,
 * and opens the document. It shows a progress window, then runs a background task that reads the
 * job context and the inspector once and appends each item's sections. Finally it closes the
 * document and opens the file with the shell. The signature block is chosen per item from the
 * job's manager signature bytes: non-empty bytes give the table with a QR code, otherwise the
 * plain table is used.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Runs the item query on a thread-pool thread and returns one ItemInspectionDataModel per
        /// ItemMaster row of the given sub-category. Rows come back ordered by CertId, and the
        /// caller awaits the result so SQLite I/O does not block the UI thread.
        /// </summary>
        public async Task<List<ItemInspectionDataModel>> GetAllItemsBySubCategoryIdAsync(int subCategoryId)
        {
            string search = Keyword;
            return await Task.Run(() =>
            {
                var itemList = new List<ItemInspectionDataModel>();

                // The LEFT JOINs keep an item even when its type, manufacturer, standard or
                // location id has no match. In that case the joined name columns come back as
                // DBNull instead of the row being dropped.
                string query = @"
            SELECT 
                it.Name,
                im.Description,
                im.SafeLoad,
                im.SWLUnit,
                im.SerialNo,
                m.ManufactureName,
                im.ManufactureDate,
                im.TestCertNum,
                im.TestCertDate,
                s.Name AS StandardName,
                im.InspectDate,
                l.Name AS LocationName,
                im.Result,
                im.Comments,
                im.ProofLoad,
                im.PctSafeLoad,
                im.LoadCell,
                im.MeasurementReading,
                im.DrawingRefNo,
                im.DPIS,
                im.SubCategoryId,
                im.CertId
            FROM ItemMaster im
            LEFT JOIN ItemType it ON it.ItemTypeID = im.ItemType
            LEFT JOIN Manufacturer m ON m.ManufactureId = im.ManufacturerId
            LEFT JOIN Standard s ON s.StandardID = im.StandardId
            LEFT JOIN InternalRigLocation l ON l.Id = im.LocationId
            WHERE im.SubCategoryId = @SubCategoryId
            ORDER BY im.CertId;
        ";

                // Each call opens its own connection and disposes it with the using block, so no
                // connection is held between calls.
                using (var conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    // The sub-category id is bound as a parameter, so the SQL text stays fixed
                    // whatever value is passed.
                    cmd.Parameters.AddWithValue("@SubCategoryId", subCategoryId);
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            // DBNull.Value.ToString() returns an empty string, so a NULL column or
                            // an unmatched join ends up as "" rather than null in the string
                            // properties; the ?. only guards a null object. The two integer
                            // columns instead map NULL to 0.
                            itemList.Add(new ItemInspectionDataModel
                            {
                                ItemTypeName = reader["Name"]?.ToString(),
                                Description = reader["Description"]?.ToString(),
                                SafeLoad = reader["SafeLoad"]?.ToString(),
                                SWLUnit = reader["SWLUnit"]?.ToString(),
                                SerialNo = reader["SerialNo"]?.ToString(),
                                ManufactureName = reader["ManufactureName"]?.ToString(),
                                ManufactureDate = reader["ManufactureDate"]?.ToString(),
                                TestCertNum = reader["TestCertNum"]?.ToString(),
                                TestCertDate = reader["TestCertDate"]?.ToString(),
                                StandardName = reader["StandardName"]?.ToString(),
                                InspectDate = reader["InspectDate"]?.ToString(),
                                LocationName = reader["LocationName"]?.ToString(),
                                Result = reader["Result"]?.ToString(),
                                Comments = reader["Comments"]?.ToString(),
                                ProofLoad = reader["ProofLoad"]?.ToString(),
                                PctSafeLoad = reader["PctSafeLoad"]?.ToString(),
                                LoadCell = reader["LoadCell"]?.ToString(),
                                MeasurementReading = reader["MeasurementReading"]?.ToString(),
                                DrawingRefNo = reader["DrawingRefNo"]?.ToString(),
                                DPIS = reader["DPIS"]?.ToString(),
                                SubCategoryId = reader["SubCategoryId"] != DBNull.Value ? Convert.ToInt32(reader["SubCategoryId"]) : 0,
                                CertId = reader["CertId"] != DBNull.Value ? Convert.ToInt32(reader["CertId"]) : 0,
                            });
                        }
                    }
                }
                return itemList;
            });
        }



        /// <summary>
        /// Writes one test certificate section per item of OriginalList into a single PDF, then
        /// opens the file in the default viewer.
        /// </summary>
        async private void ExecuteAddTestPdf(object obj)
        {
            // With nothing to print, the method returns before the save dialog, so no empty file
            // is created.
            if (this.OriginalList == null || this.OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // The default name carries a timestamp down to milliseconds (yyyy-MM-dd_HHmmssfff), so
            // two exports made in the same second still get different suggested names.
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Test_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            // ShowDialog returns bool?, and only an explicit true continues. Cancel or closing the
            // dialog (false or null) ends the method before any file is touched.
            if (dlg.ShowDialog() != true) return;

            var filePath = dlg.FileName;

            // The margins are given in points in the order left, right, top, bottom; 36 points is
            // half an inch.
            var doc = new Document(PageSize.A4, 36, 36, 36, 10); // reserve bottom margin for footer
            // The FileStream is owned by the writer, and doc.Close later closes the writer
            // together with this stream, which is why it has no using block of its own.
            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            // The page event is attached before doc.Open so that it also receives the
            // open-document and first-page events.
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // ─── FONTS ────────────────────────────────────────────
            Font bold = FontFactory.GetFont("Helvetica-Bold", 9f);
            Font normal = FontFactory.GetFont("Helvetica", 9f);
            Font titleFont = FontFactory.GetFont("Helvetica-Bold", 13f);
            Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8f);
            Font smallNormal = FontFactory.GetFont("Helvetica", 8f);
            Font subTitleFont = FontFactory.GetFont("Helvetica-Bold", 11f);
            Font labelFont = FontFactory.GetFont("Helvetica-Bold", 9f);
            Font valueFont = FontFactory.GetFont("Helvetica", 9f);

            // The progress window is shown before the background loop starts. After the document
            // is closed it is set to 100 and closed.
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            // totalItems cannot be zero here because the empty case returned above, so the
            // division inside the loop is never by zero.
            int totalItems = this.OriginalList.Count;
            int currentItem = 0;
            // Document building runs on the thread pool. The await resumes on the UI thread, where
            // the document is closed and the file is opened.
            await Task.Run(() =>
            {
                // The job context and the inspector are read once per export and shared by every
                // item's section. GetInspectorInfoById returns null when the id has no Inspector
                // row.
                var testInfo = GetJobContextInfo();
                var inspectorInfo = GetInspectorInfoById(FetchDataParam.clientInspectorId);
                foreach (var item in this.OriginalList)
                {
                    currentItem++;

                    // The cast to double avoids integer division. With 3 items the bar shows 33,
                    // 66 and 100, whereas int/int would give 0, 0 and 100.
                    int p = (int)((currentItem / (double)totalItems) * 100);
                    progressBar.Progress = p;

                    // Each item adds a title table, an "Inspection Details" header and a signature
                    // block, in that order. Client, rig and job description are the same for every
                    // item; certificate id, description, serial number, test date and result come
                    // from the item row.
                    AddTitleTableAsync(doc, "TEST CERTIFICATE", testInfo.ClientName, testInfo.RigName, item.CertId, item.Description, item.SerialNo, item.TestCertDate, item.Result, testInfo.JobDescription, item);
                    AddSectionHeader(doc, "Inspection Details", subTitleFont);
                    // A non-empty SingImageManagerBinary on the job selects the signature table
                    // with QR. Null or zero-length bytes select the plain table, and all four
                    // exporters apply this same test.
                    if (testInfo.SingImageManagerBinary != null && testInfo.SingImageManagerBinary.Length > 0)
                    {
                        AddSignatureTableWithQR(doc, testInfo, inspectorInfo, smallBold, smallNormal);
                    }
                    else
                    {
                        AddSignatureTable(doc, smallBold, smallNormal);

                    }
                }
            });
            // ✅ CLOSE THIS BEFORE OPENING
            doc.Close();

            // The bar is forced to 100 after closing, since the last loop step already reached 100
            // only when the division was exact.
            progressBar.Progress = 100;
            progressBar.Close();
            // UseShellExecute = true makes Process.Start open the PDF through its file association
            // rather than trying to run it as a program.
            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show("PDF was created but could not be located:\n" + filePath,
                                "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }
        /// <summary>
        /// Returns a centred cell holding the text followed by an 8×8 tick or cross image from the
        /// Assets folder beside the executable. If the image file is missing, the cell holds only
        /// the text and a trailing space, with no mark. Border = 15 is the sum of the iTextSharp
        /// side flags TOP 1 + BOTTOM 2 + LEFT 4 + RIGHT 8, so all four sides are drawn.
        /// </summary>
        PdfPCell MakeCheckCell(string text, bool isChecked)
        {
            string png = isChecked ? "check.png" : "crosscheck.png";
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                      "Assets", png);
            Phrase p = new Phrase(text + " ", FontFactory.GetFont("Helvetica", 8f));
            if (File.Exists(path))
            {
                Image chk = Image.GetInstance(path);
                chk.ScaleToFit(8f, 8f);
                // The image is added inline with zero offsets. The true argument lets it change
                // the line leading, so the line grows to fit the image instead of overlapping the
                // line above.
                p.Add(new Chunk(chk, 0, 0, true));
            }
            return new PdfPCell(p) { Border = 15, HorizontalAlignment = Element.ALIGN_CENTER, Padding = 4f };
        }

        /// <summary>
        /// Builds a text cell bordered on all four sides (flag sum 15), with 3-point padding and
        /// the text centred vertically.
        /// </summary>
        PdfPCell CreateCell(string text, Font font)
        {
            return new PdfPCell(new Phrase(text, font))
            {
                Border = 15,
                Padding = 3f,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }
        /// <summary>
        /// Builds the liquid penetrant certificate. It follows the same sequence as the test
        /// certificate, but the heading text is handed to CertificatePageEvent and each item starts
        /// on a new page.
        /// </summary>
        async private void ExecuteAddDyePenPdf(object obj)
        {

            if (this.OriginalList == null || this.OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }


            // Create a SaveFileDialog instance
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                // Default file name
                FileName = "Liquid_Penetrant_Inspection_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            // Show the dialog and get the file path
            if (dlg.ShowDialog() != true)
                return;

            var filePath = dlg.FileName;


            string logoUrl = "";

            // These margins are wider at top and bottom (100 and 50 points) than those of the test
            // certificate.
            Document doc = new Document(PageSize.A4, 36, 36, 100, 50);
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(filePath, FileMode.Create));
            writer.PageEvent = new CertificatePageEvent(logoUrl, "LIQUID PENETRANT INSPECTION CERTIFICATE");

            doc.Open();

            var normal = FontFactory.GetFont("Helvetica", 8);
            var bold = FontFactory.GetFont("Helvetica-Bold", 8);
            var heading = FontFactory.GetFont("Helvetica-Bold", 12);
            var valueFont = FontFactory.GetFont("Helvetica", 8);
            var valueFont5 = FontFactory.GetFont("Helvetica", 6);
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = this.OriginalList.Count;
            int currentItem = 0;
            // isFirstItem is captured by the background lambda and changed only inside the loop.
            // It lets the loop tell the first item apart without comparing indexes.
            bool isFirstItem = true;
            await Task.Run(() =>
            {
                var job = GetJobContextInfo();
                var inspector = GetInspectorInfoById(FetchDataParam.clientInspectorId);

                foreach (var item in this.OriginalList)
                {
                    currentItem++;
                    int p = (int)((currentItem / (double)totalItems) * 100);
                    progressBar.Progress = p;

                    // A page break comes before every item except the first, so the document does
                    // not open with a blank page. For 3 items NewPage runs twice, and each item
                    // begins at the top of a page.
                    if (!isFirstItem)
                    {
                        doc.NewPage();
                    }
                    // The certificate table gets the item and the job context, and the inspection
                    // table follows it on the same page.
                    AddCertificateTable(doc, normal, bold, item, job);
                    AddInspectionTable(doc, normal, bold, heading, null, item);


                    if (job.SingImageManagerBinary != null && job.SingImageManagerBinary.Length > 0)
                    {
                        AddSignatureTableWithQR(doc, job, inspector, normal, valueFont5);
                    }
                    else
                    {
                        AddSignatureTable(doc, normal, valueFont5);
                    }


                    isFirstItem = false;
                }
            });
            // Close has to wait for the awaited task, because the loop adds content until then.
            // Closing writes the PDF trailer and flushes the stream, so the shell opens a complete
            // file.
            doc.Close();


            progressBar.Progress = 100;
            progressBar.Close();
            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show("PDF was created but could not be located:\n" + filePath,
                                "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Builds the magnetic particle test report in the same sequence as the other exporters.
        /// Each item contributes a header, a checklist, an inspection table and a signature block.
        /// </summary>
        async private void ExecuteAddMPIPdf(object obj)
        {

            if (this.OriginalList == null || this.OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // Create a SaveFileDialog instance
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                // Default file name
                FileName = "Magnetic_Particle_Test_Report" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            // Show the dialog and get the file path
            if (dlg.ShowDialog() != true)
                return;

            var filePath = dlg.FileName;

            string logoUrl = "";

            // Create a new document with specified page size and margins
            Document doc = new Document(PageSize.A4, 36, 36, 120, 50);

            // Define styles for the document
            BaseColor lightGrey = new BaseColor(240, 240, 240);
            // The light grey (240, 240, 240) fill and the black border colour are created once and
            // passed to every section builder, so all sections share one look.
            BaseColor borderColor = BaseColor.Black;

            Font headerFont = FontFactory.GetFont("Helvetica-Bold", 10, BaseColor.Black);
            Font valueFont = FontFactory.GetFont("Helvetica", 10, BaseColor.Black);
            Font mainHeadingFont = FontFactory.GetFont("Helvetica-Bold", 16, BaseColor.Black);
            Font footerFont = FontFactory.GetFont("Helvetica-Oblique", 8, BaseColor.Gray);

            // The writer is created only after the fonts and colours are set up, but still before
            // doc.Open, which a PdfWriter needs.
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(filePath, FileMode.Create));
            writer.PageEvent = new CertificatePageEvent(logoUrl, "MAGNETIC PARTICLE TEST REPORT");

            doc.Open();


            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = this.OriginalList.Count;
            int currentItem = 0;
            await Task.Run(() =>
            {
                var job = GetJobContextInfo();
                var inspector = GetInspectorInfoById(FetchDataParam.clientInspectorId);
                foreach (var item in this.OriginalList)
                {
                    currentItem++;

                    int p = (int)((currentItem / (double)totalItems) * 100);
                    progressBar.Progress = p;

                    // The header gets the item, the job and the inspector, so it can combine
                    // job-level and item-level fields on one section.
                    AddSingleMPICertificateHeader(doc, item, job, inspector, headerFont, lightGrey, borderColor);

                    // The checklist receives no item data, so the same checklist content is
                    // repeated for every item.
                    AddChecklistTable(doc, headerFont, valueFont, lightGrey, borderColor);

                    // The inspection table is the only section here that takes both the item and
                    // the shared colours and fonts.
                    AddMPIInspectionTable(doc, headerFont, valueFont, item, lightGrey, borderColor);

                    if (job.SingImageManagerBinary != null && job.SingImageManagerBinary.Length > 0)
                    {
                        AddSignatureTableWithQR(doc, job, inspector, headerFont, valueFont);
                    }
                    else
                    {
                        AddSignatureTable(doc, headerFont, valueFont);
                    }
                }
            });
            doc.Close();


            progressBar.Progress = 100;
            progressBar.Close();

            // The file is opened with the shell only when it exists after Close; otherwise the
            // method ends without opening anything.
            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
        }


        /// <summary>
        /// Builds the eddy current certificate, where a single call per item produces the whole
        /// certificate body before the signature block.
        /// </summary>
        async private void ExeccuteAddEddyCurrentPdf(object obj)
        {
            if (this.OriginalList == null || this.OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // Create a SaveFileDialog instance
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                // Default file name
                FileName = "Eddy_Current_Inspection_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            // Show the dialog and get the file path
            if (dlg.ShowDialog() != true)
                return;

            var filePath = dlg.FileName;

            string logoUrl = "";

            // Create a new document with specified page size and margins
            Document doc = new Document(PageSize.A4, 36, 36, 80, 50);

            // Define styles for the document
            BaseColor lightGrey = new BaseColor(240, 240, 240);
            BaseColor borderColor = BaseColor.Black;

            Font headerFont = FontFactory.GetFont("Helvetica-Bold", 8, BaseColor.Black);
            Font valueFont = FontFactory.GetFont("Helvetica", 8, BaseColor.Black);
            Font mainHeadingFont = FontFactory.GetFont("Helvetica-Bold", 16, BaseColor.Black);
            Font footerFont = FontFactory.GetFont("Helvetica-Oblique", 6, BaseColor.Gray);

            // The writer here wraps a stream on dlg.FileName, which holds the same path as
            // filePath.
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            // The job context is read on the calling thread before the document opens, and the
            // background loop reuses this same instance. Only the inspector lookup happens inside
            // the task.
            var info = GetJobContextInfo();
            writer.PageEvent = new CertificatePageEvent(logoUrl, "EDDY CURRENT INSPECTION CERTIFICATE");

            doc.Open();

            var normal = FontFactory.GetFont("Helvetica", 8);
            var bold = FontFactory.GetFont("Helvetica-Bold", 8);
            var heading = FontFactory.GetFont("Helvetica-Bold", 12);
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = this.OriginalList.Count;
            int currentItem = 0;
            await Task.Run(() =>
            {
                var inspector = GetInspectorInfoById(FetchDataParam.clientInspectorId);
                foreach (var item in this.OriginalList)
                {
                    currentItem++;

                    int p = (int)((currentItem / (double)totalItems) * 100);
                    progressBar.Progress = p;

                    // One call writes the complete per-item certificate from the item row, the job
                    // context and the inspector, using the 8-point header and value fonts.
                    AddSingleEddyCurrentCertificate(doc, item, info, inspector, headerFont, valueFont, lightGrey, borderColor);

                    if (info.SingImageManagerBinary != null && info.SingImageManagerBinary.Length > 0)
                    {
                        // The signature table here receives the 8-point normal font and the
                        // 12-point heading font as its two fonts.
                        AddSignatureTableWithQR(doc, info, inspector, normal, heading);
                    }
                    else
                    {
                        AddSignatureTable(doc, normal, heading);
                    }
                }
            });
            doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();

            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show("PDF was created but could not be located:\n" + filePath,
                                "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Reads the job selected by FetchDataParam.jobNo, with client and rig names, into a
        /// JobContextInfo. If no Job row matches, the returned instance keeps every field at its
        /// default, including a null SingImageManagerBinary, so the exporters fall back to the
        /// plain signature table.
        /// </summary>
        public JobContextInfo GetJobContextInfo()
        {
            var info = new JobContextInfo();

            using (var conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                conn.Open();

                // The Clients and Rigs joins compare only against the bound parameters, not
                // against Job columns. The names therefore come from FetchDataParam.clientId and
                // rigId, and an unmatched id gives DBNull, which becomes "".
                var query = @"
                SELECT 
                    c.ClientName,
                    r.RigName,
                    j.JobNumber,
                    j.WONumber,
                    j.PoNumber,
                    j.CertifiedEquipmentColor,
                    j.ReportIssueDate,
                    j.CompanyAddress,
                    j.RigLocation,
                    j.ClientRepName,
                    j.ClientRepSignatureUrl,
                    j.ManagerSignatureUrl,
                    j.ManagerName,
                    j.InspectionDate,
                    j.ModelNo,
                    j.JobDescription,
                    j.SingImageManagerBinary    
                FROM Job j
                LEFT JOIN Clients c ON c.ClientId = @ClientId
                LEFT JOIN Rigs r ON r.RigId = @RigId
                WHERE j.JobNo = @JobNo
                ";
                using (var cmd = new SQLiteCommand(query, conn))
                {

                    cmd.Parameters.AddWithValue("@ClientId", FetchDataParam.clientId);
                    cmd.Parameters.AddWithValue("@RigId", FetchDataParam.rigId);
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is read. If several Job rows share the same
                        // JobNo, the rest are ignored.
                        if (reader.Read())
                        {


                            info.ClientName = reader["ClientName"]?.ToString();
                            info.RigName = reader["RigName"]?.ToString();
                            info.JobNumber = reader["JobNumber"]?.ToString();
                            info.WONumber = reader["WONumber"]?.ToString();
                            info.PoNumber = reader["PoNumber"]?.ToString();
                            info.CertifiedEquipmentColor = reader["CertifiedEquipmentColor"]?.ToString();
                            info.ReportIssueDate = reader["ReportIssueDate"]?.ToString();
                            info.CompanyAddress = reader["CompanyAddress"]?.ToString();
                            info.RigLocation = reader["RigLocation"]?.ToString();
                            info.ClientRepSignatureUrl = reader["ClientRepSignatureUrl"]?.ToString();
                            info.ManagerSignatureUrl = reader["ManagerSignatureUrl"]?.ToString();
                            info.ClientRepName = reader["ClientRepName"]?.ToString();
                            info.JobDescription = reader["JobDescription"]?.ToString();
                            info.ModelNo = reader["ModelNo"]?.ToString();
                            info.ManagerName = reader["ManagerName"]?.ToString();
                            info.InspectionDate = reader["InspectionDate"]?.ToString();
                            // The BLOB is returned as byte[], and a NULL column keeps the property
                            // null, which the exporters treat the same as an empty array.
                            info.SingImageManagerBinary = reader["SingImageManagerBinary"] != DBNull.Value ? (byte[])reader["SingImageManagerBinary"] : null;
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Returns every JobEquipements row for the current FetchDataParam.jobNo as one model each,
        /// or an empty list when the job has none.
        /// </summary>
        public List<JobEquipementModel> GetJobEquipementContextInfo()
        {
            var jobEquipmentInfo = new List<JobEquipementModel>();

            using (var conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                conn.Open();

                var query = @"
            SELECT  
                AssetName,
                PersonalName,
                DeliveryDate,
                SerialNumber,
                Category,
                Description
            FROM JobEquipements
            WHERE JobNo = @JobNo
        ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    // The job number is bound as a parameter, the same key GetJobContextInfo uses.
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // As elsewhere, NULL columns become empty strings through
                            // DBNull.ToString.
                            jobEquipmentInfo.Add(new JobEquipementModel
                            {
                                AssetName = reader["AssetName"]?.ToString(),
                                PersonalName = reader["PersonalName"]?.ToString(),
                                DeliveryDate = reader["DeliveryDate"]?.ToString(),
                                SerialNumber = reader["SerialNumber"]?.ToString(),
                                Category = reader["Category"]?.ToString(),
                                Description = reader["Description"]?.ToString()
                            });
                        }
                    }
                }
            }

            return jobEquipmentInfo;
        }
        /// <summary>
        /// Loads one inspector with name, qualification, signature data and total logged hours. It
        /// returns null when no Inspector row has the id, so callers receive null rather than an
        /// empty object.
        /// </summary>
        public InspectorInfo GetInspectorInfoById(int inspectorId)
        {
            InspectorInfo info = null;

            using (var conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                conn.Open();

                // The correlated subquery adds the five hour columns of each IRATAHours row for
                // this inspector, counting NULL columns as 0, and sums over all rows. With no
                // IRATAHours rows SUM yields NULL, and TotaHours becomes 0. For example, rows of
                // 10 + 2.5 and 4 give the text "16.5" and then 16.5m.
                var query = @"
                                 SELECT 
                                    insp.InspectorName,
                                    insp.Qualification,
                                    insp.SignatureUrl,
                                    insp.SingImageBinary,
                                        (
                                            SELECT CAST(
                                                SUM(
                                                    IFNULL(exp.OS_RopeHrs, 0) +
                                                    IFNULL(exp.OS_OtherHrs, 0) +
                                                    IFNULL(exp.OF_RopeHrs, 0) +
                                                    IFNULL(exp.OF_OtherHrs, 0) +
                                                    IFNULL(exp.TrainingHrs, 0)
                                                ) AS TEXT
                                            )
                                            FROM IRATAHours exp
                                            WHERE exp.InspectorId = insp.InspectorId
                                        ) AS TotalHrs
                                    FROM Inspector insp
                                    WHERE insp.InspectorId = @InspectorId
                                    LIMIT 1;
                                ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@InspectorId", inspectorId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // TotalHrs is cast to TEXT in SQL and parsed with the invariant
                            // culture, so the decimal point is read the same on machines whose
                            // culture uses a comma.
                            info = new InspectorInfo
                            {
                                InspectorName = reader["InspectorName"]?.ToString(),
                                Qualification = reader["Qualification"]?.ToString(),
                                SignatureUrl = reader["SignatureUrl"]?.ToString(),
                                TotaHours = reader["TotalHrs"] != DBNull.Value
                                    ? Convert.ToDecimal(reader["TotalHrs"], System.Globalization.CultureInfo.InvariantCulture)
                                    : 0m,
                                SingImageBinary = reader["SingImageBinary"] != DBNull.Value
                                    ? (byte[])reader["SingImageBinary"]
                                    : null
                            };
                        }
                    }
                }
            }

            return info;
        }




        /// <summary>
        /// Appends three cells (question, Yes box, No box) to the table. A call fills exactly one
        /// row only when the table has three columns and the current row is empty. The two flags
        /// are independent, so both or neither box can be ticked.
        /// </summary>
        private void AddQuestionWithYesNo(PdfPTable table, string question, bool yesChecked, bool noChecked, Font font)
        {
            // Question cell
            PdfPCell questionCell = new PdfPCell(new Phrase(question, font))
            {
                BorderColor = BaseColor.Black,
                Padding = 4
            };
            // The question cell uses the default cell borders, tinted black, with 4-point padding.
            table.AddCell(questionCell);

            // YES cell
            PdfPCell yesCell = new PdfPCell();
            AddCheckboxToCell(yesCell, yesChecked, "Yes", font);
            table.AddCell(yesCell);

            // NO cell
            PdfPCell noCell = new PdfPCell();
            AddCheckboxToCell(noCell, noChecked, "No", font);
            table.AddCell(noCell);
        }
        /// <summary>
        /// Fills an existing cell with a tick or cross image followed by the label, or with a ☑/☐
        /// glyph and the label when the image file is missing. The cell also gets a black border
        /// and 4-point padding.
        /// </summary>
        private void AddCheckboxToCell(PdfPCell cell, bool isChecked, string text, Font font)
        {
            Phrase phrase = new Phrase();

            string png = isChecked ? "check.png" : "crosscheck.png";
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", png);

            if (File.Exists(path))
            {
                Image chk = Image.GetInstance(path);
                chk.ScaleToFit(9f, 9f);

                // The vertical offset of -1 lowers the 9×9 image by one point against the text
                // baseline.
                phrase.Add(new Chunk(chk, 0, -1, true));  // ✔ YES/NO aligned
                phrase.Add(new Chunk(" " + text, font));
            }
            else
            {
                // fallback
                phrase.Add(new Chunk((isChecked ? "☑ " : "☐ ") + text, font));
            }

            // AddElement switches the cell to composite mode, where the phrase is laid out as a
            // child element. Text-mode properties such as a constructor phrase or horizontal
            // alignment no longer apply.
            cell.AddElement(phrase);
            cell.BorderColor = BaseColor.Black;
            cell.Padding = 4;
        }

        /// <summary>
        /// Appends one bordered cell with 5-point padding, a 1-point black border, the given
        /// alignment and colspan, and an optional fill. A null text is printed as an em dash so the
        /// cell is never empty.
        /// </summary>
        private void AddCellWithBorderAndBg(PdfPTable table, string text, Font font,
                                               int alignment = Element.ALIGN_LEFT,
                                               BaseColor bgColor = null,
                                               int colspan = 1)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text ?? "—", font))
            {
                Padding = 5,
                HorizontalAlignment = alignment,
                BorderWidth = 1f,
                BorderColor = BaseColor.Black,
                Colspan = colspan
            };
            // Without a background colour the cell keeps iTextSharp's default, which has no fill.
            if (bgColor != null)
            {
                cell.BackgroundColor = bgColor;
            }
            table.AddCell(cell);
        }

        /// <summary>
        /// Shorthand for a bordered cell without a background colour.
        /// </summary>
        private void AddCellWithBorder(PdfPTable table, string text, Font font,
                                       int alignment = Element.ALIGN_LEFT,
                                       int colspan = 1)
        {
            AddCellWithBorderAndBg(table, text, font, alignment, null, colspan);
        }

        /// <summary>
        /// Appends a left-aligned 8-point cell with a tick or cross image and the label. A missing
        /// image, or any exception while loading or scaling it, falls back to ☑ or ☐ text, so the
        /// cell is always added.
        /// </summary>
        private void AddYesNoCell(PdfPTable table, string text, bool isChecked)
        {
            var font = FontFactory.GetFont("Helvetica", 8f);
            Phrase phrase = new Phrase();

            try
            {
                string png = isChecked ? "check.png" : "crosscheck.png";
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", png);

                if (File.Exists(path))
                {
                    Image chk = Image.GetInstance(path);
                    chk.ScaleToFit(8f, 8f);
                    phrase.Add(new iTextSharp.text.Chunk(chk, 0, 0, true));                 // inline image
                    phrase.Add(new iTextSharp.text.Chunk(" " + text, font));  // YES / NO text
                }
                else
                {
                    phrase.Add(new iTextSharp.text.Chunk((isChecked ? "☑ " : "☐ ") + text, font));
                }
            }
            catch
            {
                // Reached when reading or scaling the image throws. It produces the same glyph
                // text as the missing-file branch.
                phrase.Add(new iTextSharp.text.Chunk((isChecked ? "☑ " : "☐ ") + text, font));
            }

            var cell = new PdfPCell(phrase)
            {
                BorderWidth = 1f,
                BorderColor = iTextSharp.text.BaseColor.Black,
                Padding = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            };

            // The cell always spans one column, so each call advances the table by one cell.
            table.AddCell(cell);
        }

    }
}
