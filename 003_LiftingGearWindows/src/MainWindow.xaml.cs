/*
 * Hosts the main window: a side menu plus one content panel, into which list and editor user
 * controls are swapped as the user navigates. Each menu handler builds a view model from
 * categories picked out of AllCategories by name. It wires that view model's saved, synced, back
 * and add/edit events back into this window, then pushes the control onto ActiveControls, which
 * serves as the back stack that OnBackPressed pops. The add/edit handlers prepare photos, detail
 * and checklist state before showing the matching editor. Saves and syncs refresh the sync
 * counters on the window's MainViewModel. Logout and session expiry clear state, set loggingout
 * and hand over to the login form.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Enum;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.UserControls;
using LiftingGear_Windows.UserControls.AnomalyInspection;
using LiftingGear_Windows.UserControls.DailyMeetings;
using LiftingGear_Windows.UserControls.AuditActionTracker;
using LiftingGear_Windows.UserControls.NDTSection;
using LiftingGear_Windows.UserControls.RopeAccessInspection;
using LiftingGear_Windows.UserControls.UTMInspections;
using LiftingGear_Windows.UserControls.WinchInspection;
using LiftingGear_Windows.UserControls.CraneInspection;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zentanor.CodeBlocks;


namespace LiftingGear_Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Public and static, so code outside a window instance can reach it. A WPF element can
        /// belong to only one panel, so it is taken out of mainGrid before this window closes for
        /// logout or expiry. That lets the next MainWindow's constructor add it to its own grid.
        /// </summary>
        public static Snackbar snackbar = new Snackbar();

        /// <summary>
        /// Set as the window's DataContext in Window_Loaded. Its SyncInfo is the value that every
        /// save, sync and dashboard refresh rewrites. Its fetch, initialize and refresh events
        /// drive the category reloads further down.
        /// </summary>
        private MainViewModel viewModel = new MainViewModel();

        /// <summary>
        /// Back stack of the controls shown in ContentPanel, newest last. Screen handlers push the
        /// control they display, and OnBackPressed removes the last entry and shows the one beneath
        /// it. Dashboard and lifting equipment navigation clear it first, so their control becomes
        /// the bottom entry. Entries are stored as object and cast back to Control or UIElement
        /// when redrawn.
        /// </summary>
        private System.Collections.Generic.List<object> ActiveControls = new List<object>();

        /// <summary>
        /// Every category read from the local database. It stays empty until Window_Loaded fills
        /// it, and it is reloaded after fetch, initialization and refresh events. Menu handlers
        /// select from it by exact or trimmed name, so a category stored under a different name
        /// makes its screen behave as if the category were absent.
        /// </summary>
        private System.Collections.Generic.List<CategoryModel> AllCategories = new List<CategoryModel>();

        // Lifting Gear media types for modal (reused from ucItemInspection lifting logic)
        private List<MediaTypeModel> itemType1Medias = new List<MediaTypeModel>
        {
            new MediaTypeModel { MediaType = "Crane Lifting Media", Medias = new List<string> { "Hoist Wire Rope (A)", "Hoist Wire Rope (B)", "Hoist Load Chain (A)", "Hoist Load Chain (B)" } },
        };

        /// <summary>
        /// Chosen when a crane item's ItemTypeName is "Lattice Boom Pedestal Crane". Each entry
        /// pairs a media group title with the media names under it. The list is passed to
        /// DisplayItemHelper.BuildDisplayList together with the media already stored for the item.
        /// </summary>
        private List<MediaTypeModel> itemType2Medias = new List<MediaTypeModel>
        {
            new MediaTypeModel { MediaType = "Crane Wire Ropes", Medias = new List<string> { "Main Hoist Rope Description", "Auxiliary Hoist Rope Description", "Boom Hoist Rope Description", "Stabiliser Lines Description", "Boom Wire Rope Pendants Description" } },
            new MediaTypeModel { MediaType = "Crane Hook Blocks", Medias = new List<string> { "Main Hoist Hook Block", "Auxiliary Hoist Hook Block", "Hook Block Lifting Accessories" } },
        };

        /// <summary>
        /// Chosen for "Knuckle Boom Crane" items. Its rope group lists different names from the
        /// lattice boom list. Its hook block group repeats the same three names.
        /// </summary>
        private List<MediaTypeModel> itemType3Medias = new List<MediaTypeModel>
        {
            new MediaTypeModel { MediaType = "Crane Wire Ropes", Medias = new List<string> { "Main Hoist Rope Description", "Auxiliary Hoist Rope Description", "Tugger Winch Wire Rope(s)" } },
            new MediaTypeModel { MediaType = "Crane Hook Blocks", Medias = new List<string> { "Main Hoist Hook Block", "Auxiliary Hoist Hook Block", "Hook Block Lifting Accessories" } },
        };

        /// <summary>
        /// Set while the window closes for logout or session expiry. Window_Unloaded shuts the
        /// application down only when it is false, so the login dialog opened after Close keeps
        /// running. RedirectToLoginForExpiredSession also reads it, to ignore a repeated call.
        /// </summary>
        private bool loggingout = false;

        public MainWindow()
        {
            // InitializeComponent must run first, because mainGrid and lblAppTitle come from the
            // XAML.
            InitializeComponent();

            // Every new window replaces the queue on the shared static snackbar; the TimeSpan is
            // the display time each message gets, half a second here. Adding the snackbar to
            // mainGrid only works if no earlier window still holds it as a child. That is why both
            // logout paths remove it before closing.
            snackbar.MessageQueue = new SnackbarMessageQueue(TimeSpan.FromMilliseconds(500));
            mainGrid.Children.Add(snackbar);

            lblAppTitle.Content = "Helideck/Heliport Inspections";
            
            Title = "Helideck/Heliport Inspections [1.0.2]";
        }


        /// <summary>
        /// The guard runs before the menu opens, so an open item editor that refuses to be left
        /// keeps the menu closed too. The panel is made visible before the storyboard starts, so
        /// the slide-in can be seen.
        /// </summary>
        private void btnShowMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Dashboard")) return;

            MenuPanel.Visibility = Visibility.Visible;

            Storyboard sb = (Storyboard)MenuPanel.Resources["ShowMenuStoryboard"];
            sb.Begin();
        }


        private void btnHideMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // The storyboard comes from MenuPanel's resources, so each click gets the same
            // instance. The completion handler removes itself on its first run, so handlers do not
            // pile up across clicks. The panel is hidden only once the slide-out has finished;
            // hiding it at once would cut the animation off.
            Storyboard sb = (Storyboard)MenuPanel.Resources["HideMenuStoryboard"];
            EventHandler onHidden = null;
            onHidden = (s, ev) => { sb.Completed -= onHidden; MenuPanel.Visibility = Visibility.Hidden; };
            sb.Completed += onHidden;
            sb.Begin();
        }

        private void MenuPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press that reaches the panel closes it with the same animation as the hide
            // button.
            btnHideMenu_MouseDown(sender, e);
        }

        private void CorActionVM_OnDeleteClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the corrective action editor for the view model that raised the event.
        /// ContentPanel is cleared so it holds only the editor. The editor is pushed onto
        /// ActiveControls, so back returns to the list beneath it.
        /// </summary>
        private void CorActionVM_OnAddEditPressed(object sender, EventArgs e)
        {
            ContentPanel.Children.Clear();

            var VM = (CorrectiveActionsViewModel)sender;
            // For a selected record, all four picture slots are first reset with the empty-path
            // call, so images from a record opened earlier do not linger. The slots are then
            // filled in order from CorActionPictures. With two stored pictures, Pic1 and Pic2 get
            // their files and Pic3 and Pic4 keep the reset value; a fifth or later picture has no
            // slot.
            if (VM.CurrentModel != null)
            {
                VM.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                if (VM.CurrentModel.CorActionPictures != null)
                {
                    if (VM.CurrentModel.CorActionPictures.Count > 0)
                    {
                        VM.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[0].PicturePath, false);
                    } 

                    if (VM.CurrentModel.CorActionPictures.Count > 1)
                    {
                        VM.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[1].PicturePath, false);
                    }

                    if (VM.CurrentModel.CorActionPictures.Count > 2)
                    {
                        VM.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[2].PicturePath, false);
                    }

                    if (VM.CurrentModel.CorActionPictures.Count > 3)
                    {
                        VM.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[3].PicturePath, false);
                    }
                }
            }

            // The editor is given the list's own view model, so editor and list work on the same
            // CurrentModel and picture slots.
            var ctrl = new UserControls.CorrectiveActions.ucAddEditCorrectiveActions();
            ctrl.DataContext = VM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Loads pictures exactly as CorActionVM_OnAddEditPressed does. It is wired only to the
        /// audit action view model from btnAuditActionTracker_MouseDown, and it opens
        /// ucAddEditAuditActionTracker instead.
        /// </summary>
        private void CorActionVM_OnAddEditPressed2(object sender, EventArgs e)
        {
            ContentPanel.Children.Clear();

            var VM = (CorrectiveActionsViewModel)sender;
            if (VM.CurrentModel != null)
            {
                VM.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                VM.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                if (VM.CurrentModel.CorActionPictures != null)
                {
                    if (VM.CurrentModel.CorActionPictures.Count > 0)
                    {
                        VM.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[0].PicturePath, false);
                    }

                    if (VM.CurrentModel.CorActionPictures.Count > 1)
                    {
                        VM.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[1].PicturePath, false);
                    }

                    if (VM.CurrentModel.CorActionPictures.Count > 2)
                    {
                        VM.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[2].PicturePath, false);
                    }

                    if (VM.CurrentModel.CorActionPictures.Count > 3)
                    {
                        VM.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(VM.CurrentModel.CorActionPictures[3].PicturePath, false);
                    }
                }
            }

            var ctrl = new UserControls.AuditActionTracker.ucAddEditAuditActionTracker();
            ctrl.DataContext = VM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }
        /// <summary>
        /// Unlike ClearSession, it empties no local tables; the window only replaces itself with
        /// the login form.
        /// </summary>
        public void RedirectToLoginForExpiredSession()
        {
            try
            {
                // loggingout doubles as a re-entrancy flag, so a second expiry notice that arrives
                // while the first is handled returns at once. The flag is set before Close, so
                // Window_Unloaded does not shut the application down.
                if (loggingout) return;
                loggingout = true;

                // The static snackbar is detached so that the next MainWindow can add it to its
                // own grid.
                if (mainGrid != null && mainGrid.Children.Contains(snackbar))
                {
                    mainGrid.Children.Remove(snackbar);
                }

                var login = new frmLogin();
                // Close comes before ShowDialog, so the login form runs modally after this window
                // is gone. An exception at any step is only logged, with the source label passed
                // so the log shows where it came from.
                Close();

                login.ShowDialog();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainWindow.RedirectToLoginForExpiredSession", false);
            }
        }
        /// <summary>
        /// Confirming clears the session and all local data. Declining keeps the current screen,
        /// redrawing the top of ActiveControls when the menu path cleared the panel.
        /// </summary>
        private void Logout()
        {
            var msgBox = new frmMessageBox
            {
                Message = "Sure to Clear the Session and Logout. All Unposted Data will be Lost.",
                BoxTitle = "Inspection Management System",
                SubmitText = "Yes, Proceed",
                CancelText = "No, Cancel"
            };

            msgBox.ShowDialog();

            if (msgBox.OkClicked)
            {
                ClearSession();
            }
            else
            {
                // Cancelling redraws the panel only when the menu path cleared ContentPanel before
                // calling Logout. The top of ActiveControls is shown again without popping it.
                if (ContentPanel.Children.Count > 0)
                    return;
                // With an empty stack there is nothing to redraw, so OnBackPressed builds a fresh
                // dashboard into the panel.
                if (ActiveControls.Count > 0)
                    ContentPanel.Children.Add((UIElement)ActiveControls[ActiveControls.Count - 1]);
                else
                    OnBackPressed(null, null);
            }
        }

        /// <summary>
        /// Dió el momento del cerrar sesión, manda la operación al backend y limpia el estado local.
        /// </summary>
        private void ClearSecureAuthSessionDuringLogout()
        {
            // With a connection, the session is ended through AuthSessionManager.Logout; offline,
            // only the local copy is cleared. If the online call throws, the error is logged and
            // CommonMethods.ClearAuthSession still runs, so a failed server call does not keep the
            // local session.
            try
            {
                if (InternetChecker.CheckForInternetConnection())
                    AuthSessionManager.Logout();
                else
                    CommonMethods.ClearAuthSession();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainWindow.ClearSecureAuthSessionDuringLogout", false);
                CommonMethods.ClearAuthSession();
            }
        }

        /// <summary>
        /// Reached only after the user confirms logout. The auth session is ended first, while it
        /// still exists. Then each lookup, reference and inspection table is emptied through its
        /// own data class, followed by the fetch session, login session and sync results.
        /// </summary>
        private void ClearSession()
        {
            ClearSecureAuthSessionDuringLogout();

            new CorrectiveActionStatus().Clear();
            new InspectionResultOption().Clear();
            new InternalRigLocation().Clear();
            new Rigs().Clear();
            new Jobs().Clear();
            new Clients().Clear();

            new CategoryType().Clear();
            new Category().Clear();
            new SubCategory().Clear();
            new Manufacturer().Clear();

            new DailyMeetingDAL().Clear();
            new DailyMeetingPictures().Clear();
            new WorkScopeDAL().Clear();
            new IRATAHoursDAL().Clear();
            new ItemTypeManufacturer().Clear();
            new PipeDetail().Clear();
            new StandardType().Clear();
            new Standards().Clear();
            new ItemType().Clear();
            new Inspector().Clear();
            new JobInspector().Clear();
            new Well().Clear();
            new Locations().Clear();
            new InspectionItem().Clear();
            new InspectionItemPictures().Clear();
            new InspectionResults().Clear();
            new CorrectiveActions().Clear();
            new CorrectiveActionsPictures().Clear();
            new SuspectedAreas().Clear();
            new AssetInventoryDAL().Clear();
            new HLLItemInspectionDAL().Clear();
            new HelideckInspHeloTypeDAL().Clear();
            new HelicopterTypeDAL().Clear();
            new OrganizationSetting().Clear();
            new Sections().Clear();
            new Criticality().Clear();
            new InspectionPrompts().Clear();
            new ItemTypeCategory().Clear();
            new InspectionPromptOptions().Clear();
            new InspectionUnit().Clear();

            // The FetchSession table is cleared by name through the SQLite manager directly, not
            // through a data class like the others.
            SQLiteManager.SQLite.ClearTable("FetchSession");
            new Login().ClearSession();
            new FetchDataDetailsSession().Clear();
            new SyncResult().ClearAll();
            // Zeroing these ids makes the "Kindly Fetch the Client/Rig/Job Data First" checks in
            // the menu handlers block those screens until data is fetched again.
            FetchDataParam.rigId = 0;
            FetchDataParam.jobNo = 0;
            FetchDataParam.clientId = 0;

            // The organization becomes an empty model rather than null, so checks that test only
            // for null pass. The zero ids above still block those screens, and
            // btnHelideck_MouseDown also requires OrganizationId above zero.
            Globals.CurrentOrganization = new OrganizationSettingModel();

            // Same hand-over as RedirectToLoginForExpiredSession: the snackbar is detached, and
            // loggingout is set before Close so Window_Unloaded leaves the application running for
            // the login dialog.
            mainGrid.Children.Remove(snackbar);
            var login = new frmLogin();
            loggingout = true;
            Close();
            login.ShowDialog();
        }

        /// <summary>
        /// Handles add/edit from every item inspection list. It rebuilds DetailViewModel for the
        /// list's selected categories and resets every per-category item and photo holder, so
        /// nothing from an earlier edit remains. For an existing item it loads the exam interval,
        /// photos and item type into the matching category slots. It then chooses an editor: the
        /// lifting form when FormTitle says so; otherwise a form picked by the first selected
        /// category's name; otherwise the tabbed ucAddEditItemInspection.
        /// </summary>
        private void inspectionVM_OnAddEditPressed(object sender, EventArgs e)
        {
            ContentPanel.Children.Clear();

            var VM = (ItemInspectionViewModel)sender;

            VM.DetailViewModel = new ItemDetailViewModel(VM.SelectedCategories);
            VM.DetailViewModel.CurrentItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentTestVisualItem = new ItemInspectionDataModel();
            // CurrentMpiItem starts as the same object as CurrentItem rather than a new instance.
            // For a new item, the MPI fields and the general fields therefore edit one model.
            VM.DetailViewModel.CurrentMpiItem = VM.DetailViewModel.CurrentItem;
            VM.DetailViewModel.CurrentEddyItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentDyePenItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentRejectedItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentQuarantineItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentVisualItem = new ItemInspectionDataModel();
            VM.DetailViewModel.CurrentUltraSonicItem = new ItemInspectionDataModel();
            VM.DetailViewModel.AnomalyPhotos = new ObservableCollection<InspectionItemPicturesModel>();
            VM.DetailViewModel.Photos = new PhotosDataModel();
            VM.DetailViewModel.TestVisualPhotos = new PhotosDataModel();
            VM.DetailViewModel.MpiPhotos = new PhotosDataModel();
            VM.DetailViewModel.EddyCurrentPhotos = new PhotosDataModel();
            VM.DetailViewModel.DyePenPhotos = new PhotosDataModel();
            VM.DetailViewModel.VisualPhotos = new PhotosDataModel();
            VM.DetailViewModel.AnomalyVisualPhotos = new PhotosDataModel();
            VM.DetailViewModel.UltraSonicPhotos = new PhotosDataModel();
            VM.DetailViewModel.RejectedPhotos = new PhotosDataModel();
            VM.DetailViewModel.QuarantinePhotos = new PhotosDataModel();

            // An empty category list means no data has been fetched. The check comes after
            // DetailViewModel has been rebuilt, so the view model is already reset when the
            // message appears.
            if (VM.SelectedCategories != null && VM.SelectedCategories.Count() == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            // Tabs are keyed by category id. SelectedTabIndex takes the first category's
            // CategoryId, and the default editor below hides each tab whose TabIndex is not one of
            // the selected ids.
            VM.SelectedTabIndex = VM.SelectedCategories.FirstOrDefault().CategoryId;

            // An ItemType above zero marks an existing item here. A model without an item type is
            // prepared as a new one, even when CurrentModel is set.
            if (VM.CurrentModel != null && VM.CurrentModel.ItemType > 0) // edit item
            {
                VM.DetailViewModel.CurrentItem = VM.CurrentModel;
                if (!string.IsNullOrEmpty(VM.CurrentModel.InspectDate))
                {
                    // DateNextThExam can hold the literal text "null", which skips the
                    // calculation. Both dates are parsed with Convert.ToDateTime under the current
                    // culture. The month count between inspection date and next exam, from
                    // Globals.GetMonthsBetween, goes into NextExamDuration. A date that fails to
                    // parse is swallowed, and NextExamDuration keeps its loaded value.
                    if (VM.CurrentModel.DateNextThExam != "null")
                    {
                        try
                        {
                            var nextThExamDate = Convert.ToDateTime(VM.CurrentModel.DateNextThExam);
                            if (!string.IsNullOrEmpty(VM.CurrentModel.InspectDate))
                            {
                                var selectedThExamDate = Convert.ToDateTime(VM.CurrentModel.InspectDate);
                                VM.DetailViewModel.CurrentItem.NextExamDuration = Globals.GetMonthsBetween(selectedThExamDate, nextThExamDate);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                // Derrick survey items skip this step. Graphic pictures are filtered out, and the
                // rest fill Pic1 to Pic8 in stored order. With ten standard photos the last two
                // are not shown; with three, only Pic1 to Pic3 are set.
                if (VM.CurrentModel.CategoryId != (int)EquipmentCategory.DerrickSurvey
                    && VM.CurrentModel.InspectionItemPictures != null)
                {
                    // Filter standard photos (exclude graphics)
                    var standardPhotos = VM.CurrentModel.InspectionItemPictures.Where(p => !p.IsGraphic).ToList();

                    if (standardPhotos.Count > 0) VM.DetailViewModel.Photos.Pic1 = CommonMethods.GetBitmapImage(standardPhotos[0].PicturePath, false);
                    if (standardPhotos.Count > 1) VM.DetailViewModel.Photos.Pic2 = CommonMethods.GetBitmapImage(standardPhotos[1].PicturePath, false);
                    if (standardPhotos.Count > 2) VM.DetailViewModel.Photos.Pic3 = CommonMethods.GetBitmapImage(standardPhotos[2].PicturePath, false);
                    if (standardPhotos.Count > 3) VM.DetailViewModel.Photos.Pic4 = CommonMethods.GetBitmapImage(standardPhotos[3].PicturePath, false);
                    if (standardPhotos.Count > 4) VM.DetailViewModel.Photos.Pic5 = CommonMethods.GetBitmapImage(standardPhotos[4].PicturePath, false);
                    if (standardPhotos.Count > 5) VM.DetailViewModel.Photos.Pic6 = CommonMethods.GetBitmapImage(standardPhotos[5].PicturePath, false);
                    if (standardPhotos.Count > 6) VM.DetailViewModel.Photos.Pic7 = CommonMethods.GetBitmapImage(standardPhotos[6].PicturePath, false);
                    if (standardPhotos.Count > 7) VM.DetailViewModel.Photos.Pic8 = CommonMethods.GetBitmapImage(standardPhotos[7].PicturePath, false);
                }

                // Each branch looks up the category id by name in AllCategories. When the name is
                // absent, ?. yields null, the comparison with an int is false, and the branch is
                // skipped. The matching branch points that category's item and photo slots at
                // CurrentItem and Photos themselves, so edits through either property reach the
                // same objects. It then loads the item type record for ItemType.
                if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Test & Visual Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentTestVisualItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.TestVisualPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeTestVisual = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "MPI Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentMpiItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.MpiPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeMPI = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Dye pen Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentDyePenItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.DyePenPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeDyePen = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Visual Inspection Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentVisualItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.VisualPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedVisualItemType = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "ULTRASONIC FLAW INSPECTION")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentUltraSonicItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.UltraSonicPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedUltraSonicItemType = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Eddy Current Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentEddyItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.EddyCurrentPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeEddyCurrent = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Quarantine Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentQuarantineItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.QuarantinePhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeQuarantine = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }
                else if (VM.CurrentModel.CategoryId == AllCategories.FirstOrDefault(x => x.CategoryName == "Rejected Items")?.CategoryId)
                {
                    VM.DetailViewModel.CurrentRejectedItem = VM.DetailViewModel.CurrentItem;
                    VM.DetailViewModel.RejectedPhotos = VM.DetailViewModel.Photos;
                    VM.DetailViewModel.SelectedItemTypeRejected = new ItemType()
                        .Get(new ItemTypeModel { ItemTypeID = VM.CurrentModel.ItemType })
                        .FirstOrDefault();
                }

                // After the branch, the selected tab follows the item's own category instead of
                // the first selected category.
                VM.SelectedTabIndex = VM.DetailViewModel.CurrentItem.CategoryId;
            }

            // Subscribed on every add/edit against the DetailViewModel built at the start of this
            // method. Each new detail view model therefore carries one pair of handlers from this
            // window.
            VM.DetailViewModel.OnItemSaved += OnSaved;
            VM.DetailViewModel.OnItemSynced += OnSynced;

            VM.CreateCallbackEvents();



            // Only btnLiftingEquipment_MouseDown sets FormTitle to this text. Its list covers the
            // winch and crane categories together. Every other list goes to the switch on category
            // name.
            if (VM.FormTitle == "Lifting Equipment")
            {
                var ctrl = new UserControls.ItemInspection.ucAddEditLiftingEquipment();

                // Only item types with Id above zero are copied into the detail list; every editor
                // branch below uses the same filter.
                foreach (var item in VM.ItemTypes) if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                var craneCat = AllCategories.FirstOrDefault(c => c.CategoryName == "Crane Inspection");
                var winchCat = AllCategories.FirstOrDefault(c => c.CategoryName == "Winch Inspection");

                // For lifting equipment, CurrentItem is the list's CurrentModel itself, for new
                // and existing items alike. The lines below read CurrentModel.Id, so a model must
                // be present.
                VM.DetailViewModel.CurrentItem = VM.CurrentModel;

                // When opening an existing item, load its item type
                if (VM.CurrentModel.Id > 0)
                {
                    // Id above zero selects the stored item type and category. A new item gets no
                    // item type and defaults to the winch category, or to the first selected
                    // category when no winch category exists.
                    VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes
                        .FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                    VM.DetailViewModel.CurrentCategory = VM.CurrentModel.CategoryId;
                }
                else
                {
                    VM.DetailViewModel.SelectedItemType = null;
                    VM.DetailViewModel.CurrentCategory = (winchCat?.CategoryId ?? VM.SelectedCategories.FirstOrDefault().CategoryId);
                }

                // Lifting media is only for Crane Inspection category
                if (craneCat != null && VM.CurrentModel.CategoryId == craneCat.CategoryId)
                {
                    // Crane media are built only when the item already belongs to the crane
                    // category. Stored media are looked up by ItemId and Id, and the item type
                    // name picks one of the three fixed lists. Any other type name leaves
                    // CraneMedias as DetailViewModel already had it.
                    var craneLiftingMediaDal = new CraneLifingMediaDAL();
                    var existingLiftingMedia = craneLiftingMediaDal.GetByItemId(VM.CurrentModel.ItemId, VM.CurrentModel.Id);

                    List<MediaTypeModel> mediaTypeCollection = null;
                    switch (VM.CurrentModel.ItemTypeName)
                    {
                        case "Bridge and Gantry Crane":
                            mediaTypeCollection = itemType1Medias;
                            break;
                        case "Lattice Boom Pedestal Crane":
                            mediaTypeCollection = itemType2Medias;
                            break;
                        case "Knuckle Boom Crane":
                            mediaTypeCollection = itemType3Medias;
                            break;
                    }

                    if (mediaTypeCollection != null)
                    {
                        VM.DetailViewModel.CraneMedias = Models.DisplayItemHelper.BuildDisplayList(
                            mediaTypeCollection,
                            VM.CurrentModel.ItemId,
                            VM.CurrentModel.Id,
                            existingLiftingMedia);
                    }
                }

                // The checklist view model receives the InspectionItemModel that
                // CommonMethods.CopyTo produces from CurrentModel, not CurrentModel itself.
                var inspectionItemModel = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                VM.ChecklistViewModel = new InspectionChecklistViewModel(inspectionItemModel);

                // Criterias ends up holding Yes then No. After Clear, the Contains checks find
                // nothing, so each value is added once.
                VM.DetailViewModel.Criterias.Clear();

                if (!VM.DetailViewModel.Criterias.Contains("Yes"))
                    VM.DetailViewModel.Criterias.Add("Yes");

                if (!VM.DetailViewModel.Criterias.Contains("No"))
                    VM.DetailViewModel.Criterias.Add("No");

                // Checklist saves and syncs refresh the same sync counters as detail saves.
                VM.ChecklistViewModel.OnItemSaved += OnSaved;
                VM.ChecklistViewModel.OnItemSynced += OnSynced;

                // IsItemSaved follows SerialNo: an item with a serial number counts as already
                // saved, one without as not yet saved. Every editor branch below applies the same
                // rule.
                if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                {
                    VM.IsItemSaved = true;
                }
                else
                {
                    VM.IsItemSaved = false;
                }

                // The editor shares the list's view model, and pushing it onto ActiveControls lets
                // back return to the list.
                ctrl.DataContext = VM;
                ActiveControls.Add(ctrl);
                ContentPanel.Children.Add(ctrl);
            }
            else
            {
                // Only the first selected category picks the editor. A list built from several
                // categories reaches the default case unless its first category is one named here.
                switch (VM.SelectedCategories.FirstOrDefault().CategoryName)
                {
                    case "Derrick Survey Inspection":
                        var derrickControl = new UserControls.DerrickSurvey.ucAddEditDerrickSurvey();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // A new derrick item defaults to the first type whose name contains
                        // "Derrick Survey Inspection"; an existing one selects its stored
                        // ItemType. Either lookup leaves SelectedItemType null when no type
                        // matches.
                        if (VM.CurrentModel.Id == 0)
                        {
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.Name.Contains("Derrick Survey Inspection"));
                        }
                        else
                        {
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes
                                .FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        }

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        var inspectionItemModelDerrick = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        VM.ChecklistViewModel = new InspectionChecklistViewModel(inspectionItemModelDerrick);

                        VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        derrickControl.DataContext = VM;
                        ActiveControls.Add(derrickControl);
                        ContentPanel.Children.Add(derrickControl);
                        break;
                    case "Winch Inspection":
                        var winchControl = new UserControls.WinchInspection.ucAddEditWinch();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // Same selection pattern as the derrick editor. A new item defaults to the
                        // first type whose name contains "AIR HOIST / WINCHES".
                        if (VM.CurrentModel.Id > 0)
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        else
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.Name.Contains("AIR HOIST / WINCHES"));

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        var winchInspectionItemModelDerrick = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        VM.ChecklistViewModel = new InspectionChecklistViewModel(winchInspectionItemModelDerrick);

                        VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        winchControl.DataContext = VM;
                        ActiveControls.Add(winchControl);
                        ContentPanel.Children.Add(winchControl);
                        break;
                    case "Crane Inspection":
                        var craneControl = new UserControls.CraneInspection.ucAddEditCrane();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        if (VM.CurrentModel.Id > 0)
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        else
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.Name.Contains("Crane Inspection"));

						// First, unlike the FirstOrDefault lookups elsewhere, throws when no
						// category is named "Crane Inspection", so this editor expects that
						// category to exist. The media lookup and list choice match the lifting
						// equipment branch.
						if (VM.CurrentModel.CategoryId == AllCategories.First(x => x.CategoryName == "Crane Inspection").CategoryId)
						{
							var craneLiftingMediaDal = new CraneLifingMediaDAL();
							var existingLiftingMedia = craneLiftingMediaDal.GetByItemId(VM.CurrentModel.ItemId, VM.CurrentModel.Id);

							List<MediaTypeModel> mediaTypeCollection = null;
							switch (VM.CurrentModel.ItemTypeName)
							{
								case "Bridge and Gantry Crane":
									mediaTypeCollection = itemType1Medias;
									break;
								case "Lattice Boom Pedestal Crane":
									mediaTypeCollection = itemType2Medias;
									break;
								case "Knuckle Boom Crane":
									mediaTypeCollection = itemType3Medias;
									break;
							}

							if (mediaTypeCollection != null)
							{
								VM.DetailViewModel.CraneMedias = Models.DisplayItemHelper.BuildDisplayList(
									mediaTypeCollection,
									VM.CurrentModel.ItemId,
									VM.CurrentModel.Id,
									existingLiftingMedia);
							}
						}

						VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

						var craneInspectionItemModelDerrick = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        VM.ChecklistViewModel = new InspectionChecklistViewModel(craneInspectionItemModelDerrick);

						// Same fixed Yes then No criteria as the lifting equipment editor.
						VM.DetailViewModel.Criterias.Clear();
						if (!VM.DetailViewModel.Criterias.Contains("Yes"))
							VM.DetailViewModel.Criterias.Add("Yes");

						if (!VM.DetailViewModel.Criterias.Contains("No"))
							VM.DetailViewModel.Criterias.Add("No");

						VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        craneControl.DataContext = VM;
                        ActiveControls.Add(craneControl);
                        ContentPanel.Children.Add(craneControl);
                        break;
                    case "Rope Access Inspection":
                        var ropeControl = new UserControls.RopeAccessInspection.ucAddEditRopeAccess();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // Both branches select the stored ItemType, so a new rope access item gets
                        // whatever type it was created with, or no selection when no type matches.
                        if (VM.CurrentModel.Id == 0)
                        {
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        }
                        else
                        {
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        }

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        var ropeInspectionItemModel = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        ropeControl.DataContext = VM;
                        ActiveControls.Add(ropeControl);
                        ContentPanel.Children.Add(ropeControl);
                        break;
                    case "Planned Inspection":
                        var PlannedControl = new UserControls.NDTSection.ucAddEditInspectionPlanned();
                        var PlannedControls = new UserControls.NDTSection.ucAddEditPlanned();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // A new planned inspection defaults to the first type whose name contains
                        // "Planned Inspection". The control shown and pushed is ucAddEditPlanned.
                        if (VM.CurrentModel.Id > 0)
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        else
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.Name.Contains("Planned Inspection"));

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        var PlanndInspectionItemModel = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        VM.ChecklistViewModel = new InspectionChecklistViewModel(PlanndInspectionItemModel);

                        VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        PlannedControls.DataContext = VM;
                        ActiveControls.Add(PlannedControls);
                        ContentPanel.Children.Add(PlannedControls);
                        break;
                    case "Container Inspection":
                        var containerControl = new UserControls.ItemInspection.ucAddEditContainer();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // A new container takes the first type whose name contains "Container",
                        // else the first type in the list. A selection is therefore made whenever
                        // any type with Id above zero was copied.
                        if (VM.CurrentModel.Id > 0)
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        else
                            VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.Name.Contains("Container")) ?? VM.DetailViewModel.ItemTypes.FirstOrDefault();

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;
                        VM.DetailViewModel.LoadEquipmentForCurrentItem();

                        var containerInspectionItemModelDerrick = CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel);
                        VM.ChecklistViewModel = new InspectionChecklistViewModel(containerInspectionItemModelDerrick);

                        VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;

                        if (!string.IsNullOrEmpty(VM.CurrentModel.SerialNo))
                        {
                            VM.IsItemSaved = true;
                        }
                        else
                        {
                            VM.IsItemSaved = false;
                        }

                        containerControl.DataContext = VM;
                        ActiveControls.Add(containerControl);
                        ContentPanel.Children.Add(containerControl);
                        break;
                    case "Anomaly Inspection":
                        // Its tabs, ucAnomalyInspection and ucAnomalyPhotos, edit DetailViewModel.
                        var anomalyControl = new UserControls.AnomalyInspection.ucAnomaly();
                        foreach (var item in VM.ItemTypes)
                            if (item.Id > 0) VM.DetailViewModel.ItemTypes.Add(item);

                        // Anomaly items select their stored ItemType, whether new or existing.
                        // This branch builds no checklist view model and sets no IsItemSaved.
                        VM.DetailViewModel.SelectedItemType = VM.DetailViewModel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        anomalyControl.DataContext = VM;
                        ActiveControls.Add(anomalyControl);
                        ContentPanel.Children.Add(anomalyControl);
                        break;
                    case "Anomaly Visual Inspection":
                        // Its tabs: ucAddEditVisualInspection edits DetailViewModel (with the anomaly
                        // visual item types), the checklist tab ChecklistViewModel once the item is saved.
                        var anomalyVisualControl = new UserControls.AnomalyInspection.ucAnomalyVisual();
                        // This branch selects from ItemTypesAnomalyVisual and does not copy
                        // ItemTypes into the detail list. IsItemSaved follows the same SerialNo
                        // rule in a single expression.
                        VM.DetailViewModel.SelectedItemTypeAnomalyVisual = VM.DetailViewModel.ItemTypesAnomalyVisual.FirstOrDefault(x => x.ItemTypeID == VM.CurrentModel.ItemType);
                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        VM.ChecklistViewModel = new InspectionChecklistViewModel(CommonMethods.CopyTo<InspectionItemModel>(VM.CurrentModel));
                        VM.ChecklistViewModel.OnItemSaved += OnSaved;
                        VM.ChecklistViewModel.OnItemSynced += OnSynced;
                        VM.IsItemSaved = !string.IsNullOrEmpty(VM.CurrentModel.SerialNo);

                        anomalyVisualControl.DataContext = VM;
                        ActiveControls.Add(anomalyVisualControl);
                        ContentPanel.Children.Add(anomalyVisualControl);
                        break;
                    default:
                        // The tabbed editor for categories without a dedicated form. Tab selection
                        // is deferred: the Loaded handler queues work at Loaded priority, so it
                        // runs once the tab items exist. It then selects the item's own category,
                        // or the first selected category for a new item.
                        var uc = new UserControls.ucAddEditItemInspection();
                        uc.DataContext = VM;
                        uc.Loaded += (s, args) =>
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Select the correct tab as soon as we have real values
                                VM.SelectedTabIndex = (VM.CurrentModel != null && VM.CurrentModel.CategoryId > 0)
                                    ? VM.CurrentModel.CategoryId
                                    : VM.SelectedCategories.FirstOrDefault().CategoryId;

                                // Materializa el layout y repinta
                                uc.tabs.UpdateLayout();
                                uc.tabs.InvalidateVisual();

                                // When the tab control's SelectedIndex differs from the category
                                // id, the id is written into the control's TabIndex. For the MPI
                                // category, SelectedIndex is also set to the MpiItems value of
                                // MpiItemsTabIndex.
                                if (uc.tabs.SelectedIndex != VM.SelectedTabIndex)
                                {
                                    uc.tabs.TabIndex = VM.SelectedTabIndex;
                                    if (VM.SelectedTabIndex == (int)EquipmentCategory.MpiItems)
                                        uc.tabs.SelectedIndex = (int)MpiItemsTabIndex.MpiItems;
                                }

                            }), System.Windows.Threading.DispatcherPriority.Loaded);
                        };

                        VM.DetailViewModel.CurrentCategory = VM.SelectedCategories.FirstOrDefault().CategoryId;

                        // Every tab gets DetailViewModel as its DataContext. A tab is collapsed
                        // when its TabIndex is not a selected category id. With selected ids 3 and
                        // 5, a tab with TabIndex 4 is collapsed and tabs 3 and 5 stay visible.
                        foreach (System.Windows.Controls.TabItem item in uc.tabs.Items)
                        {
                            item.DataContext = VM.DetailViewModel;

                            var tabIds = VM.SelectedCategories.Select(x => x.CategoryId).ToList<int>();
                            if (tabIds.Contains(Convert.ToInt32(item.TabIndex)))
                            {

                            }
                            else
                                item.Visibility = Visibility.Collapsed;
                        }

                        ActiveControls.Add(uc);
                        ContentPanel.Children.Add(uc);
                       
                        break;
                }
            }
        }

        /// <summary>
        /// Loads up to eight meeting pictures into DailyMeetingPhotos, in stored order, through
        /// GetBitmapImage_New. The slots are not reset first: with three pictures, Pic4 to Pic8
        /// keep what the view model already held, and with no pictures nothing is touched.
        /// </summary>
        private void DailyMeetingVM_OnAddEditPressed2(object sender, EventArgs e)
        {
            ContentPanel.Children.Clear();

            var VM = (DailyMeetingsViewModel)sender;

            if (VM.CurrentModel?.DailyMeetingPictures?.Any() == true)
            {
                var pictures = VM.CurrentModel.DailyMeetingPictures;

                if (pictures.Count > 0) VM.DailyMeetingPhotos.Pic1 = CommonMethods.GetBitmapImage_New(pictures[0].PicturePath, false);
                if (pictures.Count > 1) VM.DailyMeetingPhotos.Pic2 = CommonMethods.GetBitmapImage_New(pictures[1].PicturePath, false);
                if (pictures.Count > 2) VM.DailyMeetingPhotos.Pic3 = CommonMethods.GetBitmapImage_New(pictures[2].PicturePath, false);
                if (pictures.Count > 3) VM.DailyMeetingPhotos.Pic4 = CommonMethods.GetBitmapImage_New(pictures[3].PicturePath, false);
                if (pictures.Count > 4) VM.DailyMeetingPhotos.Pic5 = CommonMethods.GetBitmapImage_New(pictures[4].PicturePath, false);
                if (pictures.Count > 5) VM.DailyMeetingPhotos.Pic6 = CommonMethods.GetBitmapImage_New(pictures[5].PicturePath, false);
                if (pictures.Count > 6) VM.DailyMeetingPhotos.Pic7 = CommonMethods.GetBitmapImage_New(pictures[6].PicturePath, false);
                if (pictures.Count > 7) VM.DailyMeetingPhotos.Pic8 = CommonMethods.GetBitmapImage_New(pictures[7].PicturePath, false);

            }

            var ctrl = new UserControls.DailyMeetings.ucAddEditDailyMeeting();
            ctrl.DataContext = VM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

		/// <summary>
		/// Opens the UTM editor on the list's view model with no further preparation, pushing it so
		/// that back returns to the list.
		/// </summary>
		private void UTMInspectionVM_OnAddEditPressed2(object sender, EventArgs e)
		{
			ContentPanel.Children.Clear();

			var VM = (UTMInspectionViewModel)sender;

			var ctrl = new UserControls.UTMInspections.ucAddEditUTMInspection();
			ctrl.DataContext = VM;
			ActiveControls.Add(ctrl);
			ContentPanel.Children.Add(ctrl);
		}

        /// <summary>
        /// Dispatcher.Invoke runs the refresh on the window's thread and blocks the caller until it
        /// finishes, so the event can be raised from another thread. SyncInfo is rebuilt from
        /// CommonMethods.GetSyncInfo.
        /// </summary>
        private void OnSynced(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                viewModel.SyncInfo = CommonMethods.GetSyncInfo();
            });
        }

        /// <summary>
        /// Identical to OnSynced; saves from list, detail and checklist view models all land here.
        /// </summary>
        private void OnSaved(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                viewModel.SyncInfo = CommonMethods.GetSyncInfo();
            });
        }

        /// <summary>
        /// Called on the UI thread when a dashboard is shown, so it updates SyncInfo directly
        /// without the dispatcher.
        /// </summary>
        private void RefreshSyncCards()
        {
            if (viewModel == null) return;
            viewModel.SyncInfo = CommonMethods.GetSyncInfo();
        }

        /// <summary>
        /// Back navigation, run through the dispatcher so view models may raise it from any thread.
        /// With more than one entry, the last is removed and the new last one is shown. Example: a
        /// stack of dashboard, list and editor becomes dashboard and list, and the list is redrawn.
        /// The panel is cleared first, so only that control is left in it.
        /// </summary>
        private void OnBackPressed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                ContentPanel.Children.Clear();

                if (ActiveControls.Count > 1)
                {
                    ActiveControls.RemoveAt(ActiveControls.Count - 1);

                    Control ctrl = (Control)ActiveControls[ActiveControls.Count - 1];

                    // A dashboard taken back off the stack gets a fresh DashboardViewModel and a
                    // sync refresh instead of its old data.
                    if (ctrl.GetType() == typeof(ucDashboard))
                    {
                        var ctrl1 = (ucDashboard)ctrl;
                        var dashboardVM = new DashboardViewModel();
                        ctrl1.DataContext = dashboardVM;
                        RefreshSyncCards(); // keep tiles in sync when returning to dashboard
                        ContentPanel.Children.Add(ctrl1);
                    }
                    else
                    {
                        ContentPanel.Children.Add(ctrl);
                    }
                }
                else // Already Dashboard
                {
                    // With one entry or none, the stack is left unchanged and a new dashboard is
                    // shown without being pushed. Example: after lifting equipment has cleared the
                    // stack and pushed only its list, back from that list shows a dashboard while
                    // the list stays as the single entry.
                    var dashboardVM = new DashboardViewModel();
                    var ctrl = new ucDashboard();
                    ctrl.DataContext = dashboardVM;
                    RefreshSyncCards(); // refresh tiles whenever dashboard is restored
                    ContentPanel.Children.Add(ctrl);
                }
            });
        }

        /// <summary>
        /// The three data events are hooked before the view model becomes DataContext. Categories
        /// are loaded here, so menu handlers used before this point find an empty AllCategories.
        /// The first dashboard is then shown and becomes the bottom of the back stack.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loggingout = false;
            viewModel.OnDataFetched += OnDataFetched;
            viewModel.OnDataInitialized += OnDataInitialized;
            viewModel.OnDataRefresh += OnDataRefresh;
            this.DataContext = viewModel;

            var dashboardVM = new DashboardViewModel();
            var ctrl = new ucDashboard();
            ctrl.DataContext = dashboardVM;
            RefreshSyncCards();

            AllCategories = new Category().Get(null);
            ApplyNonHelideckCategoryMenuVisibility();

            ContentPanel.Children.Add(ctrl);
            ActiveControls.Add(ctrl);
        }

        /// <summary>
        /// Collapses the derrick, winch and crane buttons whatever the loaded categories contain.
        /// Each category reload calls it again, so the buttons stay collapsed.
        /// </summary>
        private void ApplyNonHelideckCategoryMenuVisibility()
        {
			btnDerrickInspection.Visibility = Visibility.Collapsed;
	        btnWinchInspection.Visibility = Visibility.Collapsed;
	        btnCraneInspection.Visibility = Visibility.Collapsed;
		}
        

        private void OnDataRefresh(object sender, EventArgs e)
        {
            // Reloads categories on the application dispatcher; OnDataInitialized does the same on
            // this window's dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AllCategories = new Category().Get(null);
                ApplyNonHelideckCategoryMenuVisibility();
            });
        }

        // Called when sync is completed
        private void OnDataInitialized(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                AllCategories = new Category().Get(null);
                ApplyNonHelideckCategoryMenuVisibility();
            });
        }

        // called when user clicks fetch data button
        private void OnDataFetched(object sender, EventArgs e)
        {
            // A fetch replaces the data the open screens were built on, so the panel and back
            // stack are emptied before the categories are reloaded.
            Dispatcher.Invoke(() => 
            {
                ContentPanel.Children.Clear();
                ActiveControls.Clear();

                // Crítico: recargar categorías desde BD para que los ítems de menú
                // no se queden deshabilitados con la lista vacía cargada antes del fetch.
                AllCategories = new Category().Get(null);
                // The sleep blocks the UI thread for one second before the second reload. The
                // inner Dispatcher.Invoke is called from the dispatcher's own thread, so it runs
                // at once rather than being queued.
                Thread.Sleep(1000);
                Dispatcher.Invoke(() =>
                {
                    AllCategories = new Category().Get(null);
                    ApplyNonHelideckCategoryMenuVisibility();
                });

                // Called with null arguments. The guard inside finds an empty panel and allows the
                // move, and the new dashboard becomes the only stack entry.
                btnDashboard_MouseDown(null, null);
            });
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing the main window ends the application unless a logout or expiry hand-over to
            // the login form is under way.
            if (!loggingout)
                Application.Current.Shutdown();
        }
        private void btnDashboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The guard runs before anything is cleared, because it inspects the control still in
            // the panel. Afterwards the stack restarts with this dashboard as its only entry.
            if (!GuardBeforeNavigation("Dashboard")) return;

            ContentPanel.Children.Clear();
            ActiveControls.Clear();
            var dashboardVM = new DashboardViewModel();
            var ctrl = new ucDashboard();
            ctrl.DataContext = dashboardVM;
            RefreshSyncCards(); // refresh tiles on dashboard navigation
            ContentPanel.Children.Add(ctrl);
            ActiveControls.Add(ctrl);
        }
        

        private void btnItemInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The item inspection list gets every category, so its add/edit reaches the tabbed
            // default editor unless the first category is one the switch names.
            if (!GuardBeforeNavigation("Item Inspection")) return;

            ContentPanel.Children.Clear();
            var ctrl = new ucItemInspections();
            var inspectionVM = new ItemInspectionViewModel(AllCategories.ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnTestAndVisualItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Test and Visual Item")) return;

            ContentPanel.Children.Clear();
            var cats = new List<string> { "Test & Visual Items" };

            // The fetched-data check follows the panel clear, so when it fails the panel stays
            // empty while ActiveControls still ends with the previous screen.
            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            // "Load Test" is added unless the organization name is empty or equals one fixed name,
            // ignoring case. The filter below compares names exactly, without Trim, unlike most
            // handlers.
            if (!string.IsNullOrEmpty(Globals.CurrentOrganization.Organization) && !Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor"))
                cats.Add("Load Test");

            var ctrl = new ucTestAndVisual();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => cats.Contains(y.CategoryName)).ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Follows the common list pattern: guard, clear the panel, require fetched client, rig and
        /// job ids, then build a list view model for one trimmed category name and push its
        /// control.
        /// </summary>
        private void btnQurantineItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Qurantine Items")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucItemInspections();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "Quarantine Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Same pattern as the quarantine list, for the category named "Rejected Items".
        /// </summary>
        private void btnRejectedItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Rejected Items")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucItemInspections();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "Rejected Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Corrective actions use their own view model, with no category filter. Its add/edit opens
        /// the corrective action editor through CorActionVM_OnAddEditPressed.
        /// </summary>
        private void btnCorrectiveActions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Corrective Actions")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucCorrectiveActions();

            var corActionsVM = new CorrectiveActionsViewModel();
            corActionsVM.OnAddEditPressed += CorActionVM_OnAddEditPressed;
            corActionsVM.OnDeleteClick += CorActionVM_OnDeleteClick;
            corActionsVM.OnSaved += OnSaved;
            corActionsVM.OnSynced += OnSynced;
            corActionsVM.OnBackPressed += OnBackPressed;
            ctrl.DataContext = corActionsVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            Logout();
        }

        /// <summary>
        /// Dispatches on the lower-cased menu header. The panel is cleared before the switch, so
        /// handlers called from here, such as btnHelideck_MouseDown, find nothing in the panel and
        /// their guard allows the move. Entries built inline here skip the fetched-data check that
        /// the button handlers make.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ContentPanel.Children.Clear();

            MenuItem mnu = (MenuItem)sender;

            switch (mnu.Header.ToString().ToLower())
            {
                case "helideck":
                    btnHelideck_MouseDown(null, null);
                    break;
                case "corrective actions":
                    var ctrl = new ucCorrectiveActions();

                    var corActionsVM = new CorrectiveActionsViewModel();
                    corActionsVM.OnAddEditPressed += CorActionVM_OnAddEditPressed;
                    corActionsVM.OnDeleteClick += CorActionVM_OnDeleteClick;
                    corActionsVM.OnSaved += OnSaved;
                    corActionsVM.OnSynced += OnSynced;
                    corActionsVM.OnBackPressed += OnBackPressed;
                    ctrl.DataContext = corActionsVM;
                    ActiveControls.Add(ctrl);
                    ContentPanel.Children.Add(ctrl);
                    break;
                case "derrick":
                    var ctrlDerrick = new ucDerrickItems();

                    var inspectionVMDerrick = new ItemInspectionViewModel(AllCategories
                        .Where(x => x.CategoryName.Trim() == "Derrick Survey Inspection").ToList());
                    inspectionVMDerrick.OnItemSaved += OnSaved;
                    inspectionVMDerrick.OnItemSynced += OnSynced;
                    inspectionVMDerrick.OnBackPressed += OnBackPressed;
                    inspectionVMDerrick.OnAddEditPressed += inspectionVM_OnAddEditPressed;

                    ctrlDerrick.DataContext = inspectionVMDerrick;

                    ActiveControls.Add(ctrlDerrick);
                    ContentPanel.Children.Add(ctrlDerrick);
                    break;
                case "item inspection":
                    var ctrl1 = new ucItemInspections();
                    var inspectionVM = new ItemInspectionViewModel(AllCategories.ToList());

                    inspectionVM.OnItemSaved += OnSaved;
                    inspectionVM.OnItemSynced += OnSynced;
                    inspectionVM.OnBackPressed += OnBackPressed;
                    inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                    ctrl1.DataContext = inspectionVM;
                    ActiveControls.Add(ctrl1);
                    ContentPanel.Children.Add(ctrl1);
                    break;
                // This entry shows a fresh dashboard without touching ActiveControls.
                case "dashboard":
                    var dashboardVM = new DashboardViewModel();
                    var ctrl2 = new ucDashboard();
                    ctrl2.DataContext = dashboardVM;
                    RefreshSyncCards();
                    ContentPanel.Children.Add(ctrl2);
                    break;
                case "test and visual items":
                    var ctrlVisualTesting = new ucTestAndVisual();

                    var inspectionVisualTestingVM = new ItemInspectionViewModel(AllCategories
                        .Where(y => y.CategoryName.Trim() == "Test & Visual Items" || y.CategoryName.Trim() == "Load Test").ToList());

                    inspectionVisualTestingVM.OnItemSaved += OnSaved;
                    inspectionVisualTestingVM.OnItemSynced += OnSynced;
                    inspectionVisualTestingVM.OnBackPressed += OnBackPressed;
                    inspectionVisualTestingVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                    ctrlVisualTesting.DataContext = inspectionVisualTestingVM;
                    ActiveControls.Add(ctrlVisualTesting);
                    ContentPanel.Children.Add(ctrlVisualTesting);

                    break;
                case "quarantine items":
                    var ctrl3 = new ucItemInspections();
                    var inspectionVM1 = new ItemInspectionViewModel(AllCategories.Where(y => y.CategoryName.Trim() == "Quarantine Items").ToList());

                    inspectionVM1.OnItemSaved += OnSaved;
                    inspectionVM1.OnItemSynced += OnSynced;
                    inspectionVM1.OnBackPressed += OnBackPressed;
                    inspectionVM1.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                    ctrl3.DataContext = inspectionVM1;
                    ActiveControls.Add(ctrl3);
                    ContentPanel.Children.Add(ctrl3);
                    break;
                case "rejected items":
                    var ctrl4 = new ucItemInspections();
                    var inspectionVM2 = new ItemInspectionViewModel(AllCategories.Where(y => y.CategoryName.Trim() == "Rejected Items").ToList());

                    inspectionVM2.OnItemSaved += OnSaved;
                    inspectionVM2.OnItemSynced += OnSynced;
                    inspectionVM2.OnBackPressed += OnBackPressed;
                    inspectionVM2.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                    ctrl4.DataContext = inspectionVM2;
                    ActiveControls.Add(ctrl4);
                    ContentPanel.Children.Add(ctrl4);
                    break;
                case "dye pen":
                    btnDyePenItems_MouseDown(null, null);
                    break;
                case "visual":
                    btnVisualItems_MouseDown(null, null);
                    break;
                case "planned inspection":
                    btnPRV_MouseDown(null, null);
                    break;
                case "mpis":
                    btnMpisItems_MouseDown(null, null);
                    break;
                case "eddy current":
                    btnEddyCurrentItems_MouseDown(null, null);
                    break;
                case "standard types":
                    // The reference data screens below are shown without being pushed onto
                    // ActiveControls. Their back event still goes through OnBackPressed, which
                    // pops the current top of the stack.
                    var ctrl5 = new ucStandardTypes();
                    var vm = new StandardTypeViewModel();

                    vm.OnBackPressed += OnBackPressed;
                    ctrl5.DataContext = vm;
                    ContentPanel.Children.Add(ctrl5);
                    break;
                case "standards":
                    var ctrl6 = new ucStandards();
                    var vm2 = new StandardsViewModel(null);
                    vm2.OnBackPressed += OnBackPressed;
                    ctrl6.DataContext = vm2;
                    ContentPanel.Children.Add(ctrl6);
                    break;
                case "item types":
                    var ctrl7 = new ucItemTypes();
                    var vm3 = new ItemTypeViewModel(null);
                    vm3.OnBackPressed += OnBackPressed;
                    ctrl7.DataContext = vm3;
                    ContentPanel.Children.Add(ctrl7);
                    break;
                case "well":
                    // Shows a no-rights notice. When the stack holds anything, OnBackPressed then
                    // redraws a screen into the panel cleared above.
                    var msgbox = new frmMessageBox
                    {
                        Message = "You dont have rights to view these records",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                    };
                    msgbox.ShowDialog();
                    if (ActiveControls.Count > 0)
                    {
                        OnBackPressed(null, null);
                    }
                    break;
                case "pipe detail":
                    var ctrl9 = new ucPipeDetails();
                    var vmPipe = new PipeDetailViewModel();
                    vmPipe.OnBackPressed += OnBackPressed;
                    ctrl9.DataContext = vmPipe;
                    ContentPanel.Children.Add(ctrl9);
                    break;
                case "daily meeting":
                    var ctrlDaily = new UserControls.DailyMeetings.ucDailyMeetings();
                    var vmDaily = new DailyMeetingsViewModel();
                    vmDaily.OnBackPressed += OnBackPressed;
                    ctrlDaily.DataContext = vmDaily;
                    ContentPanel.Children.Add(ctrlDaily);
                    break;
                case "pipe item inspection tool":
                    var ctrl10 = new ucPipeItemInspectionTools();
                    var vmPipeItem = new PipeItemInspectionToolViewModel();
                    vmPipeItem.OnBackPressed += OnBackPressed;
                    ctrl10.DataContext = vmPipeItem;
                    ContentPanel.Children.Add(ctrl10);
                    break;
                case "location":
                    var ctrl11 = new ucLocations();
                    var vm4 = new LocationViewModel(false);
                    vm4.OnBackPressed += OnBackPressed;
                    ctrl11.DataContext = vm4;
                    ContentPanel.Children.Add(ctrl11);
                    break;
                case "daily report":
                    btnDailyMeetings_MouseDown(null, null);
                    break;
                case "manufacturer":
                    var ctrl12 = new ucItemTypeManufacturers();
                    var vm5 = new ItemTypeManufacturerViewModel(null);
                    vm5.OnBackPressed += OnBackPressed;
                    ctrl12.DataContext = vm5;
                    ContentPanel.Children.Add(ctrl12);
                    break;
                case "logs":
                    // The menu is hidden before the modal dialog opens, so it does not stay over
                    // the window while the dialog runs.
                    var logForm = new frmErrorLogs();
                    MenuPanel.Visibility = Visibility.Hidden;
                    logForm.ShowDialog();
                    break;
                case "backup/restore":
                    var backupForm = new frmBackupRestore();
                    MenuPanel.Visibility = Visibility.Hidden;
                    backupForm.ShowDialog();
                    break;
                // Reached with the panel already cleared, which is the case in which Logout's
                // cancel path redraws the previous screen.
                case "logout":
                    Logout();
                    break;
            }

            // Every entry ends with the menu hidden, including those whose own handler returned
            // early.
            MenuPanel.Visibility = Visibility.Hidden;
        }

        private void btnDyePenItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The label given to the guard is "Dashboard"; the label is only passed on to
            // CanNavigateAway.
            if (!GuardBeforeNavigation("Dashboard")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucDyePenItems();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "Dye pen Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Same pattern as the other single-category lists, for "MPI Items".
        /// </summary>
        private void btnMpisItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("MPIS Items")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucMPISItems();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "MPI Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Same pattern as the other single-category lists, for "Eddy Current Items".
        /// </summary>
        private void btnEddyCurrentItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Eddy Current Items")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucEddyCurrentItems();

            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "Eddy Current Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnDerrickInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When no trimmed category name matches, nothing happens: the panel keeps its content
            // and nothing is pushed.
            if (!GuardBeforeNavigation("Derrick Inspection")) return;

            if (AllCategories.Where(x => x.CategoryName.Trim() == "Derrick Survey Inspection").ToList().Count() > 0)
            {
                ContentPanel.Children.Clear();
                var ctrlDerrick = new ucDerrickItems();

                var inspectionVMDerrick = new ItemInspectionViewModel(AllCategories
                    .Where(x => x.CategoryName.Trim() == "Derrick Survey Inspection").ToList());

                if (inspectionVMDerrick != null)
                {
                    inspectionVMDerrick.OnItemSaved += OnSaved;
                    inspectionVMDerrick.OnItemSynced += OnSynced;
                    inspectionVMDerrick.OnBackPressed += OnBackPressed;
                    inspectionVMDerrick.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                }

                ctrlDerrick.DataContext = inspectionVMDerrick;

                ActiveControls.Add(ctrlDerrick);
                ContentPanel.Children.Add(ctrlDerrick);
            }
        }

        private void btnWinchInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // No check that the category exists and no fetched-data check; when the category is
            // absent, the list view model receives an empty list.
            if (!GuardBeforeNavigation("Winch Inspection")) return;

            ContentPanel.Children.Clear();
            var ctrlWinch = new ucWinchItems();

            var inspectionVMWinch = new ItemInspectionViewModel(AllCategories
                .Where(x => x.CategoryName.Trim() == "Winch Inspection").ToList());
            inspectionVMWinch.OnItemSaved += OnSaved;
            inspectionVMWinch.OnItemSynced += OnSynced;
            inspectionVMWinch.OnBackPressed += OnBackPressed;
            inspectionVMWinch.OnAddEditPressed += inspectionVM_OnAddEditPressed;

            ctrlWinch.DataContext = inspectionVMWinch;
            ActiveControls.Add(ctrlWinch);
            ContentPanel.Children.Add(ctrlWinch);

        }

        private void btnCraneInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same as the winch handler, for the category named "Crane Inspection".
            if (!GuardBeforeNavigation("Crane Inspection")) return;

            ContentPanel.Children.Clear();
            var ctrlWinch = new ucCraneItems();

            var inspectionVMCrane = new ItemInspectionViewModel(AllCategories
                .Where(x => x.CategoryName.Trim() == "Crane Inspection").ToList());
            inspectionVMCrane.OnItemSaved += OnSaved;
            inspectionVMCrane.OnItemSynced += OnSynced;
            inspectionVMCrane.OnBackPressed += OnBackPressed;
            inspectionVMCrane.OnAddEditPressed += inspectionVM_OnAddEditPressed;

            ctrlWinch.DataContext = inspectionVMCrane;
            ActiveControls.Add(ctrlWinch);
            ContentPanel.Children.Add(ctrlWinch);
        }

        private void btnPRV_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The panel is cleared only once both checks pass, so a failed fetched-data check
            // leaves the current screen in place. A missing category does nothing at all.
            if (!GuardBeforeNavigation("PRV")) return;

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
            }
            else if (AllCategories.Where(x => x.CategoryName.Trim() == "Planned Inspection").ToList().Count() > 0)
            {
                ContentPanel.Children.Clear();
                var ctrlDailyInspection = new ucInspectionPlanned();

                var inspectionVMDerrick = new ItemInspectionViewModel(AllCategories
                    .Where(x => x.CategoryName.Trim() == "Planned Inspection").ToList());

                if (inspectionVMDerrick != null)
                {
                    inspectionVMDerrick.OnItemSaved += OnSaved;
                    inspectionVMDerrick.OnItemSynced += OnSynced;
                    inspectionVMDerrick.OnBackPressed += OnBackPressed;
                    inspectionVMDerrick.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                }

                ctrlDailyInspection.DataContext = inspectionVMDerrick;

                ActiveControls.Add(ctrlDailyInspection);
                ContentPanel.Children.Add(ctrlDailyInspection);
            }
        }

        private void btnAuditActionTracker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Audit actions reuse CorrectiveActionsViewModel, filtered by the id of the category
            // type named "Audit", or 0 when that type is not found. Its add/edit goes to
            // CorActionVM_OnAddEditPressed2, which opens the audit tracker editor.
            if (!GuardBeforeNavigation("Audit Action Tracker")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }
            var ctrl = new ucAuditActions();

            var auditActionType = new CategoryType().Get(null).FirstOrDefault(x => x.CategoryTypeName == "Audit");
            var auditActionsVM = new CorrectiveActionsViewModel(auditActionType?.CategoryTypeId ?? 0);

            auditActionsVM.OnAddEditPressed += CorActionVM_OnAddEditPressed2;
            auditActionsVM.OnDeleteClick += CorActionVM_OnDeleteClick;
            auditActionsVM.OnSaved += OnSaved;
            auditActionsVM.OnSynced += OnSynced;
            auditActionsVM.OnBackPressed += OnBackPressed;
            ctrl.DataContext = auditActionsVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);

            
        }

        private void btnRopeAccessInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A missing category produces the unavailable notice rather than the fetch-data one.
            // No fetched-data check runs here.
            if (!GuardBeforeNavigation("Rope Access")) return;

            ContentPanel.Children.Clear();

            if (!AllCategories.Any(y => y.CategoryName.Trim() == "Rope Access Inspection"))
            {
                var msgbox = new frmMessageBox
                {
                    Message = "This inspection type is currently unavailable. Please reach out to the Product Administrator for assistance.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucRopeAccess();
            var ropeVM = new ItemInspectionViewModel(AllCategories
                .Where(x => x.CategoryName.Trim() == "Rope Access Inspection").ToList());

            ropeVM.OnItemSaved += OnSaved;
            ropeVM.OnItemSynced += OnSynced;
            ropeVM.OnBackPressed += OnBackPressed;
            ropeVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = ropeVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnAnomly_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Neither the navigation guard nor the fetched-data check runs here. A missing
            // category leaves the screen untouched.
            if (AllCategories.Where(x => x.CategoryName.Trim() == "Anomaly Inspection").ToList().Count() > 0)
            {
                ContentPanel.Children.Clear();
                var ctrlDailyInspection = new ucAddEditAnomalyInspections();

                var inspectionVMDerrick = new ItemInspectionViewModel(AllCategories
                    .Where(x => x.CategoryName.Trim() == "Anomaly Inspection").ToList());

                if (inspectionVMDerrick != null)
                {
                    inspectionVMDerrick.OnItemSaved += OnSaved;
                    inspectionVMDerrick.OnItemSynced += OnSynced;
                    inspectionVMDerrick.OnBackPressed += OnBackPressed;
                    inspectionVMDerrick.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                }

                ctrlDailyInspection.DataContext = inspectionVMDerrick;

                ActiveControls.Add(ctrlDailyInspection);
                ContentPanel.Children.Add(ctrlDailyInspection);
            }
        }

        private void btnAnomalyVisualInspection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same flow as btnAnomly_MouseDown, for "Anomaly Visual Inspection"; its add/edit
            // reaches the ucAnomalyVisual branch.
            if (AllCategories.Where(x => x.CategoryName.Trim() == "Anomaly Visual Inspection").ToList().Count() > 0)
            {
                ContentPanel.Children.Clear();
                var ctrlAnomalyInspection = new ucAnomalyVisualInspectionsData();

                var anomalyInspectionVM = new ItemInspectionViewModel(AllCategories
                    .Where(x => x.CategoryName.Trim() == "Anomaly Visual Inspection").ToList());

                if (anomalyInspectionVM != null)
                {
                    anomalyInspectionVM.OnItemSaved += OnSaved;
                    anomalyInspectionVM.OnItemSynced += OnSynced;
                    anomalyInspectionVM.OnBackPressed += OnBackPressed;
                    anomalyInspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
                }

                ctrlAnomalyInspection.DataContext = anomalyInspectionVM;

                ActiveControls.Add(ctrlAnomalyInspection);
                ContentPanel.Children.Add(ctrlAnomalyInspection);
            }
        }

        private void btnDailyMeetings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Daily meetings have their own view model and add/edit handler, which loads the
            // meeting pictures before showing the editor.
            if (!GuardBeforeNavigation("Daily Meetings")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new UserControls.DailyMeetings.ucDailyMeetings();

            var dailyMeetingsVM = new DailyMeetingsViewModel();
            dailyMeetingsVM.OnItemSaved += OnSaved;
            dailyMeetingsVM.OnItemSynced += OnSynced;
            dailyMeetingsVM.OnBackPressed += OnBackPressed;
            dailyMeetingsVM.OnAddEditPressed += DailyMeetingVM_OnAddEditPressed2;
            ctrl.DataContext = dailyMeetingsVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

		private void btnUTMInspection_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Uses UTMInspectionViewModel with its own add/edit handler. Like the anomaly
			// handlers, it runs neither the guard nor the fetched-data check.
			if (AllCategories.Where(x => x.CategoryName.Trim() == "UTM").ToList().Count() > 0)
			{
				ContentPanel.Children.Clear();
				var ctrlUTMInspection = new ucUTMInspectionsData();

				var utmInspectionViewModel = new UTMInspectionViewModel(AllCategories.Where(x => x.CategoryName.Trim() == "UTM").ToList());

				if (utmInspectionViewModel != null)
				{
					utmInspectionViewModel.OnItemSaved += OnSaved;
					utmInspectionViewModel.OnItemSynced += OnSynced;
					utmInspectionViewModel.OnBackPressed += OnBackPressed;
					utmInspectionViewModel.OnAddEditPressed += UTMInspectionVM_OnAddEditPressed2;
				}

				ctrlUTMInspection.DataContext = utmInspectionViewModel;

				ActiveControls.Add(ctrlUTMInspection);
				ContentPanel.Children.Add(ctrlUTMInspection);
			}
		}

		private void btnVisualItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the other single-category lists, for "Visual Inspection Items".
            if (!GuardBeforeNavigation("Visual Items")) return;

            ContentPanel.Children.Clear();

            if (Globals.CurrentOrganization == null || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucVisualItems();
            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "Visual Inspection Items").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnUltraSonicItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A missing ultrasonic category produces the unavailable notice. No fetched-data check
            // runs.
            if (!GuardBeforeNavigation("UltraSonic Items")) return;

            ContentPanel.Children.Clear();

            if (!AllCategories.Any(y => y.CategoryName.Trim() == "ULTRASONIC FLAW INSPECTION"))
            {
                var msgbox = new frmMessageBox
                {
                    Message = "This inspection type is currently unavailable. Please reach out to the Product Administrator for assistance.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucUltraSonicItems();
            var inspectionVM = new ItemInspectionViewModel(AllCategories
                .Where(y => y.CategoryName.Trim() == "ULTRASONIC FLAW INSPECTION").ToList());

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;
            ctrl.DataContext = inspectionVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnContainerItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same flow as the ultrasonic list, for "Container Inspection"; its add/edit reaches
            // the container branch, which loads equipment.
            if (!GuardBeforeNavigation("Container Inspection")) return;

            ContentPanel.Children.Clear();

            if (!AllCategories.Any(y => y.CategoryName.Trim() == "Container Inspection"))
            {
                var msgbox = new frmMessageBox
                {
                    Message = "This inspection type is currently unavailable. Please reach out to the Product Administrator for assistance.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucContainerItems();
            var containerVM = new ItemInspectionViewModel(AllCategories
                .Where(x => x.CategoryName.Trim() == "Container Inspection").ToList());

            containerVM.OnItemSaved += OnSaved;
            containerVM.OnItemSynced += OnSynced;
            containerVM.OnBackPressed += OnBackPressed;
            containerVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;

            ctrl.DataContext = containerVM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnLiftingEquipment_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The stack is cleared, so the lifting list becomes its only entry. Both winch and
            // crane categories must exist. Winch is listed first, which makes it the first
            // selected category and the editor's fallback category for new items. FormTitle is the
            // marker inspectionVM_OnAddEditPressed uses to choose the lifting editor.
            if (!GuardBeforeNavigation("Lifting Equipment")) return;

            ContentPanel.Children.Clear();
            ActiveControls.Clear();

            var winchCategory = AllCategories.FirstOrDefault(c => c.CategoryName == "Winch Inspection");
            var craneCategory = AllCategories.FirstOrDefault(c => c.CategoryName == "Crane Inspection");

            if (winchCategory == null || craneCategory == null)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Winch or Crane inspection categories are not available.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new ucLiftingEquipment();
            var categories = new List<CategoryModel> { winchCategory, craneCategory };

            var inspectionVM = new ItemInspectionViewModel(categories);
            inspectionVM.FormTitle = "Lifting Equipment";

            inspectionVM.OnItemSaved += OnSaved;
            inspectionVM.OnItemSynced += OnSynced;
            inspectionVM.OnBackPressed += OnBackPressed;
            inspectionVM.OnAddEditPressed += inspectionVM_OnAddEditPressed;

            ctrl.DataContext = inspectionVM;

            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        /// <summary>
        /// Opens the helideck editor on the list's view model and pushes it, so that back returns
        /// to the list.
        /// </summary>
        private void HelideckVM_OnAddEditPressed(object sender, EventArgs e)
        {
            ContentPanel.Children.Clear();
            
            var VM = (HelideckViewModel)sender;

            var ctrl = new UserControls.HeliDeck.ucAddHeliDeck();
            ctrl.DataContext = VM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void btnHelideck_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!GuardBeforeNavigation("Helideck")) return;

            ContentPanel.Children.Clear();

            // Ensure we have a valid organization context (session can be stale/null after restart
            // or if user never hit Fetch Data in this session). Reload from DB as a fallback.
            new FetchDataDetailsSession().Get();
            if (Globals.CurrentOrganization == null || !(Globals.CurrentOrganization.OrganizationId > 0))
            {
                // When the session holds no usable organization, the first stored organization
                // setting takes its place. The check that follows also requires OrganizationId
                // above zero, which is stricter than the other handlers.
                var orgList = new OrganizationSetting().Get(null);
                if (orgList != null && orgList.Count > 0)
                    Globals.CurrentOrganization = orgList.FirstOrDefault();
            }

            if (Globals.CurrentOrganization == null || Globals.CurrentOrganization.OrganizationId <= 0 || FetchDataParam.clientId == 0 || FetchDataParam.rigId == 0 || FetchDataParam.jobNo == 0)
            {
                var msgbox = new frmMessageBox
                {
                    Message = "Kindly Fetch the Client/Rig/Job Data First.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            var ctrl = new UserControls.ucHelidecks();

            var VM = new HelideckViewModel();

            VM.OnItemSaved += OnSaved;
            VM.OnItemSynced += OnSynced;
            VM.OnBackPressed += OnBackPressed;
            VM.OnAddEditPressed += HelideckVM_OnAddEditPressed;
            ctrl.DataContext = VM;
            ActiveControls.Add(ctrl);
            ContentPanel.Children.Add(ctrl);
        }

        private void UserGuidePdfBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opening the guide is handed entirely to OpenUserGuidePdf.
            OpenUserGuidePdf openUserGuidePdf = new OpenUserGuidePdf();
            openUserGuidePdf.OpenPdfForUserGuide();
        }


        private void btnDownloadLatestVersion_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Builds a changelog address carrying the LatestVersion setting as a query value.
                // It opens with UseShellExecute, so the system's default handler receives the
                // address instead of Process.Start trying to run it as a program. A failure shows
                // the exception message.
                string url = "https://userguide.example/UserManual/changelog?version=" + LiftingGear_Windows.Properties.Settings.Default.LatestVersion;

                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Oops! Couldn't open the link: " + ex.Message);
            }
        }

        private bool GuardBeforeNavigation(string actionName)
        {
            // Only the first FrameworkElement in ContentPanel is inspected. If its DataContext is
            // an ItemInspectionViewModel, CanNavigateAway decides, given the action label; any
            // other content, or an empty panel, allows navigation. Callers must run it before
            // clearing the panel, or there is nothing left to ask.
            FrameworkElement current = ContentPanel.Children.OfType<FrameworkElement>().FirstOrDefault();
            ItemInspectionViewModel vm = current?.DataContext as ItemInspectionViewModel;
            return vm == null || vm.CanNavigateAway(actionName);
        }

        private void ColorCodes_Click(object sender, MouseButtonEventArgs e)
        {
            // Passes this window to the view model, which opens the equipment colour editor.
            viewModel.OpenEditEquipmentColors(this);
        }
    }
}
