/*
 * Builds the PDF parts of item inspection reports with iTextSharp, adding each table straight to a
 * Document the caller has already opened, so the output follows the order of the calls. The
 * certificate builders start a new page and then combine the same three blocks: AddDetailsTable
 * for the label/value grids, AddSectionHeader for the grey bands, and AddFindings for result,
 * defects and comments. In these blocks, blank values print as "NA". SetHeaderForSolnoLor differs
 * from the rest: it draws at fixed coordinates on the writer's direct content, so it does not move
 * the flowing content. The rope-access register reads the view model's OriginalList and
 * reportFooter. The organisation logo is fetched again for every logo that is drawn.
 */
using DORVERIX.Entities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using Net.Codecrete.QrCodeGenerator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// The PDF helpers that the certificate and register commands call: certificate blocks (test,
    /// dye penetrant, MPI, eddy current), signature blocks, the SolnoLor register header and the
    /// rope-access register body. Each one adds its tables to the open document in the order the
    /// command calls it.
    /// </summary>
    public partial class ItemInspectionViewModel
    {
        #region Certificate blocks

        /// <summary>
        /// Starts the item's certificate on a new page (no page break before the first one): the
        /// logo, the title, the job block and the item block.
        /// </summary>
        private void AddTitleTableAsync(Document doc, string title, string clientName, string rigName, int certId, string description,
            string serialNo, string testCertDate, string result, string jobDescription, ItemInspectionDataModel item)
        {
            // On an empty page iText ignores NewPage, so only the certificates after the first one
            // get a page break.
            doc.NewPage();
            Font bold = FontFactory.GetFont("Helvetica-Bold", 9f);
            Font normal = FontFactory.GetFont("Helvetica", 9f);
            // The logo is added to the flow before the title, so the title sits under it, or at
            // the top when AddLogo finds no logo.
            AddLogo(doc, 120f, 40f);
            doc.Add(new Paragraph(title, FontFactory.GetFont("Helvetica-Bold", 13f)) { Alignment = Element.ALIGN_CENTER, SpacingAfter = 8f });

            // Six label/value pairs give a table of three rows with four columns each. Any blank
            // value prints as NA.
            AddDetailsTable(doc, bold, normal, BaseColor.LightGray,
                "Customer:", clientName, "Certificate No.:", certId.ToString(),
                "Work Location:", rigName, "Date of Test:", testCertDate,
                "Job Description:", jobDescription, "Result:", result);
            // JoinLoad joins load and unit into one value. A blank result still becomes NA inside
            // AddDetailsTable.
            AddDetailsTable(doc, bold, normal, BaseColor.LightGray,
                "Serial No.:", serialNo, "Description:", description,
                "Item Type:", item.ItemTypeName, "SWL:", JoinLoad(item.SafeLoad, item.SWLUnit),
                "Proof Load:", item.ProofLoad, "Manufacturer:", item.ManufactureName,
                "Date of Manufacture:", item.ManufactureDate, "Standard:", item.StandardName,
                "Location:", item.LocationName, "Next Examination:", item.DateNextThExam);
        }

        /// <summary>
        /// A full-width grey band holding the section name.
        /// </summary>
        private void AddSectionHeader(Document doc, string text, Font font)
        {
            // A single column at 100 percent makes the grey cell span the whole text width. The
            // spacing separates it from the tables above and below.
            PdfPTable table = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 8f, SpacingAfter = 4f };
            AddCellWithBorderAndBg(table, text, font, Element.ALIGN_LEFT, BaseColor.LightGray);
            doc.Add(table);
        }

        /// <summary>
        /// The dye penetrant certificate's job and item block (the title is drawn by the page event).
        /// </summary>
        private void AddCertificateTable(Document doc, Font normal, Font bold, ItemInspectionDataModel item, JobContextInfo job)
        {
            // All values pass through AddDetailsTable, so a missing job field such as PoNumber
            // prints as NA and not as an empty cell.
            AddDetailsTable(doc, bold, normal, BaseColor.LightGray,
                "Customer:", job.ClientName, "Report No.:", job.JobNumber,
                "Work Location:", job.RigName, "Work Order No.:", job.WONumber,
                "Purchase Order No.:", job.PoNumber, "Report Issue Date:", job.ReportIssueDate,
                "Serial No.:", item.SerialNo, "Certificate No.:", item.CertId.ToString(),
                "Item Type:", item.ItemTypeName, "Description:", item.Description,
                "Manufacturer:", item.ManufactureName, "Date of Inspection:", item.InspectDate);
        }

        /// <summary>
        /// The dye penetrant inspection details: method, materials and findings.
        /// </summary>
        private void AddInspectionTable(Document doc, Font normal, Font bold, Font heading, BaseColor labelBg, ItemInspectionDataModel item)
        {
            doc.Add(new Paragraph("Inspection Details", heading) { SpacingBefore = 8f, SpacingAfter = 4f });
            // Preperation is used unless it is null; only then is Preparation used. An empty,
            // non-null Preperation still wins and prints as NA.
            AddDetailsTable(doc, bold, normal, labelBg,
                "Procedure No.:", item.TestProcedureNumber, "Client Procedure No.:", item.ClientTestProcedureNumber,
                "Material:", item.Material, "Stage of Examination:", item.StageOfExam,
                "Surface Preparation:", item.Preperation ?? item.Preparation, "Temperature:", item.Temperature,
                "Penetrant:", item.MakeType, "Batch No.:", item.BatchNo,
                "Cleaner:", item.ClrMakeType, "Cleaner Batch No.:", item.CleanerBatchNo,
                "Developer:", item.DevpMakeType, "Removal Method:", item.RemovalMethod,
                "Dwell Time:", item.DwellTime, "Development Time:", item.DevTime,
                "Light Intensity:", item.LightIntensity, "Light Meter S/N:", item.LightMeterSN,
                "Acceptance Criteria:", item.AcceptCriteria, "Inspected Areas:", item.InspectedAreas);
            // The findings go in a separate two-column table, so long defect or comment text can
            // use the full width.
            AddFindings(doc, bold, normal, labelBg, item);
        }

        /// <summary>
        /// Starts the item's MPI report on a new page (no page break before the first one) with the
        /// job and item block.
        /// </summary>
        private void AddSingleMPICertificateHeader(Document doc, ItemInspectionDataModel item, JobContextInfo job, InspectorInfo inspector,
            Font headerFont, BaseColor labelBg, BaseColor borderColor)
        {
            doc.NewPage();
            // Values use regular Helvetica at the same size as the bold label font, so labels and
            // values line up in height.
            Font valueFont = FontFactory.GetFont("Helvetica", headerFont.Size);
            // A null inspector yields a null name, which AddDetailsTable prints as NA.
            AddDetailsTable(doc, headerFont, valueFont, labelBg,
                "Customer:", job.ClientName, "Report No.:", job.JobNumber,
                "Work Location:", job.RigName, "Rig Location:", job.RigLocation,
                "Work Order No.:", job.WONumber, "Purchase Order No.:", job.PoNumber,
                "Serial No.:", item.SerialNo, "Certificate No.:", item.CertId.ToString(),
                "Item Type:", item.ItemTypeName, "Description:", item.Description,
                "Date of Inspection:", item.InspectDate, "Inspector:", inspector?.InspectorName);
        }

        /// <summary>
        /// The MPI check list: questions answered Yes, as on the visual certificate.
        /// </summary>
        private void AddChecklistTable(Document doc, Font headerFont, Font valueFont, BaseColor labelBg, BaseColor borderColor)
        {
            // The 70/15/15 widths give the question most of the row and leave two narrow answer
            // columns.
            PdfPTable table = new PdfPTable(3) { WidthPercentage = 100, SpacingBefore = 8f };
            table.SetWidths(new float[] { 70f, 15f, 15f });
            // The title cell spans all three columns, so it fills one row of its own before the
            // questions start.
            AddCellWithBorderAndBg(table, "Check List", headerFont, Element.ALIGN_LEFT, labelBg, 3);
            foreach (string question in new[] {
                "Surface cleaned and free of contaminants?",
                "Magnetising equipment and light meter within calibration?",
                "Field strength verified with a field indicator?",
                "Item demagnetised and cleaned after inspection?" })
            {
                // The same answers (true, false) are passed for every question, so each row of
                // this list shows the same answer.
                AddQuestionWithYesNo(table, question, true, false, valueFont);
            }
            doc.Add(table);
        }

        /// <summary>
        /// The MPI inspection details: magnetising method, media and findings.
        /// </summary>
        private void AddMPIInspectionTable(Document doc, Font headerFont, Font valueFont, ItemInspectionDataModel item, BaseColor labelBg, BaseColor borderColor)
        {
            AddSectionHeader(doc, "Inspection Details", headerFont);
            // This uses the same label and value fonts as the header block above, so the
            // certificate's fonts match throughout.
            AddDetailsTable(doc, headerFont, valueFont, labelBg,
                "Procedure No.:", item.TestProcedureNumber, "Material:", item.Material,
                "Magnet Type:", item.MagnetType, "Current:", item.Current,
                "Technique:", item.Technique, "Detection Media:", item.DetectionMedia,
                "Particles:", item.Particles, "Powder Concentration:", item.PowderConc,
                "Indicator:", item.Indicator, "Light Intensity:", item.LightIntensity,
                "Demagnetisation:", item.Demagnetisation, "Acceptance Criteria:", item.AcceptCriteria);
            AddFindings(doc, headerFont, valueFont, labelBg, item);
        }

        /// <summary>
        /// One eddy current certificate on its own page (no page break before the first one): job,
        /// item, equipment settings and findings.
        /// </summary>
        private void AddSingleEddyCurrentCertificate(Document doc, ItemInspectionDataModel item, JobContextInfo job, InspectorInfo inspector,
            Font headerFont, Font valueFont, BaseColor labelBg, BaseColor borderColor)
        {
            // Job, item, equipment and findings are written in one call, so each eddy current
            // certificate is complete before the next one's NewPage.
            doc.NewPage();
            AddDetailsTable(doc, headerFont, valueFont, labelBg,
                "Customer:", job.ClientName, "Report No.:", job.JobNumber,
                "Work Location:", job.RigName, "Work Order No.:", job.WONumber,
                "Serial No.:", item.SerialNo, "Certificate No.:", item.CertId.ToString(),
                "Item Type:", item.ItemTypeName, "Description:", item.Description,
                "Date of Inspection:", item.InspectDate, "Inspector:", inspector?.InspectorName);
            AddSectionHeader(doc, "Inspection Details", headerFont);
            // Calibration block and due date sit next to the probe settings, so each certificate
            // shows which calibration its readings depend on.
            AddDetailsTable(doc, headerFont, valueFont, labelBg,
                "Procedure No.:", item.TestProcedureNumber, "Material:", item.Material,
                "Probe:", item.Probe, "Frequency:", item.Frequency,
                "Gain:", item.Gain, "Phase:", item.Phase,
                "Calibration Block:", item.CalibrationBlockName, "Calibration Equipment:", item.CalibrationEquipment,
                "Calibration Due:", item.CalibrationDueDate, "Inspected Areas:", item.InspectedAreas);
            // The findings come last, after the settings that produced them.
            AddFindings(doc, headerFont, valueFont, labelBg, item);
        }

        #endregion

        #region Signature blocks

        /// <summary>
        /// Blank boxes for the inspector and the approver to sign by hand.
        /// </summary>
        private void AddSignatureTable(Document doc, Font labelFont, Font valueFont)
        {
            // The 20/30/20/30 widths give each label a narrow column and each writing space a
            // wider one.
            PdfPTable table = new PdfPTable(4) { WidthPercentage = 100, SpacingBefore = 12f };
            table.SetWidths(new float[] { 20f, 30f, 20f, 30f });
            // Six labels with a blank box each make twelve cells, which fill three rows of four
            // columns. Inspector and approver therefore sit side by side on each row.
            foreach (string label in new[] { "Inspected By:", "Approved By:", "Signature:", "Signature:", "Date:", "Date:" })
            {
                AddCellWithBorder(table, label, labelFont);
                // The single space gives the cell content, and MinimumHeight keeps a 24pt box free
                // for a handwritten entry.
                table.AddCell(new PdfPCell(new Phrase(" ", valueFont)) { MinimumHeight = 24f, BorderColor = BaseColor.Black });
            }
            doc.Add(table);
        }

        /// <summary>
        /// The inspector's and the manager's names and signature images, with a QR code of the
        /// manager's signature link (the job number when there is none). The inspector may be null.
        /// </summary>
        private void AddSignatureTableWithQR(Document doc, JobContextInfo job, InspectorInfo inspector, Font labelFont, Font valueFont)
        {
            PdfPTable table = new PdfPTable(3) { WidthPercentage = 100, SpacingBefore = 12f };
            table.SetWidths(new float[] { 40f, 40f, 20f });
            // If the inspector is null, the concatenation just gives "Inspected By: " with nothing
            // after it.
            AddCellWithBorderAndBg(table, "Inspected By: " + inspector?.InspectorName, labelFont, Element.ALIGN_LEFT, BaseColor.LightGray);
            AddCellWithBorderAndBg(table, "Approved By: " + job.ManagerName, labelFont, Element.ALIGN_LEFT, BaseColor.LightGray);

            // A blank signature link falls back to the job number, and then to an empty string, so
            // the QR encoder always gets a non-null string.
            string qrText = string.IsNullOrWhiteSpace(job.ManagerSignatureUrl) ? job.JobNumber ?? "" : job.ManagerSignatureUrl;
            // The QR code is rendered to PNG bytes and loaded as an iText image. Its pixel size
            // does not matter much, because the next line fits it to a 70pt box.
            Image qr = Image.GetInstance(QrCode.EncodeText(qrText, QrCode.Ecc.Medium).ToPngBitmap(2, 4));
            qr.ScaleToFit(70f, 70f);
            // Rowspan 2 keeps the QR in the third column for both rows. The second row is
            // therefore complete with only the two signature cells added next.
            table.AddCell(new PdfPCell(qr) { Rowspan = 2, Padding = 4f, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE });

            // The inspector's signature sits under "Inspected By" and shows the qualification as
            // its caption. A null inspector leaves only a blank caption.
            table.AddCell(SignatureCell(inspector?.SingImageBinary, inspector?.Qualification, valueFont));
            // The manager's cell uses the job's inspection date as its caption.
            table.AddCell(SignatureCell(job.SingImageManagerBinary, job.InspectionDate, valueFont));
            doc.Add(table);
        }

        /// <summary>
        /// A signature image over a caption line.
        /// </summary>
        private PdfPCell SignatureCell(byte[] image, string caption, Font font)
        {
            // MinimumHeight keeps the box the same height whether or not there is a signature
            // image.
            PdfPCell cell = new PdfPCell { MinimumHeight = 60f, Padding = 4f, BorderColor = BaseColor.Black };
            // A null or empty byte array skips the image and leaves only the caption.
            if (image != null && image.Length > 0)
            {
                Image signature = Image.GetInstance(image);
                // ScaleToFit keeps the image's aspect ratio within 120 by 40 points, so a wide
                // signature is limited by width and a tall one by height.
                signature.ScaleToFit(120f, 40f);
                cell.AddElement(signature);
            }
            // A null caption becomes a single space, so the cell still holds a line of text.
            cell.AddElement(new Phrase(caption ?? " ", font));
            return cell;
        }

        #endregion

        #region Register header and rope-access register

        /// <summary>
        /// The SolnoLor register header, drawn above the top margin like SetHeader: the
        /// organisation's logo and the title, then rig, job and client (left) and date and inspector
        /// (right).
        /// </summary>
        private void SetHeaderForSolnoLor(PdfWriter writer, Document doc, string title)
        {
            // Every value read from fetchData uses ?., so a null result leaves the labels with
            // empty values.
            var fetchData = new FetchDataDetailsSession().GetDetail();
            Font boldFont = new Font(Font.HELVETICA, 9, Font.BOLD);
            Font normalFont = new Font(Font.HELVETICA, 9, Font.NORMAL);

            // WriteSelectedRows needs a fixed width to lay out rows and to give TotalHeight. The
            // table is therefore locked to the width between the margins.
            PdfPTable headerTable = new PdfPTable(4) { TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin, LockedWidth = true };
            // Four columns: the logo in the first, and the title across the other three.
            headerTable.SetWidths(new float[] { 15f, 45f, 20f, 20f });

            // Rowspan 2 keeps the logo in column one for both rows. The second row then needs only
            // the left cell and the two-column right cell to reach four columns.
            PdfPCell logoCell = new PdfPCell { Border = Rectangle.NO_BORDER, Rowspan = 2, VerticalAlignment = Element.ALIGN_MIDDLE };
            // If the logo fails to load, the error is logged and the header is still drawn, just
            // with an empty logo cell.
            try
            {
                byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                if (logoBytes != null && logoBytes.Length > 0)
                {
                    Image logo = Image.GetInstance(logoBytes);
                    logo.ScaleToFit(90f, 60f);
                    logoCell.AddElement(logo);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PDF Logo Load", false);
            }
            headerTable.AddCell(logoCell);
            headerTable.AddCell(new PdfPCell(new Phrase(title, new Font(Font.HELVETICA, 14, Font.BOLD, BaseColor.Black)))
            { Colspan = 3, Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE, PaddingBottom = 8f });

            // The left box stacks rig, job and client, one labelled line each.
            PdfPCell left = new PdfPCell { Border = Rectangle.BOX, Padding = 4f };
            left.AddElement(LabelledLine("RigID: ", fetchData?.Rig, boldFont, normalFont));
            left.AddElement(LabelledLine("JobID: ", fetchData?.JobNo, boldFont, normalFont));
            left.AddElement(LabelledLine("ClientID: ", fetchData?.Client, boldFont, normalFont));
            headerTable.AddCell(left);

            PdfPCell right = new PdfPCell { Colspan = 2, Border = Rectangle.BOX, Padding = 4f };
            // The date is the time of rendering, not a job date. "MMM" gives the month
            // abbreviation of the current culture.
            right.AddElement(LabelledLine("Date: ", DateTime.Now.ToString("dd-MMM-yy"), boldFont, normalFont));
            right.AddElement(LabelledLine("Inspector Name: ", fetchData?.Inspector, boldFont, normalFont));
            headerTable.AddCell(right);

            // The top edge is set one table height above the top margin line, so the table's
            // bottom lands on that line. Example: page height 842, top margin 120 and table height
            // 80 give y = 802, and the table spans 802 down to 722, which is 842 − 120.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);
        }

        /// <summary>
        /// The rope-access register's body: header, one row per item (date-filtered OriginalList),
        /// the job's equipment, the inspector's and manager's signatures and the footer. progress
        /// gets the percentage of rows done.
        /// </summary>
        private Task InsertRopeAccessDataAsync(Document doc, JobContextInfo info, List<JobEquipementModel> equipment, InspectorInfo inspector, Action<int> progress)
        {
            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 9);
            var smallNormal = FontFactory.GetFont("Helvetica", 9);

            // The 25/50/25 split gives the logo and title a centred middle column, with a small
            // two-column table of labels and values on each side.
            PdfPTable header = new PdfPTable(3) { WidthPercentage = 100 };
            header.SetWidths(new float[] { 25f, 50f, 25f });
            PdfPTable left = new PdfPTable(2) { WidthPercentage = 100 };
            left.AddCell(CreateCell("Rig:", smallBold, Element.ALIGN_LEFT));
            left.AddCell(CreateCell(info.RigName, smallNormal, Element.ALIGN_LEFT));
            left.AddCell(CreateCell("Inspector:", smallBold, Element.ALIGN_LEFT));
            left.AddCell(CreateCell(inspector?.InspectorName, smallNormal, Element.ALIGN_LEFT));
            left.AddCell(CreateCell("JobNo:", smallBold, Element.ALIGN_LEFT));
            left.AddCell(CreateCell(info.JobNumber, smallNormal, Element.ALIGN_LEFT));
            // The nested tables go inside borderless cells, so only their own cells draw lines.
            header.AddCell(new PdfPCell(left) { Border = Rectangle.NO_BORDER });

            PdfPCell middle = new PdfPCell { Border = Rectangle.NO_BORDER, VerticalAlignment = Element.ALIGN_MIDDLE };
            // This path has no try/catch around the logo; a missing logo simply leaves the title
            // alone in the middle cell.
            byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
            if (logoBytes != null && logoBytes.Length > 0)
            {
                Image logo = Image.GetInstance(logoBytes);
                logo.ScaleToFit(100f, 40f);
                logo.Alignment = Image.ALIGN_CENTER;
                middle.AddElement(logo);
            }
            middle.AddElement(new Paragraph("ROPE ACCESS INSPECTION REGISTER", titleFont) { Alignment = Element.ALIGN_CENTER });
            header.AddCell(middle);

            PdfPTable right = new PdfPTable(2) { WidthPercentage = 100 };
            right.AddCell(CreateCell("Date:", smallBold, Element.ALIGN_RIGHT));
            right.AddCell(CreateCell(DateTime.Now.ToString("dd-MMM-yyyy"), smallNormal, Element.ALIGN_LEFT));
            right.AddCell(CreateCell("Client:", smallBold, Element.ALIGN_RIGHT));
            right.AddCell(CreateCell(info.ClientName, smallNormal, Element.ALIGN_LEFT));
            header.AddCell(new PdfPCell(right) { Border = Rectangle.NO_BORDER });
            doc.Add(header);
            // A paragraph holding only a newline puts vertical space between the header and the
            // register table.
            doc.Add(new Paragraph("\n"));

            string[] headers = { "S.No", "Item Type", "Description", "Serial No.", "Manufacturer", "Date of Manufacture",
                                 "Inspected On", "Next Inspection", "Location", "Condition", "Comments" };
            // HeaderRows = 1 repeats the first row on every page the table runs onto. The eleven
            // widths below must match the eleven headers.
            PdfPTable table = new PdfPTable(headers.Length) { WidthPercentage = 100, HeaderRows = 1 };
            table.SetWidths(new float[] { 4f, 10f, 14f, 10f, 10f, 9f, 9f, 9f, 9f, 7f, 12f });
            foreach (string h in headers)
            {
                var cell = CreateCellForRopeAccess(h, smallBold);
                cell.BackgroundColor = BaseColor.LightGray;
                table.AddCell(cell);
            }
            // Only the filtered list is printed. The row numbers and the progress count come from
            // it, not from OriginalList.
            var items = ApplyDateFilterToList(OriginalList);
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Eleven values per row match the eleven columns. Condition falls back to Result
                // only when it is null, not when it is empty.
                foreach (string value in new[] { (i + 1).ToString(), item.ItemTypeName, item.Description, item.SerialNo, item.ManufactureName,
                    item.ManufactureDate, item.InspectDate, item.DateNextThExam, item.LocationName, item.Condition ?? item.Result, item.Comments })
                {
                    table.AddCell(CreateCellForRopeAccess(value, smallNormal));
                }
                // Integer percentage of rows done. With three items it reports 33, 66 and 100. An
                // empty list never enters the loop, so the division never runs with a zero count.
                progress?.Invoke((i + 1) * 100 / items.Count);
            }
            doc.Add(table);

            // The equipment section, heading included, is left out when the list is null or empty.
            if (equipment != null && equipment.Count > 0)
            {
                doc.Add(new Paragraph("Job Equipment", smallBold) { SpacingBefore = 10f, SpacingAfter = 4f });
                // Six columns with equal default widths, and the header row repeats across pages.
                PdfPTable equipTable = new PdfPTable(6) { WidthPercentage = 100, HeaderRows = 1 };
                foreach (string h in new[] { "Asset", "Serial No.", "Category", "Description", "Issued To", "Delivery Date" })
                {
                    var cell = CreateCellForRopeAccess(h, smallBold);
                    cell.BackgroundColor = BaseColor.LightGray;
                    equipTable.AddCell(cell);
                }
                foreach (var e in equipment)
                {
                    foreach (string value in new[] { e.AssetName, e.SerialNumber, e.Category, e.Description, e.PersonalName, e.DeliveryDate })
                    {
                        equipTable.AddCell(CreateCellForRopeAccess(value, smallNormal));
                    }
                }
                doc.Add(equipTable);
            }

            // The signature table is 60 percent wide and aligned left, with two labels on the
            // first row and the two signature cells under them.
            PdfPTable signTable = new PdfPTable(2) { WidthPercentage = 60, SpacingBefore = 15f, HorizontalAlignment = Element.ALIGN_LEFT };
            signTable.AddCell(CreateCellForRopeAccess("Inspector Signature", smallBold));
            signTable.AddCell(CreateCellForRopeAccess("Manager Signature", smallBold));
            signTable.AddCell(CreateSignatureCell());
            signTable.AddCell(CreateSignatureManagerCell(info.SingImageManagerBinary));
            doc.Add(signTable);

            // A null reportFooter prints an empty centred paragraph.
            doc.Add(new Paragraph(reportFooter ?? "", smallNormal) { Alignment = Element.ALIGN_CENTER, SpacingBefore = 20f });
            // All work above is synchronous, so the task it returns has already completed.
            return Task.CompletedTask;
        }

        #endregion

        #region Small table helpers

        /// <summary>
        /// A four-column label/value table; pairs are added in the order given.
        /// </summary>
        private void AddDetailsTable(Document doc, Font labelFont, Font valueFont, BaseColor labelBg, params string[] pairs)
        {
            // The 18/32/18/32 widths hold two label/value pairs per row.
            PdfPTable table = new PdfPTable(4) { WidthPercentage = 100, SpacingBefore = 4f };
            table.SetWidths(new float[] { 18f, 32f, 18f, 32f });
            // Values are read in pairs. An odd count leaves the last label out: with five strings,
            // i runs 0 and 2 and stops at 4.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                AddCellWithBorderAndBg(table, pairs[i], labelFont, Element.ALIGN_LEFT, labelBg);
                // Null, empty or whitespace values print "NA", so every cell has visible text.
                AddCellWithBorder(table, string.IsNullOrWhiteSpace(pairs[i + 1]) ? "NA" : pairs[i + 1], valueFont);
            }
            doc.Add(table);
        }

        /// <summary>
        /// Result, defects and comments of the item, each across the full width.
        /// </summary>
        private void AddFindings(Document doc, Font labelFont, Font valueFont, BaseColor labelBg, ItemInspectionDataModel item)
        {
            // Two columns at 18/82 give each finding a short label and a wide value.
            PdfPTable table = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 4f };
            table.SetWidths(new float[] { 18f, 82f });
            AddCellWithBorderAndBg(table, "Result:", labelFont, Element.ALIGN_LEFT, labelBg);
            AddCellWithBorder(table, string.IsNullOrWhiteSpace(item.Result) ? "NA" : item.Result, valueFont);
            AddCellWithBorderAndBg(table, "Defects:", labelFont, Element.ALIGN_LEFT, labelBg);
            // Defects default to "NONE" rather than "NA", so a blank reads as no defects found.
            AddCellWithBorder(table, string.IsNullOrWhiteSpace(item.Defects) ? "NONE" : item.Defects, valueFont);
            AddCellWithBorderAndBg(table, "Comments:", labelFont, Element.ALIGN_LEFT, labelBg);
            AddCellWithBorder(table, string.IsNullOrWhiteSpace(item.Comments) ? "NA" : item.Comments, valueFont);
            doc.Add(table);
        }

        /// <summary>
        /// The organisation's logo at the left margin; nothing when there is none.
        /// </summary>
        private void AddLogo(Document doc, float width, float height)
        {
            // The logo is fetched on every call, so each certificate reads it again.
            byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
            if (logoBytes == null || logoBytes.Length == 0) return;
            // The image is added to the document flow at the left margin, above the content that
            // follows.
            Image logo = Image.GetInstance(logoBytes);
            logo.ScaleToFit(width, height);
            doc.Add(logo);
        }

        /// <summary>
        /// Builds a bold label and a regular value as one phrase. A null value becomes an empty
        /// chunk, so only the label shows.
        /// </summary>
        private static Phrase LabelledLine(string label, string value, Font labelFont, Font valueFont)
        {
            Phrase line = new Phrase(new Chunk(label, labelFont));
            line.Add(new Chunk(value ?? "", valueFont));
            return line;
        }

        /// <summary>
        /// A blank unit returns the load unchanged. Otherwise both are joined and trimmed: "5" and
        /// "t" give "5 t", and a null load with "t" gives "t".
        /// </summary>
        private static string JoinLoad(string load, string unit) =>
            string.IsNullOrWhiteSpace(unit) ? load : (load + " " + unit).Trim();

        /// <summary>
        /// A question spanning both columns of a two-column Yes/No table; the Yes and No cells follow
        /// on the next row.
        /// </summary>
        private void AddQuestionToTable(PdfPTable table, string question, Font font)
        {
            // Colspan 2 makes the question fill a whole row of the two-column table.
            table.AddCell(new PdfPCell(new Phrase(question, font)) { Colspan = 2, Padding = 5f, BorderWidth = 1f, BorderColor = BaseColor.Black });
        }

        /// <summary>
        /// Blank values print "NA", as the reports' dates do.
        /// </summary>
        private static string SafeText(string text) => string.IsNullOrWhiteSpace(text) ? "NA" : text;

        /// <summary>
        /// Same result as SafeText: blank input gives "NA" and anything else is returned unchanged.
        /// </summary>
        private static string SafeValue(string text) => SafeText(text);

        /// <summary>
        /// Header and value cells of the magnetic particle report's item table, styled like its
        /// other tables (grey header band, 0.5pt grey borders).
        /// </summary>
        private static PdfPCell FSHeader(string text) =>
            new PdfPCell(new Phrase(text, FontFactory.GetFont("Arial", 10, Font.BOLD)))
            { BackgroundColor = new BaseColor(240, 240, 240), Padding = 8, BorderWidth = 0.5f, BorderColor = new BaseColor(200, 200, 200), HorizontalAlignment = Element.ALIGN_CENTER };

        /// <summary>
        /// Same border and padding as FSHeader, with regular text, left-aligned by default and
        /// without the grey background.
        /// </summary>
        private static PdfPCell FSCell(string text) =>
            new PdfPCell(new Phrase(text, FontFactory.GetFont("Arial", 10))) { Padding = 8, BorderWidth = 0.5f, BorderColor = new BaseColor(200, 200, 200) };

        /// <summary>
        /// A signature-block section: the title and its value on one line, the second label and
        /// its value on the next.
        /// </summary>
        private static Phrase CreateSection(string title, string value, string subTitle, string subValue)
        {
            // Both fonts are Arial at size 10, so title and value differ only in weight.
            Font bold = FontFactory.GetFont("Arial", 10, Font.BOLD), normal = FontFactory.GetFont("Arial", 10);
            Phrase section = LabelledLine(title + " ", value, bold, normal);
            // Chunk.Newline breaks the phrase, so the second label starts on its own line in the
            // same cell.
            section.Add(Chunk.Newline);
            section.Add(LabelledLine(subTitle + " ", subValue, bold, normal));
            return section;
        }

        /// <summary>
        /// Each string becomes one bullet in Arial 10. The list is unnumbered, with 10pt indent for
        /// the symbol.
        /// </summary>
        private static List CreateBulletList(string[] items)
        {
            List list = new List(List.UNORDERED, 10f);
            foreach (string item in items)
                list.Add(new ListItem(item, FontFactory.GetFont("Arial", 10)));
            return list;
        }

        /// <summary>
        /// The liquid penetrant report's page event: the page number centred under the bottom margin.
        /// </summary>
        public class FooterCommon : PdfPageEventHelper
        {
            /// <summary>
            /// OnEndPage runs as each page closes and writes the current page number. x is half the
            /// page width (297.5 on a 595pt page), and y is 10pt below the bottom margin line.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, Document document) =>
                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER,
                    new Phrase($"Page {writer.PageNumber}", FontFactory.GetFont("Helvetica", 8, BaseColor.Gray)),
                    document.PageSize.Width / 2, document.BottomMargin - 10, 0);
        }

        /// <summary>
        /// The question table and its font, as AddHeaderCell takes them.
        /// </summary>
        private struct QuestionTableContext
        {
            /// <summary>
            /// The table the questions are written into.
            /// </summary>
            public PdfPTable questionsTable;
            /// <summary>
            /// The font used for the question text in that table.
            /// </summary>
            public Font smallNormal;
        }

        #endregion
    }
}
