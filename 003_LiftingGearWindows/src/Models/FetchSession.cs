/*
 * Describes a stored fetch session and the ordered download steps a fetch walks through.
 * FetchSession records status, stage, page progress and step indexes, and IsIncomplete reads
 * Status to decide whether the session counts as unfinished. FetchStepHelper builds the step order
 * filtered to helideck-related steps. It uses that order to map stored indexes back to steps, to
 * choose the resume step and the step after a given one, and to label each step.
 * IsHelideckRelatedSyncTable applies a matching helideck filter to table names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LiftingGear_Windows.Models
{
    public class FetchSession
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int RigId { get; set; }
        public int JobNo { get; set; }
        public string Status { get; set; }
        public string CurrentStage { get; set; }
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int LastSuccessfulPage { get; set; }
        public string StartedOn { get; set; }
        public string UpdatedOn { get; set; }
        public string CompletedOn { get; set; }
        public string ErrorMessage { get; set; }
        public int IsResumeSupported { get; set; }
        /// <summary>
        /// Step indexes hold FetchStep values as ints; 999 stands for Completed in Normalize and
        /// GetResumeStepIndex.
        /// </summary>
        public int CurrentStepIndex { get; set; }
        public int LastCompletedStepIndex { get; set; }

        /// <summary>
        /// True only for the exact, case-sensitive statuses InProgress, Failed and Cancelled. Null,
        /// "Completed" or "inprogress" all give false.
        /// </summary>
        public bool IsIncomplete =>
            this.Status == "InProgress" ||
            this.Status == "Failed" ||
            this.Status == "Cancelled";
    }

    public static class FetchStepHelper
    {
        /// <summary>
        /// HELIDECK-ONLY API MODE
        /// When true:
        /// - Fetch/download only HeliDeck Inspection related tables/APIs.
        /// - Skip unrelated master/reference tables like Pipe, Suspect Area, Asset Inventory.
        /// - Resume will only continue HeliDeck-related steps.
        /// </summary>
        public const bool HelideckOnlyApiMode = true;

        /// <summary>
        /// Decides which steps are on the fetch path. 22 steps return true, and every other value
        /// returns false, including JobEquipment, AssetInventory, SuspectAreas and Completed.
        /// GetOrderedSteps, and through it Normalize and GetNextStep, depends on this list.
        /// </summary>
        public static bool IsHelideckRelatedFetchStep(FetchStep step)
        {
            switch (step)
            {
                case FetchStep.SubCategories:
                case FetchStep.CorrectiveActionStatus:
                case FetchStep.InspectionResultOptions:
                case FetchStep.Rigs:
                case FetchStep.Jobs:
                case FetchStep.Clients:
                case FetchStep.CategoryTypes:
                case FetchStep.Categories:
                case FetchStep.ItemTypes:
                case FetchStep.ItemTypeCategories:
                case FetchStep.InspectionPrompts:
                case FetchStep.Criticality:
                case FetchStep.Sections:
                case FetchStep.Inspectors:
                case FetchStep.InspectionItems:
                case FetchStep.OrganizationSettings:
                case FetchStep.Locations:
                case FetchStep.DailyMeetings:
                case FetchStep.IRATAHours:
                case FetchStep.InternalRigLocations:
                case FetchStep.HelicopterTypes:
                case FetchStep.HelideckItems:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Trims the name, then matches it exactly and case-sensitively against 15 table names. "
        /// ItemMaster " gives true; "itemmaster", blank or null gives false.
        /// </summary>
        public static bool IsHelideckRelatedSyncTable(string tableName)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                return false;

            switch (tableName.Trim())
            {
                case "ItemMaster":
                case "Inspection_Item_Pictures":
                case "Inspection_Results":
                case "Corrective_Actions":
                case "Corrective_Actions_Pictures":
                case "HLL_Item_Inspection":

                case "HelideckInspHeloType":
                case "HelicopterType":
                case "InternalRigLocation":
                case "Locations":
                case "ItemType":
                case "DailyMeeting":
                case "Daily_Meeting_Pictures":
                case "DailyWrokScope":
                case "IRATAHours":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds a new list on every call from 37 steps in fixed order and keeps those that pass
        /// IsHelideckRelatedFetchStep. The result is 22 steps in the same relative order, from
        /// SubCategories to HelideckItems. Because dropped steps disappear, neighbours change: Rigs
        /// is followed by Jobs, and Sections by Inspectors. A new step must be placed here and also
        /// listed in IsHelideckRelatedFetchStep to survive the filter.
        /// </summary>
        public static List<FetchStep> GetOrderedSteps()
        {
            // 🔥 Full canonical ordered list (source of truth)
            var steps = new List<FetchStep>
        {
            FetchStep.SubCategories,
            FetchStep.CorrectiveActionStatus,
            FetchStep.InspectionResultOptions,
            FetchStep.Rigs,
            FetchStep.JobEquipment,
            FetchStep.Jobs,
            FetchStep.Clients,
            FetchStep.InspectionUnits,
            FetchStep.CategoryTypes,
            FetchStep.Categories,
            FetchStep.ItemTypes,
            FetchStep.ItemTypeCategories,
            FetchStep.InspectionPrompts,
            FetchStep.Criticality,
            FetchStep.Sections,
            FetchStep.Manufacturers,
            FetchStep.ItemTypeManufacturers,
            FetchStep.PipeDetails,
            FetchStep.PipeInspectionTools,
            FetchStep.StandardTypes,
            FetchStep.Standards,
            FetchStep.Inspectors,
            FetchStep.AssetInventory,
            FetchStep.RACategory,
            FetchStep.RAEquipType,
            FetchStep.CraneLiftingMedia,
            FetchStep.InspectionItems,
            FetchStep.Well,
            FetchStep.OrganizationSettings,
            FetchStep.Locations,
            FetchStep.DailyMeetings,
            FetchStep.UTMInspections,
            FetchStep.SOP,

            FetchStep.IRATAHours,
            FetchStep.InternalRigLocations,
            FetchStep.HelicopterTypes,
            FetchStep.HelideckItems
        };

            // HELIDECK / MARINE API ONLY MODE
            // Keep only HeliDeck module related APIs/tables in fetch path.
            return steps.Where(IsHelideckRelatedFetchStep).ToList();
        }

        /// <summary>
        /// Maps a stored index back to a step. 999 gives Completed, and an index equal to one of
        /// the filtered steps gives that step. Anything else gives SubCategories, including the
        /// index of a step the helideck filter drops.
        /// </summary>
        public static FetchStep Normalize(int stepIndex)
        {
            if (stepIndex == 999)
                return FetchStep.Completed;

            foreach (var step in GetOrderedSteps())
            {
                if ((int)step == stepIndex)
                    return step;
            }

            // fallback safety
            return FetchStep.SubCategories;
        }

        /// <summary>
        /// Chooses where a fetch restarts. A null session starts at SubCategories. If
        /// CurrentStepIndex is from 1 to 998, that index is returned unchanged, without a check
        /// against the filtered list, unless LastCompletedStepIndex equals it; then the following
        /// step is returned. Otherwise a LastCompletedStepIndex from 1 to 998 gives its following
        /// step, and anything else starts at SubCategories. For example Current = Last = Rigs
        /// returns Jobs, and Current = Last = HelideckItems returns Completed.
        /// </summary>
        public static int GetResumeStepIndex(FetchSession session)
        {
            if (session == null)
                return (int)FetchStep.SubCategories;

            // 🔥 CASE 1 → Failed mid-step (resume SAME step)
            if (session.CurrentStepIndex > 0 && session.CurrentStepIndex < 999)
            {
                // If last completed == current → means step FULLY done → move next
                if (session.LastCompletedStepIndex == session.CurrentStepIndex)
                {
                    // GetNextStep returns SubCategories for a step outside the filtered list, so a
                    // completed index of a dropped step sends the fetch back to the start.
                    var next = GetNextStep((FetchStep)session.CurrentStepIndex);
                    return (int)next;
                }

                // Otherwise → resume same step
                return session.CurrentStepIndex;
            }

            // 🔥 CASE 2 → fallback to completed + 1
            if (session.LastCompletedStepIndex > 0 && session.LastCompletedStepIndex < 999)
            {
                var next = GetNextStep((FetchStep)session.LastCompletedStepIndex);
                return (int)next;
            }

            // 🔥 CASE 3 → default start
            return (int)FetchStep.SubCategories;
        }

        /// <summary>
        /// Finds the step by linear search in the filtered order and returns the one after it. The
        /// last step, HelideckItems, gives Completed. A step not in the list, Completed included,
        /// gives SubCategories.
        /// </summary>
        public static FetchStep GetNextStep(FetchStep step)
        {
            var steps = GetOrderedSteps();

            for (int i = 0; i < steps.Count; i++)
            {
                if (steps[i] == step)
                {
                    if (i + 1 < steps.Count)
                        return steps[i + 1];

                    return FetchStep.Completed;
                }
            }

            return FetchStep.SubCategories;
        }

        /// <summary>
        /// Labels cover every step, including those dropped from the fetch path and SuspectAreas,
        /// which is in no ordered list. Any value without a case gives "Starting fetch".
        /// </summary>
        public static string GetDisplayName(FetchStep step)
        {
            switch (step)
            {
                case FetchStep.SubCategories: return "Sub Categories";
                case FetchStep.CorrectiveActionStatus: return "Corrective Action Status";
                case FetchStep.InspectionResultOptions: return "Inspection Result Options";
                case FetchStep.Rigs: return "Rigs";
                case FetchStep.JobEquipment: return "Job Equipment";
                case FetchStep.Jobs: return "Jobs";
                case FetchStep.Clients: return "Clients";
                case FetchStep.InspectionUnits: return "Inspection Units";
                case FetchStep.CategoryTypes: return "Category Types";
                case FetchStep.Categories: return "Categories";
                case FetchStep.ItemTypes: return "Item Types";
                case FetchStep.ItemTypeCategories: return "Item Type Categories";
                case FetchStep.InspectionPrompts: return "Inspection Prompts";
                case FetchStep.Criticality: return "Criticality";
                case FetchStep.Sections: return "Sections";
                case FetchStep.Manufacturers: return "Manufacturers";
                case FetchStep.ItemTypeManufacturers: return "Item Type Manufacturers";
                case FetchStep.PipeDetails: return "Pipe Details";
                case FetchStep.PipeInspectionTools: return "Pipe Inspection Tools";
                case FetchStep.StandardTypes: return "Standard Types";
                case FetchStep.Standards: return "Standards";
                case FetchStep.Inspectors: return "Inspectors / Job Inspectors";
                case FetchStep.SuspectAreas: return "Suspect Areas";
                case FetchStep.AssetInventory: return "Asset Inventory";
                case FetchStep.RACategory: return "RA Category";
                case FetchStep.RAEquipType: return "RA Equip Type";
                case FetchStep.CraneLiftingMedia: return "Crane Lifting Media";
                case FetchStep.InspectionItems: return "Inspection Items";
                case FetchStep.Well: return "Well";
                case FetchStep.OrganizationSettings: return "Organization Settings";
                case FetchStep.Locations: return "Locations";
                case FetchStep.DailyMeetings: return "Daily Meetings / Work Scope";
                case FetchStep.UTMInspections: return "UTM Inspections";
                case FetchStep.SOP: return "SOP / Reporting Office Options";
                case FetchStep.IRATAHours: return "IRATA Hours";
                case FetchStep.InternalRigLocations: return "Internal Rig Locations";
                case FetchStep.HelicopterTypes: return "Helicopter Types";
                case FetchStep.HelideckItems: return "Helideck Inspections";
                case FetchStep.Completed: return "Completed";

                default: return "Starting fetch";
            }
        }
    }
}
