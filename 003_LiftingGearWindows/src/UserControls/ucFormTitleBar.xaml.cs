/*
 * Reusable title bar for forms. It shows a caption in a label and raises OnCloseClick when the
 * close icon is pressed, so the hosting form decides how to close.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucFormTitleBar.xaml
    /// </summary>
    public partial class ucFormTitleBar : UserControl
    {
        public event EventHandler OnCloseClick;
        /// <summary>
        /// The getter calls ToString on the label's content, so the label must hold content before
        /// Title is read.
        /// </summary>
        public string Title { get { return lblTitle.Content.ToString(); }
            set { lblTitle.Content = value; }
        }
        public ucFormTitleBar()
        {
            InitializeComponent();
        }
        private void icoClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Sender and args are both null, so handlers should not rely on them. With no
            // subscribers, the ?. makes this call do nothing.
            OnCloseClick?.Invoke(null, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
