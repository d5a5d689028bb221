/*
 * Adds an attached boolean property that, when set true on a ComboBox, closes its open drop-down
 * when the mouse is pressed in the host window on an element that is neither the ComboBox nor
 * inside it. Each time the drop-down opens, a window-level preview mouse handler is attached. A
 * one-shot DropDownClosed handler then removes both itself and that mouse handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.Classes
{
    public static class DropDownBehavior
    {
        public static readonly DependencyProperty CloseOnOutsideClickProperty =
    DependencyProperty.RegisterAttached(
        "CloseOnOutsideClick",
        typeof(bool),
        typeof(DropDownBehavior),
        new PropertyMetadata(false, OnCloseOnOutsideClickChanged));

        public static void SetCloseOnOutsideClick(UIElement element, bool value)
        {
            element.SetValue(CloseOnOutsideClickProperty, value);
        }

        public static bool GetCloseOnOutsideClick(UIElement element)
        {
            return (bool)element.GetValue(CloseOnOutsideClickProperty);
        }

        private static void OnCloseOnOutsideClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ComboBox receiving true is hooked; setting the value to false adds or removes
            // nothing here.
            if (d is ComboBox comboBox && (bool)e.NewValue)
            {
                comboBox.DropDownOpened += (s, args) =>
                {
                    // The window is looked up at open time; with no window, nothing is hooked and
                    // the drop-down closes only by its usual means.
                    var window = Window.GetWindow(comboBox);
                    if (window != null)
                    {
                        // Declared before assignment so the closed lambda can refer to it when
                        // unsubscribing.
                        MouseButtonEventHandler handler = null;
                        handler = (sender, mouseArgs) =>
                        {
                            var source = mouseArgs.OriginalSource as DependencyObject;
                            if (!IsChildOf(comboBox, source) && comboBox.IsDropDownOpen)
                            {
                                comboBox.IsDropDownOpen = false;
                            }
                        };
                        // PreviewMouseDown tunnels from the window downward, so this runs before
                        // the clicked element handles the press.
                        window.PreviewMouseDown += handler;
                        EventHandler closed = null;
                        // Runs on the first close after this open, so each open leaves no handler
                        // behind on the window.
                        closed = (cs, ca) =>
                        {
                            window.PreviewMouseDown -= handler;
                            comboBox.DropDownClosed -= closed;
                        };
                        comboBox.DropDownClosed += closed;
                    }
                };
            }
        }

        /// <summary>
        /// Walks visual parents upward from the child. A null child, such as an OriginalSource that
        /// is not a DependencyObject, yields false.
        /// </summary>
        private static bool IsChildOf(DependencyObject parent, DependencyObject child)
        {
            while (child != null)
            {
                if (child == parent) return true;
                child = VisualTreeHelper.GetParent(child);
            }
            return false;
        }
    }
}
