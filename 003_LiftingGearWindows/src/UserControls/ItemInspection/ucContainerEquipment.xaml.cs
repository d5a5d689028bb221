/*
 * Builds the container equipment screen from its XAML markup through InitializeComponent. The grid
 * cell change, cell edit ending and combo box load handlers take no action, so those events keep
 * only WPF's default behavior.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    /// <summary>
    /// Interaction logic for ucContainerEquipment.xaml
    /// </summary>
    public partial class ucContainerEquipment : UserControl
        {
        public ucContainerEquipment()
            {
            InitializeComponent();
            }

        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
            {
            }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
            {
            }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
            {

            }
        }
    }
