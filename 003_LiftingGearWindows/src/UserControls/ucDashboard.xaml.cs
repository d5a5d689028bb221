/*
 * Code-behind for the dashboard view. It gives each generated item a staggered entrance. Each
 * ContentPresenter that an items control creates runs ContentPresenter_Loaded on load. The handler
 * slides the presenter up 20 units and fades it in. Each item's start is delayed by its
 * alternation index, so the items appear one after another instead of all at once.
 */
using LiftingGear_Windows.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDashboard.xaml
    /// </summary>
    public partial class ucDashboard : UserControl
    {
        public ucDashboard()
        {
            InitializeComponent();

        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var XResources = new De.TorstenMandelkow.MetroChart.ResourceDictionaryCollection();
            var iBrush = this.Resources["Brush1"] as System.Windows.Media.SolidColorBrush;
            var uBrush = this.Resources["Brush2"] as System.Windows.Media.SolidColorBrush;
            var rBrush = this.Resources["Brush3"] as System.Windows.Media.SolidColorBrush;
            var oBrush = this.Resources["Brush4"] as System.Windows.Media.SolidColorBrush;
        }

        private void ContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            var elem = sender as ContentPresenter;
            if (elem != null)
            {
                // An existing TranslateTransform is reused, so a presenter that loads again gets
                // no second transform. Any other transform is replaced by one that starts 20 units
                // below the item's final place.
                if (!(elem.RenderTransform is TranslateTransform))
                    elem.RenderTransform = new TranslateTransform { Y = 20 };

                // The alternation index is 0 when the parent's AlternationCount is 0, and then
                // every item starts at once. Index 3 gives a BeginTime of 300 ms, so the fourth
                // item starts just as the first finishes.
                var index = ItemsControl.GetAlternationIndex(elem);
                var Y = new DoubleAnimation
                {
                    From = 20,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(300),
                    BeginTime = TimeSpan.FromMilliseconds(100 * index),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };

                // The fade uses the same delay and length as the slide, so position and opacity
                // both settle at 100 × index + 300 ms.
                var O = new DoubleAnimation
                {
                    From = 0,
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(300),
                    BeginTime = TimeSpan.FromMilliseconds(100 * index)
                };

                ((TranslateTransform)elem.RenderTransform).BeginAnimation(TranslateTransform.YProperty, Y);
                elem.BeginAnimation(OpacityProperty, O);
            }

        }
    }
}
