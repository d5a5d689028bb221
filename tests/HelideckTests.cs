/*
 * Exercises helideck inspections: saving, editing, deleting, helicopter-type links, facility-name
 * checks, list dates and the register PDF. It runs against a fresh database and a separate
 * ApiServerFixture for each test instance, which is disposed after each test. Save replays the
 * save-then-sync order. It stores the item, pictures, survey row and helicopter links locally,
 * syncs the item for its server ItemId, then stamps that id onto the survey, children and pictures
 * before syncing them in turn. Private static methods and a nested enum of HelideckViewModel are
 * reached by reflection, so renaming them breaks those tests at run time.
 */
using DORVERIX.Entities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Helideck inspections on a fresh database and the API stand-in. HelideckViewModel opens form
    /// windows, so no instance is made under Mono: each test runs its static helpers, or makes the DAL
    /// calls of the view-model command it names, in the command's order, on the same data. Each test has its own
    /// stand-in, whose new records take the highest id plus one.
    /// </summary>
    public sealed class HelideckTests : IDisposable
    {
        /// <summary>
        /// Helideck is the sub-category id that Save stamps on every item.
        /// </summary>
        const int Rig = 1, Job = 1001, Helideck = 35;
        /// <summary>
        /// A new fixture for each test instance, so server records never carry over between tests
        /// in this class.
        /// </summary>
        readonly ApiServerFixture api = new ApiServerFixture();

        public HelideckTests()
        {
            TestDb.Fresh();
            Globals.BASE_URL = api.BaseUrl;
            AuthSessionManager.Login(ApiServerFixture.UserName, ApiServerFixture.Password);
            FetchDataParam.rigId = Rig;
            FetchDataParam.jobNo = Job;
        }

        /// <summary>
        /// Releases this test's fixture once the test finishes.
        /// </summary>
        public void Dispose() => api.Dispose();

        /// <summary>RunHelideckSave (with PersistHelideckPictures) on the form's snapshots.</summary>
        static void Save(InspectionItemModel item, HLLItemInspectionModel hll, List<HelicopterTypeModel> helos, List<InspectionItemPicturesModel> pics)
        {
            var del = new InspectionItem();
            var hllBll = new HLLItemInspectionDAL();
            var heliBll = new HelideckInspHeloTypeDAL();
            var picDal = new InspectionItemPictures();
            // Forced to the helideck sub-category, whatever the caller set.
            item.SubCategoryId = Helideck;
            // A positive result is required. The call also fills item.Id, the local key used by
            // every row written below.
            Assert.True(del.InsertUpdate(item) > 0);
            del.StampSubCategoryAndJob(item.Id, Helideck, Job);
            // Pictures are linked by local ItemMasterId and flagged IsUpdated before any server id
            // exists.
            foreach (var p in pics) { p.ItemMasterId = item.Id; p.IsUpdated = 1; picDal.InsertUpdate(p); }
            // The survey is linked to the item by local mItemId; its job and rig come from the
            // constants and its inspector from the item.
            hll.mItemId = item.Id;
            hll.JobNo = Job;
            hll.RigId = Rig;
            hll.InspectorId = item.InspectorId;
            Assert.True(hllBll.InsertUpdate(hll) > 0);
            // The survey's local row id, filled by InsertUpdate, is the key under which the
            // helicopter links are stored.
            int hllRowId = hll.mHLLId;
            heliBll.SaveLinks(hllRowId, helos, hll.HLLId);

            // The sync half below needs the connection check to pass.
            Assert.True(InternetChecker.CheckForInternetConnection());
            // The item is synced first and its server ItemId read back from the local row, because
            // every later step needs it.
            del.Sync(new List<InspectionItemModel> { item });
            item.ItemId = del.Get(new InspectionItemModel { Id = item.Id }).Single().ItemId;
            Assert.True(item.ItemId > 0);
            hll.ItemId = item.ItemId;
            // The survey is saved again so its stored row carries the server ItemId.
            hllBll.InsertUpdate(hll);
            // Server and local item ids are stamped onto the survey row and the item's child rows.
            // The pictures get them both in memory and by master id in the table.
            hllBll.StampServerItemIds(hllRowId, item.ItemId, item.Id);
            del.StampChildServerItemIds(item.Id, item.ItemId);
            foreach (var p in pics) { p.ItemId = item.ItemId; picDal.InsertUpdate(p); }
            picDal.StampItemIdByMasterId(item.Id, item.ItemId);
            var unsynced = picDal.GetUnsyncedByMasterId(item.Id);
            // Unsynced pictures get their local Id as SyncId before upload.
            unsynced.ForEach(p => p.SyncId = p.Id.ToString());
            picDal.Sync(unsynced);
            // The survey sync must report exactly one row. After it, hll.HLLId is the value that
            // UpdateHLLId copies onto the links saved under the local row id.
            Assert.Equal(1, hllBll.Sync(new List<HLLItemInspectionModel> { hll }));
            heliBll.UpdateHLLId(hllRowId, hll.HLLId);
            // Only links to a known helicopter that are not soft-deleted are uploaded.
            heliBll.Sync(heliBll.GetByHLLId(hllRowId).Where(h => h.HelicopterId > 0 && !h.IsDeleted).ToList());
        }

        static InspectionItemModel NewDeck(string name) => new InspectionItemModel
        {
            SerialNo = name, Description = name, ItemType = 3, LocalItemTypeId = 3, LocationId = 1, InspectorId = 1, JobNo = Job,
            InspectDate = "2025-03-01", Installation = "Jack-Up RIG"
        };

        static HelicopterTypeModel FetchedType(string name)
        {
            var dal = new HelicopterTypeDAL();
            // Helicopter types are fetched from the server only when the local table is empty;
            // later calls read them locally. Single throws if the name is missing or appears
            // twice.
            if (dal.Get(null).Count == 0) dal.BulkInsertUpdate(dal.Fetch().HelicopterTypeList);
            return dal.Get(null).Single(h => h.TypeName == name);
        }

        static List<InspectionItemPicturesModel> OnePicture()
        {
            string path = Path.Combine(Globals.BASE_DIR, "deck.png");
            // Writes the bytes decoded from the base64 string to deck.png under BASE_DIR; the list
            // holds one picture pointing at that file.
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            return new List<InspectionItemPicturesModel> { new InspectionItemPicturesModel { PicturePath = path, Comments = "deck" } };
        }

        /// <summary>
        /// Returns null when the server has no item with that serial, which the delete test relies
        /// on.
        /// </summary>
        static ApiManager.Response.BulkItemResponse OnServer(string serial) =>
            new InspectionItem().Fetch(Rig, Job).InspectionItems.SingleOrDefault(i => i.SerialNo == serial);

        /// <summary>
        /// Names are sorted so that assertions can compare against a fixed alphabetical array.
        /// </summary>
        static IEnumerable<string> HelicoptersOnServer(int hllId) =>
            new HelideckInspHeloTypeDAL().Fetch(hllId).HelideckInspHeloTypeList.Select(h => h.TypeName).OrderBy(n => n);

        [Fact]
        public void NewInspectionWithHelicopterTypeAndPictureIsSavedAndSynced()
        {
            var item = NewDeck("Deck Alpha");
            var hll = new HLLItemInspectionModel { OIMName = "J. Smith", ClassofUseName = "f2", InstalRig = true };
            Save(item, hll, new List<HelicopterTypeModel> { FetchedType("AW139") }, OnePicture());

            Assert.True(hll.HLLId > 0);
            // The class of use is given by name, and the save leaves the matching id 2 on the
            // model.
            Assert.Equal(2, hll.ClassofUseId);
            var server = OnServer("Deck Alpha");
            // The server item carries the survey under the same HLLId.
            Assert.Equal(hll.HLLId, server.HelideckInspection.HLLId);
            Assert.Equal("J. Smith", server.HelideckInspection.OIMName);
            Assert.Single(server.InspectionItemPictures);
            Assert.Equal(new[] { "AW139" }, HelicoptersOnServer(hll.HLLId));
        }

        [Fact]
        public void EditedInspectionIsResavedOverTheSameRows()
        {
            var item = NewDeck("Deck Bravo");
            Save(item, new HLLItemInspectionModel { OIMName = "Before" }, new List<HelicopterTypeModel> { FetchedType("AW139") }, new List<InspectionItemPicturesModel>());

            // ExecuteEditCommand: the list row, its item master and its helicopter links.
            var row = new HLLItemInspectionDAL().Get(null).Single();
            // The list row is normalised before it is edited, as the edit command does.
            HLLItemInspectionDAL.NormalizeRoundTripFields(row);
            var edited = new InspectionItem().Get(new InspectionItemModel { Id = row.mItemId }).Single();
            var links = new HelideckInspHeloTypeDAL().GetByHLLId(row.mHLLId);
            // Each link's HelicopterId is turned back into its type model for the form.
            var helos = links.Select(l => new HelicopterTypeDAL().GetFirst(l.HelicopterId)).ToList();
            Assert.Equal("AW139", helos.Single().TypeName);

            row.OIMName = "After";
            helos.Add(FetchedType("S-92"));
            // Saving the read-back rows must update them rather than insert new ones: one survey
            // row remains and the item keeps its server ItemId.
            Save(edited, row, helos, new List<InspectionItemPicturesModel>());

            Assert.Single(new HLLItemInspectionDAL().Get(null));
            Assert.Equal(item.ItemId, edited.ItemId);
            Assert.Equal("After", OnServer("Deck Bravo").HelideckInspection.OIMName);
            // S-92 is added alongside the existing link, and the server lists both.
            Assert.Equal(new[] { "AW139", "S-92" }, HelicoptersOnServer(row.HLLId));
        }

        [Fact]
        public void RemovedHelicopterTypeLeavesTheServerAndTheNextFetchKeepsItOff()
        {
            var item = NewDeck("Deck Echo");
            var hll = new HLLItemInspectionModel();
            Save(item, hll, new List<HelicopterTypeModel> { FetchedType("AW139"), FetchedType("S-92") }, new List<InspectionItemPicturesModel>());
            // The same item and survey objects are saved again with S-92 left out.
            Save(item, hll, new List<HelicopterTypeModel> { FetchedType("AW139") }, new List<InspectionItemPicturesModel>());

            Assert.Equal(new[] { "AW139" }, HelicoptersOnServer(hll.HLLId));
            var dal = new HelideckInspHeloTypeDAL();
            // After the server's links for this HLLId are stored locally, the removed type has not
            // come back.
            dal.ApplyFetch(hll.HLLId, dal.Fetch(hll.HLLId));
            Assert.Single(dal.GetByHLLId(hll.mHLLId));
        }

        /// <summary>HelideckViewModel's own private static method (the type loads; no instance is made).</summary>
        static object ViewModelStatic(string method, params object[] args) =>
            typeof(HelideckViewModel).GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, args);

        /// <summary>
        /// The list date must come back exactly as given, with day and month not swapped; the false
        /// argument is passed as it stands.
        /// </summary>
        [Fact]
        public void AListDateTheLoadWroteDayFirstKeepsItsDayAndMonth() =>
            Assert.Equal("05-06-2024", ViewModelStatic("FormatListDate", "05-06-2024", false));

        [Fact]
        public void HelicopterTypeRemovedOfflineStaysOffOnReopenAndIsKeptWhenAddedBackBeforeTheSync()
        {
            var item = NewDeck("Deck Foxtrot");
            var hll = new HLLItemInspectionModel();
            Save(item, hll, new List<HelicopterTypeModel> { FetchedType("AW139"), FetchedType("S-92") }, new List<InspectionItemPicturesModel>());
            var dal = new HelideckInspHeloTypeDAL();
            // Calls CollectHeloLinks as the form does when it reopens and returns the sorted
            // helicopter ids.
            List<int> Reopened() => ((List<HelideckInspHeloTypeModel>)ViewModelStatic("CollectHeloLinks", dal, hll.mHLLId, hll.HLLId)).Select(l => l.HelicopterId).OrderBy(i => i).ToList();

            string online = Globals.BASE_URL;
            // Offline from here, so the link saves below are local only.
            Globals.BASE_URL = "http://127.0.0.1:9/";
            // Leaving out S-92 removes it locally, so a reopen shows only AW139.
            dal.SaveLinks(hll.mHLLId, new List<HelicopterTypeModel> { FetchedType("AW139") }, hll.HLLId);
            Assert.Equal(new[] { FetchedType("AW139").HelicopterId }, Reopened());
            // Adding S-92 back before any sync gives two links again.
            dal.SaveLinks(hll.mHLLId, new List<HelicopterTypeModel> { FetchedType("AW139"), FetchedType("S-92") }, hll.HLLId);
            Assert.Equal(2, Reopened().Count);

            // SyncData's helicopter-link step: new links up, then the soft-deleted ones to the server's delete.
            Globals.BASE_URL = online;
            // New links are those without a server HInspHeloTypeId but with both a helicopter id
            // and a survey server id.
            dal.Sync(dal.Get(null).Where(x => x.HInspHeloTypeId == 0 && x.HelicopterId > 0 && x.HLLId > 0).ToList());
            // Soft-deleted links that already reached the server are sent as DeletedItem ids.
            dal.SyncDelete(dal.Get(null).Where(x => x.IsDeleted && x.HInspHeloTypeId > 0).Select(x => new DeletedItem { Id = x.HInspHeloTypeId }).ToList());
            Assert.Equal(new[] { "AW139", "S-92" }, HelicoptersOnServer(hll.HLLId));
        }

        [Fact]
        public void AFetchGivesTheHeliportModeAnItemType()
        {
            // FetchData's category-type, category, item-type and item-type-category steps.
            new CategoryType().BulkInsertUpdate(new CategoryType().Fetch(1, 10000).CategoryTypMobileList);
            new Category().BulkInsertUpdate(new Category().Fetch(1, 10000).CategoryList);
            new ItemType().BulkInsertUpdate(new ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", "").ItemTypes);
            new ItemTypeCategory().BulkInsertUpdate(new ItemTypeCategory().Fetch(0, 0));

            // Builds the Heliport value of the private nested enum InspectTypeKind by reflection.
            var heliport = Enum.Parse(typeof(HelideckViewModel).GetNestedType("InspectTypeKind", System.Reflection.BindingFlags.NonPublic), "Heliport");
            var offered = (List<ItemTypeModel>)ViewModelStatic("FilterItemTypesForInspectType", new ItemType().Get(null), heliport);
            Assert.Contains(offered, t => t.Name == "Heliport");
        }

        [Fact]
        public void HelicopterTypeFromTheAddFormIsStoredSyncedAndRefusedTwice()
        {
            // ExecuteAddHelicopterType on the form's Result.
            var model = new HelicopterTypeModel { TypeName = "H175", HDValue = "18.06", CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now, IsUpdated = true };
            model.CreatedBy = model.ModifiedBy = GetLoginParameter.UserId;
            var dal = new HelicopterTypeDAL();
            // The name is free before the insert; 0 is passed as the id argument.
            Assert.False(dal.IsExists(model.TypeName, 0));
            // InsertUpdate returns 1 and fills LocalId.
            Assert.Equal(1, dal.InsertUpdate(model));
            Assert.True(model.LocalId > 0);
            dal.Sync(new List<HelicopterTypeModel> { model });

            // The sync writes the server HelicopterId back to the local row.
            Assert.True(dal.GetFirst(model.LocalId).HelicopterId > 0);
            Assert.Contains(dal.Fetch().HelicopterTypeList, h => h.TypeName == "H175" && h.HDValue == "18.06");
            // " h 175" matches "H175", so differences in case and spacing cannot create a second
            // type with the same name.
            Assert.True(dal.IsExists(" h 175", 0));
        }

        [Fact]
        public void DeletedInspectionLeavesNoLocalRowsAndTheNextSyncRemovesItFromTheServer()
        {
            var item = NewDeck("Deck Charlie");
            Save(item, new HLLItemInspectionModel(), new List<HelicopterTypeModel> { FetchedType("S-92") }, OnePicture());

            // ExecuteDeleteCommand on the list row.
            var row = new HLLItemInspectionDAL().Get(null).Single();
            var parent = new InspectionItem().Get(new InspectionItemModel { Id = row.mItemId }).Single();
            // Checked to be empty first, so the delete runs with no corrective actions to handle.
            Assert.Empty(new CorrectiveActions().Get());
            // HardDelete removes the survey row locally and reports one row.
            Assert.Equal(1, new HLLItemInspectionDAL().HardDelete(row));
            // The parent item is soft-deleted and flagged for upload rather than removed.
            parent.IsDeleted = 1;
            parent.IsUpdated = 1;
            new InspectionItem().InsertUpdate(parent);
            // The item's local pictures and prompt results are removed.
            new InspectionItemPictures().DeleteLocalForRemovedInspection(parent.Id, parent.ItemId);
            new InspectionResults().DeleteForItemTypeChange(parent.Id, parent.ItemId);
            // After this SyncDelete of the survey, the server still returns the item with its
            // survey, as asserted below.
            new HLLItemInspectionDAL().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = row.HLLId } });

            Assert.Empty(new HLLItemInspectionDAL().Get(null));
            // Links stored under the removed row's local id are gone as well.
            Assert.Empty(new HelideckInspHeloTypeDAL().GetByHLLId(row.mHLLId));
            Assert.Empty(new InspectionItemPictures().Get(new InspectionItemPicturesModel { ItemMasterId = parent.Id }));
            Assert.NotNull(OnServer("Deck Charlie").HelideckInspection);

            // The next sync sends the soft-deleted parent to DeleteInspectionItems (DataProcessor).
            new InspectionItem().SyncDelete(new List<DeletedItem> { new DeletedItem { Id = parent.ItemId } });
            // Deleting the item on the server removes both the item and its survey from later
            // fetches.
            Assert.Null(OnServer("Deck Charlie"));
            Assert.Empty(new HLLItemInspectionDAL().Fetch(Rig, Job).HLLList);
        }

        [Fact]
        public void SaveIsRefusedForAFacilityNameTakenInTheSameKindAndJob()
        {
            var item = NewDeck("Deck Delta");
            item.SubCategoryId = Helideck;
            // Stored locally only, so the name checks below run against the local table.
            new InspectionItem().InsertUpdate(item);

            // ValidateForm (FacilityNameAlreadyUsed) and the new-name prompt ask SerialNoTaken.
            var dal = new InspectionItem();
            // Padding and case are ignored, so " deck delta " matches "Deck Delta" in the same
            // sub-category and job.
            Assert.True(dal.SerialNoTaken(" deck delta ", Helideck, Job, 0));
            // Passing the item's own Id excludes it, so re-saving the same item is allowed.
            Assert.False(dal.SerialNoTaken("Deck Delta", Helideck, Job, item.Id));
            // The same name under another sub-category, 44, does not count as taken.
            Assert.False(dal.SerialNoTaken("Deck Delta", 44, Job, 0));
        }

        [Fact]
        public void RegisterPdfIsWrittenWithTheOrganisationLogo()
        {
            // ExecuteAddHelideckRegister's document: the logo cell, the orange header row, one record.
            Globals.CurrentOrganization = new OrganizationSettingModel { OrgLogoImageBinary = File.ReadAllBytes(OnePicture()[0].PicturePath) };
            string file = Path.Combine(Globals.BASE_DIR, "register.pdf");
            // A4 in landscape with 24-point margins on every side.
            var doc = new Document(PageSize.A4.Rotate(), 24, 24, 24, 24);
            // The writer binds the document to the file stream, and Close at the end finishes the
            // file.
            PdfWriter.GetInstance(doc, new FileStream(file, FileMode.Create));
            doc.Open();
            var logoCell = new PdfPCell { Border = Rectangle.NO_BORDER };
            var logo = Image.GetInstance(OrganizationHelper.GetOrganizationLogoBytes());
            // Scaled to fit within 90 by 36 points while keeping its proportions.
            logo.ScaleToFit(90, 36);
            logoCell.AddElement(logo);
            // Two columns; HeaderRows = 1 repeats the first row on each page.
            var table = new PdfPTable(2) { WidthPercentage = 100, HeaderRows = 1 };
            table.AddCell(logoCell);
            // Header cell with white bold text on the orange fill.
            table.AddCell(new PdfPCell(new Phrase("Helideck Name", FontFactory.GetFont("Helvetica-Bold", 8, BaseColor.White))) { BackgroundColor = new BaseColor(230, 126, 34) });
            table.AddCell(new Phrase("Deck Alpha", FontFactory.GetFont("Helvetica", 8)));
            // An empty cell of fixed height completes the second row.
            table.AddCell(new PdfPCell(new Phrase("")) { FixedHeight = 58 });
            doc.Add(table);
            doc.Close();

            // A PDF file begins with the %PDF signature.
            Assert.StartsWith("%PDF", File.ReadAllText(file).Substring(0, 8));
        }
    }
}
