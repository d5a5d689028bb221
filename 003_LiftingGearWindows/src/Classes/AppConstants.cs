/*
 * Holds the app's display strings and the REST resource paths, which are relative to the server
 * base URL. AiFindingClient posts to AI_IMPROVE_FINDING. Paths mix letter case, and a few carry a
 * leading slash or a built-in query string. ApiHelper lowercases them and strips the slash, query
 * and trailing slash only when deciding whether an endpoint is public, so that check ignores these
 * differences.
 */
namespace LiftingGear_Windows.Classes
{
    public class AppConstants
    {
        // GENERAL
        public const string APP_NAME = "Inspection Management System";
        public const string APP_TITLE = "Helideck/Heliport Inspections";
        public const string APP_VERSION = "1.0.2";
        public const string APP_TYPE_DESKTOP = "Desktop";

        /// <summary>
        /// These delete paths are not in ApiHelper's public list, so calls to them go through token
        /// validation and carry the bearer token.
        /// </summary>
        public const string DELETE_CORRECTIVE_ACTION = "api/correctiveActions/deleteCorrectiveActions";
        public const string DELETE_CORRECTIVE_ACTION_PICTURES = "api/correctiveActionPictures/DeleteCorectiveImage";
        public const string DELETE_INSPECTION_ITEM_PICTURES = "api/inspectionItemPictures/DeleteItemImage";


        /// <summary>
        /// VALIDATE_USER, SECURE_LOGIN, REFRESH_TOKEN and SECURE_LOGOUT normalize to entries in
        /// ApiHelper.IsPublicEndpoint, so ApiHelper sends them without a token check or
        /// Authorization header. Editing them beyond letter case, a leading slash or a query string
        /// would stop that match.
        /// </summary>
        public const string VALIDATE_USER = "api/authentication/validateUser";
        public const string SECURE_LOGIN = "api/authentication/Login";
        public const string REFRESH_TOKEN = "api/authentication/RefreshToken";
        public const string SECURE_LOGOUT = "api/authentication/Logout";
        /// <summary>
        /// Not in the public list, so it goes through token validation and refresh like other
        /// protected calls.
        /// </summary>
        public const string AUTH_DIAGNOSTICS_ME = "api/AuthDiagnostics/Me";
        public const string SAVE_INSPECTION_ITEMS = "api/inspectionItems/saveInspectionItems";
        /// <summary>
        /// The leading slash is removed before the public-endpoint comparison; RestSharp combines
        /// the path with the base URL as written.
        /// </summary>
        public const string SAVE_UTM_INSPECTION_ITEMS = "/api/UTMItemInspections/saveUTMItemInspections";
        public const string SAVE_INSPECTION_ITEM_PICTURES = "api/inspectionItemPictures/saveInspection_itemPictures";
        public const string SAVE_DAILY_MEETING_PICTURES = "api/dailyMeeting/saveDailyMeetingPictures";
        public const string SAVE_INSPECTION_RESULT = "api/inspectionPromptResult/saveInspectionPromptResult";
        public const string SAVE_CORRECTIVE_ACTIONS = "api/correctiveActions/saveCorrectiveActions";
        /// <summary>
        /// AiFindingClient posts here directly with its own 45-second client rather than through
        /// ApiHelper, and it names this path in its failure log line.
        /// </summary>
        public const string AI_IMPROVE_FINDING = "api/AICorrectivActions/findings/improve"; //AI customized finding + action endpoint
        public const string SAVE_CORRECTIVE_ACTION_PICTURES = "api/correctiveActionPictures/saveCorrectiveActionPictures";
        public const string SAVE_INSPECTION_ZONES = "api/InspectionZones/SaveInspectionZone";
        public const string SAVE_INSPECTION_AREAS = "api/InspectionAreas/SaveInspectionAreas";
        public const string SAVE_INSPECTION_LEVELS = "api/InspectionLevels/SaveInspectionLevel";
        public const string SAVE_STANDARDS = "api/Standards/SaveStandard";
        public const string SAVE_SUSPECTAREAS = "api/SuspectArea/saveSuspectArea";
        public const string SAVE_SOP = "api/sop/savesop";
        public const string SAVE_STANDARD_TYPES = "api/StandardType/SaveStandardType";
        public const string SAVE_ITEM_TYPES = "api/ItemTypes/SaveItemTypeForMobile";
        public const string SAVE_INSPECTION_PROMPTS = "api/InspectionPrompts/SaveInspectionPrompt";
        public const string SAVE_PIPE_DETAIL = "api/PipeDetails/savePipeDetailsForMobile";
        public const string SAVE_CRANE_LIFTING_MEDIA = "api/CraneLiftingMedia/SaveCraneLiftingMedia";
        public const string SAVE_DAILYMEETING = "api/dailyMeeting/saveDailyMeetings";
        public const string SAVE_IRATAHOURS = "api/IRATAExp/saveIRATAExp";
        public const string SAVE_DAILYWORKSCOPE = "api/DailyWorkScope/saveDailyWorkScope";
        public const string SAVE_INSPECTIONITEMSUNITS = "api/inspectionItems/SaveInspectionItemUnits";
        public const string SAVE_ASSETINVENTORY = "api/AssetInventory/SaveAssetInventory";
        public const string SAVE_PIPE_INSPECTION_TOOL = "api/PipeInspectionTools/SavePipeInspectionToolsForMobile";
        public const string SAVE_MANUFACTURER = "api/manufacturer/saveManufacturer";
        public const string SAVE_LOCATION = "api/locations/saveLocations";
        public const string SAVE_INSPECTION_UNIT = "api/inspectionUnits/saveInspectionUnit";
        public const string SAVE_CONTAINER_EQUIPMENT = "api/containerequipment/saveContainerEquipment";
        public const string SAVE_JobInfo_Colors = "api/jobs/updateJobColorCode";

        // HELIDECK INSPECTION
        public const string SAVE_HELIDECK_INSPECTION = "api/HelideckInspection/SaveHelideckInspection";
        /// <summary>
        /// No helideck path is in the public list, so each call needs a valid token.
        /// </summary>
        public const string SAVE_HELICOPTER_TYPES = "api/HelideckInspection/SaveHelicopterTypeForMobile";
        public const string SAVE_HELIDECK_INSP_HELO_TYPE = "api/HelideckInspection/SaveHelideckInspHeloType";
        public const string DELETE_HELIDECK_INSP_HELO_TYPE = "api/HelideckInspection/DeleteHelideckInspHeloType";





        //DELETE EndPoints
        public const string DELETE_INSPECTION_ITEMS = "api/InspectionItems/DeleteInspectionItems";
        /// <summary>
        /// Uses the same leading-slash form as SAVE_UTM_INSPECTION_ITEMS.
        /// </summary>
        public const string DELETE_UTM_INSPECTION_ITEMS = "/api/UTMItemInspections/deleteUTMItemInspections";






        //GET EndPoints
        public const string GET_ASSET_INVENTORY = "api/AssetInventory/getAssetInventory?assetInventoryId=0&kitBoxId=0";
        /// <summary>
        /// Section comments do not set the HTTP method. ApiHelper retries up to three times only
        /// when the caller passes Method.GET.
        /// </summary>
        public const string GET_CRANE_LIFTING_MEDIA = "api/CraneLiftingMedia/getCraneLiftingMedia";
        public const string GET_CATEGORIES = "api/category/getAllCategory";
        public const string GET_UTM_INSPECTIONS = "api/UTMItemInspections/getUTMItemInspections";
        public const string GET_CATEGORY_TYPES = "api/categoryType/getAllCategoryType";
        /// <summary>
        /// GET_PROMPT_OPTIONS holds the same path apart from letter case, so both normalize to one
        /// string.
        /// </summary>
        public const string GET_INSPECTION_RESULT_OPTIONS = "api/inspectionPromptResultOption/getAllInspectionResultOption";
        public const string GET_MANUFACTURERS = "api/manufacturer/getManufacturer";
        public const string GET_ITEM_TYPE_MANUFACTURERS = "api/itemTypeManufacturer/getAllItemTypesManufacturer";
        public const string GET_WELLS = "api/Well/getwellForMobile";
        public const string GET_LOCATIONS = "api/locations/getLocations";
        public const string GET_PIPE_INSPECTION_TOOLS = "api/PipeInspectionTools/GetPipeInspectionToolsForMobile";
        public const string GET_ACTIVE_JOBS = "api/Jobs/getActiveJobs";
        public const string GET_JOB_EQUIPMENTS = "api/jobs/getJobEquipments";
        public const string GET_RIGS = "api/rigs/getRigs";
        public const string GET_ITEM_TYPES = "api/ItemTypes/GetItemTypes";
        /// <summary>
        /// Normalizes to a public entry, so organization settings are fetched with no token check
        /// and no Authorization header.
        /// </summary>
        public const string GET_ORGANIZATION_SETTINGS = "api/OrganizationSettings/GetOrganizationSetting";
        public const string GET_CLIENTS = "api/Clients/GetClients";
        public const string GET_CORRECTIVE_ACTION_STATUS = "api/CorrectiveActionStatus/GetCorrectiveActionStatus";
        public const string GET_INSPECTORS = "api/Insepector/GetInspector";
        public const string GET_SUSPECTAREAS = "api/SuspectArea/getSuspectAreas";
        public const string GET_SOPs = "api/ItemTypes/getSOPs";
        public const string GET_REPORTINGOFFICE_OPTIONSET = "api/ReportingOffice/GetReportingOfficeOptionSet";
        public const string GET_JOB_INSPECTORS = "api/insepector/getJobInspector";
        public const string GET_INSPECTION_PROMPTS = "api/InspectionPrompt/GetAllInspectionPrompt";
        public const string GET_CRITICALITY_LIST = "api/InspectionPrompt/GetCriticalityData";
        public const string GET_SECTIONS = "api/Section/GetAllSection";
        public const string GET_PROMPT_OPTIONS = "api/InspectionPromptResultOption/GetAllInspectionResultOption";
        public const string GET_INSPECTION_ITEMS = "api/InspectionItems/GetItemsInBulk";
        public const string GET_INSPECTION_ZONES = "api/InspectionZones/GetInspectionZones";
        public const string GET_INSPECTION_AREAS = "api/InspectionAreas/GetInspectionAreas";
        public const string GET_INSPECTION_LEVELS = "api/InspectionLevels/GetInspectionLevels";
        public const string GET_STANDARD_TYPES = "api/StandardType/GetStandardTypes";
        public const string GET_STANDARDS = "api/Standards/GetStandards";
        public const string GET_INSPECTION_UNITS = "api/inspectionUnits/getAllInspectionUnits";
        public const string GET_PIPEDETAILS = "api/PipeDetails/getPipeDetailsForMobile";
        public const string GET_INTERNAL_RIG_LOCATIONS = "api/locations/getAllInternalRigLocations";
        public const string GET_SUB_CATEGORIES = "api/subcategory/getAllSubCategory";
        /// <summary>
        /// Like GET_ASSET_INVENTORY, this path carries a fixed query string. ApiHelper strips the
        /// query only for the public check, and any parameters dictionary adds its entries on top
        /// of it.
        /// </summary>
        public const string GET_ITEM_TYPE_CATEGORIES = "api/itemTypes/getItemTypesCategory?itemTypeId=0&CategoryId=0";
        public const string GET_DAILYMEETING = "api/dailyMeeting/getDailyMeetings";
        public const string GET_IRATAHOURS = "api/IRATAExp/getIRATAExp";
        public const string GET_DAILYWORKSCOPEBYJOBNO = "api/DailyWorkScope/getDailyWorkScopeByJob";
        public const string GET_RACATEGORIES = "api/AssetInventory/getRACategory";
        public const string GET_RAEQUIPTYPE = "api/AssetInventory/getRAEquipType";
        public const string GET_CONTAINER_EQUIPMENT_BY_ITEMID = "api/containerequipment/getContainerEquipmentByItem";

        // HELIDECK INSPECTION – GET
        public const string GET_HELIDECK_ITEMS = "api/HelideckInspection/GetHelideckItems";
        public const string GET_HELICOPTER_TYPES = "api/HelideckInspection/GetHelicopterTypeData";

        /// <summary>
        /// These delete paths sit after the GET block but are protected calls like the other
        /// deletes.
        /// </summary>
        public const string DELETE_DAILYMEETING = "api/dailyMeeting/deleteDailyMeetings";
        public const string DELETE_DAILYMEETINGImage = "api/dailyMeeting/DeleteDailyMeetingImage";
        public const string DELETE_IRATAHOURS = "api/IRATAExp/deleteIRATAExp";
        public const string DELETE_DAILYWORKSCOPE = "api/DailyWorkScope/deleteDailyWorkScope";
        public const string DELETE_CONTAINER_EQUIPMENT = "api/containerequipment/deleteContainerEquipment";
    }
}
