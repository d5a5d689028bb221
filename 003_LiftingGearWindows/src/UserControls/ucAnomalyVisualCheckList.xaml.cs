/*
 * Code-behind for a checklist control whose data context is an InspectionChecklistViewModel and
 * whose SectionTab shows one tab per inspection section. When the view model reports IsLoaded,
 * loading the control selects the first section tab. Changing tabs then walks the prompts of the
 * section being left and reads each prompt's text and its result comments, cert number and date.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Classes;
using Microsoft.Win32;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisualCheckList.xaml
    /// </summary>
    public partial class ucAnomalyVisualCheckList : UserControl
    {
        public ucAnomalyVisualCheckList()
        {
            InitializeComponent();
        }

        private void SectionTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (InspectionChecklistViewModel)this.DataContext;
            // Tab changes that happen before the view model is loaded are ignored.
            if (viewModel.IsLoaded)
            {
                var SectionTab = ((TabControl)sender);
                var TabSender = ((TabControl)e.OriginalSource);
                // RemovedItems is empty when nothing was selected before, so this path runs only
                // when the user leaves an existing tab.
                if (e.RemovedItems.Count > 0)
                {
                    // The tab being left is expected to be an InspectionPromptTabItem, since the
                    // cast gives access to its section's prompts.
                    var TabItem = (InspectionPromptTabItem)e.RemovedItems[0];

                    var promptList = TabItem.InspectionSection.Prompts;
                    foreach (var prompt in promptList)
                    {
                        var promptText = prompt.InspectionPrompt.PromptText;
                        var comments = prompt.PromptResult.Comments;
                        var certNumber = prompt.PromptResult.CertNumber;
                        var resultDate = prompt.PromptResult.ResultDate;
                    }

                }

            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InspectionChecklistViewModel viewModel = (InspectionChecklistViewModel)this.DataContext;
            // With no view model, or one not yet loaded, the tab selection is left as the markup
            // and bindings set it.
            if (viewModel != null && viewModel.IsLoaded)
            {
                //seccion load event  go to first page
                SectionTab.SelectedIndex = 0;
            }
        }
    }
}
