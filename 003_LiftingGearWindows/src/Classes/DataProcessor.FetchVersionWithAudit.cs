/*
 * Pulls every reference and inspection data set from the server into the local store in one fixed
 * sequence, and records each stage in a fetch-session audit log. FetchData drives the run:
 * StartFetchSession opens the session, each fetch goes through ExecuteFetchStep, which writes the
 * stage through UpdateFetchSessionStage before calling the fetch, and non-empty results are saved
 * with that set's BulkInsertUpdate and then announced on the UI thread. The audit helpers catch
 * and log their own errors, while any exception inside FetchData's try, whether from a fetch or a
 * save, reaches its catch, which closes the session as failed and rethrows. The FetchDataParam job
 * number and rig id link the sets: the Jobs step may replace them, so later steps that read them
 * use the new values. HasHelideckSurveyPayload and HasText decide which helideck inspections are
 * worth saving.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor:BaseViewModel
    {
        /// <summary>
        /// Downloads every reference and inspection data set in a fixed order and saves each one
        /// locally as it arrives, notifying the user per set. Any exception from a fetch or a save
        /// skips the remaining sets, marks the audit session failed and is rethrown to the caller.
        /// </summary>
        public void FetchData()
        {
            // SetUIMessage sends an empty delegate to the UI dispatcher and waits for it, so the
            // fetch starts only after the dispatcher has run that call.
            SetUIMessage();
            // The id is 0 when the audit record could not be created. The fetch still runs, and
            // later audit calls receive 0.
            var fetchSessionId = StartFetchSession();
            // Holds the last stage name written to the audit log. UpdateFetchSessionStage changes
            // it only after a successful audit write, so a failed write leaves the previous name
            // here.
            var currentFetchStage = "Initialize";
            // Nothing else in this method reads totalAPI; its only use is to size the per-step
            // increment on the next lines.
            var totalAPI = 52;
            // This is integer division: 100 / 52 = 1, so each full step below adds 1 and each
            // progressPerItem / 2 step adds 0, because 1 / 2 = 0. There are fourteen full steps in
            // this method, so the increments total 14.
            var progressPerItem = 100 / totalAPI;
            // This local is handed to UpdateProgress after each step that advances it. Traced
            // through the method it reads 1 after Job Equipment, 3 after the Daily Meeting region,
            // 9 after Criticality and 14 after Internal Rig Locations, and every later half step
            // leaves it at 14.
            var currentProgress = 0;

            // Data sets saved by earlier blocks are not undone here when a later step throws. Each
            // set is written by its own BulkInsertUpdate call.
            try
            {
                #region JobEquipment
                // Each block assigns its stage name here first, and that same string is then
                // passed as stageName. Because this is a direct assignment, the local holds the
                // new name even when the audit write inside ExecuteFetchStep fails.
                currentFetchStage = "Fetching Job Equipments";
                // Reads FetchDataParam.jobNo before the Jobs block further down can replace it, so
                // this fetch uses the job number that was set before this run.
                ApiManager.Response.JobEquipmentResponse jobEquipmentResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new JobEquipmentDAL().Fetch(FetchDataParam.jobNo));
                
                // Progress advances after the fetch and before the save, so the bar moves even
                // when the set turns out to be empty.
                currentProgress += progressPerItem;
                // The first value passed is 1, because progressPerItem is 1.
                UpdateProgress(currentProgress);

                // The save and the notification happen only when at least one row came back. A
                // null or empty response writes nothing in this method and shows nothing.
                if (jobEquipmentResponse != null && jobEquipmentResponse.JobEquipments?.Count > 0)
                {
                    // This stage write sits outside ExecuteFetchStep, so if the save below throws,
                    // that helper does not log it. The exception goes straight to FetchData's
                    // catch, which records ex.Message as the failure reason. The same holds for
                    // every direct BulkInsertUpdate call in this method.
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Job Equipments locally", 0, 0, 0);
                    // n is the count returned by the save and can differ from the server's
                    // TotalRecords. The notification shows both as saved/total.
                    var n = new JobEquipmentDAL().BulkInsertUpdate(jobEquipmentResponse.JobEquipments);

                    // Alerts works with WPF UI, so it is created on the UI thread through the
                    // dispatcher. Invoke blocks this thread until the call returns, which keeps
                    // the messages in step order.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // The lambda captures n and jobEquipmentResponse. The message reads
                        // saved/total, so 40/42 would mean 40 rows saved out of 42 reported by the
                        // server.
                        new Alerts().ShowNotification($"{n}/{jobEquipmentResponse.TotalRecords} Job Equipment Saved Successfully.", true);
                    }));
                }
                #endregion

                #region Daily Meeting
                // The Daily Meeting fetch takes no arguments, so it does not depend on the
                // FetchDataParam values the Jobs block may change.
                currentFetchStage = "Fetching Daily Meeting";
                DailyMeetingResponse dailyMResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new DailyMeetingDAL().Fetch());

                // Daily Meeting advances progress twice, here and again after the pictures region,
                // so the value is 2 at this point.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                // When DailyMeetingList is null, ?.Count gives a null int?, and comparing null
                // with 0 gives false. The null check and the empty check are therefore one test,
                // and the same lifted comparison guards every list in this method.
                if (dailyMResponse != null && dailyMResponse.DailyMeetingList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meetings locally", 0, 0, 0);
                    // The meeting rows are saved before the picture fetch below starts, so they
                    // are already stored locally when the picture rows are written.
                    var n = new DailyMeetingDAL().BulkInsertUpdate(dailyMResponse.DailyMeetingList);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // The first number is the count returned by the save, even though the
                        // message text says fetched.
                        new Alerts().ShowNotification($"{n}/{dailyMResponse.TotalRecords} Daily Meetings Fetched Successfully.", true);
                    }));
                }

                #region Daily Meeting Picture
                // The picture step gets its own audit stage but no progress step; the increment
                // after this region counts for Daily Meeting as a whole.
                currentFetchStage = "Fetching Daily Meeting Pictures";
                // This fetch returns the list itself rather than a response wrapper, so the
                // notification total is the received count, not a server TotalRecords.
                var dailyMeetingPics = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new DailyMeetingPictureDAL().Fetch());

                // A null list from this fetch makes the comparison false, so nothing is saved and
                // no notification appears for pictures.
                if (dailyMeetingPics?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meeting Pictures locally", 0, 0, 0);
                    // The saved count is kept in totalDMPics and shown against the number of
                    // picture rows received.
                    var totalDMPics = new DailyMeetingPictureDAL().BulkInsertUpdate(dailyMeetingPics);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{totalDMPics}/{dailyMeetingPics.Count} Daily Meeting Pictures Fetched Successfully.", true);
                    }));
                }

                #endregion
                // Progress reaches 3 here. It advances even when both the meeting set and the
                // picture set came back empty.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);
                #endregion

                #region Project Planning (Work Scope)
                // Work Scope has no progress step, so the value stays at 3 through this block and
                // the Jobs block that follows.
                currentFetchStage = "Fetching Woft Scope";
                var workScopeResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new WorkScopeDAL().Fetch());

                // Work Scope reports against the number of rows received, not a TotalRecords
                // value.
                if (workScopeResponse?.DailyWorkScopeList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Project Planning (Work Scope) locally", 0, 0, 0);
                    // n is copied into totalDWS, and the lambda reads the copy; both hold the same
                    // saved count.
                    var n = new WorkScopeDAL().BulkInsertUpdate(workScopeResponse.DailyWorkScopeList);
                    var totalDWS = n;
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // workScopeResponse cannot be null here, because the guard above passes
                        // only when its list has rows.
                        new Alerts().ShowNotification($"{totalDWS}/{workScopeResponse.DailyWorkScopeList.Count} Project Planning (Work Scope) Fetched Successfully.", true);
                    }));
                }
                #endregion

                #region Job No On Duty
                // Jobs are fetched before Job Inspectors and Helideck Inspections because those
                // requests read FetchDataParam.jobNo and rigId, which this block may update.
                currentFetchStage = "Fetching Jobs";
                // The jobs fetch takes no job number, so it does not depend on the values it may
                // replace below.
                var jobsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new JobDAL().Fetch());

                if (jobsResponse != null && jobsResponse.JobsList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Jobs locally", 0, 0, 0);
                    // The saved count, not the list length, decides below whether the job
                    // parameters change. For example, if the list holds two rows but the save
                    // reports 1, the values are still taken from the first row; if it reports 2,
                    // nothing changes.
                    var n = new JobDAL().BulkInsertUpdate(jobsResponse.JobsList);
                    // The job number and rig id are adopted only when the save reports exactly one
                    // row; with zero or several rows the previous values stay. The values are
                    // taken from the first received row.
                    if (n == 1)
                    {
                        // Only index 0 is read. Any other rows in JobsList are saved but do not
                        // affect these values.
                        FetchDataParam.jobNo = jobsResponse.JobsList[0].JobNo;
                        FetchDataParam.rigId = jobsResponse.JobsList[0].RigId;
                    }
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{jobsResponse.TotalRecords} Jobs Saved Successfully.", true);
                    }));
                }
                #endregion
                #region Clients
                // Clients starts a run of lists that each add one full progress step: 4 after
                // Clients, 5 after Rigs, 6 after Inspection Units and 7 after Category Types.
                currentFetchStage = "Fetching Clients";
                var clientsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ClientDAL().Fetch(1, 10000));

                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (clientsResponse != null && clientsResponse.ClientsList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Clients locally", 0, 0, 0);
                    // The saved count comes from ClientDAL, and the total shown is the server's
                    // TotalRecords for clients.
                    var n = new ClientDAL().BulkInsertUpdate(clientsResponse.ClientsList);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{clientsResponse.TotalRecords} Clients Saved Successfully.", true);
                    }));
                }
                #endregion

                #region Rigs
                currentFetchStage = "Fetching Rigs";
                var rigsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new RigDAL().Fetch(1,10000));
                
                // After this call the value is 5.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (rigsResponse != null && rigsResponse.RigsList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Rigs locally", 0, 0, 0);
                    var n = new RigDAL().BulkInsertUpdate(rigsResponse.RigsList);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{rigsResponse.TotalRecords} Rigs Saved Successfully.", true);
                    }));
                }
                #endregion
                #region InspectionUnit
                currentFetchStage = "Fetching Inspection Unit";
                ApiManager.Response.InspectionUnitListResponse insepctionUnitResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspectionUnitDAL().Fetch(1,10000));

                // After this call the value is 6.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (insepctionUnitResponse != null && insepctionUnitResponse.InspectionUnitList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspection Units locally", 0, 0, 0);
                    var n = new InspectionUnitDAL().BulkInsertUpdate(insepctionUnitResponse.InspectionUnitList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{insepctionUnitResponse.TotalRecords} Inspection Units Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Category Type
                currentFetchStage = "Fetching Category Types";
                ApiManager.Response.CategoryTypeListResponse catTypeResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CategoryTypeDAL().FetchCategoryTypes());
                
                // After this call the value is 7.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (catTypeResponse != null && catTypeResponse.CategoryTypeList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Category Types locally", 0, 0, 0);
                    var n = new CategoryTypeDAL().BulkInsertUpdate(catTypeResponse.CategoryTypeList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{catTypeResponse.TotalRecords} Category Types Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Category
                // Categories follow Category Types and add no progress step, so the value stays at
                // 7 through this block.
                currentFetchStage = "Fetching Categories";
                ApiManager.Response.CategoryListResponse catResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CategoryDAL().FetchCategories());

                if (catResponse != null && catResponse.CategoryList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Categories locally", 0, 0, 0);
                    var n = new CategoryDAL().BulkInsertUpdate(catResponse.CategoryList);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{catResponse.TotalRecords} Categories Saved Successfully.", true);
                    }));
                }

                #endregion
               
                #region Item Types
                currentFetchStage = "Fetching Item types";
                ApiManager.Response.ItemTypesListResponse itemTypeResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ItemTypeDAL().FetchItemTypes());

                // After this call the value is 8.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (itemTypeResponse != null && itemTypeResponse.ItemTypesList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Item Types locally", 0, 0, 0);
                    var n = new ItemTypeDAL().BulkInsertUpdate(itemTypeResponse.ItemTypesList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{itemTypeResponse.TotalRecords} Item Types Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Item Type Categories
                currentFetchStage = "Fetching Item Type Categories";
                // Like the daily meeting pictures, this returns a plain list, so its Count serves
                // as the total in the notification.
                var ItemTypeCategories = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ItemTypeCategoryDAL().Fetch());

                // ItemTypeCategories is the list itself, so this null-conditional check is its
                // only guard.
                if (ItemTypeCategories?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Item Type Categories locally", 0, 0, 0);
                    var n = new ItemTypeCategoryDAL().BulkInsertUpdate(ItemTypeCategories);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{ItemTypeCategories.Count} Item Type Categories Saved Successfully.", true);
                    }));
                }

                #endregion

                #region InspectionPrompt
                currentFetchStage = "Fetching Inspection Prompts";
                ApiManager.Response.InspectionPromptListResponse inspectionPromptResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspectionPromptDAL().Fetch());

                // This half step adds 0, so progress stays at 8 after Inspection Prompts.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);

                if (inspectionPromptResponse != null && inspectionPromptResponse.InspectionPromptList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspection Prompts locally", 0, 0, 0);
                    var n = new InspectionPromptDAL().BulkInsertUpdate(inspectionPromptResponse.InspectionPromptList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{inspectionPromptResponse.TotalRecords} Inspection Prompts Saved Successfully.", true);
                    }));
                }
                #endregion

                #region Criticality
                currentFetchStage = "Fetching Criticality List";
                CriticalityListResponse criticalityResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CriticalityDAL().Fetch());
                
                // After this call the value is 9.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (criticalityResponse != null && criticalityResponse.CriticalityList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Criticality List locally", 0, 0, 0);
                    var n = new CriticalityDAL().BulkInsertUpdate(criticalityResponse.CriticalityList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{criticalityResponse.TotalRecords} Criticality List Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Sections
                // Sections, Manufacturers, Item Type Manufacturers, Sub Categories, Pipe Details
                // and Pipe Inspection Tool add no progress, so the value holds at 9 through all of
                // them.
                currentFetchStage = "Fetching Sections List";
                SectionListResponse sectionsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new SectionDAL().Fetch());

                if (sectionsResponse != null && sectionsResponse.SectionList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Sections locally", 0, 0, 0);
                    var n = new SectionDAL().BulkInsertUpdate(sectionsResponse.SectionList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{sectionsResponse.TotalRecords} Sections Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Manufacturers
                currentFetchStage = "Fetching Manufacturers List";
                ManufacturerListResponse manufacturersResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ManufacturerDAL().FetchManufacturers());

                if (manufacturersResponse != null && manufacturersResponse.ManufacturerList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Manufacturers locally", 0, 0, 0);
                    // Manufacturers are saved before Item Type Manufacturers are fetched, so those
                    // rows exist locally when the item type manufacturer rows are written.
                    var n = new ManufacturerDAL().BulkInsertUpdate(manufacturersResponse.ManufacturerList);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{manufacturersResponse.TotalRecords} Manufacturers Saved Successfully.", true);
                    }));
                }
                #endregion

                #region Item Type Manufacturers
                currentFetchStage = "Fetching Item Type Manufacturers";
                ApiManager.Response.ItemTypeManufacturerListResponse itemTypeManufacturersResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ItemTypeManufacturerDAL().FetchItemTypeManufacturers());

                if (itemTypeManufacturersResponse != null && itemTypeManufacturersResponse.ItemTypeManufacturerList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Item Type Manufacturers locally", 0, 0, 0);
                    var n = new ItemTypeManufacturerDAL().BulkInsertUpdate(itemTypeManufacturersResponse.ItemTypeManufacturerList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{itemTypeManufacturersResponse.TotalRecords} Item Type Manufacturers Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Sub Categories
                currentFetchStage = "Fetching Sub categories";
                SubCategoryListResponse subCatResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new SubCategoryDAL().FetchSubCategories());

                if (subCatResponse != null && subCatResponse.SubCategoryList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Sub Categories locally", 0, 0, 0);
                    // Each of these reference blocks uses a new DAL instance for the fetch and
                    // another for the save.
                    var n = new SubCategoryDAL().BulkInsertUpdate(subCatResponse.SubCategoryList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{subCatResponse.TotalRecords} Sub Categories Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Pipe Details
                currentFetchStage = "Fetching Pipe Details";
                PipeDetailListResponse pipeDetailsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new PipeDetailDAL().Fetch());

                if (pipeDetailsResponse != null && pipeDetailsResponse.PipeDetailsList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Pipe Details locally", 0, 0, 0);
                    var n = new PipeDetailDAL().BulkInsertUpdate(pipeDetailsResponse.PipeDetailsList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{pipeDetailsResponse.TotalRecords} Pipe Details Saved Successfully.", true);
                    }));
                }

                #endregion

                #region PipeInspectionTool
                currentFetchStage = "Fetching Pipe Inspection Tool";
                PipeInspectionToolListResponse pitResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new PipeInspectionToolDAL().Fetch());

                if (pitResponse != null && pitResponse.PipeInspectionToolList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Pipe Inspection Tool locally", 0, 0, 0);
                    var n = new PipeInspectionToolDAL().BulkInsertUpdate(pitResponse.PipeInspectionToolList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{pitResponse.TotalRecords} Pipe Inspection Tools Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Standard Type
                currentFetchStage = "Fetching Standard Type";
                StandardTypesListResponse standardTypeResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new StandardTypeDAL().FetchStandardTypes());

                // Standard Types and Standards each add a half step of 0, so progress stays at 9
                // through both.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);
                
                if (standardTypeResponse != null && standardTypeResponse.StandardTypeList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Standard Types locally", 0, 0, 0);
                    var n = new StandardTypeDAL().BulkInsertUpdate(standardTypeResponse.StandardTypeList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{standardTypeResponse.TotalRecords} Standard Types Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Standard
                currentFetchStage = "Fetching Standards";
                var standardResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new StandardDAL().Fetch());

                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);

                if (standardResponse != null && standardResponse.StandardList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Standards locally", 0, 0, 0);
                    var n = new StandardDAL().BulkInsertUpdate(standardResponse.StandardList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{standardResponse.TotalRecords} Standards Saved Successfully.", true);
                    }));
                }

                #endregion
                #region Corrective Action Status
                currentFetchStage = "Fetching Corrective Action Status";
                var corStatusResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CorrectiveActionStatusDAL().Fetch());

                // After this call the value is 10.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (corStatusResponse != null && corStatusResponse.CorrectiveActionStatus?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Corrective Action Status locally", 0, 0, 0);
                    var n = new CorrectiveActionStatusDAL().BulkInsertUpdate(corStatusResponse.CorrectiveActionStatus);

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{corStatusResponse.TotalRecords} Corrective Action Status Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Inspector
                // Inspectors are fetched without arguments, just before the job-specific Job
                // Inspectors.
                currentFetchStage = "Fetching Inspectors";
                var inspResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspectorDAL().Fetch());

                if (inspResponse != null && inspResponse.InspectorList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspectors locally", 0, 0, 0);
                    var n = new InspectorDAL().BulkInsertUpdate(inspResponse.InspectorList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{inspResponse.TotalRecords} Inspectors Saved Successfully.", true);
                    }));
                }

                #endregion

                #region JobInspector
                currentFetchStage = "Fetching Job Inspectors";
                // This fetch reads FetchDataParam.jobNo after the Jobs block has run. It therefore
                // uses the job taken from that block when the save reported exactly one row, and
                // the earlier value otherwise.
                var jinspResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new JobInspectorDAL().Fetch(FetchDataParam.jobNo));

                if (jinspResponse != null && jinspResponse.JobInspectorList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Job Inspectors locally", 0, 0, 0);
                    var n = new JobInspectorDAL().BulkInsertUpdate(jinspResponse.JobInspectorList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{jinspResponse.TotalRecords} Job Inspectors Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Asset Inventory
                currentFetchStage = "Fetching Asset Inventory";
                // Asset inventory has no progress step; progress stays at 10.
                BulkAssetInventoryListResponse AssetInvResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new AssetInvDAL().Fetch());

                if (AssetInvResponse != null && AssetInvResponse.BulkAssetInventoryList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Asset Inventory locally", 0, 0, 0);
                    var n = new AssetInvDAL().BulkInsertUpdate(AssetInvResponse.BulkAssetInventoryList);
                   
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{AssetInvResponse.TotalRecords} Asset Inventory Saved Successfully.", true);
                    }));
                }

                #endregion

                #region RA CATEGORY
                currentFetchStage = "Fetching RA Category";
                // RA Category and RA Equip Type take no arguments and add no progress.
                RACategoryListResponse RACategoryResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new RACategoryDAL().Fetch());

                if (RACategoryResponse != null && RACategoryResponse.RACategories?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving RA Category locally", 0, 0, 0);
                    var n = new RACategoryDAL().BulkInsertUpdate(RACategoryResponse.RACategories);
                    
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // RA sets report against the received list count rather than a
                        // TotalRecords value.
                        new Alerts().ShowNotification($"{n}/{RACategoryResponse.RACategories.Count} RACategory Records Saved Successfully.", true);
                    }));
                }

                #endregion

                #region RA EQUIP TYPE
                currentFetchStage = "Fetching RA Equip Type";
                RAEquipTypeListResponse raEquipTypeResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new RAEquipTypeDAL().Fetch());

                if (raEquipTypeResponse != null && raEquipTypeResponse.RAEquipTypes?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving RA Equip Type locally", 0, 0, 0);
                    var n = new RAEquipTypeDAL().BulkInsertUpdate(raEquipTypeResponse.RAEquipTypes);
                    
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // As with RA Category, the total shown is the received RAEquipTypes count.
                        new Alerts().ShowNotification($"{n}/{raEquipTypeResponse.RAEquipTypes.Count} RA Equip Type Records Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Crane Lifting Media
                // Declared outside the inspection items region because this count is reported
                // together with the inspection item totals further down.
                var totalCraneLiftingMedia = 0;
                // Crane Lifting Media is reported twice: once in its own notification below, and
                // again through totalCraneLiftingMedia in the combined group after the inspection
                // sets.
                currentFetchStage = "Fetching Crane Lifting Media";
                BulkCraneMediaListResponse CraneLifingResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CraneLiftMediaDAL().Fetch());

                if (CraneLifingResponse != null && CraneLifingResponse.BulkCraneMediaList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Crane Lifting Media locally", 0, 0, 0);
                    var n = new CraneLiftMediaDAL().BulkInsertUpdate(CraneLifingResponse.BulkCraneMediaList);
                    // The counter stays 0 when the response is null or empty, and the combined
                    // group then shows 0 for this set.
                    totalCraneLiftingMedia = n;
                    
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{CraneLifingResponse.TotalRecords} Crane Lifting Media Saved Successfully.", true);
                    }));
                }
                #endregion

                #region InspectionItems
                // These counters start at 0 and stay 0 for any set that returns nothing. The
                // combined notifications below then report 0 instead of being skipped.
                var totalItems = 0;
                // Of these counters, only Inspection Items keeps a server total; the other sets
                // record just the saved count.
                var inspectionItemsTotalRecords = 0;
                var totalItemPics = 0;
                var totalResults = 0;
                var totalContainerEquipment = 0;
                var totalCorActions = 0;
                var totalCorActionPics = 0;

                // None of the six inspection sets adds a progress step, so the value stays at 10
                // until Organization Settings.
                currentFetchStage = "Fetching Inspection Items";
                // A new FetchDataParam instance is passed here, while the Job Inspector and
                // Helideck fetches read FetchDataParam.jobNo and rigId directly.
                FetchDataParam ft = new FetchDataParam();
                InspItemResponseModel inspectionItems = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspectionItemDAL().Fetch(ft));

                // This guard uses explicit null checks instead of ?.Count, but the effect is the
                // same: a null response, a null list or an empty list skips the save.
                if (inspectionItems != null && inspectionItems.InspectionItemList != null && inspectionItems.InspectionItemList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspection Items locally", 0, 0, 0);
                    totalItems = new InspectionItemDAL().BulkInsertUpdate(inspectionItems.InspectionItemList);
                    // TotalRecords is read only when rows came back. An empty response therefore
                    // shows 0/0 rather than 0 over whatever total the server reported.
                    inspectionItemsTotalRecords = inspectionItems.TotalRecords;
                }

                // The fetch stage uses the DTO list name, while the save stage below uses a plain
                // name, so the two audit entries for this set differ in wording.
                currentFetchStage = "Fetching ItemPicturesDTO";
                ItemPicturesResponseModel itmPicsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ItemPictureDAL().Fetch());

                if (itmPicsResponse != null && itmPicsResponse.ItemPicturesDTOList != null && itmPicsResponse.ItemPicturesDTOList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Item Pictures locally", 0, 0, 0);
                    // A null or empty picture list leaves totalItemPics at 0.
                    totalItemPics = new ItemPictureDAL().BulkInsertUpdate(itmPicsResponse.ItemPicturesDTOList);
                }

                currentFetchStage = "Fetching Inspection Results";
                InspResultResponseModel itmResultResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspectionResultDAL().Fetch());

                if (itmResultResponse != null && itmResultResponse.InspResultList != null && itmResultResponse.InspResultList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspection Results locally", 0, 0, 0);
                    // A null or empty result list leaves totalResults at 0.
                    totalResults = new InspectionResultDAL().BulkInsertUpdate(itmResultResponse.InspResultList);
                }

                // Corrective actions are saved here, before Container Equipment, and their
                // pictures come last in this group.
                currentFetchStage = "Fetching Corrective Actions";
                CorrectiveActionResponseModel corResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CorrectiveActionDAL().Fetch());

               
                if (corResponse != null && corResponse.CorrectiveActionList != null && corResponse.CorrectiveActionList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Corrective Actions locally", 0, 0, 0);
                    totalCorActions = new CorrectiveActionDAL().BulkInsertUpdate(corResponse.CorrectiveActionList);
                }


                currentFetchStage = "Fetching ContainerEquipment";
                ContainerEquipmentResponseModel contEqResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new ContainerEquipDAL().Fetch());

               
                if (contEqResponse != null && contEqResponse.ContainerEquipmentList != null && contEqResponse.ContainerEquipmentList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Container Equipment locally", 0, 0, 0);
                    // A null or empty list leaves totalContainerEquipment at 0.
                    totalContainerEquipment = new ContainerEquipDAL().BulkInsertUpdate(contEqResponse.ContainerEquipmentList);
                }

                currentFetchStage = "Fetching CorrectiveActionPictures";
                CorrectiveActionPicturesResponseModel corMediaResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new CorrectiveActionMediaDAL().Fetch());

                if (corMediaResponse != null && corMediaResponse.CorrectiveActionPicturesList != null && corMediaResponse.CorrectiveActionPicturesList.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Corrective Action Pictures locally", 0, 0, 0);
                    // A null or empty list leaves totalCorActionPics at 0.
                    totalCorActionPics = new CorrectiveActionMediaDAL().BulkInsertUpdate(corMediaResponse.CorrectiveActionPicturesList);
                }

                // One combined group of notifications covers the six sets above plus Crane Lifting
                // Media. Only Inspection Items shows a server total; the others show their saved
                // counts alone.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    // All seven messages go through one Invoke, so they appear together after the
                    // last of the six sets has been saved. If any of those sets throws first, none
                    // of the seven is shown.
                    new Alerts().ShowNotification($"{totalItems}/{inspectionItemsTotalRecords} Inspection Items Fetched Successfully.", true);
                    // From here on each message shows a saved count with no total.
                    new Alerts().ShowNotification($"{totalItemPics} Item Pictures Fetched Successfully.", true);
                    new Alerts().ShowNotification($"{totalResults} Inspection Results Fetched Successfully.", true);
                    new Alerts().ShowNotification($"{totalContainerEquipment} Container Equipment Fetched Successfully.", true);
                    new Alerts().ShowNotification($"{totalCorActions} Corrective Actions Fetched Successfully.", true);
                    new Alerts().ShowNotification($"{totalCorActionPics} Corrective Action Pictures Fetched Successfully.", true);
                    new Alerts().ShowNotification($"{totalCraneLiftingMedia} Crane Lifting Media Fetched Successfully.", true);
                }));
                #endregion

                #region Organization Settings
                // Organization settings are fetched with OrgSettingsServiceDAL but saved with
                // OrgSettingsModelDAL, so these two classes are used in this block.
                currentFetchStage = "Fetching Organization Settings";
                ApiManager.Response.OrganizationSettingsResponse orgResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new OrgSettingsServiceDAL().Fetch());
                
                // After this call the value is 11.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (orgResponse != null && orgResponse.OrgSettings?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Organization Settings locally", 0, 0, 0);
                    var n = new OrgSettingsModelDAL().BulkInsertUpdate(orgResponse.OrgSettings);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{orgResponse.TotalRecords} Organization Settings Saved Successfully.", true);
                    }));
                }

                #endregion

                #region New Model
                #region Location List
                // Locations add no progress step; the value stays at 11.
                currentFetchStage = "Fetching Locations";
                var locResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new LocationDAL().FetchLocations());
                
                if (locResponse != null && locResponse.Locations?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Locations locally", 0, 0, 0);
                    var n = new LocationDAL().BulkInsertUpdate(locResponse.Locations);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{locResponse.TotalRecords} Locations Fetched Successfully.", true);
                    }));
                }

                #endregion

                #region Inspection Result options
                currentFetchStage = "Fetching Inspection Options";
                ApiManager.Response.InspectionResultOptionListResponse inspResultOptionResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InspResultOptionsDAL().Fetch());
                
                // After this call the value is 12.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (inspResultOptionResponse != null && inspResultOptionResponse.InspectionResultOptionList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Inspection Options locally", 0, 0, 0);
                    var n = new InspResultOptionsDAL().BulkInsertUpdate(inspResultOptionResponse.InspectionResultOptionList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{inspResultOptionResponse.TotalRecords} Inspection Options Saved Successfully.", true);
                    }));
                }

                #endregion

                #region SOP
                currentFetchStage = "Fetching SOPs";
                SOPListResponse sopResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new SOPDAL().Fetch());

                // After this call the value is 13.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (sopResponse != null && sopResponse.SopList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving SOPs locally", 0, 0, 0);
                    var n = new SOPDAL().BulkInsertUpdate(sopResponse.SopList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{sopResponse.TotalRecords} SOPs Saved Successfully.", true);
                    }));
                }

                #endregion

                #region Internal Rig Locations
                currentFetchStage = "Fetching Internal Rig Locations";
                ApiManager.Response.InternalRigLocationListResponse internalLocResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    currentFetchStage,
                    () => new InternalRigLocationDAL().FetchInternalList());
                
                // After this call the value is 14. Only half steps follow, so 14 is the last value
                // that changes here.
                currentProgress += progressPerItem;
                UpdateProgress(currentProgress);

                if (internalLocResponse != null && internalLocResponse.InternalLocationList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Internal Rig Locations locally", 0, 0, 0);
                    var n = new InternalRigLocationDAL().BulkInsertUpdate(internalLocResponse.InternalLocationList);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{internalLocResponse.TotalRecords} Internal Rig Locations Saved Successfully.", true);
                    }));
                }

                #endregion

                #region IRATA Hours
                // Read once, so the check and the lambdas below use the same inspector object.
                // Without a logged-in inspector whose id is positive, this block is skipped and no
                // audit stage is written for it.
                var loggedInspector = Settings.LoggedInInspector;
                // An InspectorId of 0 or below is treated the same as no inspector.
                if (loggedInspector != null && loggedInspector.InspectorId > 0)
                {
                    // One DAL instance serves both the fetch and the save in this block.
                    var irataDAL = new IRATAHoursDAL();

                    // This block does not assign currentFetchStage first, unlike the earlier
                    // blocks. The stage name includes the inspector's name, so the audit entry
                    // differs for each logged-in inspector.
                    var irataHoursResponse = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Fetching IRATA Hours for {loggedInspector.InspectorName}",
                        () => irataDAL.Fetch(loggedInspector.InspectorId));

                    if (irataHoursResponse != null && irataHoursResponse.IRATAHoursList?.Count > 0)
                    {
                        // ExecuteOperationStep writes this same stage name again before it runs
                        // the save, so the audit receives it twice in a row.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving IRATA Hours locally", 0, 0, 0);
                        // The save goes through ExecuteOperationStep, so a failure is logged with
                        // the session id and stage name before it is rethrown.
                        var n = ExecuteOperationStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Saving IRATA Hours locally",
                            () => irataDAL.BulkInsertUpdate(irataHoursResponse.IRATAHoursList));
                        // n is whatever ExecuteOperationStep returned from the save; a save that
                        // throws never reaches this point.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            new Alerts().ShowNotification(
                                $"{n}/{irataHoursResponse.TotalRecords} IRATA Hours Saved Successfully for {loggedInspector.InspectorName}.",
                                true);
                        }));
                    }
                }
                #endregion

                #region Helideck Inspection
                // Helicopter types are fetched and saved before the helideck inspections and their
                // helicopter links below.
                var heloResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    "Fetching Helicopter Types",
                    () => new HelicopterTypeDAL().Fetch(1, 10000));
                
                // This half step follows the helicopter type fetch and adds 0.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);

                if (heloResponse != null && heloResponse.HelicopterTypeList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Helicopter Types locally", 0, 0, 0);
                    // The saved count n and the relink count are shown separately in the
                    // dispatcher call below.
                    var n = new HelicopterTypeDAL().BulkInsertUpdate(heloResponse.HelicopterTypeList);
                    // Relinking runs after the helicopter types are saved, so it sees the rows
                    // just written.
                    var relinked = new HelideckInspHeloTypeDAL().RelinkLocalHelicopterIds();
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        new Alerts().ShowNotification($"{n}/{heloResponse.TotalRecords} Helicopter Types Saved Successfully.", true);
                        // The relink count is reported only when it is positive.
                        if (relinked > 0)
                            new Alerts().ShowNotification($"{relinked} helideck helicopter link(s) relinked.", true);
                    }));
                }
                else
                {
                    // Relinking also runs when no helicopter types came back, so existing local
                    // rows are still relinked. Its count is not reported in this branch.
                    new HelideckInspHeloTypeDAL().RelinkLocalHelicopterIds();
                }

                // This second half step, between the relink and the inspection fetch, also adds 0.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);

                // rigId and jobNo are read when the lambda runs inside ExecuteFetchStep, which is
                // after the Jobs block may have changed them.
                var hllResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    "Fetching Helideck Inspections",
                    () => new HLLItemInspectionDAL().Fetch(
                        FetchDataParam.rigId,
                        FetchDataParam.jobNo,
                        1,
                        10000));

                // This third half step also adds 0; progress remains 14.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);

                // The server list may arrive under either property, and the first non-null one
                // wins. An empty but non-null HLLList therefore hides HelideckInspectionList.
                var helideckInspectionList = hllResponse?.HLLList ?? hllResponse?.HelideckInspectionList;

                // A null hllResponse makes the list null, so the save, the link pass and the link
                // stage are all skipped.
                if (helideckInspectionList?.Count > 0)
                {
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Helideck Inspections locally", 0, 0, 0);
                    // The schema check runs before any row is normalized or saved.
                    HLLItemInspectionDAL.EnsureSchema();
                    // Normalization runs before the payload filter, so the filter tests the
                    // normalized field values.
                    foreach (var m in helideckInspectionList)
                        HLLItemInspectionDAL.NormalizeRoundTripFields(m);

                    // Only inspections with at least one non-blank survey field are saved. Null
                    // entries and rows holding only identity data are dropped, so n can be below
                    // TotalRecords.
                    var toSave = helideckInspectionList
                        .Where(HasHelideckSurveyPayload)
                        .ToList();
                    // n stays 0 when every row fails the filter, and the notification then shows 0
                    // over TotalRecords.
                    var n = 0;
                    if (toSave.Count > 0)
                    {
                        // Item master ids are linked only after a save that had rows to write.
                        n = new HLLItemInspectionDAL().BulkInsertUpdate(toSave);
                        // LinkLocalItemMasterIds runs on a new DAL instance, separate from the one
                        // that did the save.
                        new HLLItemInspectionDAL().LinkLocalItemMasterIds();
                    }

                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // hllResponse is not null here because the list came from it. For example,
                        // 10 rows received with 3 carrying no survey field gives at most 7 saved
                        // against TotalRecords.
                        new Alerts().ShowNotification($"{n}/{hllResponse.TotalRecords} Helideck Inspections Saved Successfully.", true);
                    }));

                    // A separate stage is written for the link pass, so the audit log shows it
                    // apart from the inspection save.
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Helideck Helicopter Links", 0, 0, 0);
                    // One DAL instance is reused for every inspection in the loop.
                    var heloLinkDal = new HelideckInspHeloTypeDAL();
                    // This counter collects the return values of ApplyFetch. It stays 0 when no
                    // inspection has links or when every call fails.
                    var linkRows = 0;
                    // Links are applied for every received inspection, including the ones the
                    // payload filter skipped above.
                    foreach (var insp in helideckInspectionList)
                    {
                        // Links are keyed by HLLId, so null inspections and inspections without a
                        // positive id are skipped.
                        if (insp == null || insp.HLLId <= 0) continue;
                        // Each inspection's links are isolated: a failure is logged without a
                        // message box and the loop moves on. Elsewhere in FetchData an exception
                        // aborts the whole fetch.
                        try
                        {
                            // Either list property may carry the helicopter types; the first
                            // non-null one wins, and an empty list is skipped.
                            var heloList = insp.HelideckInspHeloTypeList ?? insp.HelicopterTypeList;
                            // When both list properties are null or the chosen one is empty, this
                            // inspection adds nothing to linkRows.
                            if (heloList == null || heloList.Count == 0) continue;
                            // The list is wrapped because ApplyFetch is given the response model
                            // rather than the list; only HelideckInspHeloTypeList is set on the
                            // wrapper.
                            var heloWrapper = new HelideckInspHeloTypeResponseModel
                            {
                                HelideckInspHeloTypeList = heloList
                            };
                            // linkRows sums the counts returned by ApplyFetch across all
                            // inspections.
                            linkRows += heloLinkDal.ApplyFetch(insp.HLLId, heloWrapper);
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is logged, under a source name used only
                            // by this loop; the inspection's HLLId is not included.
                            CommonMethods.LogError(ex.Message, "DataProcessor.FetchData.HelideckHeloLinks", showErrorMessage: false);
                        }
                    }

                    // The link notification appears only when at least one link row was written.
                    if (linkRows > 0)
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // For example, three inspections whose ApplyFetch calls return 2, 0
                            // and 1 give "3 Helideck helicopter link(s) saved locally."
                            new Alerts().ShowNotification($"{linkRows} Helideck helicopter link(s) saved locally.", true);
                        }));
                    }
                }
                // This last half step also adds 0, so the final progress passed is 14.
                currentProgress += progressPerItem / 2;
                UpdateProgress(currentProgress);
                #endregion
                #endregion

                // The session is marked successful before the unsynced-data check, so that check
                // does not affect the audit result.
                CompleteFetchSession(fetchSessionId, 1);
                // Set only on this success path. On failure the catch rethrows without setting it.
                FetchProcessFinished = true;
                // The warning is shown once. The flag stays set while unsynced data remains and
                // clears on the first fetch that finds none, so the next occurrence warns again.
                if (CommonMethods.HasUnsyncedData())
                {
                    // The if covers only the Invoke; the flag assignment below runs whether or not
                    // the warning was shown.
                    if (!Settings.SyncCompletedWarningShown)
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // This call passes false as the second argument, while every success
                            // message in this method passes true.
                            new Alerts().ShowNotification("Sync completed, but unsynced data remains. Please check the Sync window for remaining batches.", false);
                        }));

                    Settings.SyncCompletedWarningShown = true;
                }
                else
                {
                    Settings.SyncCompletedWarningShown = false;
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // This message appears only when HasUnsyncedData returns false.
                        new Alerts().ShowNotification("Sync completed successfully.", true);
                    }));
                }
            }
            catch (Exception ex)
            {
                // The audit close swallows its own errors, so the exception that throw; rethrows
                // is the original one, with its stack intact.
                CompleteFetchSession(fetchSessionId, 0, ex.Message);
                // Callers see every failure. FetchProcessFinished keeps whatever value it had
                // before this call, because only the success path sets it.
                throw;
            }
        }

        /// <summary>
        /// Audit failures must not stop a fetch, so any error is logged without a message box and 0
        /// is returned as the session id. The session is tagged with the user name and device name
        /// joined by a colon.
        /// </summary>
        private static int StartFetchSession()
        {
            try
            {
                // The returned id is passed to every later audit call in FetchData. The session
                // label is the fixed text Manual Fetch.
                return new FetchSessionAuditDAL().StartSession("Manual Fetch", $"{Settings.UserName}:{Settings.DeviceName}");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and showErrorMessage: false keeps the user
                // from seeing it.
                CommonMethods.LogError(ex.Message, "DataProcessor.StartFetchSession", showErrorMessage: false);
                return 0;
            }
        }

        /// <summary>
        /// The ref parameter keeps the caller's stage name in step with the audit log: it is
        /// assigned only after UpdateStage succeeds. Every caller in this file passes 0 for all
        /// three row counts.
        /// </summary>
        private static void UpdateFetchSessionStage(int sessionId, ref string currentFetchStage, string stageName, int attemptedRows, int successRows, int failedRows)
        {
            try
            {
                // UpdateStage takes the stage name before the session id, which is the reverse of
                // this method's parameter order.
                new FetchSessionAuditDAL().UpdateStage(stageName, sessionId, attemptedRows, successRows, failedRows);
                currentFetchStage = stageName;
            }
            catch (Exception ex)
            {
                // When the write fails, the caller's stage name keeps its earlier value, and the
                // fetch continues.
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateFetchSessionStage", showErrorMessage: false);
            }
        }

        /// <summary>
        /// Records the stage before running the fetch, so a failure is logged with this session id
        /// and stage name. The exception is rethrown so that FetchData's catch closes the session
        /// as failed.
        /// </summary>
        private TResult ExecuteFetchStep<TResult>(int sessionId, ref string currentFetchStage, string stageName, Func<TResult> fetchOperation)
        {
            // The stage write comes first and catches its own errors, so fetchOperation still runs
            // when the audit write fails.
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, 0, 0, 0);
            try
            {
                // The lambda's result is returned unchanged, null included; null handling is left
                // to the guards in FetchData.
                var result = fetchOperation();
                return result;
            }
            catch (Exception ex)
            {
                // The log text joins the session id, the stage and the exception message. For
                // example, session 12 failing on Rigs logs "Fetch Session Id: 12. Stage: Fetching
                // Rigs." followed by the message text.
                CommonMethods.LogError(
                    $"Fetch Session Id: {sessionId}. Stage: {stageName}. {ex.Message}",
                    "DataProcessor.ExecuteFetchStep",
                    showErrorMessage: false);
                // throw; keeps the original exception and stack, so FetchData's catch records the
                // fetch's own message as the failure reason.
                throw;
            }
        }

        /// <summary>
        /// Same contract as ExecuteFetchStep, but for non-fetch work such as local saves; its
        /// errors are logged under its own source name.
        /// </summary>
        private TResult ExecuteOperationStep<TResult>(int sessionId, ref string currentFetchStage, string stageName, Func<TResult> operation)
        {
            // In FetchData this helper is used only for the IRATA Hours save.
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, 0, 0, 0);
            try
            {
                // As in ExecuteFetchStep, the result is returned as produced; for the IRATA save
                // it is the count shown in the notification.
                var result = operation();
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(
                    $"Fetch Session Id: {sessionId}. Stage: {stageName}. {ex.Message}",
                    "DataProcessor.ExecuteOperationStep",
                    showErrorMessage: false);
                // After logging, the exception continues to FetchData's catch, which closes the
                // session as failed.
                throw;
            }
        }

        /// <summary>
        /// Errors are swallowed because this runs inside FetchData's catch, where a throw would
        /// replace the exception about to be rethrown.
        /// </summary>
        private static void CompleteFetchSession(int sessionId, int isSuccess, string reason = null)
        {
            try
            {
                // FetchData passes 1 on its success path and 0 from its catch. The reason stays
                // null on success and carries ex.Message on failure.
                new FetchSessionAuditDAL().CompleteSession(sessionId, isSuccess, reason);
            }
            catch (Exception ex)
            {
                // A failed close is logged quietly. The exception that FetchData's catch is
                // handling, if any, is still the one rethrown.
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteFetchSession", showErrorMessage: false);
            }
        }

        /// <summary>
        /// Decides whether a helideck inspection carries survey data worth saving, and returns
        /// false for null. Fields missing from this list are ignored, so a row whose only data is
        /// in such a field is not saved. New survey fields need adding here.
        /// </summary>
        private static bool HasHelideckSurveyPayload(HLLItemInspectionModel m)
        {
            // A null entry can occur in the received list; returning false here drops it before
            // the save.
            if (m is null) return false;

            // The || chain stops at the first field with text, so the order affects only how many
            // fields are read. All 40 fields are strings checked with HasText. For example, a row
            // whose fields are all blank except Location = "Deck A" returns true and is saved,
            // because Location and JobDescription are in the list; image fields such as NetTestImg
            // count the same way.
            return HasText(m.MarkingStandard)
                   || HasText(m.HelipadColor)
                   || HasText(m.HelipadBorder)
                   || HasText(m.HoldingArea)
                   || HasText(m.NetType)
                   || HasText(m.NetExpiryDate)
                   || HasText(m.NetTestDate)
                   || HasText(m.NetTestValidTo)
                   || HasText(m.HoldingAreaChanged)
                   || HasText(m.HoldingPortmarking)
                   || HasText(m.WindIndicatorsChanged)
                   || HasText(m.WindIndicatorsGood)
                   || HasText(m.FloodLightingChanged)
                   || HasText(m.FloodLightingGood)
                   || HasText(m.FloodLightingSwitchGood)
                   || HasText(m.FloodLightingArrangement)
                   || HasText(m.FloodLightingQuantity)
                   || HasText(m.NoOfLights)
                   || HasText(m.LocationOfLights)
                   || HasText(m.NavigationLighting)
                   || HasText(m.WindIndicatorsArrangement)
                   || HasText(m.ExitPoints)
                   || HasText(m.HelideckFuellingEquipment)
                   || HasText(m.Obstructions)
                   || HasText(m.HelicopterTypes)
                   || HasText(m.TiedownLocationsVisible)
                   || HasText(m.TiedownLocationsColoured)
                   || HasText(m.TiedDownLocations)
                   || HasText(m.DrainsClearedVisible)
                   || HasText(m.DrainsCleared)
                   || HasText(m.NetTestImg)
                   || HasText(m.MarkingStandardsImg)
                   || HasText(m.HelideckCertificateImg)
                   || HasText(m.InspectionReportImg)
                   || HasText(m.NetExpiryDateChanged)
                   || HasText(m.NetExpiryDateImg)
                   || HasText(m.HelideckCertificateExpiryDate)
                   || HasText(m.Location)
                   || HasText(m.JobDescription)
                   || HasText(m.HoldingAreaColor);
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all count as no text.
        /// </summary>
        private static bool HasText(string value)
        {
            // For example, " " gives false and "N" gives true.
            return !string.IsNullOrWhiteSpace(value);
        }

        public void SetUIMessage()
        {
            // Invoke blocks until the UI thread has run the empty delegate; when called on the UI
            // thread itself, the delegate runs at once.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
            }));
        }

        #region ProgressProperty

        /// <summary>
        /// FetchData declares a local variable with the same name, so its increments there do not
        /// change this field. The setter raises a change notification even when the value is
        /// unchanged.
        /// </summary>
        private int currentProgress = 0;
        public int CurrentProgress
        {
            get
            {
                // Returns the field, which FetchData's increments do not touch because they change
                // its local copy.
                return currentProgress;
            }
            set
            {
                // Bindings learn of changes only through this setter; writing the field directly
                // raises nothing.
                currentProgress = value;
                // The string must match the property name exactly, or WPF bindings on
                // CurrentProgress will not refresh.
                NotifyPropertyChanged("CurrentProgress");
            }
        }
        #endregion
    }
}
