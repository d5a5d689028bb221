/*
 * Flags inspection grid rows as modified only when an edit really changes a value, closes an open
 * dropdown on any outside click, and shows inspection dates in the culture's short date form. When
 * a cell enters edit mode, its bound property is read by reflection and stored under the row and
 * binding path; on commit, the editor's value is compared with that snapshot. The open ComboBox
 * reference is shared by the dropdown events and a control-wide mouse handler.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DataModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using Microsoft.Win32;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucRopeAccess.xaml
    /// </summary>
    public partial class ucRopeAccess : UserControl
    {
        /// <summary>
        /// Dropdown currently open in the grid; null means the outside-click handler has nothing to
        /// close.
        /// </summary>
        private ComboBox _openComboBox;

        /// <summary>
        /// Cell values as they were when editing began, keyed by row and binding path; a cancelled
        /// edit leaves its entry in place until the same cell is edited again.
        /// </summary>
        private readonly Dictionary<(ItemInspectionDataModel, string), object> _originalCellValues = new Dictionary<(ItemInspectionDataModel, string), object>();
        private Dictionary<ItemInspectionDataModel, string> originalConditions = new Dictionary<ItemInspectionDataModel, string>();

        public ucRopeAccess()
        {
            InitializeComponent();

            // handledEventsToo is true, so the handler still runs when the grid or an editor has
            // already marked the mouse-down as handled.
            this.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(AnyClick_CloseOpenComboBox), true);
        }

        private void dataGridItems_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
        }

        /// <summary>
        /// Checks current itself first, then each visual parent; returns null once the root is
        /// passed without a match.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T t) return t;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Searches depth-first and returns the first T in visual-tree order; parent itself is
        /// never tested, and no match yields null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;

                T found = FindVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        private void ConditionComboBox_DropDownOpened(object sender, EventArgs e)
            => GridComboBox_DropDownOpened(sender, e);

        private void ConditionComboBox_DropDownClosed(object sender, EventArgs e)
            => GridComboBox_DropDownClosed(sender, e);

        /// <summary>
        /// Only commits count, and this handler only sets the flag, never clears it. Example: with
        /// a snapshot of "Pass", a committed "Fail" is unequal, so the row is flagged; a committed
        /// "Pass " trims to "Pass" and leaves the row as it was.
        /// </summary>
        private void dataGridItems_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit) return;

            if (!(e.Row?.Item is ItemInspectionDataModel row)) return;

            var (bindingPath, newVal) = TryGetEditedBindingAndValue(e.EditingElement);
            if (string.IsNullOrWhiteSpace(bindingPath)) return;

            // With no snapshot, oldVal stays null, so any non-blank new value counts as a change;
            // removing the entry stops a stale snapshot from being compared later.
            _originalCellValues.TryGetValue((row, bindingPath), out var oldVal);
            _originalCellValues.Remove((row, bindingPath));

            if (!ValuesEqual(oldVal, newVal))
                row.IsModified = true;
        }

        /// <summary>
        /// Raises the fail event only when the stored original and the new condition are both Fail,
        /// ignoring case; if either is empty, the original is not reset either.
        /// </summary>
        private void ConditionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Check if sender and DataContext are valid
            if (sender is ComboBox comboBox && comboBox.DataContext is ItemInspectionDataModel row)
            {
                if (!string.IsNullOrEmpty(row.Condition) && !string.IsNullOrEmpty(row.OriginalCondition))
                {
                    if (string.Equals(row.OriginalCondition, "Fail", StringComparison.OrdinalIgnoreCase)
                        && string.Equals(row.Condition, "Fail", StringComparison.OrdinalIgnoreCase))
                    {
                        row.RaiseFailSelected();
                    }

                    // Reset the stored original condition after processing the change
                    row.OriginalCondition = null;
                }
            }
        }

        /// <summary>
        /// Clicks on a ComboBoxItem pass through so the selection is made, and clicks elsewhere in
        /// the open dropdown (such as its scrollbar) leave it open; any other click closes the
        /// tracked dropdown.
        /// </summary>
        private void AnyClick_CloseOpenComboBox(object sender, MouseButtonEventArgs e)
        {
            if (_openComboBox == null || !_openComboBox.IsDropDownOpen)
                return;

            // If the click is inside any ComboBoxItem, let WPF handle selection normally
            var src = e.OriginalSource as DependencyObject;
            var clickedItem = FindAncestor<ComboBoxItem>(src);
            if (clickedItem != null)
                return;

            // Clicks inside the open dropdown, such as on its scrollbar, keep it open
            var popup = _openComboBox.Template?.FindName("PART_Popup", _openComboBox) as Popup;
            if (src is Visual visual && popup?.Child != null && popup.Child.IsAncestorOf(visual))
                return;

            // Otherwise, close the open combo box
            _openComboBox.IsDropDownOpen = false;
            _openComboBox = null;
        }


        /// <summary>
        /// Removing each handler before adding it leaves one subscription per event, however often
        /// this runs on the same ComboBox.
        /// </summary>
        private void AttachComboBoxHandlers(ComboBox combo)
        {
            if (combo == null) return;

            combo.DropDownOpened -= GridComboBox_DropDownOpened;
            combo.DropDownOpened += GridComboBox_DropDownOpened;

            combo.DropDownClosed -= GridComboBox_DropDownClosed;
            combo.DropDownClosed += GridComboBox_DropDownClosed;
        }

        /// <summary>
        /// Only the path is used here; the editor's current value is discarded.
        /// </summary>
        private void dataGridItems_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            if (!(e.Row?.Item is ItemInspectionDataModel row)) return;

            var (bindingPath, _) = TryGetEditedBindingAndValue(e.EditingElement);
            if (string.IsNullOrWhiteSpace(bindingPath)) return;

            _originalCellValues[(row, bindingPath)] = GetPropertyValue(row, bindingPath);
        }

        private void GridComboBox_DropDownOpened(object sender, EventArgs e)
        {
            _openComboBox = sender as ComboBox;
        }

        private void GridComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Clears only for the tracked ComboBox, so a late close from another one keeps the
            // reference.
            if (_openComboBox == sender) _openComboBox = null;
        }

        /// <summary>
        /// A dotted or unknown path finds no public property and yields null.
        /// </summary>
        private static object GetPropertyValue(object obj, string propName)
        {
            var pi = obj.GetType().GetProperty(propName);
            return pi?.GetValue(obj);
        }

        /// <summary>
        /// Checks run in order: both null are equal; null against blank text is equal; two strings
        /// compare trimmed and case-sensitive, so "pass" differs from "Pass". Two strings never
        /// reach the date check, so one date written in two text formats counts as a change.
        /// </summary>
        private static bool ValuesEqual(object oldVal, object newVal)
        {
            if (oldVal == null && newVal == null) return true;
            if (oldVal == null && newVal is string sEmpty) return string.IsNullOrWhiteSpace(sEmpty);
            if (newVal == null && oldVal is string sOld) return string.IsNullOrWhiteSpace(sOld);

            if (oldVal is string && newVal is string)
            {
                var a = (oldVal as string ?? "").Trim();
                var b = (newVal as string ?? "").Trim();
                return string.Equals(a, b, StringComparison.Ordinal);
            }

            var oldDt = ToNullableDateTime(oldVal);
            var newDt = ToNullableDateTime(newVal);
            if (oldDt.HasValue || newDt.HasValue)
            {
                // A date against unparseable text is a change; two dates compare exactly, time of
                // day included.
                if (oldDt.HasValue != newDt.HasValue) return false;
                return oldDt.Value == newDt.Value;
            }

            return Equals(oldVal, newVal);
        }

        private static DateTime? ToNullableDateTime(object v)
        {
            if (v == null) return null;
            if (v is DateTime dt) return dt;
            if (v is DateTime?) return (DateTime?)v;
            if (v is string s && DateTime.TryParse(s.Trim(), out var parsed)) return parsed;
            return null;
        }

        /// <summary>
        /// Probes a ComboBox, then a DatePicker, then a TextBox, at or below the editing element.
        /// Editable ComboBoxes and DatePickers contain an inner TextBox, so this order reports the
        /// control bound to the row. Returning (null, null) makes both edit handlers skip the cell.
        /// </summary>
        private static (string bindingPath, object editedValue) TryGetEditedBindingAndValue(object editingElement)
        {
            if (!(editingElement is DependencyObject deep))
                return (null, null);

            // ComboBox inside the edit template
            var combo = deep as ComboBox ?? FindVisualChild<ComboBox>(deep);
            if (combo != null)
            {
                // The first bound property decides the path, so the Condition editor reports
                // "Condition" with its SelectedValue.
                var b = BindingOperations.GetBindingExpression(combo, Selector.SelectedValueProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, combo.SelectedValue);

                b = BindingOperations.GetBindingExpression(combo, Selector.SelectedItemProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, combo.SelectedItem);

                // Editable combo text binding
                b = BindingOperations.GetBindingExpression(combo, ComboBox.TextProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, combo.Text);
            }

            // DatePicker inside the edit template
            var dp = deep as DatePicker ?? FindVisualChild<DatePicker>(deep);
            if (dp != null)
            {
                var b = BindingOperations.GetBindingExpression(dp, DatePicker.SelectedDateProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, dp.SelectedDate);

                // If your binding uses Text instead of SelectedDate
                b = BindingOperations.GetBindingExpression(dp, DatePicker.TextProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, dp.Text);
            }

            // TextBox inside edit template (text editing case)
            var tb = deep as TextBox ?? FindVisualChild<TextBox>(deep);
            if (tb != null)
            {
                var b = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
                if (b?.ParentBinding?.Path != null)
                    return (b.ParentBinding.Path.Path, tb.Text);
            }

            return (null, null);
        }

        private void InspectDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is DatePicker dp))
                return;

            FormatInspectDatePicker(dp);
        }

        private void InspectDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DatePicker dp))
                return;

            FormatInspectDatePicker(dp);
        }

        /// <summary>
        /// Writes the date in the current culture's short pattern, which the picker reads its text
        /// back with, so day and month keep their places. This runs on load and after each date
        /// change, and clears the text when no date is set.
        /// </summary>
        private static void FormatInspectDatePicker(DatePicker dp)
        {
            if (dp.SelectedDate.HasValue)
                dp.Text = dp.SelectedDate.Value.ToString("d");
            else
                dp.Text = string.Empty;
        }
    }
}
