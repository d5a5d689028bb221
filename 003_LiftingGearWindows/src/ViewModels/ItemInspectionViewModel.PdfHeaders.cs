/*
 * Builds two alternative PDF page headers with iTextSharp and draws each one at a fixed position
 * on the writer's direct content, not through the document's normal flow. Both methods read rig,
 * job and client values from a new FetchDataDetailsSession detail and stamp the current local
 * date. SetHeaderForTubeStar stacks three rows: a spacer, a logo-and-title row, and a boxed row
 * with the identifiers on the left and the date and inspector on the right. SetHeader uses one
 * five-column row with the identifiers, a bordered title and the date, followed by a blank row.
 */
using System;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        private void SetHeaderForTubeStar(PdfWriter writer, Document doc, string title)
        {
            // A new detail object is fetched on every call, so each header shows whatever the
            // session holds at that moment.
            var fetchData = new FetchDataDetailsSession().GetDetail();

            // 🔹 Load logo from resources
            iTextSharp.text.Image logo = null;
            // A failure while decoding the embedded image is only written to debug output. The
            // logo stays null and the header is still drawn, with an empty cell in its place.
            try
            {
                byte[] logoBytes = Properties.Resources._0;
                logo = iTextSharp.text.Image.GetInstance(logoBytes);
                // This forces a 90 by 90 point square whatever the source image's aspect ratio.
                logo.ScaleAbsolute(90, 90);
                logo.Alignment = Element.ALIGN_LEFT;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Logo loading failed: " + ex.Message);
            }

            // 🔹 Main container table
            PdfPTable headerTable = new PdfPTable(1);
            // This is the printable width. For example, a 595-point page with 36-point margins
            // gives 523. The width must be known before TotalHeight can be measured for the final
            // placement below.
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Locking makes the table use TotalWidth instead of a width percentage.
            headerTable.LockedWidth = true;

            // 🔹 Blank spacer row at the top
            PdfPCell redLineCell = new PdfPCell(new Phrase(" "));
            redLineCell.Border = Rectangle.NO_BORDER;
            // The fixed 20-point empty row pushes the logo and title down from the top edge of the
            // header.
            redLineCell.FixedHeight = 20f;
            redLineCell.Padding = 0f;
            headerTable.AddCell(redLineCell);

            //  First Row with Logo on left and Title centered
            PdfPTable logoTitleTable = new PdfPTable(2);
            logoTitleTable.WidthPercentage = 100;
            // These are relative weights. On a 523-point table the logo column gets about 78
            // points and the title about 445.
            logoTitleTable.SetWidths(new float[] { 15f, 85f }); // left for logo, center for text

            // Logo
            PdfPCell logoCell = new PdfPCell();
            logoCell.Border = Rectangle.NO_BORDER;
            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            logoCell.PaddingTop = 20;
            if (logo != null)
                logoCell.AddElement(logo);
            else
                logoCell.AddElement(new Phrase(""));

            logoTitleTable.AddCell(logoCell);

            // Title
            PdfPCell titleCell = new PdfPCell(new Phrase(title,
                new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 14, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black)));
            titleCell.HorizontalAlignment = Element.ALIGN_CENTER;
            titleCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            titleCell.Border = Rectangle.NO_BORDER;
            titleCell.Padding = 6f;
            titleCell.PaddingTop = 25;
            logoTitleTable.AddCell(titleCell);

            PdfPCell logoTitleCell = new PdfPCell(logoTitleTable);
            logoTitleCell.Border = Rectangle.NO_BORDER;
            logoTitleCell.PaddingBottom = 5;
            headerTable.AddCell(logoTitleCell);

            //  Second Row: RigID / JobID / ClientID (left) aligned with Date / Inspector (right)
            PdfPTable bottomRow = new PdfPTable(2);
            bottomRow.WidthPercentage = 100;
            // The identifiers get 70 percent of the row and the date and inspector box gets the
            // remaining 30.
            bottomRow.SetWidths(new float[] { 70f, 30f });

            // Left side: RigID / JobID / ClientID inside one table (ordered & bold labels)
            PdfPTable leftTable = new PdfPTable(1);
            leftTable.WidthPercentage = 100;

            var boldFont = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 10, iTextSharp.text.Font.BOLD);
            var normalFont = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 10, iTextSharp.text.Font.NORMAL);

            // Create each line with bold label and normal value
            Phrase rigLine = new Phrase();
            rigLine.Add(new Chunk("RigID: ", boldFont));
            rigLine.Add(new Chunk(fetchData.Rig, normalFont));

            Phrase jobLine = new Phrase();
            jobLine.Add(new Chunk("JobID: ", boldFont));
            jobLine.Add(new Chunk(fetchData.JobNo, normalFont));

            Phrase clientLine = new Phrase();
            clientLine.Add(new Chunk("ClientID: ", boldFont));
            clientLine.Add(new Chunk(fetchData.Client, normalFont));

            // Add these lines to inner table
            leftTable.AddCell(new PdfPCell(rigLine) { Border = Rectangle.BOTTOM_BORDER, Padding = 8 });
            leftTable.AddCell(new PdfPCell(jobLine) { Border = Rectangle.BOTTOM_BORDER, Padding = 8 });
            // The last line has no border because the outer cell's rectangle already closes the
            // box underneath it.
            leftTable.AddCell(new PdfPCell(clientLine) { Border = Rectangle.NO_BORDER, Padding = 8 });

            // Wrap the inner table inside one big outer cell
            PdfPCell leftOuterCell = new PdfPCell(leftTable);
            // RECTANGLE draws all four sides, which frames the three identifier lines as one box.
            leftOuterCell.Border = Rectangle.RECTANGLE;
            leftOuterCell.Padding = 3;

            // 🔹 Right side: Date and Inspector inside one outer table cell
            PdfPTable rightTable = new PdfPTable(1);
            rightTable.WidthPercentage = 100;

            string inspectorName = fetchData.Inspector;

            // Construct styled lines
            Phrase dateLine = new Phrase();
            dateLine.Add(new Chunk("Date: ", boldFont));
            // The format gives a two-digit day, an abbreviated month name in the current culture,
            // and a two-digit year.
            dateLine.Add(new Chunk(System.DateTime.Now.ToString("dd-MMM-yy"), normalFont));

            Phrase inspectorLine = new Phrase();
            inspectorLine.Add(new Chunk("Inspector Name: ", boldFont));
            inspectorLine.Add(new Chunk(inspectorName, normalFont));

            // Add both into inner table
            PdfPCell dateCell = new PdfPCell(dateLine);
            dateCell.Border = Rectangle.BOTTOM_BORDER;
            dateCell.HorizontalAlignment = Element.ALIGN_LEFT;
            dateCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            dateCell.Padding = 8;

            PdfPCell inspectorCell = new PdfPCell(inspectorLine);
            inspectorCell.Border = Rectangle.NO_BORDER;
            inspectorCell.HorizontalAlignment = Element.ALIGN_LEFT;
            inspectorCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            inspectorCell.Padding = 8;

            rightTable.AddCell(dateCell);
            rightTable.AddCell(inspectorCell);

            // Wrap inner table inside outer right cell
            PdfPCell rightOuterCell = new PdfPCell(rightTable);
            rightOuterCell.Border = Rectangle.RECTANGLE;
            // Zero padding lets the inner dividers reach the box edges. The left box keeps 3
            // points of padding.
            rightOuterCell.Padding = 0;

            // Add outer cells to main bottomRow table
            bottomRow.AddCell(leftOuterCell);
            bottomRow.AddCell(rightOuterCell);

            // Wrap bottomRow in one final wrapper cell
            PdfPCell finalWrapper = new PdfPCell(bottomRow);
            // This row is placed from a top y of page height minus top margin plus TotalHeight.
            // The header's bottom edge therefore sits on the top margin line, and a header taller
            // than the margin runs past the top of the page.
            finalWrapper.Border = Rectangle.NO_BORDER;

            // Add to main header table
            headerTable.AddCell(finalWrapper);

            //  Final Render
            headerTable.WriteSelectedRows(
                0,
                -1,
                doc.LeftMargin,
                doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight,
                writer.DirectContent
            );
        }

        private void SetHeader(PdfWriter writer, Document doc, string title)
        {
            var fetchData = new FetchDataDetailsSession().GetDetail();

            // Outer table for whole header
            PdfPTable outerTable = new PdfPTable(5);
            outerTable.DefaultCell.Border = PdfPCell.NO_BORDER;


            // ---------------- Left Section: Rig/Job/Client -----------------
            PdfPTable leftTable = new PdfPTable(1);
            leftTable.DefaultCell.Border = PdfPCell.NO_BORDER;

            // The 8-point font keeps this header more compact than the 10-point labels in
            // SetHeaderForTubeStar.
            iTextSharp.text.Font baseFont = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 8, iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.Black);

            // No space follows the colon, so the label and value run together, for example
            // "RigID:" directly followed by the rig value.
            PdfPCell rigCell = new PdfPCell(new Phrase("RigID:" + fetchData.Rig, baseFont));
            rigCell.HorizontalAlignment = Element.ALIGN_LEFT;
            rigCell.Border = Rectangle.NO_BORDER;
            leftTable.AddCell(rigCell);

            PdfPCell jobCell = new PdfPCell(new Phrase("JobID:" + fetchData.JobNo, baseFont));
            jobCell.HorizontalAlignment = Element.ALIGN_LEFT;
            jobCell.Border = Rectangle.NO_BORDER;
            leftTable.AddCell(jobCell);

            PdfPCell clientCell = new PdfPCell(new Phrase("ClientID:" + fetchData.Client, baseFont));
            clientCell.HorizontalAlignment = Element.ALIGN_LEFT;
            clientCell.Border = Rectangle.NO_BORDER;
            leftTable.AddCell(clientCell);

            PdfPCell leftOuterCell = new PdfPCell(leftTable);
            leftOuterCell.Border = Rectangle.NO_BORDER;
            // With five equal columns, each side section takes one fifth of the width.
            leftOuterCell.Colspan = 1;
            outerTable.AddCell(leftOuterCell);

            // ---------------- Center Section: Title -----------------
            PdfPCell titleCell = new PdfPCell();
            titleCell.HorizontalAlignment = Element.ALIGN_CENTER;
            titleCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            titleCell.BorderColor = iTextSharp.text.BaseColor.Black;
            titleCell.BorderWidth = 1.5f;
            Phrase titlePhrase = new Phrase(title, new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 14, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black));
            titleCell.Phrase = titlePhrase;
            // The title spans the three middle columns, about 60 percent of the width. Together
            // with the two single-column sides, this fills exactly 5 columns, so one full row is
            // completed.
            titleCell.Colspan = 3;
            outerTable.AddCell(titleCell);

            // ---------------- Right Section: Date -----------------
            PdfPTable rightTable = new PdfPTable(1);
            rightTable.DefaultCell.Border = PdfPCell.NO_BORDER;

            // The date is right-aligned so it sits against the right margin, mirroring the
            // left-aligned identifiers.
            PdfPCell dateCell = new PdfPCell(new Phrase("DATE: " + System.DateTime.Now.ToString("dd-MMM-yy"), baseFont));
            dateCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            dateCell.Border = Rectangle.NO_BORDER;
            rightTable.AddCell(dateCell);

            PdfPCell rightOuterCell = new PdfPCell(rightTable);
            rightOuterCell.Border = Rectangle.NO_BORDER;
            rightOuterCell.Colspan = 1;
            outerTable.AddCell(rightOuterCell);

            // Extra blank row below the header
            PdfPCell blankCell = new PdfPCell(new Phrase(" "));
            blankCell.Border = Rectangle.NO_BORDER;
            // Spanning all five columns makes the blank cell a complete second row. Because the
            // table's bottom is pinned to the margin line, this row lifts the visible header up by
            // one line height.
            blankCell.Colspan = 5;
            outerTable.AddCell(blankCell);

            // ---------------- Write to Document -----------------
            outerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The top y is page height minus top margin plus the table's height, so the blank row
            // ends exactly at the top margin.
            outerTable.WriteSelectedRows(
                0,
                -1,
                doc.LeftMargin,
                doc.PageSize.Height - doc.TopMargin + outerTable.TotalHeight,
                writer.DirectContent
            );
        }


    }
}
