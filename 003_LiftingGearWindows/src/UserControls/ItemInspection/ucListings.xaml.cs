/*
 * Code-behind for the listings screen that only builds its layout from the XAML markup through
 * InitializeComponent, adding no event handling of its own.
 */
namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    using System.Windows;
    using System.Windows.Controls;
    using LiftingGear_Windows.ViewModels.ItemInspection;

    /// <summary>
    /// Interaction logic for ucListings.xaml
    /// </summary>
    public partial class ucListings : UserControl
        {
        public ucListings()
            {
            InitializeComponent();
            }            
        }
    }
