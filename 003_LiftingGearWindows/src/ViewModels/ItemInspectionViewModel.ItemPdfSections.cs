/*
 * Builds the fixed blocks of a lifting-gear test and examination certificate PDF with iTextSharp,
 * as methods of the inspection view model that each take the PdfWriter and Document and draw one
 * block. Most blocks build a one-column outer table, wrap a nested table or fixed-height cell in
 * it, and write it straight to writer.DirectContent at an absolute y, so their position does not
 * depend on call order or on the document's flow cursor. Three methods instead call doc.Add and
 * land wherever the flow currently stands. Apart from Header1, each absolutely placed block pairs
 * with a CalculateHeaderHeight method returning a constant offset, and the offsets leave small
 * gaps between consecutive blocks. Sections 6 to 11 and BodySectionNew measure from the page's top
 * edge, while BodySectionPdf, BodySectionPdf1 and BodySectionWithTwoRows measure from the top
 * margin line.
 */
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Draws the examination-circumstances block: a two-column question grid and a blank
        /// full-width row, wrapped in a bordered 120-point cell 440 points below the page's top
        /// edge.
        /// </summary>
        private void BodySection6(PdfWriter writer, Document doc, string title)
        {
            // y = TopMargin - 440, and the write call adds PageSize.Height - TopMargin, so the
            // margin cancels and the top lands at PageSize.Height - 440 whatever the margins; on
            // an 842-point-high page that is 402.
            float y = doc.TopMargin - CalculateHeaderHeight6() - 20;

            // The one-column outer table only carries the bordered wrapper cell; its TotalWidth is
            // the page width between the margins, which absolute writing with WriteSelectedRows
            // lays out by.
            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Equal relative widths give each column half of the outer width.
            PdfPTable questionsTable = new PdfPTable(new float[] { 1f, 1f });
            questionsTable.TotalWidth = table.TotalWidth;

            string[] leftColumnData = new string[]
            {
        "Is this the first examination after installation or assembly at new site or location?",
        "If the answer to the above question is Yes, then has the equipment been installed correctly?"
            };

            string[] rightColumnData = new string[]
            {
        "Was the examination carried out",
        "* Within an interval of 3 months?",
        "* Within an interval of 6 months?",
        "* Within an interval of 12 months?",
        "* In accordance with an examination scheme?",
        "* After the occurrence of exceptional circumstances?"
            };

            // Runs max(2, 6) = 6 times, adding exactly two cells per pass: rows 0 and 1 get a left
            // question, rows 2 to 5 an empty left cell, so every right-hand item stays on its own
            // row and no cell shifts into the wrong column.
            for (int i = 0; i < Math.Max(leftColumnData.Length, rightColumnData.Length); i++)
            {
                PdfPCell leftCell = new PdfPCell();
                if (i < leftColumnData.Length)
                {
                    Phrase phrase = new Phrase();
                    // The left questions are set at 5 points, smaller than the 6-point Yes and No
                    // labels that follow them.
                    phrase.Add(new Chunk(leftColumnData[i], new Font(Font.HELVETICA, 5f)));
                    phrase.Add(new Chunk(" Yes ", new Font(Font.HELVETICA, 6f)));

                    // Both answer icons are read from the Assets folder beside the executable,
                    // once per row, so check.png and crosscheck.png must be deployed there for the
                    // section to render.
                    var checkboxPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                    var checkboxImage = Image.GetInstance(checkboxPath);
                    // ScaleToFit keeps the aspect ratio, so the icon's larger side becomes 10
                    // points.
                    checkboxImage.ScaleToFit(10, 10);
                    // Offsets of 0,0 put the image on the text baseline; the true flag lets the
                    // line's leading grow to fit the image.
                    phrase.Add(new Chunk(checkboxImage, 0, 0, true));

                    phrase.Add(new Chunk(" No ", new Font(Font.HELVETICA, 6f)));

                    var crosscheckpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                    var crosscheck = Image.GetInstance(crosscheckpath);
                    crosscheck.ScaleToFit(10, 10);
                    phrase.Add(new Chunk(crosscheck, 0, 0, true));


                    leftCell.AddElement(phrase);
                }
                leftCell.Border = Rectangle.NO_BORDER;
                questionsTable.AddCell(leftCell);

                PdfPCell rightCell = new PdfPCell();
                if (i < rightColumnData.Length)
                {
                    Phrase phrase = new Phrase();
                    phrase.Add(new Chunk(rightColumnData[i], new Font(Font.HELVETICA, 6f)));
                    // The runs of spaces before Yes and No are the only thing spacing the answer
                    // markers from the text, so changing the labels shifts the icons.
                    phrase.Add(new Chunk("         Yes ", new Font(Font.HELVETICA, 6f)));

                    var checkboxPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                    var checkboxImage = Image.GetInstance(checkboxPath);
                    checkboxImage.ScaleToFit(10, 10);
                    phrase.Add(new Chunk(checkboxImage, 0, 0, true));

                    phrase.Add(new Chunk("             No ", new Font(Font.HELVETICA, 6f)));

                    var crosscheckpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                    var crosscheck = Image.GetInstance(crosscheckpath);
                    crosscheck.ScaleToFit(10, 10);
                    phrase.Add(new Chunk(crosscheck, 0, 0, true));

                    rightCell.AddElement(phrase);

                }
                // No border on the left cell and a left border on the right cell together draw one
                // vertical rule between the columns.
                rightCell.Border = PdfPCell.LEFT_BORDER;
                questionsTable.AddCell(rightCell);
            }

            // Blank row
            PdfPCell blankCell = new PdfPCell(new Phrase(""));
            // Colspan 2 makes this single cell fill a whole row of the two-column table; only its
            // left and right borders are widened to 1 point, framing 120 points of empty space
            // under the questions.
            blankCell.FixedHeight = 120f;
            blankCell.Colspan = 2;
            blankCell.BorderColor = BaseColor.Black;
            blankCell.BorderWidthLeft = 1;
            blankCell.BorderWidthRight = 1;
            questionsTable.AddCell(blankCell);

            // The fixed 120 points gives the block a set height that the next offset relies on:
            // 440 + 120 = 560, and BodySection7 starts at 565, leaving 5 points.
            PdfPCell tableCell = new PdfPCell(questionsTable);
            tableCell.FixedHeight = 120f;
            tableCell.BorderWidth = 1;
            tableCell.BorderColor = BaseColor.Black;

            table.AddCell(tableCell);

            // rowEnd -1 writes every row; drawing on DirectContent bypasses the document flow, so
            // later doc.Add calls neither move this block nor flow around it.
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }

        /// <summary>
        /// With the 20 the caller subtracts, places BodySection6 at 420 + 20 = 440 points below the
        /// page's top edge.
        /// </summary>
        private float CalculateHeaderHeight6()
        {
            return 420f;
        }

        /// <summary>
        /// Draws the same questions as BodySection6 one per row through AddQuestionToTable and
        /// AddYesNoCell; it uses the same 440-point offset, so it and BodySection6 would overlap if
        /// both drew on one page.
        /// </summary>
        private void BodySectionNew(PdfWriter writer, Document doc, string title)
        {
            // The 8-point Helvetica font passed to every question.
            var smallNormal = FontFactory.GetFont(FontFactory.HELVETICA, 8);

            float y = doc.TopMargin - CalculateHeaderHeightNew() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // WidthPercentage 100 makes the nested table fill its wrapper cell, and SpacingBefore
            // adds 10 points above it.
            PdfPTable questionsTable = new PdfPTable(2)
            {
                WidthPercentage = 100,
                SpacingBefore = 10f
            };

            AddQuestionToTable(questionsTable, "Is this the first examination after installation or assembly at new site or location?", smallNormal);
            // The boolean given to each AddYesNoCell call is hard-coded per question, so the
            // printed answers are set by these literals rather than by any inspection data.
            AddYesNoCell(questionsTable, "Yes", false);
            AddYesNoCell(questionsTable, "No", true);

            AddQuestionToTable(questionsTable, "If the answer to the above question is YES, then has the equipment been installed correctly?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", false);
            AddYesNoCell(questionsTable, "No", true);

            AddQuestionToTable(questionsTable, "Was the examination carried out within an interval of 3 months?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", false);
            AddYesNoCell(questionsTable, "No", false);

            AddQuestionToTable(questionsTable, "Was the examination carried out within an interval of 6 months?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", true);
            AddYesNoCell(questionsTable, "No", false);

            AddQuestionToTable(questionsTable, "Was the examination carried out within an interval of 12 months?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", false);
            AddYesNoCell(questionsTable, "No", false);

            AddQuestionToTable(questionsTable, "Was the examination carried out in accordance with an examination scheme?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", true);
            AddYesNoCell(questionsTable, "No", false);

            AddQuestionToTable(questionsTable, "Was the examination carried out after the occurrence of exceptional circumstances?", smallNormal);
            AddYesNoCell(questionsTable, "Yes", false);
            AddYesNoCell(questionsTable, "No", false);

            // Unlike BodySection6, the wrapper cell has no FixedHeight, so the block grows with
            // the nested table's rows.
            PdfPCell tableCell = new PdfPCell(questionsTable)
            {
                BorderWidth = 1f,
                BorderColor = BaseColor.Black,
                Padding = 2f
            };

            table.AddCell(tableCell);
            // Same placement formula as BodySection6: the top margin cancels and the top lands at
            // PageSize.Height - 440.
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
            return;
        }

        private float CalculateHeaderHeightNew()
        {
            return 420f;
        }

        /// <summary>
        /// Draws one 30-point examination-result row 565 points below the page's top edge, 5 points
        /// under BodySection6's 120-point block.
        /// </summary>
        private void BodySection7(PdfWriter writer, Document doc, string title)
        {
            float y = doc.TopMargin - CalculateHeaderHeight7() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Each inner array is one row of 30 points; only element 0 is read, so any further
            // elements in a row are ignored.
            string[][] tableData = new string[][]
           {
              new string[] { "Examination Result: Expected" },
           };
            foreach (string[] rowData in tableData)
            {
                PdfPCell cell = new PdfPCell(new Phrase(rowData[0], new Font(Font.HELVETICA, 8f)));
                cell.FixedHeight = 30f;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;

                table.AddCell(cell);
            }
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }

        /// <summary>
        /// 545 + 20 = 565 points below the top edge.
        /// </summary>
        private float CalculateHeaderHeight7()
        {
            return 545f;
        }

        /// <summary>
        /// Draws the defect-identification row 600 points below the top edge, after BodySection7's
        /// row ends at 565 + 30 = 595, leaving 5 points.
        /// </summary>
        private void BodySection8(PdfWriter writer, Document doc, string title)
        {
            float y = doc.TopMargin - CalculateHeaderHeight8() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            string[][] tableData = new string[][]
           {
              new string[] { " Identification of any part found to have a defect which is or could become a danger to persons and a description of the defect (if none state NONE)", "NONE" },
           };
            foreach (string[] rowData in tableData)
            {
                // Element 0 is the prompt and element 1 the answer, joined by a line break into
                // one 7-point phrase, so every inner array needs at least two strings or the
                // indexing throws IndexOutOfRangeException.
                PdfPCell cell = new PdfPCell(new Phrase(rowData[0] + "\n" + rowData[1], new Font(Font.HELVETICA, 7f)));
                cell.FixedHeight = 30f;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;

                table.AddCell(cell);
            }
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }

        /// <summary>
        /// 580 + 20 = 600 points below the top edge.
        /// </summary>
        private float CalculateHeaderHeight8()
        {
            return 580f;
        }

        /// <summary>
        /// Draws the immediate-danger question with Yes and No icons as one 30-point row 635 points
        /// below the top edge, 5 points under BodySection8's row, which ends at 600 + 30 = 630.
        /// </summary>
        private void BodySection9(PdfWriter writer, Document doc, string title)
        {
            float y = doc.TopMargin - CalculateHeaderHeight9() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            string[][] tableData = new string[][]
           {
              new string[] { "Is the above a defect which is of immediate danger of persons?" },
           };
            foreach (string[] rowData in tableData)
            {
                PdfPCell cell = new PdfPCell();
                cell.FixedHeight = 30f;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                Phrase phrase = new Phrase();
                phrase.Add(new Chunk(rowData[0], new Font(Font.HELVETICA, 8f)));
                // Space runs separate the question from the Yes and No labels; the icons come from
                // the same Assets files as in BodySection6.
                phrase.Add(new Chunk("           Yes ", new Font(Font.HELVETICA, 8f)));

                var checkboxPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                var checkboxImage = Image.GetInstance(checkboxPath);
                checkboxImage.ScaleToFit(10, 10);
                phrase.Add(new Chunk(checkboxImage, 0, 0, true));

                phrase.Add(new Chunk("                       No ", new Font(Font.HELVETICA, 8f)));

                var crosscheckpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                var crosscheck = Image.GetInstance(crosscheckpath);
                crosscheck.ScaleToFit(10, 10);
                phrase.Add(new Chunk(crosscheck, 0, 0, true));

                // Assigning the phrase through the Phrase property rather than AddElement keeps
                // the cell in text mode, where the cell's own alignment settings above govern the
                // text.
                cell.Phrase = phrase;

                table.AddCell(cell);
            }
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }

        /// <summary>
        /// 615 + 20 = 635 points below the top edge.
        /// </summary>
        private float CalculateHeaderHeight9()
        {
            return 615f;
        }

        /// <summary>
        /// Same layout as BodySection9 with the could-become-dangerous question, drawn 670 points
        /// below the top edge, 5 points under BodySection9's row, which ends at 635 + 30 = 665.
        /// </summary>
        private void BodySection10(PdfWriter writer, Document doc, string title)
        {
            float y = doc.TopMargin - CalculateHeaderHeight10() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            string[][] tableData = new string[][]
           {
              new string[] { "Is the above a defect which is not yet but could become a danger to persons? (if yes state the date by when)" },
            };
            foreach (string[] rowData in tableData)
            {
                PdfPCell cell = new PdfPCell();
                cell.FixedHeight = 30f;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                cell.VerticalAlignment = Element.ALIGN_MIDDLE;
                Phrase phrase = new Phrase();
                phrase.Add(new Chunk(rowData[0], new Font(Font.HELVETICA, 8f)));
                phrase.Add(new Chunk("           Yes ", new Font(Font.HELVETICA, 8f)));

                var checkboxPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                var checkboxImage = Image.GetInstance(checkboxPath);
                checkboxImage.ScaleToFit(10, 10);
                phrase.Add(new Chunk(checkboxImage, 0, 0, true));

                phrase.Add(new Chunk("                       No ", new Font(Font.HELVETICA, 8f)));

                var crosscheckpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                var crosscheck = Image.GetInstance(crosscheckpath);
                crosscheck.ScaleToFit(10, 10);
                phrase.Add(new Chunk(crosscheck, 0, 0, true));
                cell.Phrase = phrase;
                table.AddCell(cell);
            }
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }
        
        /// <summary>
        /// 650 + 20 = 670 points below the top edge.
        /// </summary>
        private float CalculateHeaderHeight10()
        {
            return 650f;
        }

        /// <summary>
        /// Draws the repairs and tests block: four left-hand lines in a 2:1 grid with an empty
        /// right column, inside a fixed 120-point bordered cell 710 points below the top edge, 10
        /// points under BodySection10's row, which ends at 670 + 30 = 700.
        /// </summary>
        private void BodySection11(PdfWriter writer, Document doc, string title)
        {
            float y = doc.TopMargin - CalculateHeaderHeight11() - 20;

            PdfPTable table = new PdfPTable(1);
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Relative widths 2:1 give the left column two thirds of the outer width.
            PdfPTable questionsTable = new PdfPTable(new float[] { 2f, 1f });
            questionsTable.TotalWidth = table.TotalWidth;
            // Each label is followed on the next row by its fixed answer.
            string[] leftColumnData = new string[]
            {
                        "Particulars of any repair, renewal, or alteration required to remedy the defect identified above:",
                        "None",
                        "Particulars of any tests carried out as part of the examination: (if none state None)",
                        "None"
            };

            // Only two right-hand entries, both empty; rows 2 and 3 still receive an empty right
            // cell from the loop, so the two-cells-per-row pattern holds.
            string[] rightColumnData = new string[]
            {
                        "",
                        "",
            };

            // Runs max(4, 2) = 4 times, adding exactly two cells per pass.
            for (int i = 0; i < Math.Max(leftColumnData.Length, rightColumnData.Length); i++)
            {
                PdfPCell leftCell = new PdfPCell();
                if (i < leftColumnData.Length)
                {
                    leftCell.AddElement(new Paragraph(leftColumnData[i], new Font(Font.HELVETICA, 8f)));
                }
                leftCell.HorizontalAlignment = Element.ALIGN_LEFT;
                leftCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                leftCell.Border = Rectangle.NO_BORDER;
                questionsTable.AddCell(leftCell);

                PdfPCell rightCell = new PdfPCell();
                if (i < rightColumnData.Length)
                {
                    rightCell.AddElement(new Paragraph(rightColumnData[i], new Font(Font.HELVETICA, 8f)));

                }
                rightCell.HorizontalAlignment = Element.ALIGN_LEFT;
                rightCell.VerticalAlignment = Element.ALIGN_MIDDLE;
                // The right cell's left border is the column divider; the left cells have no
                // border at all.
                rightCell.Border = PdfPCell.LEFT_BORDER;
                questionsTable.AddCell(rightCell);
            }
            PdfPCell tableCell = new PdfPCell(questionsTable);
            // The fixed 120 points holds the frame at that height whatever the four rows measure.
            tableCell.FixedHeight = 120f;
            tableCell.BorderWidth = 1;
            tableCell.BorderColor = BaseColor.Black;
            table.AddCell(tableCell);
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
        }

        /// <summary>
        /// 690 + 20 = 710 points below the top edge.
        /// </summary>
        private float CalculateHeaderHeight11()
        {
            return 690f;
        }

        /// <summary>
        /// Draws the title box in the top margin band: one 60-point cell with a 1.5-point black
        /// border holding two bold 14-point lines.
        /// </summary>
        private void Header1(PdfWriter writer, Document doc, string title)
        {
            var fetchdetailsession = new FetchDataDetailsSession();
            var getdetail = fetchdetailsession.GetDetail();
            PdfPTable table = new PdfPTable(1);
            table.DefaultCell.BorderColor = BaseColor.Black;
            Phrase phrase = new Phrase();
            // Font style 1 is the bold style in iTextSharp.
            phrase.Add(new Chunk("DRAFT\nCERTIFICATE", new Font(Font.HELVETICA, 14f, 1, BaseColor.Black)));
            phrase.Add(new Chunk("\nOf Test &Thorough Examination of Lifting Gears / Appliance", new Font(Font.HELVETICA, 14f, 1, BaseColor.Black)));
            PdfPCell cell = new PdfPCell(phrase);
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell.BorderColor = BaseColor.Black;
            cell.BorderWidth = 1.5f;
            cell.FixedHeight = 60f;
            table.AddCell(cell);

            // TotalWidth must be set before TotalHeight is read below, because the table's heights
            // are computed from its width.
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The top y is PageSize.Height - TopMargin + TotalHeight, so the box's bottom edge
            // sits on the top margin line and its 60-point height extends upward into the margin.
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + table.TotalHeight, writer.DirectContent);
        }

        /// <summary>
        /// Adds, through the normal document flow rather than absolute positioning, a three-cell
        /// row with certificate number, job number and date from the data model; it lands wherever
        /// the flow cursor is when called.
        /// </summary>
        private void BodySectionWithThreeColumns(PdfWriter writer, Document doc, string title,ItemInspectionDataModel data)
        {
            PdfPTable nestedTable = new PdfPTable(1);
            // A WidthPercentage of 101 makes the wrapper one percent wider than the space between
            // the margins.
            nestedTable.WidthPercentage = 101;
            PdfPCell nestedCell = new PdfPCell();
            // The wrapper cell is borderless, so only the inner table's cell borders show.
            nestedCell.Border = PdfPCell.NO_BORDER;
            PdfPTable nestedTable1 = new PdfPTable(3);
            nestedTable1.WidthPercentage = 100;
            // Concatenating a null value yields just the label, so an absent field prints an empty
            // value instead of throwing.
            nestedTable1.AddCell(new Phrase("Test Certificate No.:" + data.TestCertNum));
            nestedTable1.AddCell("Job No:" + Convert.ToString(data.JobNo));
            nestedTable1.AddCell(" Print Date:" + data.InspectDate);


            nestedCell.AddElement(nestedTable1);
            nestedTable.AddCell(nestedCell);
            doc.Add(nestedTable);
        }

        /// <summary>
        /// Adds, through the document flow, a two-cell row with the owner details and the
        /// manufacturer name.
        /// </summary>
        private void BodySectionWithTwoColumns(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            var fetchdetailsession = new FetchDataDetailsSession();
            // A new session's GetDetail is called each time this section renders, and only its Rig
            // value is used, to fill the owner cell.
            var getdetail = fetchdetailsession.GetDetail();
            PdfPTable nestedTable = new PdfPTable(1);
            nestedTable.WidthPercentage = 101;
            PdfPCell nestedCell = new PdfPCell();
            nestedCell.Border = PdfPCell.NO_BORDER;
            PdfPTable nestedTable1 = new PdfPTable(2);
            nestedTable1.WidthPercentage = 100;
            float fixedHeight = 40f;
            nestedTable1.DefaultCell.FixedHeight = fixedHeight;
            nestedTable1.DefaultCell.VerticalAlignment = Element.ALIGN_BOTTOM;
            // The two line breaks leave a blank line between each label and its value.
            PdfPCell cell1 = new PdfPCell(new Phrase("Name & Address of the Owner:\n\n" + getdetail.Rig));
            // Both cells set top alignment explicitly, so their labels start at the top of each
            // cell.
            cell1.VerticalAlignment = Element.ALIGN_TOP;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            nestedTable1.AddCell(cell1);
            PdfPCell cell2 = new PdfPCell(new Phrase("Manufacturer or Supplier:\n\n" + data.ManufactureName));
            cell2.VerticalAlignment = Element.ALIGN_TOP;
            nestedTable1.AddCell(cell2);

            nestedCell.AddElement(nestedTable1);
            nestedTable.AddCell(nestedCell);
            doc.Add(nestedTable);
        }
        /// <summary>
        /// Adds, through the document flow, a two-cell row with the place of inspection and the
        /// inspection standard from the data model.
        /// </summary>
        private void BodySectionWithTwoColumns1(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            var fetchdetailsession = new FetchDataDetailsSession();
            var getdetail = fetchdetailsession.GetDetail();
            PdfPTable nestedTable = new PdfPTable(1);
            nestedTable.WidthPercentage = 101;
            PdfPCell nestedCell = new PdfPCell();
            nestedCell.Border = PdfPCell.NO_BORDER;
            PdfPTable nestedTable1 = new PdfPTable(2);
            nestedTable1.WidthPercentage = 100;
            float fixedHeight = 30f;
            nestedTable1.DefaultCell.FixedHeight = fixedHeight;
            // The location goes on the line under its label, while the standard follows its label
            // on the same line and is vertically centred.
            PdfPCell cell1 = new PdfPCell(new Phrase("Place of Inspection:\n" + data.LocationName));
            cell1.VerticalAlignment = Element.ALIGN_TOP;
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            nestedTable1.AddCell(cell1);
            PdfPCell cell2 = new PdfPCell(new Phrase(" Inspection Standard:" + data.StandardName));
            cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell2.HorizontalAlignment = Element.ALIGN_LEFT;
            nestedTable1.AddCell(cell2);

            nestedCell.AddElement(nestedTable1);
            nestedTable.AddCell(nestedCell);
            doc.Add(nestedTable);
        }
        /// <summary>
        /// Draws the item table, a bold header row and a value row over six equal-width columns,
        /// 100 points below the top margin line.
        /// </summary>
        private void BodySectionPdf(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            // Unlike sections 6 to 11, the top margin is subtracted and not added back, so the top
            // sits at PageSize.Height - TopMargin - 100; with a 36-point margin on an 842-point
            // page that is 706.
            float y = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight20()-20;

            // PdfPTable(6) gives six equal columns; the 12 cells added below fill exactly two
            // rows, headers then values, left to right.
            PdfPTable table = new PdfPTable(6);
            table.WidthPercentage = 100;
            float fixedHeight = 20f;
            float heightset = 100f;
            Font fontDescriptor = new Font(Font.HELVETICA, 9f, Font.BOLD);
            PdfPTable questionsTable = new PdfPTable(new float[] { 2f, 1f,3f,2f,3f,2f });
            table.WidthPercentage = 100;

            // Header cells are 20 points high with bold 9-point centred text.
            PdfPCell SrNoCell = new PdfPCell(new Phrase("Serial / ID No.:",fontDescriptor));
            SrNoCell.FixedHeight = fixedHeight;
            SrNoCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(SrNoCell);
            PdfPCell QtyCell = new PdfPCell(new Phrase("QTY", fontDescriptor));
            QtyCell.FixedHeight = fixedHeight;
            QtyCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(QtyCell);
            PdfPCell DescriptionCell = new PdfPCell(new Phrase("Description", fontDescriptor));
            DescriptionCell.FixedHeight = fixedHeight;
            DescriptionCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(DescriptionCell);
            PdfPCell LocationCell = new PdfPCell(new Phrase("Location", fontDescriptor));
            LocationCell.FixedHeight = fixedHeight;
            LocationCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(LocationCell);
            PdfPCell SWLCell = new PdfPCell(new Phrase("SWL or Gross Weight", fontDescriptor));
            SWLCell.FixedHeight = fixedHeight;
            SWLCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(SWLCell);
            PdfPCell ProofLoadCell = new PdfPCell(new Phrase("Proof Load", fontDescriptor));
            ProofLoadCell.FixedHeight = fixedHeight;
            ProofLoadCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(ProofLoadCell);

            
                // Each value cell is held at 100 points, so the whole table is 20 + 100 = 120
                // points high.
                PdfPCell SrNoCellvalue = new PdfPCell(new Phrase(data.SerialNo));
            SrNoCellvalue.FixedHeight = heightset;
                table.AddCell(SrNoCellvalue);
                PdfPCell QtyCellvalue = new PdfPCell(new Phrase(data.Quantity));
            QtyCellvalue.FixedHeight = heightset;
            table.AddCell(QtyCellvalue);
                PdfPCell DescriptionCellvalue = new PdfPCell(new Phrase(data.Description));
            DescriptionCellvalue.FixedHeight = heightset;
            table.AddCell(DescriptionCellvalue);
                PdfPCell LocationCellvalue = new PdfPCell(new Phrase(data.LocationName));
            LocationCellvalue.FixedHeight = heightset;
            table.AddCell(LocationCellvalue);
                PdfPCell SWLCellvalue = new PdfPCell(new Phrase(data.SafeLoad));
            SWLCellvalue.FixedHeight = heightset;
            table.AddCell(SWLCellvalue);
                PdfPCell ProofLoadCellvalue = new PdfPCell(new Phrase(data.ProofLoad));
            ProofLoadCellvalue.FixedHeight = heightset;
            table.AddCell(ProofLoadCellvalue);
            
            // Setting TotalWidth before WriteSelectedRows is what fixes the width for absolute
            // writing.
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            table.WriteSelectedRows(0, -1, doc.LeftMargin, y, writer.DirectContent);
        }

        /// <summary>
        /// 80 + 20 = 100 points below the top margin line.
        /// </summary>
        private float CalculateHeaderHeight20()
        {
            return 80f;
        }

        /// <summary>
        /// Draws the load-test date, status and an empty colour-code cell as a header row and a
        /// 100-point value row 225 points below the top margin line, 5 points under the 120-point
        /// table BodySectionPdf draws at 100.
        /// </summary>
        private void BodySectionPdf1(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            float y = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight22() - 20;

            PdfPTable table = new PdfPTable(3);
            table.WidthPercentage = 100;
            float fixedHeight = 20f;
            float heightset = 100f;
            Font fontDescriptor = new Font(Font.HELVETICA, 9f, Font.BOLD);

            PdfPCell SrNoCell = new PdfPCell(new Phrase("Date of Load Test", fontDescriptor));
            SrNoCell.FixedHeight = fixedHeight;
            SrNoCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(SrNoCell);
            PdfPCell StatuesCell = new PdfPCell(new Phrase("Status", fontDescriptor));
            StatuesCell.FixedHeight = fixedHeight;
            StatuesCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(StatuesCell);
            PdfPCell colourcodeCell = new PdfPCell(new Phrase("Colour Code", fontDescriptor));
            colourcodeCell.FixedHeight = fixedHeight;
            colourcodeCell.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(colourcodeCell);

            // The inspection date fills the Date of Load Test column.
            PdfPCell QtyCellvalue = new PdfPCell(new Phrase(data.InspectDate));
            QtyCellvalue.FixedHeight = heightset;
            table.AddCell(QtyCellvalue);
            PdfPCell DescriptionCellvalue = new PdfPCell(new Phrase(data.Status));
            DescriptionCellvalue.FixedHeight = heightset;
            table.AddCell(DescriptionCellvalue);
            // The colour-code cell is empty but keeps the 100-point height, so the value row stays
            // level.
            PdfPCell LocationCellvalue = new PdfPCell(new Phrase(""));
            LocationCellvalue.FixedHeight = heightset;
            table.AddCell(LocationCellvalue);

            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            table.WriteSelectedRows(0, -1, doc.LeftMargin, y, writer.DirectContent);
        }

        /// <summary>
        /// 205 + 20 = 225 points below the top margin line.
        /// </summary>
        private float CalculateHeaderHeight22()
        {
            return 205f;
        }

        /// <summary>
        /// Draws a 120-point signature cell and a 60-point footer cell, one per row, 355 points
        /// below the top margin line, 10 points under BodySectionPdf1's table, which ends at 225 +
        /// 120 = 345.
        /// </summary>
        private void BodySectionWithTwoRows(PdfWriter writer, Document doc, string title)
        {
            float y = doc.PageSize.Height - doc.TopMargin - CalculateHeaderHeight21() - 20;

            PdfPTable table = new PdfPTable(1);
            table.WidthPercentage = 100;
            PdfPCell cell = new PdfPCell();
            cell.FixedHeight = 120f;
            // The name and qualification are fixed text here, not read from the data model.
            cell.AddElement(new Paragraph("Name & Qualification:\nAlex Morgan \n\nInspector", new Font(Font.HELVETICA, 10f, Font.NORMAL)));
            table.AddCell(cell);

            PdfPCell cell1 = new PdfPCell();
            cell1.FixedHeight = 60f;
            // The fixed 8-point footer text fills the last 60 points of the block, which ends 355
            // + 180 = 535 points below the margin line.
            cell1.AddElement(new Paragraph("report footer statement. \nopyright & term condition details. \ndetails here to put at the certificates bottom.", new Font(Font.HELVETICA, 8f, Font.NORMAL)));
            table.AddCell(cell1);



            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            table.WriteSelectedRows(0, -1, doc.LeftMargin, y, writer.DirectContent);
        }

        /// <summary>
        /// 335 + 20 = 355 points below the top margin line.
        /// </summary>
        private float CalculateHeaderHeight21()
        {
            return 335;
        }

    }
}
