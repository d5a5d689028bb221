// Stand-in for the program's remote web API (the server behind Globals.BASE_URL), which cannot be had here.
// Written from the program's callers (Classes/ApiHelper.cs, AuthSessionManager.cs, AiFindingClient.cs, DAL/*.cs):
// an in-memory store keyed by entity, started from seed.json; list GETs answer from it in the envelope the
// response DTO reads, saves store each record and answer SyncResult arrays, deletes remove by id. Its sign-in
// accepts the user named in appsettings.json (section StandIn). Listens on 127.0.0.1 (Urls setting, or --urls).
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

// Settings (appsettings.json) and seed.json are read from beside the program, wherever it is started from.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null); // names as the DTOs spell them
var app = builder.Build();
var cfg = app.Configuration.GetSection("StandIn");
var store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
var auth = new Auth(cfg);

// GET path -> (entity, list property of the response DTO; null = bare array)
var gets = new Dictionary<string, (string Entity, string List)>(StringComparer.OrdinalIgnoreCase)
{
    ["api/category/getAllCategory"] = ("Category", "CategoryList"),
    ["api/categoryType/getAllCategoryType"] = ("CategoryType", "CategoryTypMobileList"),
    ["api/subcategory/getAllSubCategory"] = ("SubCategory", "SubCategoryList"),
    ["api/ItemTypes/GetItemTypes"] = ("ItemType", "ItemTypes"),
    ["api/itemTypes/getItemTypesCategory"] = ("ItemTypeCategory", null),
    ["api/manufacturer/getManufacturer"] = ("Manufacturer", "ManufactureList"),
    ["api/itemTypeManufacturer/getAllItemTypesManufacturer"] = ("ItemTypeManufacturer", "ItemType_M_List"),
    ["api/Standards/GetStandards"] = ("Standard", "Standards"),
    ["api/StandardType/GetStandardTypes"] = ("StandardType", "StandardTypes"),
    ["api/Section/GetAllSection"] = ("Section", "SectionDatalist"),
    ["api/InspectionPrompt/GetAllInspectionPrompt"] = ("InspectionPrompt", "InspectionPromptList"),
    ["api/inspectionPromptResultOption/getAllInspectionResultOption"] = ("InspectionResultOption", "InspectionPromptResultOptForMobileList"),
    ["api/InspectionPrompt/GetCriticalityData"] = ("Criticality", "CriticalityList"),
    ["api/CorrectiveActionStatus/GetCorrectiveActionStatus"] = ("CorrectiveActionStatus", "CorrectiveActionStatuses"),
    ["api/inspectionUnits/getAllInspectionUnits"] = ("InspectionUnit", "InspectionUnitList"),
    ["api/PipeDetails/getPipeDetailsForMobile"] = ("PipeDetail", "PipeDetailsList"),
    ["api/PipeInspectionTools/GetPipeInspectionToolsForMobile"] = ("PipeInspectionTool", "PipeInspectionToolList"),
    ["api/SuspectArea/getSuspectAreas"] = ("SuspectArea", "suspectAreaList"),
    ["api/ItemTypes/getSOPs"] = ("SOP", "sopList"),
    ["api/ReportingOffice/GetReportingOfficeOptionSet"] = ("ReportingOffice", null),
    ["api/OrganizationSettings/GetOrganizationSetting"] = ("OrganizationSetting", "OrganizationSettings"),
    ["api/Clients/GetClients"] = ("Client", "Clients"),
    ["api/rigs/getRigs"] = ("Rig", "Rigs"),
    ["api/Jobs/getActiveJobs"] = ("Job", "Jobs"),
    ["api/jobs/getJobEquipments"] = ("JobEquipment", "JobEquipmentsList"),
    ["api/Insepector/GetInspector"] = ("Inspector", "inspectorList"),
    ["api/insepector/getJobInspector"] = ("JobInspector", "JobInspectorList"),
    ["api/locations/getLocations"] = ("Location", "LocationList"),
    ["api/locations/getAllInternalRigLocations"] = ("InternalRigLocation", "InternalRigLocationList"),
    ["api/Well/getwellForMobile"] = ("Well", "WellList"),
    ["api/AssetInventory/getAssetInventory"] = ("AssetInventory", "AssetInventoryList"),
    ["api/AssetInventory/getRACategory"] = ("RACategory", "RACategories"),
    ["api/AssetInventory/getRAEquipType"] = ("RAEquipType", "RAEquipTypes"),
    ["api/InspectionItems/GetItemsInBulk"] = ("InspectionItem", "InspectionItems"),
    ["api/containerequipment/getContainerEquipmentByItem"] = ("ContainerEquipment", "ContainerEquipmentList"),
    ["api/UTMItemInspections/getUTMItemInspections"] = ("UTMInspection", "UTM_Item_InspectionsList"),
    ["api/dailyMeeting/getDailyMeetings"] = ("DailyMeeting", "DailyMeetingList"),
    ["api/DailyWorkScope/getDailyWorkScopeByJob"] = ("WorkScope", "DailyWorkScopeList"),
    ["api/IRATAExp/getIRATAExp"] = ("IRATAExp", "InspIRATAExpList"),
    ["api/HelideckInspection/GetHelideckItems"] = ("HLL", "HLLList"),
    ["api/HelideckInspection/GetHelicopterTypeData"] = ("HelicopterType", "HelicopterTypeList"),
};

// POST save path -> (entity, body key of the list, field a record must carry (non-zero) to be accepted)
var saves = new Dictionary<string, (string Entity, string Key, string Required)>(StringComparer.OrdinalIgnoreCase)
{
    ["api/inspectionItems/saveInspectionItems"] = ("InspectionItem", "InspectionItemList", "SubCategoryId"),
    ["api/inspectionItems/SaveInspectionItemUnits"] = ("InspectionItemUnit", "InspItemUnitsList", "itemId"),
    ["api/inspectionItemPictures/saveInspection_itemPictures"] = ("InspectionItemPicture", "Inspection_Item_PicturesList", "ItemId"),
    ["api/inspectionPromptResult/saveInspectionPromptResult"] = ("InspectionResult", "InspectionPromtResultList", "ItemId"),
    ["api/correctiveActions/saveCorrectiveActions"] = ("CorrectiveAction", "CorrectiveActionsList", "ItemID"),
    ["api/correctiveActionPictures/saveCorrectiveActionPictures"] = ("CorrectiveActionPicture", "CorrectiveActionPictures", "carID"),
    ["api/containerequipment/saveContainerEquipment"] = ("ContainerEquipment", "ContainerEquipmentList", null),
    ["api/CraneLiftingMedia/SaveCraneLiftingMedia"] = ("CraneLiftingMedia", "CraneLiftingMediaList", null),
    ["api/Standards/SaveStandard"] = ("Standard", "SearchStandardList", null),
    ["api/StandardType/SaveStandardType"] = ("StandardType", null, null),
    ["api/SuspectArea/saveSuspectArea"] = ("SuspectArea", "suspectAreaList", null),
    ["api/sop/savesop"] = ("SOP", "SOPList", null),
    ["api/ItemTypes/SaveItemTypeForMobile"] = ("ItemType", "ItemTypeCategoryList", null),
    ["api/manufacturer/saveManufacturer"] = ("Manufacturer", "SearchManufacturerList", null),
    ["api/PipeDetails/savePipeDetailsForMobile"] = ("PipeDetail", "PipeDetailsList", null),
    ["api/PipeInspectionTools/SavePipeInspectionToolsForMobile"] = ("PipeInspectionTool", "PipeInspectionToolList", null),
    ["api/inspectionUnits/saveInspectionUnit"] = ("InspectionUnit", "InspectionUnitList", null),
    ["api/locations/saveLocations"] = ("InternalRigLocation", "InternalRigLocationList", null),
    ["api/AssetInventory/SaveAssetInventory"] = ("AssetInventory", "AssetInventoryList", null),
    ["api/jobs/updateJobColorCode"] = ("Job", "JobInfoList", "JobNo"),
    ["api/dailyMeeting/saveDailyMeetings"] = ("DailyMeeting", "DailyMeetingList", null),
    ["api/dailyMeeting/saveDailyMeetingPictures"] = ("DailyMeetingPicture", "DailyMeetingPicturesList", null),
    ["api/DailyWorkScope/saveDailyWorkScope"] = ("WorkScope", "DailyWorkScopeList", null),
    ["api/IRATAExp/saveIRATAExp"] = ("IRATAExp", "InspIRATAExpList", null),
    ["api/UTMItemInspections/saveUTMItemInspections"] = ("UTMInspection", "UTMItemInspectionsList", null),
    ["api/HelideckInspection/SaveHelideckInspection"] = ("HLL", "HLLList", "ItemId"),
    ["api/HelideckInspection/SaveHelicopterTypeForMobile"] = ("HelicopterType", "HelicopterTypeList", null),
    ["api/HelideckInspection/SaveHelideckInspHeloType"] = ("HelideckInspHeloType", "HelideckInspHeloTypeList", "HLLId"),
};

// POST delete path -> entity; body {"Ids":[{"Id":n}]} or the picture list itself
var deletes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
{
    ["api/InspectionItems/DeleteInspectionItems"] = "InspectionItem",
    ["api/correctiveActions/deleteCorrectiveActions"] = "CorrectiveAction",
    ["api/containerequipment/deleteContainerEquipment"] = "ContainerEquipment",
    ["api/dailyMeeting/deleteDailyMeetings"] = "DailyMeeting",
    ["api/DailyWorkScope/deleteDailyWorkScope"] = "WorkScope",
    ["api/IRATAExp/deleteIRATAExp"] = "IRATAExp",
    ["api/UTMItemInspections/deleteUTMItemInspections"] = "UTMInspection",
    ["api/HelideckInspection/DeleteHelideckInspHeloType"] = "HelideckInspHeloType",
    ["api/inspectionItemPictures/DeleteItemImage"] = "InspectionItemPicture",
    ["api/correctiveActionPictures/DeleteCorectiveImage"] = "CorrectiveActionPicture",
    ["api/dailyMeeting/DeleteDailyMeetingImage"] = "DailyMeetingPicture",
};

// Paths ApiHelper sends without a token (plus the picture files this server hands out).
var publicPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
{
    "api/authentication/validateUser", "api/authentication/Login", "api/authentication/RefreshToken", "api/authentication/Logout",
    "api/app/getappdata", "api/app/verifylatestapp", "api/OrganizationSettings/GetOrganizationSetting", "api/crashreport/savecrashreports",
};

app.Map("{**path}", async (HttpContext ctx, string path) =>
{
    path = (path ?? "").Trim('/');
    JsonNode body = null;
    if (ctx.Request.ContentLength != 0 && !HttpMethods.IsGet(ctx.Request.Method))
    {
        try { body = await JsonNode.ParseAsync(ctx.Request.Body); }
        catch (JsonException) { return Results.BadRequest(new { Errors = new[] { "Body is not valid JSON." } }); }
    }
    if (HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith("images/", StringComparison.OrdinalIgnoreCase))
        return store.Image(path);

    switch (path.ToLowerInvariant())
    {
        case "api/authentication/login": return auth.Login(body);
        case "api/authentication/refreshtoken": return auth.Refresh(body);
        case "api/authentication/logout": return auth.Logout(body);
        case "api/authentication/validateuser": return auth.ValidateUser(body);
    }
    Session session = null;
    if (!publicPaths.Contains(path) && (session = auth.FromBearer(ctx.Request.Headers.Authorization)) == null)
        return Results.Json(new { Code = "unauthorized", Message = "Access token is missing, invalid or expired." }, statusCode: 401);

    if (path.Equals("api/AuthDiagnostics/Me", StringComparison.OrdinalIgnoreCase))
        return Results.Json(new { IsAuthenticated = true, session.User.UserId, session.User.UserName, session.User.RoleName,
            session.DeviceId, session.SessionId, ServerUtcNow = DateTime.UtcNow });
    if (path.Equals("api/AICorrectivActions/findings/improve", StringComparison.OrdinalIgnoreCase))
        return Improve.Answer(body as JsonObject);
    if (HttpMethods.IsGet(ctx.Request.Method) && gets.TryGetValue(path, out var g))
        return store.List(g.Entity, g.List, ctx.Request.Query);
    if (HttpMethods.IsPost(ctx.Request.Method) && saves.TryGetValue(path, out var s))
        return Results.Json(store.Save(s.Entity, Store.Items(body, s.Key), s.Required, $"{ctx.Request.Scheme}://{ctx.Request.Host}/"));
    if (HttpMethods.IsPost(ctx.Request.Method) && deletes.TryGetValue(path, out var d))
    {
        var results = store.Delete(d, body);
        // DeleteHelideckInspHeloType answers one SyncResult carrying the removed ids comma-separated.
        return d == "HelideckInspHeloType"
            ? Results.Json(new SyncResult { EntityName = d, EntityId = string.Join(",", results.Where(r => !r.ErrorOccured).Select(r => r.EntityId)) })
            : Results.Json(results);
    }
    return Results.NotFound(new { Errors = new[] { "No such endpoint in the stand-in: " + ctx.Request.Method + " " + path } });
});

app.Run();

public class SyncResult
{
    public string SyncId { get; set; }
    public string EntityId { get; set; }
    public string EntityName { get; set; }
    public bool ErrorOccured { get; set; }
    public string ErrorMessage { get; set; }
    public int AutoNumber { get; set; }
    public string PictureId { get; set; }
    public string ImagePath { get; set; }
    public string ImageThumbnailPath { get; set; }
}

/// <summary>Records per entity as JSON objects, so fields the stand-in does not know round-trip unchanged.</summary>
public class Store
{
    // entity -> its server id field (JSON name; fields are matched case-insensitively)
    static readonly Dictionary<string, string> IdOf = new()
    {
        ["Category"] = "CategoryId", ["CategoryType"] = "CategoryTypeId", ["SubCategory"] = "Id", ["ItemType"] = "ItemTypeID",
        ["ItemTypeCategory"] = "ItemtypeCategoryId", ["Manufacturer"] = "ManufactureId", ["ItemTypeManufacturer"] = "ItemTypeManufactureId",
        ["Standard"] = "StandardID", ["StandardType"] = "StandardID", ["Section"] = "SectionId", ["InspectionPrompt"] = "InspectionPromptId",
        ["InspectionResultOption"] = "InspecPromptResultOptionId", ["Criticality"] = "CriticalityId", ["CorrectiveActionStatus"] = "Id",
        ["InspectionUnit"] = "inspection_UnitId", ["PipeDetail"] = "PipeDetailId", ["PipeInspectionTool"] = "InspectionToolId",
        ["SuspectArea"] = "SusAreaId", ["SOP"] = "SopId", ["ReportingOffice"] = "Id", ["OrganizationSetting"] = "OrganizationId",
        ["Client"] = "ClientID", ["Rig"] = "RigID", ["Job"] = "JobNo", ["JobEquipment"] = "Id", ["Inspector"] = "InspectorId",
        ["JobInspector"] = "JobInspectorId", ["Location"] = "LocationId", ["InternalRigLocation"] = "Id", ["Well"] = "Id",
        ["AssetInventory"] = "AssetInventoryId", ["RACategory"] = "RACategoryId", ["RAEquipType"] = "RAEquipTypeId",
        ["InspectionItem"] = "ItemId", ["InspectionItemUnit"] = "inspectionItemsUnitsId", ["InspectionItemPicture"] = "PictureId",
        ["InspectionResult"] = "InspectionPromptResultId", ["CorrectiveAction"] = "CarID", ["CorrectiveActionPicture"] = "car_pic_ID",
        ["ContainerEquipment"] = "ContainerEquipmentId", ["CraneLiftingMedia"] = "MediaId", ["UTMInspection"] = "UTMInspectId",
        ["DailyMeeting"] = "DailyMeetingId", ["DailyMeetingPicture"] = "PictureId", ["WorkScope"] = "WorkScopeId", ["IRATAExp"] = "IRATAExpId",
        ["HLL"] = "HLLId", ["HelicopterType"] = "HelicopterId", ["HelideckInspHeloType"] = "HInspHeloTypeId",
    };

    // parent entity -> children nested into each parent record on the way out (BulkItemResponse, CorrectiveActionsResponse)
    static readonly Dictionary<string, (string Prop, string Entity, string ChildKey, string ParentKey, bool One)[]> Nests = new()
    {
        ["InspectionItem"] = new[]
        {
            ("InspectionItemPictures", "InspectionItemPicture", "ItemId", "ItemId", false),
            ("InspectionPromtResultList", "InspectionResult", "ItemId", "ItemId", false),
            ("CorrectiveActions", "CorrectiveAction", "ItemID", "ItemId", false),
            ("ContainerEquipmentList", "ContainerEquipment", "ItemId", "ItemId", false),
            ("CraneLiftingMediaList", "CraneLiftingMedia", "ItemId", "ItemId", false),
            ("HelideckInspection", "HLL", "ItemId", "ItemId", true),
        },
        ["CorrectiveAction"] = new[] { ("CorrectiveActionPictures", "CorrectiveActionPicture", "carID", "CarID", false) },
    };

    static readonly string[] Paging = { "pagenumber", "maxrecords" };
    readonly Dictionary<string, List<JsonObject>> data = new(StringComparer.OrdinalIgnoreCase);
    // The last id given per entity, so a deleted record's id is never given again.
    readonly Dictionary<string, long> lastIds = new(StringComparer.OrdinalIgnoreCase);
    readonly object sync = new();

    public Store(string seedFile)
    {
        foreach (var (entity, list) in JsonNode.Parse(File.ReadAllText(seedFile)).AsObject())
            data[entity] = list.AsArray().Select(n => n.AsObject()).ToList();
    }

    List<JsonObject> Of(string entity) => data.TryGetValue(entity, out var l) ? l : data[entity] = new List<JsonObject>();

    public static JsonNode Field(JsonObject o, string name) =>
        o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    static void SetField(JsonObject o, string name, JsonNode value)
    {
        var key = o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Key ?? name;
        o[key] = value;
    }

    public static string Text(JsonNode n) => n is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString()) : null;

    static long Number(JsonNode n) => long.TryParse(Text(n), out var x) ? x : 0;

    /// <summary>The posted records: the body's list under key, a bare array, or (saveLocations) arrays of objects that hold the list.</summary>
    public static List<JsonObject> Items(JsonNode body, string key)
    {
        if (body is JsonArray arr)
            return arr.OfType<JsonObject>().SelectMany(o => key != null && Field(o, key) is JsonArray inner ? inner.OfType<JsonObject>() : new[] { o }).ToList();
        if (body is not JsonObject obj) return new List<JsonObject>();
        var list = (key != null ? Field(obj, key) : null) as JsonArray ?? obj.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault();
        return list?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
    }

    public IResult List(string entity, string listProp, IQueryCollection query)
    {
        lock (sync)
        {
            IEnumerable<JsonObject> rows = Of(entity);
            // GetHelicopterTypeData with hllId answers the helicopter types linked to that helideck inspection.
            if (entity == "HelicopterType" && long.TryParse(query["hllId"], out var hll) && hll > 0)
            {
                var linked = Of("HelideckInspHeloType").Where(l => Number(Field(l, "HLLId")) == hll).Select(l => Number(Field(l, "HelicopterId"))).ToHashSet();
                rows = rows.Where(r => linked.Contains(Number(Field(r, "HelicopterId"))));
            }
            // Every other query value filters the records that carry a field of that name; 0 or empty means any.
            foreach (var (name, value) in query)
            {
                var wanted = value.Where(v => !string.IsNullOrEmpty(v) && v != "0").ToList();
                if (Paging.Contains(name.ToLowerInvariant()) || wanted.Count == 0) continue;
                rows = rows.Where(r => Field(r, name) is not JsonValue f || wanted.Contains(Text(f), StringComparer.OrdinalIgnoreCase));
            }
            var all = rows.ToList();
            int page = int.TryParse(query["pagenumber"], out var p) && p > 0 ? p : 1;
            int max = int.TryParse(query["maxrecords"], out var m) && m > 0 ? m : int.MaxValue;
            var pageRows = all.Skip((int)Math.Min((long)(page - 1) * max, int.MaxValue)).Take(max).Select(r => WithChildren(entity, r));
            var array = new JsonArray(pageRows.ToArray<JsonNode>());
            if (listProp == null) return Results.Text(array.ToJsonString(), "application/json");
            return Results.Text(new JsonObject { [listProp] = array, ["TotalRecords"] = all.Count, ["Errors"] = new JsonArray() }.ToJsonString(), "application/json");
        }
    }

    JsonObject WithChildren(string entity, JsonObject row)
    {
        var copy = row.DeepClone().AsObject();
        if (!Nests.TryGetValue(entity, out var nests)) return copy;
        foreach (var n in nests)
        {
            long parentId = Number(Field(row, n.ParentKey));
            var kids = Of(n.Entity).Where(c => parentId > 0 && Number(Field(c, n.ChildKey)) == parentId).Select(c => WithChildren(n.Entity, c));
            SetField(copy, n.Prop, n.One ? kids.FirstOrDefault() : new JsonArray(kids.ToArray<JsonNode>()));
        }
        return copy;
    }

    public List<SyncResult> Save(string entity, List<JsonObject> items, string required, string baseUrl)
    {
        var idField = IdOf[entity];
        var results = new List<SyncResult>();
        lock (sync)
        {
            var rows = Of(entity);
            foreach (var item in items)
            {
                var result = new SyncResult { SyncId = Text(Field(item, "SyncId")), EntityName = entity };
                results.Add(result);
                if (required != null && Number(Field(item, required)) <= 0)
                {
                    result.ErrorOccured = true;
                    result.ErrorMessage = entity + " refused: " + required + " is required.";
                    continue;
                }
                var record = item.DeepClone().AsObject();
                long id = Number(Field(record, idField));
                var existing = id > 0 ? rows.FirstOrDefault(r => Number(Field(r, idField)) == id) : null;
                if (id <= 0)
                {
                    id = NextId(entity);
                    SetField(record, idField, id);
                }
                if (entity == "ItemType") SaveItemTypeCategories(record, id);
                if (entity == "InternalRigLocation") SaveLocation(record, id);
                if (Text(Field(record, "ImageBase64")) is { Length: > 0 })
                {
                    result.ImagePath = result.ImageThumbnailPath = $"{baseUrl}images/{entity}/{id}";
                    SetField(record, "PicturePath", result.ImagePath);
                    SetField(record, "ThumbnailPath", result.ImagePath);
                    result.PictureId = id.ToString();
                }
                if (existing != null)
                    foreach (var (k, v) in record.ToList()) SetField(existing, k, v?.DeepClone());
                else rows.Add(record);
                result.EntityId = id.ToString();
            }
        }
        return results;
    }

    /// <summary>An item type is posted with a list of CategoryId: the links go to ItemTypeCategory, the name to the Name the list reads.</summary>
    void SaveItemTypeCategories(JsonObject record, long id)
    {
        if (Field(record, "ItemTypeName") is JsonNode name && Field(record, "Name") == null) record["Name"] = name.DeepClone();
        if (Field(record, "CategoryId") is not JsonArray cats) return;
        var links = Of("ItemTypeCategory");
        links.RemoveAll(l => Number(Field(l, "ItemtypeId")) == id);
        foreach (var c in cats.Select(Number))
            links.Add(new JsonObject { ["ItemtypeCategoryId"] = links.Select(l => Number(Field(l, "ItemtypeCategoryId"))).DefaultIfEmpty(0).Max() + 1, ["ItemtypeId"] = id, ["CategoryId"] = c });
        SetField(record, "CategoryId", cats.Select(Number).FirstOrDefault());
    }

    /// <summary>The next server id of an entity: above every id it holds and every id it gave.</summary>
    long NextId(string entity) =>
        lastIds[entity] = Math.Max(Of(entity).Select(r => Number(Field(r, IdOf[entity]))).DefaultIfEmpty(0).Max(), lastIds.GetValueOrDefault(entity)) + 1;

    /// <summary>A saved internal rig location is also the Location record (one per internal rig location) that getLocations serves for its rig.</summary>
    void SaveLocation(JsonObject record, long id)
    {
        var locations = Of("Location");
        var location = locations.FirstOrDefault(l => Number(Field(l, "InternalRigLocationId")) == id);
        if (location == null)
        {
            long locationId = NextId("Location");
            locations.Add(location = new JsonObject { ["Id"] = locationId, ["LocationId"] = locationId, ["InternalRigLocationId"] = id });
        }
        SetField(location, "LocationName", Field(record, "Name")?.DeepClone());
        SetField(location, "RigId", Field(record, "RigId")?.DeepClone());
    }

    public List<SyncResult> Delete(string entity, JsonNode body)
    {
        var idField = IdOf[entity];
        var ids = body is JsonObject o && Field(o, "Ids") is JsonArray idList
            ? idList.OfType<JsonObject>().Select(x => Number(Field(x, "Id")))
            : Items(body, null).Select(x => Number(Field(x, idField)));
        var results = new List<SyncResult>();
        lock (sync)
        {
            foreach (var id in ids.ToList())
            {
                bool removed = Remove(entity, idField, id);
                results.Add(new SyncResult { SyncId = id.ToString(), EntityId = id.ToString(), EntityName = entity, ErrorOccured = !removed,
                    ErrorMessage = removed ? null : entity + " " + id + " not found." });
            }
        }
        return results;
    }

    /// <summary>Removes a record and, as the server's own keys would, the children nested under it.</summary>
    bool Remove(string entity, string idField, long id)
    {
        var rows = Of(entity).Where(r => Number(Field(r, idField)) == id).ToList();
        foreach (var row in rows)
        {
            Of(entity).Remove(row);
            foreach (var n in Nests.GetValueOrDefault(entity) ?? Array.Empty<(string, string, string, string, bool)>())
                foreach (var kid in Of(n.Entity).Where(c => Number(Field(c, n.ChildKey)) == Number(Field(row, n.ParentKey))).ToList())
                    Remove(n.Entity, IdOf[n.Entity], Number(Field(kid, IdOf[n.Entity])));
        }
        return rows.Count > 0;
    }

    /// <summary>GET images/{entity}/{id}: the picture a save carried as ImageBase64.</summary>
    public IResult Image(string path)
    {
        var parts = path.Split('/');
        lock (sync)
        {
            var row = parts.Length == 3 && IdOf.TryGetValue(parts[1], out var idField)
                ? Of(parts[1]).FirstOrDefault(r => Text(Field(r, idField)) == parts[2]) : null;
            try { return row == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(Text(Field(row, "ImageBase64"))), "image/jpeg"); }
            catch (FormatException) { return Results.NotFound(); }
        }
    }
}

public record Session(AuthUser User, string DeviceId, string SessionId, DateTime AccessExpiry, DateTime RefreshExpiry, string RefreshToken);
public record AuthUser(string UserId, string UserName, string Email, int InspectorId, string RoleName);

/// <summary>Plain stand-in of the sign-in service: one user from the settings, random tokens with expiry times.</summary>
public class Auth
{
    readonly IConfigurationSection cfg;
    readonly Dictionary<string, Session> access = new();
    readonly Dictionary<string, Session> refresh = new();
    readonly object sync = new();

    public Auth(IConfigurationSection cfg) => this.cfg = cfg;

    AuthUser User => new(cfg["UserId"], cfg["UserName"], cfg["Email"], cfg.GetValue("InspectorId", 0), cfg["Role"]);

    static string Str(JsonNode body, string name) => body is JsonObject o ? Store.Text(Store.Field(o, name)) : null;

    static IResult Refused(string message) => Results.Json(new { Code = "invalid_grant", Message = message }, statusCode: 401);

    bool Matches(JsonNode body) =>
        string.Equals(Str(body, "LoginId") ?? Str(body, "UserName"), cfg["UserName"], StringComparison.OrdinalIgnoreCase)
        && Str(body, "Password") == cfg["Password"];

    IResult Issue(AuthUser user, string deviceId, string sessionId)
    {
        var now = DateTime.UtcNow;
        var s = new Session(user, deviceId, sessionId, now.AddSeconds(cfg.GetValue("AccessTokenSeconds", 1800.0)),
            now.AddSeconds(cfg.GetValue("RefreshTokenSeconds", 604800.0)), Token());
        var accessToken = Token();
        lock (sync) { access[accessToken] = s; refresh[s.RefreshToken] = s; }
        return Results.Json(new { AccessToken = accessToken, s.RefreshToken, AccessTokenExpiryUtc = s.AccessExpiry, RefreshTokenExpiryUtc = s.RefreshExpiry,
            s.SessionId, User = new { user.UserId, user.UserName, user.Email, user.InspectorId, RoleId = user.RoleName, user.RoleName } });
    }

    static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

    public IResult Login(JsonNode body) =>
        Matches(body) ? Issue(User, Str(body, "DeviceId"), Guid.NewGuid().ToString()) : Refused("Invalid user name or password.");

    public IResult Refresh(JsonNode body)
    {
        Session s;
        lock (sync)
        {
            if (!refresh.Remove(Str(body, "RefreshToken") ?? "", out s) || s.RefreshExpiry <= DateTime.UtcNow)
                return Refused("Refresh token is invalid or expired.");
            foreach (var k in access.Where(a => a.Value.RefreshToken == s.RefreshToken).Select(a => a.Key).ToList()) access.Remove(k);
        }
        return Issue(s.User, s.DeviceId, s.SessionId);
    }

    public IResult Logout(JsonNode body)
    {
        lock (sync)
            if (refresh.Remove(Str(body, "RefreshToken") ?? "", out var s))
                foreach (var k in access.Where(a => a.Value.RefreshToken == s.RefreshToken).Select(a => a.Key).ToList()) access.Remove(k);
        return Results.Ok();
    }

    /// <summary>The legacy user check after the token login: the SystemUser the login window reads.</summary>
    public IResult ValidateUser(JsonNode body)
    {
        if (!Matches(body)) return Refused("Invalid user name or password.");
        var u = User;
        return Results.Json(new { Id = u.UserId, u.UserName, u.Email, u.InspectorId, UserRole = u.RoleName,
            UserRoles = new[] { new { ID = 1, Role = u.RoleName } }, IsActiveForMobile = true });
    }

    public Session FromBearer(string header)
    {
        if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        lock (sync)
            return access.TryGetValue(header.Substring(7).Trim(), out var s) && s.AccessExpiry > DateTime.UtcNow ? s : null;
    }
}

/// <summary>findings/improve: tidies the request's own observation and recommended action and weaves in the item type and standard.</summary>
public static class Improve
{
    public static IResult Answer(JsonObject req)
    {
        string Get(string n) => req == null ? "" : (Store.Text(Store.Field(req, n)) ?? "").Trim();
        string itemType = Get("ItemType"), standard = Get("StandardName"), observation = Tidy(Get("Observation")), action = Tidy(Get("RecommendedAction"));
        if (observation.Length == 0)
            return Results.Json(new { Errors = new[] { "Observation is required." } }, statusCode: 400);
        string subject = itemType.Length > 0 ? itemType : "item";
        string improvedObservation = $"During inspection of the {subject}, the following was found: {Lower(observation)}";
        string basis = standard.Length > 0 ? $" in accordance with {standard}" : "";
        string improvedAction = action.Length > 0
            ? $"{action.TrimEnd('.')}{basis}, then re-inspect the {subject} before it is returned to service."
            : $"Assess and rectify the finding{basis}, then re-inspect the {subject} before it is returned to service.";
        return Results.Json(new
        {
            suggestionId = Guid.NewGuid().ToString(), improvedObservation, improvedRecommendedAction = improvedAction,
            itemType, standardName = standard, disclaimer = "Suggested wording; check it against the inspection before use.",
        });
    }

    /// <summary>Collapses spaces, capitalises each sentence and ends it with a full stop.</summary>
    static string Tidy(string text)
    {
        var sentences = string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            .Split(new[] { '.', '!', '?' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0);
        return string.Join(" ", sentences.Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1) + "."));
    }

    static string Lower(string s) => s.Length > 1 && !char.IsUpper(s[1]) ? char.ToLowerInvariant(s[0]) + s.Substring(1) : s;
}
