/*
 * Decorates iTextSharp PDF certificate pages as each page finishes. CertificatePageEvent combines
 * a watermark handler and a header handler, and runs both at every page end, watermark first. The
 * watermark goes on the layer beneath the page body, so body text prints over it. The footer
 * helper writes a centred page number just below the bottom margin.
 */
using System;
using System.Windows;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using iTextSharp.text.pdf;
using iTextSharp.text;
using LiftingGear_Windows.DataModel;
using System.IO.Packaging;
using System.Windows.Controls;
using System.Net.Http;
using static LiftingGear_Windows.ViewModels.ItemInspectionViewModel;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using System.Diagnostics.Eventing.Reader;
using System.ComponentModel.Design;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;
using Color = System.Windows.Media.Color;
using Newtonsoft.Json;




namespace LiftingGear_Windows.ViewModels

{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        public partial class CertificateHeaderEvent : PdfPageEventHelper
        {
            private void AddPageFooter(PdfWriter writer, Document document)
            {
                PdfContentByte canvas = writer.DirectContent;
                Font footerFont = FontFactory.GetFont("Helvetica", 8, BaseColor.Gray);
                // The number comes from the writer's current page, so each page gets its own
                // label.
                Phrase footer = new Phrase($"Page {writer.PageNumber}", footerFont);
                // The text is centred at half the page width, 10 points under the bottom margin.
                // On a page 595 points wide with a 36-point margin, that puts it at x 297.5, y 26.
                ColumnText.ShowTextAligned(canvas, Element.ALIGN_CENTER, footer,
                    (document.PageSize.Width / 2), document.BottomMargin - 10, 0);
            }
        }
        public class CertificatePageEvent : PdfPageEventHelper
        {
            private readonly CertificateHeaderEvent _header;
            private readonly CustomWatermarkEventHandler _watermark;

            // Constructor now ONLY accepts two strings
            public CertificatePageEvent(string logoPath, string title)
            {
                // The header gets the logo path and title, with null as its third argument.
                _header = new CertificateHeaderEvent(logoPath, title, null);
                _watermark = new CustomWatermarkEventHandler();
            }

            public override void OnEndPage(PdfWriter writer, Document document)
            {
                // Each page end runs the two handlers in this fixed order, each drawing onto the
                // same page.
                _watermark.OnEndPage(writer, document);
                _header.OnEndPage(writer, document);
            }
        }
        public class CustomWatermarkEventHandler : PdfPageEventHelper
        {
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                base.OnEndPage(writer, document);

                // DirectContentUnder is drawn before the page's normal content, so the large grey
                // text stays behind it.
                PdfContentByte cb = writer.DirectContentUnder;
                Font font = new Font(Font.HELVETICA, 100, Font.NORMAL, BaseColor.LightGray);
                Phrase p = new Phrase("DRAFT", font);

                float width = document.PageSize.Width;
                float height = document.PageSize.Height;
                float fontsize = 100;
                float x = width / 2;
                float y = height / 2;
                // The text is turned 45 degrees about its anchor point, giving a diagonal across
                // the page.
                float angle = 45;

                // The anchor is the page centre. On a 595 by 842 point page, that is (297.5, 421).
                ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, p, x, y, angle);
            }
        }
    }
}
