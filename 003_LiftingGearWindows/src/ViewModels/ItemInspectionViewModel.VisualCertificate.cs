/*
 * Builds a multi-page PDF of thorough-examination certificates and sends register requests to
 * report builders chosen by subcategory name. For the certificates, the user picks a target path,
 * the date-filtered item list is checked for content, and a stream and writer are bound to an A4
 * document. The per-item layout then runs on a worker thread while a modeless progress window is
 * updated through the dispatcher. Back on the UI thread, the document is closed and the saved file
 * is launched. A failure anywhere inside the try block closes the window, releases the document
 * and stream, logs the error and skips the launch.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Declared async void because it is bound as a command handler, so nothing awaits it and
        /// no caller can observe its exceptions. It relies on fields, fonts and the document being
        /// touched by one thread at a time: the UI thread before and after the await, the worker
        /// thread during it.
        /// </summary>
        private async void ExecuteAddVisualpdf(object obj)
        {
            // Milliseconds are part of the stamp, so two exports made within the same second still
            // get different default file names.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff");

            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Certificate_of_Thorough_Examination" + timestamp + ".pdf"
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both Cancel and a
            // null result as "do nothing".
            if (dlg.ShowDialog() != true)
                return;

            var filteredList = ApplyDateFilterToList(OriginalList);
            // A document without pages cannot be closed, so nothing is created when no item remains.
            if (filteredList.Count == 0)
            {
                // This check runs after the path is chosen but before the stream is opened, so an
                // empty selection leaves no file behind on disk.
                MessageBox.Show("No data available to export.");
                return;
            }

            // Create PDF document
            Document doc = new Document(PageSize.A4, 36, 36, 50, 36);
            // FileMode.Create truncates an existing file of the same name. The stream is handed to
            // the writer, and closing the document later also closes the stream.
            FileStream fs = new FileStream(dlg.FileName, FileMode.Create);
            // The writer must be bound before Open so the page event and all content go through
            // it.
            PdfWriter writer = PdfWriter.GetInstance(doc, fs);
            // Declared outside the try so the catch can close the window whether or not it was
            // created before the failure.
            frmProgressBar progressBar = null;
            try
            {

            // Add watermark event
            writer.PageEvent = new CustomWatermarkEventHandler();
            // Open creates the first page, so the first item is drawn without a NewPage call.
            doc.Open();

            // Fonts
            Font bold = FontFactory.GetFont("Helvetica-Bold", 9);
            Font normal = FontFactory.GetFont("Helvetica", 9);
            Font titleFont = FontFactory.GetFont("Helvetica-Bold", 13);
            Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            Font smallNormal = FontFactory.GetFont("Helvetica", 8);

            // Shown modelessly so the UI thread stays free during the await and can process the
            // dispatcher calls that update the progress.
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            // Kept for the percentage calculation at the end of each iteration; the loop below
            // always goes over the whole filtered list.
            int totalItems = filteredList.Count;
            int currentItem = 0;
            await Task.Run(() =>
            {
                // The logo is decoded once and the same image object is added to every page. When
                // it is null, pages are simply drawn without a logo.
                Image logo = null;
                try
                {
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        // A bad or unsupported image throws here; the catch logs it and the export
                        // continues without a logo instead of aborting.
                        logo = Image.GetInstance(logoBytes);
                        logo.ScaleToFit(545f, 147f);
                        // An absolute position pins the image's lower-left corner at a fixed
                        // coordinate instead of letting it flow with the text. On A4, which is 842
                        // points high, with a 50-point top margin, that is y = 842 − 50 − 30 =
                        // 762.
                        logo.SetAbsolutePosition(doc.LeftMargin, doc.PageSize.Height - doc.TopMargin - 30);
                    }

                }
                catch (Exception ex) {

                    CommonMethods.LogError(ex.Message, "PDF Logo Load", false);
                }

                foreach (var Item in filteredList)
                {
                    // IndexOf gives the first position of the item in the list. Every item whose
                    // position is past 0 starts on a fresh page, so there is one certificate per
                    // page.
                    if (filteredList.IndexOf(Item) > 0)
                    {
                        doc.NewPage();
                    }

                    // Add logo
                    if (logo != null)
                    {
                        doc.Add(logo);
                    }

                    // Title
                    Paragraph title = new Paragraph("CERTIFICATE OF THOROUGH EXAMINATION", titleFont)
                    {
                        Alignment = Element.ALIGN_CENTER,
                        SpacingAfter = 3f
                    };
                    doc.Add(title);

                    Paragraph subtitle = new Paragraph("This report complies with the Lifting Operations and Lifting Equipment Regulations", smallNormal)
                    {
                        Alignment = Element.ALIGN_CENTER,
                        SpacingAfter = 10f
                    };
                    doc.Add(subtitle);

                    // Job context is fetched again for each item even though it does not depend on
                    // the item. The inspector is looked up by each item's own InspectorId.
                    var jobInfo = GetJobContextInfo();
                    var inspector = GetInspectorInfoById(Item.InspectorId);
                    PdfPTable topTable = new PdfPTable(4) { WidthPercentage = 100, SpacingBefore = 5f };
                    topTable.SetWidths(new float[] { 15f, 35f, 15f, 35f });

                    // Format date properly
                    string inspectionDate = "";
                    // TryParse uses the current culture. A parsed value is shown as day,
                    // abbreviated month name and year. A blank value becomes "NA", and any other
                    // unparsable text is printed as it was stored.
                    if (DateTime.TryParse(Item.InspectDate, out DateTime parsedInspect))
                    {
                        inspectionDate = parsedInspect.ToString("dd-MMM-yyyy");
                    }
                    else
                    {
                        inspectionDate = string.IsNullOrWhiteSpace(Item.InspectDate) ? "NA" : Item.InspectDate;
                    }

                    // Six label/value pairs fill the four-column table in three rows. Labels are
                    // grey and take 15 parts of the width; values take 35.
                    AddCellWithBorderAndBg(topTable, "Customer:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, jobInfo.ClientName ?? "NA", normal, 0, 1);

                    AddCellWithBorderAndBg(topTable, "Date of Inspection:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, inspectionDate ?? "", normal, 0, 1);

                    AddCellWithBorderAndBg(topTable, "Work Order No.:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, jobInfo.WONumber ?? "NA", normal, 0, 1);


                    AddCellWithBorderAndBg(topTable, "Inspection Report No.:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, jobInfo.JobNumber ?? "NA", normal, 0, 1);

                    AddCellWithBorderAndBg(topTable, "Purchased Order No.:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, jobInfo.PoNumber ?? "NA", normal, 0, 1);


                    AddCellWithBorderAndBg(topTable, "Work Location:", bold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(topTable, jobInfo.RigName ?? "NA", normal, 0, 1);
                    doc.Add(topTable);

                    // Inspection Type row (full width below table)
                    PdfPTable inspTypeTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 4f };
                    inspTypeTable.SetWidths(new float[] { 25f, 75f });
                    AddCellWithBorderAndBg(inspTypeTable, "Type of Inspection: ", bold, 0, BaseColor.LightGray, 1);
                    // The item's Comments field fills the inspection-type row. Only null becomes
                    // "NONE"; an empty string prints as an empty cell.
                    AddCellWithBorder(inspTypeTable, Item.Comments ?? "NONE", normal, 0, 1);
                    doc.Add(inspTypeTable);

                    // Relative widths add up to 100. The five headers and the five data cells
                    // below give exactly one header row and one data row.
                    PdfPTable table = new PdfPTable(5) { WidthPercentage = 100, SpacingBefore = 6f };
                    table.SetWidths(new float[] { 15f, 8f, 47f, 15f, 15f });


                    // Header marks
                    string[] headers = { "I.D. NUMBER", "QTY", "DESCRIPTION", "SWL / Payload", "PROOF LOAD" };
                    foreach (string h in headers)
                    {
                        table.AddCell(new PdfPCell(new Phrase(h, smallBold))
                        {
                            BackgroundColor = BaseColor.LightGray,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            Padding = 4,
                            BorderColor = BaseColor.Black,
                        });
                    }

                    // DATA ROW
                    PdfPCell cell1 = new PdfPCell(new Phrase(Item.SerialNo ?? "NA", normal))
                    { Padding = 4, BorderColor = BaseColor.Black };
                    table.AddCell(cell1);

                    // The null-conditional operator turns a missing quantity into null, and the ??
                    // operator then prints "NA".
                    PdfPCell cell2 = new PdfPCell(new Phrase(Item.Quantity?.ToString() ?? "NA", normal))
                    { Padding = 4, HorizontalAlignment = Element.ALIGN_CENTER, BorderColor = BaseColor.Black };
                    table.AddCell(cell2);


                    PdfPCell cell3 = new PdfPCell() { Padding = 4, BorderColor = BaseColor.Black };
                    // AddElement switches the cell to composite mode, so the phrases stack as
                    // separate blocks. In C#, a null type name or description concatenates as an
                    // empty string.
                    cell3.AddElement(new Phrase(Item.ItemTypeName + "\n" + Item.Description, normal));
                    cell3.AddElement(Chunk.Newline);


                    Phrase colorPhrase = new Phrase();
                    colorPhrase.Add(new Chunk("Color Code: ", smallBold));
                    // The colour code comes from the job, not the item, so every certificate in
                    // one export shows the same value.
                    colorPhrase.Add(new Chunk((string.IsNullOrWhiteSpace(jobInfo.CertifiedEquipmentColor) ? "NA" : jobInfo.CertifiedEquipmentColor), normal));
                    cell3.AddElement(colorPhrase);

                    Phrase subLocPhrase = new Phrase();
                    subLocPhrase.Add(new Chunk("Sub Location: ", smallBold));
                    subLocPhrase.Add(new Chunk(Item.LocationName ?? "NA", normal));
                    cell3.AddElement(subLocPhrase);

                    table.AddCell(cell3);

                    string repPUnit = "NA";
                    // Load and unit are joined and trimmed. For example, load "5" with a blank
                    // unit gives "5", and a blank load with unit "t" gives "NA t". Only when both
                    // are blank does the cell stay "NA".
                    if (!string.IsNullOrWhiteSpace(Item.SafeLoad) || !string.IsNullOrWhiteSpace(Item.SWLUnit))
                    {
                        string safeLoadVal = string.IsNullOrWhiteSpace(Item.SafeLoad) ? "NA" : Item.SafeLoad;
                        string swlUnitVal = string.IsNullOrWhiteSpace(Item.SWLUnit) ? "" : Item.SWLUnit;
                        repPUnit = (safeLoadVal + " " + swlUnitVal).Trim();
                    }


                    PdfPCell cell4 = new PdfPCell(new Phrase(repPUnit, normal))
                    { Padding = 4, HorizontalAlignment = Element.ALIGN_CENTER, BorderColor = BaseColor.Black };
                    table.AddCell(cell4);



                    string proofLoadValue = string.IsNullOrWhiteSpace(Item.ProofLoad) ? "NA" : Item.ProofLoad;
                    PdfPCell cell5 = new PdfPCell(new Phrase(proofLoadValue, normal))
                    { Padding = 4, HorizontalAlignment = Element.ALIGN_CENTER, BorderColor = BaseColor.Black };
                    table.AddCell(cell5);

                    doc.Add(table);

                    // Examined accordance full width
                    PdfPTable examTable = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 6f };


                    Phrase examPhrase = new Phrase();
                    examPhrase.Add(new Chunk("Examined Accordance with: ", bold));
                    examPhrase.Add(new Chunk(Item.StandardName ?? "NA", normal));

                    // No border settings are given here, so the cell keeps the default box border.
                    PdfPCell examCell = new PdfPCell(examPhrase)
                    {

                        HorizontalAlignment = Element.ALIGN_LEFT,

                        Padding = 6
                    };
                    examTable.AddCell(examCell);
                    doc.Add(examTable);


                    // MPI/TEST rows
                    PdfPTable mpiTable = new PdfPTable(7) { WidthPercentage = 100, SpacingBefore = 5f };
                    // Seven equal columns hold exactly seven cells: a section label, "Done By:"
                    // with its value, "Certificate No:" with its value, and "MPI Date:" with its
                    // value. This completes a single row. Adding or removing a cell would leave an
                    // incomplete row.
                    mpiTable.SetWidths(new float[] { 14f, 14f, 14f, 14f, 14f, 14f, 14f });

                    AddCellWithBorderAndBg(mpiTable, "MPI Details", smallBold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(mpiTable, "Done By:", smallBold, 0, 1);
                    // A blank MPI company is printed as the inspector on duty rather than "NA".
                    string mpiDoneBy = string.IsNullOrWhiteSpace(Item.MPICompany) ? "Inspector on Duty" : Item.MPICompany;
                    AddCellWithBorder(mpiTable, mpiDoneBy, normal, 0, 1);

                    AddCellWithBorder(mpiTable, "Certificate No:", smallBold, 0, 1);
                    string mpiCertNum = string.IsNullOrWhiteSpace(Item.MPICertNum) ? "NA" : Item.MPICertNum;
                    AddCellWithBorder(mpiTable, mpiCertNum, normal, 0, 1);
                    AddCellWithBorder(mpiTable, "MPI Date:", smallBold, 0, 1);
                    string mpiDate = "NA";
                    // The MPI date is shown as numeric day-month-year, unlike the month-name
                    // format in the header. Blank or unparsable dates print "NA" instead of the
                    // raw text.
                    if (!string.IsNullOrWhiteSpace(Item.MPICertDate) && DateTime.TryParse(Item.MPICertDate, out DateTime mpiParsed))
                        mpiDate = mpiParsed.ToString("dd-MM-yyyy");

                    AddCellWithBorder(mpiTable, mpiDate, normal, 0, 1);
                    doc.Add(mpiTable);

                    // Same seven-cell layout as the MPI row, filled from the tester fields.
                    PdfPTable testTable = new PdfPTable(7) { WidthPercentage = 100, SpacingBefore = 5f };
                    testTable.SetWidths(new float[] { 14f, 14f, 14f, 14f, 14f, 14f, 14f });

                    AddCellWithBorderAndBg(testTable, "Manufacture or Tester Name", smallBold, 0, BaseColor.LightGray, 1);
                    AddCellWithBorder(testTable, "Done By:", smallBold, 0, 1);

                    string testCompany = string.IsNullOrWhiteSpace(Item.TesterCompany) ? "Inspector on Duty" : Item.TesterCompany;
                    AddCellWithBorder(testTable, testCompany, normal, 0, 1);

                    AddCellWithBorder(testTable, "Certificate No:", smallBold, 0, 1);
                    string testCertNum = string.IsNullOrWhiteSpace(Item.TestCertNum) ? "NA" : Item.TestCertNum;
                    AddCellWithBorder(testTable, testCertNum, normal, 0, 1);

                    AddCellWithBorder(testTable, "Test Date", smallBold, 0, 1);
                    string testCertDate = "NA";
                    // As with the MPI date, a value that cannot be parsed is replaced by "NA"
                    // rather than shown raw.
                    if (!string.IsNullOrWhiteSpace(Item.TestCertDate) && DateTime.TryParse(Item.TestCertDate, out DateTime testParsed))
                    {
                        testCertDate = testParsed.ToString("dd-MM-yyyy");
                    }
                    AddCellWithBorder(testTable, testCertDate, normal, 0, 1);

                    doc.Add(testTable);


                    // Assessment Section: Add Q&A block
                    PdfPTable assessTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 8f };
                    // Two equal halves: the installation questions on the left and the interval
                    // questions on the right. Each half is a nested table wrapped in a bordered
                    // cell.
                    assessTable.SetWidths(new float[] { 1f, 1f });


                    #region AdaasAsset
                    // Left: Q&A Part
                    PdfPTable qaTable = new PdfPTable(2) { WidthPercentage = 100 };

                    // First question (2 columns for Yes/No)
                    PdfPCell q1Label = new PdfPCell(new Phrase("Is this the first examination after installation or assembly at new site or location?", smallNormal))
                    {
                        Colspan = 2,
                        BackgroundColor = BaseColor.LightGray,
                        Padding = 4,
                        BorderColor = BaseColor.Black
                    };
                    qaTable.AddCell(q1Label);

                    // The arguments here are constants, not item data, so both installation
                    // questions get the same Yes/No cells on every certificate.
                    AddYesNoCell(qaTable, "Yes", true);
                    AddYesNoCell(qaTable, "No", false);


                    PdfPCell q2Label = new PdfPCell(new Phrase("If the answer to the above question is YES then has the equipment been installed correctly?", smallNormal))
                    {
                        Colspan = 2,
                        BackgroundColor = BaseColor.LightGray,
                        Padding = 4,
                        BorderColor = BaseColor.Black
                    };
                    qaTable.AddCell(q2Label);
                    AddYesNoCell(qaTable, "Yes", true);
                    AddYesNoCell(qaTable, "No", false);
                    #endregion
                    // Right: Assessment
                    #region  Examination period
                    bool is3Mon = false;
                    bool is6Mon = false;
                    bool is12Mon = false;

                    // These are parsed again here, separately from the display formatting above,
                    // to measure the examination interval.
                    bool gotInspectDate = DateTime.TryParse(Item.InspectDate, out DateTime inspectDate);
                    bool gotNextExamDate = DateTime.TryParse(Item.DateNextThExam, out DateTime nextExamDate);

                    int monthDiff = 0;
                    if (gotInspectDate && gotNextExamDate)
                    {
                        // Counts whole calendar months and then drops one if the day of the month
                        // has not been reached. For example, the 20th of month 1 to the 10th of
                        // month 4 gives 3 − 1 = 2. Month 11 to month 2 of the next year gives 12 +
                        // (2 − 11) = 3.
                        monthDiff = (nextExamDate.Year - inspectDate.Year) * 12 + (nextExamDate.Month - inspectDate.Month);
                        if (nextExamDate.Day < inspectDate.Day)
                        {
                            monthDiff--;
                        }
                    }

                    // If either date fails to parse, monthDiff stays 0, so none of the three flags
                    // is set. Only exact differences of 3, 6 or 12 months tick a box.
                    is3Mon = (monthDiff == 3);
                    is6Mon = (monthDiff == 6);
                    is12Mon = (monthDiff == 12);
                    #endregion

                    PdfPTable asmntTable = new PdfPTable(3) { WidthPercentage = 100 };
                    // The numbers mean 70 parts of the width for the question and 15 parts for
                    // each answer box.
                    asmntTable.SetWidths(new float[] { 70f, 15, 15 });


                    PdfPCell opt = new PdfPCell(new Phrase("Was the examination carried out:", smallNormal))
                    {
                        Colspan = 3,
                        BackgroundColor = BaseColor.LightGray,
                        Padding = 4,

                        BorderColor = BaseColor.Black,
                    };

                    asmntTable.AddCell(opt);

                    // Each flag and its negation are passed together, so exactly one of the two
                    // answer boxes in every row is marked.
                    AddQuestionWithYesNo(asmntTable, "Within an interval of 3 months?", is3Mon, !is3Mon, smallNormal);
                    AddQuestionWithYesNo(asmntTable, "Within an interval of 6 months?", is6Mon, !is6Mon, smallNormal);
                    AddQuestionWithYesNo(asmntTable, "Within an interval of 12 months?", is12Mon, !is12Mon, smallNormal);



                    // Padding of 2 keeps the nested table's own borders clear of the outer 1-point
                    // border.
                    PdfPCell leftBorder = new PdfPCell(qaTable) { BorderWidth = 1f, BorderColor = BaseColor.Black, Padding = 2 };
                    PdfPCell rightBorder = new PdfPCell(asmntTable) { BorderWidth = 1f, BorderColor = BaseColor.Black, Padding = 2 };

                    assessTable.AddCell(leftBorder);
                    assessTable.AddCell(rightBorder);
                    doc.Add(assessTable);


                    PdfPTable resultTable = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 6f };
                    Phrase resultPhrase = new Phrase();
                    resultPhrase.Add(new Chunk("Examination Result: ", bold));
                    // A blank result prints "NA"; any other value is printed unchanged.
                    resultPhrase.Add(new Chunk((string.IsNullOrWhiteSpace(Item.Result) ? "NA" : Item.Result), normal));
                    PdfPCell resultCell = new PdfPCell(resultPhrase)
                    {

                        HorizontalAlignment = Element.ALIGN_LEFT,

                        Padding = 6
                    };
                    resultTable.AddCell(resultCell);
                    doc.Add(resultTable);

                    // Defects and inspection details box
                    PdfPTable mainBox = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 6f };

                    // A single-column outer table groups the defect text, the two danger questions
                    // and the repair/signature block into one box.
                    PdfPCell defTitle = new PdfPCell(new Phrase("Identification of any part found to have a defect which is or could become a danger to persons and a description of the defect (if none state NONE)", smallBold));
                    defTitle.Padding = 4;
                    defTitle.Border = Rectangle.BOX;
                    mainBox.AddCell(defTitle);

                    // Defects write-in area
                    string defects = string.IsNullOrWhiteSpace(Item.Defects) ? "NONE" : Item.Defects;
                    PdfPCell defCell = new PdfPCell(new Phrase(defects, normal));
                    defCell.Padding = 6;
                    // The minimum height keeps a visible write-in area even when the text is just
                    // "NONE".
                    defCell.MinimumHeight = 25;
                    defCell.Border = Rectangle.BOX;
                    mainBox.AddCell(defCell);

                    // Fixed questions row inside box (no extra border)
                    PdfPTable fixedQTable = new PdfPTable(4) { WidthPercentage = 100 };
                    fixedQTable.SetWidths(new float[] { 70f, 10f, 10f, 10f });
                    fixedQTable.AddCell(new PdfPCell(new Phrase("Is the above a defect which is of immediate danger of persons?", smallNormal)) { Padding = 4, Border = Rectangle.BOX });
                    fixedQTable.AddCell(MakeCheckCell("NO", false));
                    fixedQTable.AddCell(MakeCheckCell("YES", true));
                    fixedQTable.AddCell(new PdfPCell((new Phrase("", normal))) { Border = Rectangle.BOX });
                    // Nested tables sit in borderless cells so that only their inner cell boxes
                    // are drawn, without a doubled outline.
                    mainBox.AddCell(new PdfPCell(fixedQTable) { Border = Rectangle.NO_BORDER });

                    // Second fixed question row with date
                    PdfPTable fixedQTable2 = new PdfPTable(5) { WidthPercentage = 100 };
                    fixedQTable2.SetWidths(new float[] { 55f, 10f, 10f, 10f, 15f });
                    fixedQTable2.AddCell(new PdfPCell(new Phrase("Is the above a defect which is not yet but could become a danger to persons? (If yes state the date by when)", smallNormal)) { Padding = 4, Border = Rectangle.BOX });
                    fixedQTable2.AddCell(MakeCheckCell("NO", false));
                    fixedQTable2.AddCell(MakeCheckCell("YES", true));
                    // "By:" and the empty cell after it leave room for the date the question asks
                    // for.
                    fixedQTable2.AddCell(new PdfPCell((new Phrase("By:", smallNormal))) { Border = Rectangle.BOX });
                    fixedQTable2.AddCell(new PdfPCell((new Phrase("", normal))) { Border = Rectangle.BOX });
                    mainBox.AddCell(new PdfPCell(fixedQTable2) { Border = Rectangle.NO_BORDER });

                    // Repairs and exam particulars and inspector sign
                    PdfPTable reparTable = new PdfPTable(2) { WidthPercentage = 100 };
                    reparTable.SetWidths(new float[] { 65f, 35f });

                    PdfPTable repTextTable = new PdfPTable(1) { WidthPercentage = 100 };
                    repTextTable.AddCell(new PdfPCell(new Phrase("Particulars of any repair, renewal or alteration required to remedy the defect identified above:", smallBold)) { Padding = 4, Border = Rectangle.BOX });
                    // The repair particulars cell is always "NONE"; no item field feeds it.
                    repTextTable.AddCell(new PdfPCell(new Phrase("NONE", normal)) { Padding = 6, MinimumHeight = 25, Border = Rectangle.BOX });

                    repTextTable.AddCell(new PdfPCell(new Phrase("Particulars of any tests carried out as part of the examination: (If none state None)", smallBold)) { Padding = 4, Border = Rectangle.BOX });
                    // ExamParticulars is passed to the phrase directly, with no blank-to-"NA"
                    // substitution.
                    repTextTable.AddCell(new PdfPCell(new Phrase(Item.ExamParticulars, normal)) { Padding = 6, Border = Rectangle.BOX });

                    reparTable.AddCell(new PdfPCell(repTextTable) { Border = Rectangle.NO_BORDER });

                    // The signature sits in the narrower right column next to the repair text.
                    // Bottom alignment keeps it near the lower edge of the block.
                    PdfPCell signImgCell = new PdfPCell() { Padding = 8, Border = Rectangle.BOX, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_BOTTOM };

                    // The image is only added when signature bytes are present; otherwise the
                    // bordered cell is left empty.
                    if (inspector.SingImageBinary != null)
                    {
                        Image signature = Image.GetInstance(inspector.SingImageBinary);
                        signature.ScaleToFit(120, 60);
                        signature.Alignment = Element.ALIGN_RIGHT;
                        signImgCell.AddElement(signature);
                    }

                    reparTable.AddCell(signImgCell);
                    mainBox.AddCell(new PdfPCell(reparTable) { Border = Rectangle.NO_BORDER });

                    doc.Add(mainBox);

                    // Next inspection and inspector
                    Font nextBold = FontFactory.GetFont("Helvetica-Bold", 9);
                    Font nextNormal = FontFactory.GetFont("Helvetica", 9);
                    PdfPTable nextTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 20f };
                    nextTable.SetWidths(new float[] { 50f, 50f });
                    nextTable.AddCell(CreateCell("Next Inspection", nextBold));
                    nextTable.AddCell(CreateCell("Inspector / Level", nextBold));
                    // The next-examination date is printed as stored, not reformatted like the
                    // other dates.
                    nextTable.AddCell(CreateCell(Item.DateNextThExam, nextNormal));
                    nextTable.AddCell(CreateCell(inspector.InspectorName + "\n Level II & Lifting Equipment Inspector", nextNormal));
                    doc.Add(nextTable);

                    currentItem++;
                    // The percentage uses floating-point division and is then truncated. With
                    // three items the progress reads 33, 66 and 100.
                    int progressValue = (int)(currentItem * 100d / totalItems);
                    // The loop runs on a thread-pool thread, so the window's property must be set
                    // through the UI dispatcher. Invoke blocks the loop until the update has run.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Progress = progressValue;
                    });
                }
            });

            // This runs after the await, on the UI thread again. Close writes the rest of the PDF
            // and closes the writer and the stream.
            doc.Close();
            }
            catch (Exception ex)
            {
                progressBar?.Close();
                // Closing again is attempted only when the document is still open, and any error
                // from that close is swallowed so it cannot hide the original exception being
                // logged.
                try { if (doc.IsOpen()) doc.Close(); } catch (Exception) { }
                // Disposing the stream releases the file handle when a failure stops the normal
                // close path.
                fs.Dispose();
                CommonMethods.LogError(ex.Message, "PDF Certificate", true);
                // Returning here skips the final progress update and leaves the output file
                // unopened.
                return;
            }
            progressBar.Progress = 100;
            progressBar.Close();
            // Launches the saved file only after the document has been closed and fully written.
            Process.Start(dlg.FileName);
        }

        /// <summary>
        /// Validates that there is data and a category, then chooses a report builder from the
        /// subcategory's name and passes the same command argument on to it.
        /// </summary>
        private void ExecuteGenerateRegister(object obj)
        {
            // Validation
            if (OriginalList == null || OriginalList.Count == 0)
            {
                // The message box is shown modally, so the method stops until the user dismisses
                // it.
                frmMessageBox frmMessageBox = new frmMessageBox
                {
                    Message = "No data available to generate the register.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                };
                frmMessageBox.ShowDialog();
                return;
            }

            // Only the first selected category is used; a null collection or an empty selection
            // both end up as null here.
            var category = SelectedCategories?.FirstOrDefault();
            var subCategory = SelectedSubCategory;

            if (category == null)
            {
                MessageBox.Show("Please select Category and Subcategory.");
                return;
            }

            // Get subcategory name from ID
            string subcategoryName = GetSubCategoryNameById(subCategory);

            // Route to specific report generator based on subcategory name
            if (subcategoryName ==("Test Item Register"))
            {
                ExecuteAddTestRegister(obj);
            }
            else if (subcategoryName ==("Visual Items Register"))
            {
                ExecuteAddVisualRegister(obj);
            }
            else if (subcategoryName ==("NOT FOUND"))
            {
                ExecuteAddNotFoundRegister(obj);
            }
            else if (subcategoryName ==("Load Test Report"))
            {
                ExecuteAddLoadTestRegister(obj);
            }
            else
            {
                MessageBox.Show("Unsupported subcategory.");
            }
        }
    }
}
