/*
 * Builds the item inspection view model's PDF reports from seeded database rows and reads the
 * files back. The constructor resets the database, sets the job, rig, client and user globals,
 * inserts the related rows with raw SQL, and saves two items in subcategory 2. It then loads those
 * items into a view model made without its constructor, the way the grid would. Each test creates
 * a Document with its command's page size and margins and passes a body to Write. Write attaches a
 * page event, opens the document, runs private drawing methods through Call, closes it, and
 * returns the page count and extracted text.
 */
using DORVERIX.Entities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The PDF reports of ItemInspectionViewModel on items made in SQLite. The report commands open a
    /// save dialog and a progress window, so each test opens the document the command opens and makes
    /// the command's own calls after the file name is chosen, in its order, on the rows
    /// GetAllItemsBySubCategoryIdAsync reads; the PDF is read back for its pages and text.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// The same name is inserted into Clients and searched for in the output, showing it
        /// travels from the table into the PDF.
        /// </summary>
        const string Client = "Northwind Drilling";
        /// <summary>
        /// Image bytes stored as the inspector's signature, the job's manager signature and the
        /// organisation logo, so the image-drawing branches get data.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        /// <summary>
        /// Rebuilt in every constructor, since xUnit creates a new instance per test.
        /// </summary>
        readonly ItemInspectionViewModel vm;

        public ReportTests()
        {
            TestDb.Fresh();
            // These globals select the seeded rows, so they must match the ids inserted below (rig
            // 3, job 1001, client 7).
            FetchDataParam.rigId = 3;
            FetchDataParam.jobNo = 1001;
            FetchDataParam.clientId = 7;
            // Statics outlive test instances, so the organisation set by the export test is
            // cleared here.
            Globals.CurrentOrganization = null;
            // Inspector 5 matches the inspector row inserted below.
            GetLoginParameter.SystemUser = new SystemUser { InspectorId = 5 };
            Sql("INSERT INTO Clients (ClientID, ClientName) VALUES (7, @p0)", Client);
            Sql("INSERT INTO Rigs (RigID, RigName) VALUES (3, 'Rig Alpha')");
            Sql("INSERT INTO Job (JobNo, JobNumber, ManagerName, ManagerSignatureUrl) VALUES (1001, 'J-1001', 'M. Manager', 'https://example.invalid/sign/1001')");
            // The signature image is passed as a parameter because it is binary.
            Sql("INSERT INTO Inspector (InspectorId, InspectorName, Qualification, SingImageBinary) VALUES (5, 'I. Inspector', 'Level II', @p0)", Png);
            Sql("INSERT INTO ItemType (ItemTypeID, Name) VALUES (40, 'Shackle')");
            // Two items. Most tests therefore expect two pages, one per item.
            foreach (var serial in new[] { "SN-0001", "SN-0002" })
                new InspectionItem().InsertUpdate(new InspectionItemModel { SerialNo = serial, Description = "Bow shackle", ItemType = 40, SubCategoryId = 2,
                    JobNo = 1001, InspectorId = 5, InspectDate = "2026-11-02", Result = "Pass", SafeLoad = "5", SWLUnit = "t" });

            vm = (ItemInspectionViewModel)FormatterServices.GetUninitializedObject(typeof(ItemInspectionViewModel));
            // With no constructor run, DateFilter would be null; an empty filter is supplied.
            vm.DateFilter = new DateFilterModel();
            // Result blocks until the asynchronous read finishes.
            vm.OriginalList = vm.GetAllItemsBySubCategoryIdAsync(2).Result;
            // The grid's rows (LoadData) carry the inspector; the registers take it from the first row.
            foreach (var item in vm.OriginalList) item.InspectorId = 5;
            // The grid collection and the original list start with the same rows.
            vm.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>(vm.OriginalList);
        }

        static void Sql(string sql, object p0 = null) =>
            SQLiteHelper.ExecuteQuery(sql, args: new List<SQLiteParameter> { new SQLiteParameter("@p0", p0) });

        /// <summary>
        /// Reflection on a private instance method. Any exception it throws arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        object Call(string method, params object[] args) =>
            typeof(ItemInspectionViewModel).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(vm, args);

        /// <summary>Writes through the command's document and calls; returns the file's page count and text.</summary>
        static (int Pages, string Text) Write(Document doc, Action<PdfWriter> body, IPdfPageEvent pageEvent = null)
        {
            // A new GUID per file keeps the tests from writing over each other's output.
            string file = Path.Combine(Globals.BASE_DIR, Guid.NewGuid() + ".pdf");
            var writer = PdfWriter.GetInstance(doc, new FileStream(file, FileMode.Create));
            // Without an explicit event, the watermark handler is attached.
            writer.PageEvent = pageEvent ?? new ItemInspectionViewModel.CustomWatermarkEventHandler();
            // The writer must be attached before Open, and Close flushes the file before it is
            // read back.
            doc.Open();
            body(writer);
            doc.Close();
            var reader = new PdfReader(file);
            var text = new StringBuilder();
            // Each page's raw content is decoded as ISO-8859-1, so every byte maps to one
            // character. Parenthesised string literals are then pulled out and their backslash
            // escapes undone. For example, "(Rig Alpha) Tj" yields "Rig Alpha ". Only text written
            // as such literals is read.
            for (int page = 1; page <= reader.NumberOfPages; page++)
                foreach (Match m in Regex.Matches(Encoding.GetEncoding(28591).GetString(reader.GetPageContent(page)), @"\(((?:\\.|[^\\)])*)\)"))
                    text.Append(Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")).Append(' ');
            return (reader.NumberOfPages, text.ToString());
        }

        static void AssertHolds(string text, params string[] parts)
        {
            // Each phrase is asserted separately, so a failure names the missing one.
            foreach (var part in parts) Assert.Contains(part, text);
        }

        /// <summary>
        /// Built-in Helvetica fonts need no font files on the machine.
        /// </summary>
        static Font Bold(float size) => FontFactory.GetFont("Helvetica-Bold", size);
        static Font Normal(float size) => FontFactory.GetFont("Helvetica", size);

        [Fact]
        public void TestCertificateHasAPagePerItemAndTheQrSignatureBlockWhenTheJobHasTheManagersSignature()
        {
            // ExecuteAddTestPdf's loop; the job holds a manager signature, so the QR branch.
            Sql("UPDATE Job SET SingImageManagerBinary = @p0", Png);
            // These margins match the command's document.
            var doc = new Document(PageSize.A4, 36, 36, 36, 10);
            var (pages, text) = Write(doc, w =>
            {
                var testInfo = vm.GetJobContextInfo();
                var inspectorInfo = vm.GetInspectorInfoById(FetchDataParam.clientInspectorId);
                // The job row updated above supplies the manager signature, so the QR branch is
                // taken.
                Assert.NotEmpty(testInfo.SingImageManagerBinary);
                foreach (var item in vm.OriginalList)
                {
                    // One title table per item, filled from both the job info and the item's own
                    // fields.
                    Call("AddTitleTableAsync", doc, "TEST CERTIFICATE", testInfo.ClientName, testInfo.RigName, item.CertId, item.Description,
                        item.SerialNo, item.TestCertDate, item.Result, testInfo.JobDescription, item);
                    Call("AddSectionHeader", doc, "Inspection Details", Bold(11));
                    Call("AddSignatureTableWithQR", doc, testInfo, inspectorInfo, Bold(8), Normal(8));
                }
            });
            // Two items give two pages.
            Assert.Equal(2, pages);
            // The manager's name appears because the QR block prints the approver.
            AssertHolds(text, "TEST CERTIFICATE", Client, "SN-0001", "SN-0002", "Rig Alpha", "Approved By: M. Manager", "Inspected By: I. Inspector");
        }

        [Fact]
        public void DyePenetrantCertificateWithoutAManagersSignatureHasThePlainSignatureBlock()
        {
            // ExecuteAddDyePenPdf's loop: a new page before each item after the first.
            var doc = new Document(PageSize.A4, 36, 36, 100, 50);
            var (pages, text) = Write(doc, w =>
            {
                var job = vm.GetJobContextInfo();
                var inspector = vm.GetInspectorInfoById(FetchDataParam.clientInspectorId);
                // No test-specific UPDATE runs here, so the job has no manager signature.
                Assert.Null(job.SingImageManagerBinary);
                bool first = true;
                foreach (var item in vm.OriginalList)
                {
                    // Only the second and later items start a page, so two items make two pages.
                    if (!first) doc.NewPage();
                    Call("AddCertificateTable", doc, Normal(8), Bold(8), item, job);
                    Call("AddInspectionTable", doc, Normal(8), Bold(8), Bold(12), null, item);
                    Call("AddSignatureTable", doc, Normal(8), Normal(6));
                    first = false;
                }
            }, new ItemInspectionViewModel.CertificatePageEvent("", "LIQUID PENETRANT INSPECTION CERTIFICATE"));
            Assert.Equal(2, pages);
            AssertHolds(text, "LIQUID PENETRANT INSPECTION CERTIFICATE", Client, "SN-0001", "SN-0002", "Inspected By:");
            // The plain signature block does not print the manager as approver.
            Assert.DoesNotContain("Approved By: M. Manager", text);
        }

        [Fact]
        public void MpiReportStartsEachItemOnItsOwnPage()
        {
            // ExecuteAddMPIPdf's loop.
            var doc = new Document(PageSize.A4, 36, 36, 120, 50);
            var grey = new BaseColor(240, 240, 240);
            // There is no NewPage call in this loop, yet two pages are asserted. The page breaks
            // come from the drawing methods.
            var (pages, text) = Write(doc, w =>
            {
                var job = vm.GetJobContextInfo();
                var inspector = vm.GetInspectorInfoById(FetchDataParam.clientInspectorId);
                foreach (var item in vm.OriginalList)
                {
                    Call("AddSingleMPICertificateHeader", doc, item, job, inspector, Bold(10), grey, BaseColor.Black);
                    Call("AddChecklistTable", doc, Bold(10), Normal(10), grey, BaseColor.Black);
                    Call("AddMPIInspectionTable", doc, Bold(10), Normal(10), item, grey, BaseColor.Black);
                    Call("AddSignatureTable", doc, Bold(10), Normal(10));
                }
            }, new ItemInspectionViewModel.CertificatePageEvent("", "MAGNETIC PARTICLE TEST REPORT"));
            Assert.Equal(2, pages);
            AssertHolds(text, "MAGNETIC PARTICLE TEST REPORT", Client, "SN-0001", "SN-0002", "Check List");
        }

        [Fact]
        public void EddyCurrentCertificateWithNoInspectorRecordStillSignsWithTheQrBlock()
        {
            // ExeccuteAddEddyCurrentPdf: the job read before the document opens, then the loop. The
            // signed-in user has no inspector record, so GetInspectorInfoById gives null.
            Sql("UPDATE Job SET SingImageManagerBinary = @p0", Png);
            // With no user, the inspector lookup below finds nothing.
            GetLoginParameter.SystemUser = null;
            // The job is read before the document opens, in the command's order.
            var info = vm.GetJobContextInfo();
            var doc = new Document(PageSize.A4, 36, 36, 80, 50);
            var grey = new BaseColor(240, 240, 240);
            var (pages, text) = Write(doc, w =>
            {
                var inspector = vm.GetInspectorInfoById(FetchDataParam.clientInspectorId);
                // The null inspector is passed on to both drawing calls unchanged.
                Assert.Null(inspector);
                foreach (var item in vm.OriginalList)
                {
                    Call("AddSingleEddyCurrentCertificate", doc, item, info, inspector, Bold(8), Normal(8), grey, BaseColor.Black);
                    Call("AddSignatureTableWithQR", doc, info, inspector, Normal(8), Bold(12));
                }
            }, new ItemInspectionViewModel.CertificatePageEvent("", "EDDY CURRENT INSPECTION CERTIFICATE"));
            Assert.Equal(2, pages);
            // The QR block still prints the manager as approver without an inspector.
            AssertHolds(text, "EDDY CURRENT INSPECTION CERTIFICATE", Client, "SN-0001", "SN-0002", "Approved By: M. Manager");
        }

        [Fact]
        public void RopeAccessRegisterListsTheItemsAndTheJobsEquipment()
        {
            // ExecuteAddRopeAccessRegister after the file is chosen.
            Sql("INSERT INTO JobEquipements (JobNo, AssetName, PersonalName, SerialNumber) VALUES (1001, 'Descender', 'A. Roper', 'EQ-77')");
            // A custom page of 756 by 1044 points.
            var doc = new Document(new Rectangle(756f, 1044f), 20, 20, 10, 10);
            // Collects the progress values the rope access writer reports.
            var done = new List<int>();
            var (pages, text) = Write(doc, w =>
            {
                var info = vm.GetJobContextInfo();
                var jobInfo = vm.GetJobEquipementContextInfo();
                // The inspector comes from the first row's InspectorId, which the constructor set
                // to 5.
                var insInfo = vm.GetInspectorInfoById(vm.ItemsCollection.Select(x => x.InspectorId).FirstOrDefault());
                ((Task)Call("InsertRopeAccessDataAsync", doc, info, jobInfo, insInfo, (Action<int>)done.Add)).Wait();
            });
            // Both items and the equipment row fit on one page.
            Assert.Equal(1, pages);
            // With two items, progress is reported as 50 and then 100.
            Assert.Equal(new[] { 50, 100 }, done);
            AssertHolds(text, "ROPE ACCESS INSPECTION REGISTER", Client, "SN-0001", "SN-0002", "I. Inspector", "EQ-77", "A. Roper");
        }

        [Fact]
        public void ExportForSolnoLorHasItsHeaderAboveTheRegister()
        {
            // ExecuteAddExport for a Quarantine Items register when the organisation is SolnoLor.
            Globals.CurrentOrganization = new OrganizationSettingModel { Organization = "SolnoLor", OrgLogoImageBinary = Png };
            // The organisation check is false for this organisation, so the other header branch is
            // taken.
            Assert.False(vm.IsDORVERIXTracks);
            var doc = new Document(PageSize.A4.Rotate(), 36f, 36f, 130f, 72f);
            var (pages, text) = Write(doc, w =>
            {
                // The header is drawn through the writer before the register table is added.
                Call("SetHeaderForSolnoLor", w, doc, "Quarantine Items Register");
                var table = new PdfPTable(2);
                foreach (var item in vm.OriginalList)
                {
                    table.AddCell((PdfPCell)Call("CreateDataCell", item.SerialNo));
                    table.AddCell((PdfPCell)Call("CreateDataCell", item.ItemTypeName));
                }
                doc.Add(table);
            });
            Assert.Equal(1, pages);
            // The header prints the client, rig and job number above the rows.
            AssertHolds(text, "Quarantine Items Register", "ClientID: ", Client, "Rig Alpha", "J-1001", "SN-0001");
        }

        [Fact]
        public void LoadTestRegisterPrintsTheLoadTestFieldsSavedFromTheTestAndVisualEditor()
        {
            // ItemDetailViewModel.ExecuteSaveCommand for category 1: CurrentTestVisualItem as the editor filled it.
            var edited = new ItemInspectionDataModel { SerialNo = "LT-0001", Description = "Spreader beam", ItemType = 40, SubCategoryId = 39, JobNo = 1001, InspectorId = 5,
                InspectDate = "2026-11-02", Result = "Pass", SopId = 12, PctSafeLoad = "25%", LoadCell = "LC-88", MeasurementReading = "12.6 t", DrawingRefNo = "DRG-4411" };
            // The edited model is copied into the DAL's model before saving, so the load test
            // fields pass through CopyTo.
            Assert.Equal(1, new InspectionItem().InsertUpdate(LiftingGear_Windows.Classes.CommonMethods.CopyTo<InspectionItemModel>(edited)));

            // LoadData's rows for the Load Test Register (subcategory 39).
            vm.OriginalList = SQLite.GetAll<ItemInspectionDataModel>("", @"SELECT DISTINCT * FROM VIEW_INSPECTIONITEMS WHERE Id IN (
                SELECT MAX(Id) FROM VIEW_INSPECTIONITEMS WHERE SUBCATEGORYID IN (39) AND ISDELETED = 0 GROUP BY SerialNo, SubCategoryId) ORDER BY CreatedOn DESC");
            // The grid's rows are replaced with the Load Test Register rows.
            vm.ItemsCollection = new ObservableCollection<ItemInspectionDataModel>(vm.OriginalList);
            // SopId survived the copy, the save and the view.
            Assert.Equal(12, Assert.Single(vm.OriginalList).SopId);

            // ExecuteAddLoadTestRegister after the file is chosen: its worker's job details and rows.
            var doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            var (pages, text) = Write(doc, w =>
            {
                // The session type is created with nonPublic set to true, because its constructor
                // is not public.
                var session = Activator.CreateInstance(typeof(InspectionItem).Assembly.GetType("LiftingGear_Windows.DAL.FetchDataDetailsSession"), true);
                var jobInfo = (FetchDataDetails)session.GetType().GetMethod("GetDetail").Invoke(session, null);
                // Thirteen columns, one per value in the list below.
                var table = new PdfPTable(13);
                // The empty date filter keeps the single row.
                foreach (var item in (List<ItemInspectionDataModel>)Call("ApplyDateFilterToList", vm.OriginalList))
                    foreach (var value in new[] { item.SubCategoryId == 39 ? jobInfo.JobNo + "/LTR/" + item.CertId : "", item.InspectDate, item.LocationName,
                        string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : $"{item.SafeLoad} {item.SWLUnit}", item.PctSafeLoad, item.SerialNo,
                        item.LoadCell, item.StandardName, item.MeasurementReading, item.DrawingRefNo, item.Description, item.ProofLoad, item.Result })
                        table.AddCell((PdfPCell)Call("CreateCellForRegister", value, Normal(8)));
                doc.Add(table);
            });
            // One row fits on one page.
            Assert.Equal(1, pages);
            // % Above SWL, Equipment ID, Load Cell, Reference Procedure (no standard), Measurement Reading, Drawing Reference.
            Assert.Contains("25% LT-0001 LC-88 N/A 12.6 t DRG-4411", text);
        }

        [Fact]
        public void ItemPdfForSubCategoryTwoPrintsTheInspectionStandard()
        {
            // ExecuteAddpdf22's loop for subcategory 2.
            var item = vm.OriginalList[0];
            item.StandardName = "EN 13889";
            var doc = new Document(PageSize.A4, 36, 36, 72, 72);
            var (_, text) = Write(doc, w => Call("BodySectionWithTwoColumns1", w, doc, "Corrective Action Reports", item));
            // The label and its value are printed with no space between them.
            Assert.Contains("Inspection Standard:EN 13889", text);
        }

        [Fact]
        public void DocketListsTheGridRows()
        {
            // The Test & Visual list's Docket button on its Test Item Register rows. ExecuteDocketpdf's
            // worker draws LogoHeader, whose relative "Assets\\docketheader.png" Mono's Uri reads as
            // /assets/..., then the rows; here the rows, CreateBodySection1.
            var doc = new Document(PageSize.A4, 36f, 36f, 72f, 72f);
            // CreateBodySection1 takes only the writer and document, so it reads the rows from the
            // view model's collection.
            var (pages, text) = Write(doc, w => Call("CreateBodySection1", w, doc));
            Assert.Equal(1, pages);
            // Both serial numbers appear, along with the item type name from the seeded ItemType
            // row.
            AssertHolds(text, "SI.No", "SN-0001", "SN-0002", "Shackle");
        }
    }
}
