/*
 * Process-wide static state for the data fetch. It holds the selected rig, job and client, the
 * current fetch session and its progress flags, and where an interrupted fetch should resume,
 * including page positions for the paged inspection-items download.
 */
namespace LiftingGear_Windows.Models
{
    public class FetchDataParam
    {
        public static int rigId { get; set; }
        public static int jobNo { get; set; }
        public static int clientId { get; set; }
        public static int fetchSessionId { get; set; }
        public static bool hasIncompleteFetchSession { get; set; }
        public static bool isFetchInProgress { get; set; }
        public static bool resumeFetchFromStep { get; set; }
        public static int resumeFetchStepIndex { get; set; }
        public static bool resumeInspectionItemsFetch { get; set; }
        public static bool continueIncompleteFetchWithoutClearing { get; set; }
        public static int resumeInspectionItemsStartPage { get; set; }
        public static int resumeInspectionItemsTotalPages { get; set; }
        public static int resumeInspectionItemsLastSuccessfulPage { get; set; }
        /// <summary>
        /// The inspector the certificates name: the logged-in user's inspector id, 0 when none.
        /// </summary>
        public static int clientInspectorId => GetLoginParameter.SystemUser?.InspectorId ?? 0;

        /// <summary>
        /// Sets only the resume fields back to false or 0. Rig, job, client, session id and the
        /// in-progress and incomplete-session flags keep their values.
        /// </summary>
        public static void ResetFetchResumeState()
        {
            resumeFetchFromStep = false;
            resumeFetchStepIndex = 0;
            resumeInspectionItemsFetch = false;
            continueIncompleteFetchWithoutClearing = false;
            resumeInspectionItemsStartPage = 0;
            resumeInspectionItemsTotalPages = 0;
            resumeInspectionItemsLastSuccessfulPage = 0;
        }
    }
}
