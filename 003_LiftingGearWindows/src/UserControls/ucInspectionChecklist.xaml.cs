/*
 * Code-behind for the sectioned inspection checklist, which shows one tab per section for an
 * InspectionChecklistViewModel. Both handlers act only once the view model reports IsLoaded, so
 * they ignore events raised while the data is still being bound. On load the first section tab is
 * selected. When the user leaves a tab, the handler walks that section's prompts and reads each
 * prompt's text and its result's comments, certificate number and date.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionChecklist.xaml
    /// </summary>
    public partial class ucInspectionChecklist : UserControl
    {

        public ucInspectionChecklist()
        {
            InitializeComponent();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext != null)
            {
            }

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as InspectionChecklistViewModel;
            if (viewModel != null)
            {
                if (viewModel.IsLoaded)
                {
                    var tab = (TabControl)sender;
                    var srcTab = (TabControl)e.OriginalSource;

                    // RemovedItems is empty on the very first selection, when no tab was selected
                    // before. Otherwise its first entry is the tab being left, not the one being
                    // opened.
                    if (e.RemovedItems.Count > 0)
                    {
                        var selectedTabItem = (InspectionPromptTabItem)e.RemovedItems[0];
                        var prompts = selectedTabItem.InspectionSection.Prompts;
                        foreach (var item in prompts)
                        {
                            var promptName = item.InspectionPrompt.PromptText;
                            var promptComments = item.PromptResult.Comments;
                            var promptCertificate = item.PromptResult.CertNumber;
                            var promptDate = item.PromptResult.ResultDate;
                        }
                    }

                }
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as InspectionChecklistViewModel;
            if (viewModel != null)
            {
                if (viewModel.IsLoaded)
                {
                    // This selects the first section so a section is always shown when the
                    // checklist opens.
                    SectionTab.SelectedIndex = 0;
                }
            }

        }

    }
}
