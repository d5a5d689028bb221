/*
 * Code-behind for the planned inspection checklist, whose sections are shown as tabs bound to an
 * InspectionChecklistViewModel. Tab changes are acted on only after the view model reports
 * IsLoaded, and loading the control selects the first section.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for usPlannedInspectionCheckList.xaml
    /// </summary>
    public partial class usPlannedInspectionCheckList : UserControl
    {
        public usPlannedInspectionCheckList()
        {
            InitializeComponent();
        }

        private void SectionTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var obj = (InspectionChecklistViewModel)DataContext;
            // Selection events raised while the checklist is still being built are ignored.
            if (obj.IsLoaded)
            {
                TabControl lstBox = (TabControl)sender;
                TabControl tab = (TabControl)e.OriginalSource;
                if (e.RemovedItems.Count > 0)
                {
                    // RemovedItems holds the tab being left, as an InspectionPromptTabItem, and it
                    // is empty on the first selection, so this branch is skipped then.
                    var tabItem = (InspectionPromptTabItem)e.RemovedItems[0];
                    var prompts = tabItem.InspectionSection.Prompts;
                    foreach (var item in prompts)
                    {
                        var result = item.InspectionPrompt.PromptText;
                        var comments = item.PromptResult.Comments;
                        var poNumber = item.PromptResult.CertNumber;
                        var localPromptDate = item.PromptResult.ResultDate;
                    }

                }
            }
        }


        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var obj = (InspectionChecklistViewModel)DataContext;
            if (obj != null && obj.IsLoaded)
            {
                // Index 0 opens the first section tab when the control appears with a checklist
                // that is already loaded, and a null data context skips this step.
                SectionTab.SelectedIndex = 0;
            }
        }
    }
}
