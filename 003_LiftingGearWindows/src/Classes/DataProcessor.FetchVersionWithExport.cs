/*
 * Downloads lookup and job data from the server into local storage and exports inspections, each
 * job on a new worker thread so the caller returns at once. FetchData runs a fixed sequence of
 * helideck fetch steps inside a logged session: each step downloads a list, saves it with
 * BulkInsertUpdate, credits progress and shows a notice. Rigs, Jobs and Clients are mandatory, and
 * a failure in any of them ends the sequence. FetchULData runs a second sequence in which every
 * failure is only logged, and it saves several lists in batches of up to 100. ExportAllInspection
 * optionally uploads, then exports, then shows one closing notice. All three report progress
 * through UpdateProgress and marshal every notice to the UI thread with Dispatcher.Invoke.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        

        /// <summary>
        /// Sets the sync flags on the calling thread and then starts the worker, so the flags are
        /// already in place when the first network call begins. On the worker, steps run strictly
        /// one after another. A non-critical step catches and logs its own exception, and the
        /// sequence moves on to the next step. The Rigs, Jobs and Clients steps rethrow instead,
        /// which skips every later step and lands in the outer catch. In both cases the session is
        /// closed and the two sync flags are cleared at the end.
        /// </summary>
        public void FetchData()
        {
            // These four assignments and the control lock run before the thread exists, so the UI
            // is already locked if the worker fails at once.
            this.IsNotSyncFinished = true;
            this.IsDataSyncStarted = false;
            this.ShowProgress = Visibility.Visible;
            this.EnableOrDisableUIControl(false);
            this.IsProgress = true;
            (new Thread(delegate()
            {
                // The session id from BeginSession is passed into every step helper and handed
                // back to EndSession after the outer try. That keeps the session scoped to this
                // run whether it finished or stopped on a critical step.
                var fetchSessionId = global::DORVERIX.ConnectHub.SessionLogger.BeginSession("helideck", GetLoginParameter.ServerOrAlternateServer);
                // This value is passed by ref to each step helper, so the helper can overwrite it
                // with the label of the step it is running. If an exception escapes, the outer
                // catch reports whatever value it then holds to SetError.
                string currentFetchStage = "Starting Fetch";
                try
                {
                    // This local starts at zero on every run and is separate from the class-level
                    // currentProgress that FetchULData and ExportAllInspection add to.
                    int currentProgress = 0;
                    int t = 200 - 10;
                    // Integer division gives 190 / 21 = 9. Each step below adds progressPerItem /
                    // 2 = 4 twice, so it credits 8 when it completes. A full run of all 18 steps
                    // therefore ends at 144.
                    int progressPerItem = t / 21;
                    // Fetch Sub Categories
                    try
                    {
                        // The Fetch call is handed to ExecuteFetchStep as a lambda, not as a
                        // finished result, so the download runs inside the helper along with the
                        // session id and step label. The first half-step is credited once the
                        // download returns. The second half-step is credited only after the save.
                        ApiManager.Response.SubCategoryListResponse subCatResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sub Categories", () => new SubCategory().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // A null or empty list skips both the save and the notice, but it still
                        // earns both half-steps of progress.
                        if (subCatResponse.SubCategoryList != null && subCatResponse.SubCategoryList.Count > 0)
                        {
                            // num is the count BulkInsertUpdate returns. The notice shows it
                            // against TotalRecords from the response, for example 38 saved out of
                            // 40 reads "38/40 Sub Categories Saved Successfully."
                            int num = new SubCategory().BulkInsertUpdate(subCatResponse.SubCategoryList);
                            // WPF elements can only be touched on their owning thread, so the
                            // notice goes through the dispatcher. Invoke blocks this worker until
                            // the notice has been shown, which keeps the notices in step order.
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", subCatResponse.TotalRecords.ToString(), " Sub Categories Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        // The exception is only logged and the sequence continues with the next
                        // step. Any half-step not yet credited for this step is lost.
                        Logger.Error(ex, "Error in fetching Sub Categories");
                    }
                    // Fetch CorrectiveActionStatus Types
                    try
                    {
                        // Same non-critical pattern as the sub categories: download through the
                        // helper, half-step, conditional save and notice, half-step.
                        ApiManager.Response.CorrectiveActionStatusListResponse corStatusResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Corrective Action Status", () => new CorrectiveActionStatus().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (corStatusResponse.CorrectiveActionStatuses != null && corStatusResponse.CorrectiveActionStatuses.Count > 0)
                        {
                            int num = new CorrectiveActionStatus().BulkInsertUpdate(corStatusResponse.CorrectiveActionStatuses);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", corStatusResponse.TotalRecords.ToString(), " Corrective Action Status Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Sub Categories");
                    }
                    // Fetch Inspection Result Options
                    try
                    {
                        ApiManager.Response.InspectionResultOptionListResponse inspResultOptionResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Result Options", () => new InspectionResultOption().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // Both the null check and the count check guard the save, as in the two
                        // steps above.
                        if (inspResultOptionResponse.InspectionPromptResultOptForMobileList != null && inspResultOptionResponse.InspectionPromptResultOptForMobileList.Count > 0)
                        {
                            int num = new InspectionResultOption().BulkInsertUpdate(inspResultOptionResponse.InspectionPromptResultOptForMobileList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", inspResultOptionResponse.TotalRecords.ToString(), " Inspection Options Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Sub Categories");
                    }
                    // Fetch Rigs
                    try
                    {
                        // The UserId check runs before any network call. The message thrown here
                        // goes through this step's catch to the user as a failure notice and then
                        // ends the fetch.
                        if (string.IsNullOrWhiteSpace(GetLoginParameter.UserId))
                            throw new Exception("Cannot fetch Rigs because the logged-in UserId is missing. Please log in again, then Fetch.");
                        // Rigs go through ExecuteCriticalFetchStep and pass the logged-in UserId.
                        // Any failure here, combined with the rethrow below, also skips Job
                        // Equipment, Jobs, Clients and every later step.
                        ApiManager.Response.RigsListResponse rigsResponse = this.ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Rigs", () => new LiftingGear_Windows.DAL.Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // The null-conditional chain turns a null response or a null list into a
                        // count of 0, so both reach the empty check below instead of a null
                        // dereference.
                        int apiRigCount = rigsResponse?.Rigs?.Count ?? 0;
                        // A null or empty Rigs list throws here. The throw lands in this step's
                        // own catch, which reports it and rethrows, so the remaining steps are skipped.
                        if (apiRigCount <= 0)
                            throw new Exception("Rigs API returned no data. Helideck Fetch cannot continue without Client/Rig/Job lookup data. Check login/API and try again.");
                        int num = new LiftingGear_Windows.DAL.Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                        // A save count of zero or less after a non-empty download is treated as a
                        // failure. For example, 12 rigs downloaded and 0 saved throws with "(12)"
                        // in the message.
                        if (num <= 0)
                            throw new Exception("Rigs were downloaded (" + apiRigCount + ") but could not be saved locally. Check Documents\\HeliDeckInspection\\errlogs.txt.");
                        // The success notice is shown only after both the download-count check and
                        // the save-count check have passed.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(string.Concat(num.ToString(), "/", rigsResponse.TotalRecords.ToString(), " Rigs Saved Successfully."), true);
                        });
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching rigs");
                        // The failure notice is shown and waited on before the rethrow, so the
                        // user sees the reason before the outer catch runs.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(ex.Message, false);
                        });
                        // A bare throw rethrows the same exception object with its stack trace.
                        // The outer catch therefore records the same message that was just shown.
                        throw;
                    }
                    // Fetch Job Equipments
                    try
                    {
                        // Job Equipment is selected by FetchDataParam.jobNo rather than by the
                        // logged-in user. It sits between two critical steps but is itself
                        // non-critical.
                        JobEquipmentResponse jobEquipmentResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Equipment", () => new JobEquipmentDAL().Fetch(FetchDataParam.jobNo, 1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // There is no count check here, unlike most steps. An empty, non-null list
                        // still reaches BulkInsertUpdate and still shows a notice with whatever
                        // count the save returns.
                        if (jobEquipmentResponse != null && jobEquipmentResponse.JobEquipmentsList != null)
                        {
                            int num = new JobEquipmentDAL().BulkInsertUpdate(jobEquipmentResponse.JobEquipmentsList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", jobEquipmentResponse.TotalRecords.ToString(), " Job Equipment Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching job equipment");
                    }
                    // Fetch Jobs
                    try
                    {
                        // Same UserId guard as the Rigs step. A missing id is reported and ends
                        // the fetch before the Jobs download is attempted.
                        if (string.IsNullOrWhiteSpace(GetLoginParameter.UserId))
                            throw new Exception("Cannot fetch Jobs because the logged-in UserId is missing. Please log in again, then Fetch.");
                        // Jobs use the critical helper and the logged-in UserId, like Rigs. Note
                        // that this call passes no fourth argument.
                        ApiManager.Response.JobsListResponse jobsResponse = this.ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Jobs", () => new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        int apiJobCount = jobsResponse?.Jobs?.Count ?? 0;
                        // Same rule as Rigs. A null or empty Jobs list throws into this step's
                        // catch, which reports it and rethrows, so the remaining steps are skipped.
                        if (apiJobCount <= 0)
                            throw new Exception("Jobs API returned no data. Helideck Fetch cannot continue without Client/Rig/Job lookup data. Check login/API and try again.");
                        int num = new LiftingGear_Windows.DAL.Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                        // As with Rigs, a non-empty download that saves zero or fewer rows is
                        // turned into an exception naming the downloaded count.
                        if (num <= 0)
                            throw new Exception("Jobs were downloaded (" + apiJobCount + ") but could not be saved locally. Check Documents\\HeliDeckInspection\\errlogs.txt.");
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(string.Concat(num.ToString(), "/", jobsResponse.TotalRecords.ToString(), " Jobs Saved Successfully."), true);
                        });
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching jobs");
                        // The failure notice is waited on before the rethrow, exactly as in the
                        // Rigs step.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(ex.Message, false);
                        });
                        throw;
                    }
                    // Fetch Clients
                    try
                    {
                        // This is the last of the three mandatory steps. If it passes, every
                        // remaining step is non-critical.
                        if (string.IsNullOrWhiteSpace(GetLoginParameter.UserId))
                            throw new Exception("Cannot fetch Clients because the logged-in UserId is missing. Please log in again, then Fetch.");
                        // Clients use the critical helper with the logged-in UserId and the same
                        // four arguments as Rigs.
                        ApiManager.Response.ClientsListResponse clientsResponse = this.ExecuteCriticalFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Clients", () => new LiftingGear_Windows.DAL.Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        int apiClientCount = clientsResponse?.Clients?.Count ?? 0;
                        // Same rule as Rigs and Jobs. An empty Clients list ends the fetch.
                        if (apiClientCount <= 0)
                            throw new Exception("Clients API returned no data. Helideck Fetch cannot continue without Client/Rig/Job lookup data. Check login/API and try again.");
                        int num = new LiftingGear_Windows.DAL.Clients().BulkInsertUpdate(clientsResponse.Clients);
                        // A save count of zero or less after a non-empty download is raised as a
                        // failure, matching the Rigs and Jobs steps.
                        if (num <= 0)
                            throw new Exception("Clients were downloaded (" + apiClientCount + ") but could not be saved locally. Check Documents\\HeliDeckInspection\\errlogs.txt.");
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(string.Concat(num.ToString(), "/", clientsResponse.TotalRecords.ToString(), " Clients Saved Successfully."), true);
                        });
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching clients");
                        // After this notice the rethrow skips Inspection Units and every step
                        // after it.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(ex.Message, false);
                        });
                        throw;
                    }
                    // Fetch Inspection Units
                    try
                    {
                        // From here to the end every step only logs its own failure, so the
                        // lookups below can each succeed or fail independently.
                        ApiManager.Response.InspectionUnitListResponse insepctionUnitResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Units", () => new InspectionUnit().Fetch(1, 10000, 0, null, ""));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // The response object itself is not null-checked here, only its list. Any
                        // exception from reading it falls into this step's catch.
                        if (insepctionUnitResponse.InspectionUnitList != null && insepctionUnitResponse.InspectionUnitList.Count > 0)
                        {
                            int num = new InspectionUnit().BulkInsertUpdate(insepctionUnitResponse.InspectionUnitList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", insepctionUnitResponse.TotalRecords.ToString(), " Inspection Units Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching inspection units");
                    }
                    // Fetch Category Types
                    try
                    {
                        // Category Types follow the same conditional save-and-notify pattern.
                        ApiManager.Response.CategoryTypeListResponse catTypeResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Category Types", () => new CategoryType().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (catTypeResponse.CategoryTypMobileList != null && catTypeResponse.CategoryTypMobileList.Count > 0)
                        {
                            int num = new CategoryType().BulkInsertUpdate(catTypeResponse.CategoryTypMobileList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", catTypeResponse.TotalRecords.ToString(), " Category Types Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in Category Types");
                    }
                    // Fetch Categories
                    try
                    {
                        ApiManager.Response.CategoryListResponse catResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Categories", () => new Category().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        // Only Count is checked here, so a null list throws inside the try. The
                        // step's catch logs it, and the sequence moves on to Item Types.
                        if (catResponse.CategoryList.Count > 0)
                        {
                            int num = new Category().BulkInsertUpdate(catResponse.CategoryList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", catResponse.TotalRecords.ToString(), " Categories Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching categories");
                    }
                    // Fetch Item Types
                    try
                    {
                        // Item Types are requested with a sort on CreatedOn descending. The
                        // remaining arguments pass through to the DAL unchanged.
                        ApiManager.Response.ItemTypesListResponse itemTypeResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Types", () => new ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", ""));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (itemTypeResponse.ItemTypes.Count > 0)
                        {
                            int num = new ItemType().BulkInsertUpdate(itemTypeResponse.ItemTypes);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", itemTypeResponse.TotalRecords.ToString(), " Item Types Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Item Types");
                    }
                    // Fetch Item Type Categories
                    try
                    {
                        // This fetch returns the list directly rather than a response wrapper, so
                        // there is no TotalRecords for this step.
                        List<ItemTypeCategoryModel> ItemTypeCategories = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Categories", () => new ItemTypeCategory().Fetch(0, 0));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (ItemTypeCategories.Count > 0)
                        {
                            int num = new ItemTypeCategory().BulkInsertUpdate(ItemTypeCategories);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                // The denominator is the downloaded list's own count. For example,
                                // 25 items all saved reads "25/25 Item Type Categories Saved
                                // Successfully."
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", ItemTypeCategories.Count.ToString(), " Item Type Categories Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Item Types Categories");
                    }
                    // Fetch Inspection Prompts
                    try
                    {
                        // Inspection Prompts follow the same count-only check as Categories and
                        // Item Types.
                        ApiManager.Response.InspectionPromptListResponse inspectionPromptResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Prompts", () => new InspectionPrompts().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (inspectionPromptResponse.InspectionPromptList.Count > 0)
                        {
                            int num = new InspectionPrompts().BulkInsertUpdate(inspectionPromptResponse.InspectionPromptList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", inspectionPromptResponse.TotalRecords.ToString(), " Inspection Prompts Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in Inspection Prompts");
                    }
                    // Fetch Criticality
                    try
                    {
                        // The Criticality list is saved and reported in the same way as the steps
                        // before it.
                        ApiManager.Response.CriticalityListResponse criticalityResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Criticality List", () => new Criticality().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (criticalityResponse.CriticalityList.Count > 0)
                        {
                            int num = new Criticality().BulkInsertUpdate(criticalityResponse.CriticalityList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", criticalityResponse.TotalRecords.ToString(), " Criticality List Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching criticalities");
                    }
                    // Fetch Sections
                    try
                    {
                        // Sections are fetched with no arguments. The check below uses a
                        // null-conditional, so a null response skips the save instead of throwing.
                        ApiManager.Response.SectionListResponse sectionsResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sections", () => new Sections().Fetch());
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (sectionsResponse?.SectionDatalist != null && sectionsResponse.SectionDatalist.Count > 0)
                        {
                            int num = new Sections().BulkInsertUpdate(sectionsResponse.SectionDatalist);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", sectionsResponse.TotalRecords.ToString(), " Sections Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching sections");
                    }
                    // Fetch Manufacturers
                    try
                    {
                        // Manufacturers are requested sorted by ManufactureId ascending.
                        ApiManager.Response.ManufacturerListResponse manufacturersResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Manufacturers", () => new Manufacturer().Fetch(1, 10000, 0, "ManufactureId", "ASC"));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (manufacturersResponse.ManufactureList.Count > 0)
                        {
                            int num = new Manufacturer().BulkInsertUpdate(manufacturersResponse.ManufactureList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", manufacturersResponse.TotalRecords.ToString(), " Manufacturers Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Manufacturers");
                    }
                    // Fetch Item Type Manufacturers
                    try
                    {
                        // Item Type Manufacturers are saved only when the ItemType_M_List count is
                        // above zero.
                        ApiManager.Response.ItemTypeManufacturerListResponse itemTypeManufacturersResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Manufacturers", () => new ItemTypeManufacturer().Fetch(1, 10000));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (itemTypeManufacturersResponse.ItemType_M_List.Count > 0)
                        {
                            int num = new ItemTypeManufacturer().BulkInsertUpdate(itemTypeManufacturersResponse.ItemType_M_List);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", itemTypeManufacturersResponse.TotalRecords.ToString(), " Item Type Manufacturers Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Item Type Manufacturers");
                    }
                    // Fetch Pipe Details
                    try
                    {
                        // Pipe Details are requested with descending order and an empty sort
                        // field.
                        ApiManager.Response.PipeDetailListResponse pipeDetailsResponse = this.ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Details", () => new PipeDetail().Fetch(1, 10000, 0, null, "", "DESC"));
                        currentProgress = currentProgress + (progressPerItem / 2);
                        this.UpdateProgress(currentProgress);
                        if (pipeDetailsResponse.PipeDetailsList.Count > 0)
                        {
                            int num = new PipeDetail().BulkInsertUpdate(pipeDetailsResponse.PipeDetailsList);
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                new Alerts().ShowNotification(string.Concat(num.ToString(), "/", pipeDetailsResponse.TotalRecords.ToString(), " Pipe Details Saved Successfully."), true);
                            });
                        }
                        currentProgress = currentProgress + (progressPerItem / 2);

                        // This is the final progress update of the sequence. A run where every
                        // step completes has reached 144 here.
                        this.UpdateProgress(currentProgress);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error in fetching Pipe Details");
                    }


                }
                catch (Exception ex)
                {
                    // Reached by exceptions raised outside the per-step catches or rethrown by the
                    // Rigs, Jobs or Clients step. SetError is
                    // wrapped in an empty catch so that a reporting failure cannot stop the thread
                    // before the session is closed and the flags are cleared.
                    try { global::DORVERIX.ConnectHub.SessionLogger.SetError(fetchSessionId, currentFetchStage, ex.Message, ex.Message); } catch { }
                    // This is logged at Debug level, and no notice is shown here. For Rigs, Jobs
                    // and Clients the user already saw the failure notice inside the step.
                    Logger.Debug(ex, "====**** Sync Error maxTask05 ***===");
                }

                // EndSession runs after both normal completion and the outer catch. Its empty
                // catch keeps a logging failure from stopping the flag reset below.
                try { global::DORVERIX.ConnectHub.SessionLogger.EndSession(fetchSessionId, "helideck", GetLoginParameter.ServerOrAlternateServer); } catch { }

                // Clearing these two flags is the last thing the worker does, after the session
                // has been closed.
                this.IsNotSyncFinished = false;
                this.IsDataSyncStarted = false;
            })).Start();
        }

        /// <summary>
        /// Starts a second download sequence on a new worker thread. Every step catches and logs
        /// its own exception at Debug level, so no step stops the others. Progress is added to the
        /// class-level currentProgress, so it continues from whatever value that member already
        /// holds rather than starting from zero.
        /// </summary>
        public void FetchULData()
        {
            EnableOrDisableUIControl(false);
            System.Threading.Thread demoThread = new System.Threading.Thread(delegate () {
                // t is 90, so perItemProgess is 90 / 10 = 9. There are 13 increments below, which
                // add 117 in total.
                int t = 100 - 10;
                // IsProgress is set from the worker thread, after the controls were disabled on
                // the calling thread.
                IsProgress = true;
                int perItemProgess = t / 10;
                try
                {
                    // The results of this Fetch call and the three after it are not kept here.
                    // This method only cares whether they throw.
                    new LiftingGear_Windows.DAL.AssetInventoryDAL().Fetch(1, 10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error1 ***===");
                }
                // Each increment sits after its step's try/catch, so progress advances by 9
                // whether or not the step succeeded.
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    new LiftingGear_Windows.DAL.RACategoryDAL().Fetch(1, 10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error1 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    new LiftingGear_Windows.DAL.RAEquipTypeDAL().Fetch(1, 10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error2 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    new LiftingGear_Windows.DAL.CraneLifingMediaDAL().Fetch(1, 10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error3 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // These two calls run synchronously on this worker, and their exceptions are
                    // caught and logged like those of the DAL fetches.
                    FetchCraneAssetsInfoByJob();
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error4 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    FetchOrganizationSettings();
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error5 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // Locations are selected by FetchDataParam.rigId, while the meeting, work
                    // scope and SOP steps use jobNo.
                    new LiftingGear_Windows.DAL.Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error6 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // Daily meetings for the current job are requested sorted by CreatedOn
                    // descending.
                    var response = new LiftingGear_Windows.DAL.DailyMeetingDAL().Fetch(FetchDataParam.jobNo, 1, 10000, null, "CreatedOn", "DESC");
                    var count = 0;
                    var batches = new List<List<DataModel.DailyMeetingModel>>();
                    // A null list is replaced with an empty one, so the loops below run zero times
                    // instead of throwing. No batches are made and no saves happen.
                    if (response.DailyMeetings == null)
                        response.DailyMeetings = new List<DataModel.DailyMeetingModel>();

                    // count is the position inside the current batch. At 0 a new batch is opened,
                    // and at 100 it resets so the next item opens another. For example, 250
                    // meetings give batches of 100, 100 and 50.
                    foreach (var item in response.DailyMeetings)
                    {
                        if (count == 0)
                            batches.Add(new List<DataModel.DailyMeetingModel>());

                        // The item always goes into the last batch, which the count == 0 branch
                        // has already created.
                        batches[batches.Count - 1].Add(item);
                        count++;

                        if (count == 100)
                            count = 0;
                    }

                    foreach (var batch in batches)
                    {
                        // Each task is waited on before the next starts. Batches therefore save
                        // one at a time, an exception thrown inside a save reaches the catch
                        // below, and the progress step after this block runs after the saves
                        // finish. The foreach variable is fresh on each
                        // iteration, so each task captures its own batch and not the last one.
                        Task<int> task = Task<int>.Run(() => new LiftingGear_Windows.DAL.DailyMeetingDAL().BulkInsertUpdate(batch));
                        // Wait rethrows a failure from the save wrapped in an AggregateException,
                        // which catch (Exception) still catches.
                        task.Wait();
                    }

                    // Pictures are grouped by meeting, not by picture. Each batch holds the
                    // pictures of up to 100 meetings, so 100 meetings with 3 pictures each make
                    // one batch of 300.
                    var count1 = 0;
                    var batches1 = new List<List<DataModel.DailyMeetingPicturesModel>>();
                    if (response.DailyMeetings == null)
                        response.DailyMeetings = new List<DataModel.DailyMeetingModel>();

                    foreach (var item in response.DailyMeetings)
                    {
                        if (count1 == 0)
                            batches1.Add(new List<DataModel.DailyMeetingPicturesModel>());

                        // AddRange throws if a meeting's DailyMeetingPictures is null. The catch
                        // below then receives it after all meeting batches have been saved but
                        // before any picture batch has been saved.
                        batches1[batches1.Count - 1].AddRange(item.DailyMeetingPictures);
                        count1++;

                        if (count1 == 100)
                            count1 = 0;
                    }

                    foreach (var batch in batches1)
                    {
                        // Same waited pattern as the meeting batches. Picture saves run only
                        // after all meeting saves above have finished.
                        Task<int> task = Task<int>.Run(() => new LiftingGear_Windows.DAL.DailyMeetingPictures().BulkInsertUpdate(batch));
                        task.Wait();
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere in this block skips the remaining batches. Batches saved
                    // before the failure are not undone here.
                    Logger.Debug(ex, "====**** Sync Error7 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // Work scopes are fetched for the current job with no paging arguments.
                    var response = new LiftingGear_Windows.DAL.WorkScopeDAL().Fetch(FetchDataParam.jobNo);
                    var count = 0;
                    var batches = new List<List<DORVERIX.Entities.WorkScopeModel>>();
                    // As with daily meetings, a null list becomes empty, so no batches or saves
                    // follow.
                    if (response.WorkScopeDataList == null)
                        response.WorkScopeDataList = new List<DORVERIX.Entities.WorkScopeModel>();

                    foreach (var item in response.WorkScopeDataList)
                    {
                        if (count == 0)
                            batches.Add(new List<DORVERIX.Entities.WorkScopeModel>());

                        batches[batches.Count - 1].Add(item);
                        count++;

                        if (count == 100)
                            count = 0;
                    }

                    // Same up-to-100-item waited batching as the daily meetings. Save failures
                    // inside these tasks reach this catch.
                    foreach (var batch in batches)
                    {
                        Task<int> task = Task<int>.Run(() => new LiftingGear_Windows.DAL.WorkScopeDAL().BulkInsertUpdate(batch));
                        task.Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error8 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // SOPs are fetched for the current job and batched exactly like the work
                    // scopes.
                    var response = new LiftingGear_Windows.DAL.SOPDAL().Fetch(FetchDataParam.jobNo);
                    var count = 0;
                    var batches = new List<List<DORVERIX.Entities.SOPModel>>();
                    // A null SOP list becomes empty, so the batching and save loops are skipped.
                    if (response.SOPModelList == null)
                        response.SOPModelList = new List<DORVERIX.Entities.SOPModel>();

                    foreach (var item in response.SOPModelList)
                    {
                        if (count == 0)
                            batches.Add(new List<DORVERIX.Entities.SOPModel>());

                        batches[batches.Count - 1].Add(item);
                        count++;

                        if (count == 100)
                            count = 0;
                    }


                    // Same waited batching as above. Batches finish in order.
                    foreach (var batch in batches)
                    {
                        Task<int> task = Task<int>.Run(() => new LiftingGear_Windows.DAL.SOPDAL().BulkInsertUpdate(batch));
                        task.Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error9 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    List<OptionSet> optionSets = new LiftingGear_Windows.DAL.OptionSetDAL().Fetch(10000);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error10 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                try
                {
                    // Internal rig locations are selected by FetchDataParam.rigId.
                    var response = new LiftingGear_Windows.DAL.InternalRigLocation().Fetch(FetchDataParam.rigId);
                    var count = 0;
                    var batches = new List<List<DORVERIX.Entities.InternalRigLocationModel>>();
                    // A null list becomes empty here as well, which leaves nothing to batch.
                    if (response.InternalRigLocations == null)
                        response.InternalRigLocations = new List<DORVERIX.Entities.InternalRigLocationModel>();

                    foreach (var item in response.InternalRigLocations)
                    {
                        if (count == 0)
                            batches.Add(new List<DORVERIX.Entities.InternalRigLocationModel>());

                        batches[batches.Count - 1].Add(item);
                        count++;

                        if (count == 100)
                            count = 0;
                    }

                    foreach (var batch in batches)
                    {
                        // Same waited batching as above. The progress step below waits
                        // for these saves.
                        Task<int> task = Task<int>.Run(() => new LiftingGear_Windows.DAL.InternalRigLocation().BulkInsertUpdate(batch));
                        task.Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Sync Error11 ***===");
                }
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                // Fetch Helicopter Types
                try
                {
                    // No progress increment follows this step, so Helicopter Types and the HLL
                    // step share the final increment after the HLL block.
                    var response = new LiftingGear_Windows.DAL.HelicopterTypeDAL().Fetch(1, 10000);
                    // The save runs only when the response, its list and a positive count are all
                    // present.
                    if (response != null && response.HelicopterTypes != null && response.HelicopterTypes.Count > 0)
                    {
                        int savedCount = new LiftingGear_Windows.DAL.HelicopterTypeDAL().BulkInsertUpdate(response.HelicopterTypes);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Helicopter Type Sync Error ***===");
                }

                // Fetch HLL Item Inspections
                try
                {
                    // HLL item inspections are filtered by both rigId and jobNo.
                    var response = new LiftingGear_Windows.DAL.HLLItemInspectionDAL().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000);
                    if (response != null && response.InspectionList != null && response.InspectionList.Count > 0)
                    {
                        // The bulk save runs before the per-inspection loop. A failure inside the
                        // loop therefore leaves the inspections already saved, and this method
                        // does not undo them.
                        int savedCount = new LiftingGear_Windows.DAL.HLLItemInspectionDAL().BulkInsertUpdate(response.InspectionList);

                        // Fetch images for each inspection
                        foreach (var inspection in response.InspectionList)
                        {
                            // Inspections with a null or empty ItemInspectionGuid are skipped.
                            // Each remaining one gets its own DAL instance and Fetch call, run one
                            // after another on this worker.
                            if (!string.IsNullOrEmpty(inspection.ItemInspectionGuid))
                            {
                                var inspectionDAL = new LiftingGear_Windows.DAL.HLLItemInspectionDAL();
                                inspectionDAL.Fetch();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** HLL Item Inspection Sync Error ***===");
                }
                // This is the thirteenth increment, bringing the total added by this method to
                // 117.
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
            });
            // Start returns immediately, so FetchULData returns while the sequence is still
            // running. Nothing here waits for the thread.
            demoThread.Start();
        }

        /// <summary>
        /// Any non-empty isFromUpload makes the worker upload all inspections before exporting. The
        /// empty default skips the upload and goes straight to the export.
        /// </summary>
        public void ExportAllInspection(string isFromUpload = "")
        {
            EnableOrDisableUIControl(false);
            // responseMsg is captured by the thread delegate, and only the worker writes to it.
            // Each failure appends "~" plus Constants.ApiErrorMessage, so two failures give "~" +
            // message + "~" + message.
            string responseMsg = "";
            System.Threading.Thread thread = new System.Threading.Thread(delegate () {
                int t = 100 - 10;
                IsProgress = true;
                int perItemProgess = t / 10;
                try
                {
                    if (!string.IsNullOrEmpty(isFromUpload))
                    {
                        // If the upload throws, the export below still runs. The failure is only
                        // recorded in responseMsg.
                        new LiftingGear_Windows.Classes.Inspection().UploadAllInspection();
                        // The one-second sleep happens only when the upload returned without
                        // throwing.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Export Inspection Error1 ***===");
                    responseMsg += "~" + Constants.ApiErrorMessage;
                }

                try
                {
                    // Export failures are logged and recorded in responseMsg. The closing notice
                    // therefore reflects both the upload and the export.
                    var UploadResults = new LiftingGear_Windows.Classes.Inspection().ExportToFinalAPI();
                    // Each string returned by the export is shown as a success notice. Invoke
                    // waits on each one, so they appear in order before the closing notice.
                    foreach (var result in UploadResults)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(result, true);
                        });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "====**** Export Inspection Error2 ***===");
                    responseMsg += "~" + Constants.ApiErrorMessage;
                }
                // This is the only progress increment in this method: 9 added to the class-level
                // currentProgress.
                currentProgress = currentProgress + perItemProgess; UpdateProgress(currentProgress);
                // Empty means no upload or export error was recorded.
                if (string.IsNullOrEmpty(responseMsg))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        new Alerts().ShowNotification("Export Finished", true);
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        new Alerts().ShowNotification(responseMsg, false);
                    });
                }
                // Every Invoke above waits for the UI thread, so re-enabling the controls and
                // clearing IsProgress happens only after the closing notice has been shown.
                EnableOrDisableUIControl(true);
                IsProgress = false;
            });
            // The thread starts and ExportAllInspection returns at once. The closing notice is the
            // only sign that the export has ended.
            thread.Start();
        }
    }
}
