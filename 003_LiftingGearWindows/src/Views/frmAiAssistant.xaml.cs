using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Shows the AI wording beside the user's own text. Its DataContext is the
    /// CorrectiveActionsViewModel, whose AcceptAi, RegenerateAi and CancelAi commands the buttons
    /// run.
    /// </summary>
    public partial class frmAiAssistant : Window
    {
        public frmAiAssistant()
        {
            InitializeComponent();
        }

        // Accept and Cancel also close the window; Regenerate keeps it open.
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
