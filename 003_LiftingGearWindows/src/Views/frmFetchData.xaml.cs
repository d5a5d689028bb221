/*
 * Window whose code-behind has effect only through the title bar close event, which calls Close.
 * The Loaded and button click handlers have no statements.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;


namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmFetchData.xaml
    /// </summary>
    public partial class frmFetchData : Window
    {
        public frmFetchData()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            // Closing here ends a ShowDialog call made by whichever code opened this window.
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
