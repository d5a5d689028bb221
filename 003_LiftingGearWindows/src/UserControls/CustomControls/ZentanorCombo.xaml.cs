/*
 * Wraps a ComboBox with a floating label, type-to-filter, one-key clearing with Backspace, and
 * parent-to-child chaining between instances. MyItemsSource is copied into a snapshot of its
 * non-null items, and that snapshot feeds the inner combo box. Each source change or collection
 * change rebuilds the snapshot while the inner selection bindings are taken off. The previous
 * selection is then searched for by identity, by the MyValuePath property, or by MySelectedValue.
 * A change of MySelectedItem updates the label, raises SelectionChanged and can refill a
 * DependentControl through FilterCallback. FocusEditor polls on a timer until the editable text
 * box holds keyboard focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace LiftingGear_Windows.UserControls.CustomControls
{
    /// <summary>
    /// Interaction logic for ZentanorCombo.xaml
    /// </summary>
    public partial class ZentanorCombo : UserControl
    {
        #region Fields
		
        /// <summary>
        /// Non-null items copied from MyItemsSource; the inner combo box shows this list or a
        /// filtered subset of it, and Backspace and Escape put the full list back.
        /// </summary>
        private List<object> _originalItemsSource;
        /// <summary>
        /// The observable source currently watched, or null; kept so the handler is removed from
        /// that same instance on unload or on a source change.
        /// </summary>
        private INotifyCollectionChanged _subscribedCollection;
        /// <summary>
        /// Bindings taken off the inner combo box's SelectedValue and SelectedItem during a
        /// rebuild, held here until AttachInnerSelectionBindings puts them back.
        /// </summary>
        private Binding _selectedValueBinding;
        private Binding _selectedItemBinding;
        /// <summary>
        /// True only while at least one saved binding is off the inner combo box;
        /// ComboBox_SelectionChanged uses it to reattach after the user's next pick.
        /// </summary>
        private bool _innerSelectionBindingDetached;
        /// <summary>
        /// Set during RebuildItemsSnapshot so selection changes caused by swapping ItemsSource are
        /// not pushed into the public properties.
        /// </summary>
        private bool _rebuilding;
        private DispatcherTimer _focusTimer;
        /// <summary>
        /// Ticks since the current FocusEditor call; polling gives up at 50, about 2.5 seconds at
        /// the 50 ms interval.
        /// </summary>
        private int _focusTries;
        // Consecutive ticks where the editor already holds keyboard focus.
        private int _focusHeld;
        // Open the dropdown at most once per focus request, *after* focus
        // has landed.
        private bool _openedForFocus;

        #endregion

        #region Events

        /// <summary>
        /// Raised from OnSelectionChanged each time MySelectedItem's value changes, whether from
        /// code, a binding or a pick in the inner combo box.
        /// </summary>
        public event EventHandler SelectionChanged;

        public ZentanorCombo()
        {
            InitializeComponent();

	        // Built-in text search is off so typing does not auto-select a matching item; the list
	        // is narrowed by comboBox_KeyUp instead.
	        comboBox.IsTextSearchEnabled = false;
	        comboBox.GotFocus       += ComboBox_GotFocus;
	        comboBox.LostFocus      += ComboBox_LostFocus;
	        comboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
	        
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
            // Loaded catches up on collection changes missed while unloaded; Unloaded drops the
            // CollectionChanged handler so the source stops calling into a detached control.
            Loaded += (s, e) => ResubscribeCollectionChanges();
            Loaded += (s, e) => SetDefaultLabelVisibility();
            Unloaded += (s, e) => UnsubscribeCollectionChanges();
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register(
                "DefaultText", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyTextProperty =
            DependencyProperty.Register(
                "MyText", typeof(string), typeof(ZentanorCombo));

        /// <summary>
        /// Each new value is copied into a snapshot and, when it raises CollectionChanged, watched
        /// for further changes.
        /// </summary>
        public static readonly DependencyProperty MyItemsSourceProperty =
            DependencyProperty.Register(
                "MyItemsSource",
                typeof(IEnumerable),
                typeof(ZentanorCombo),
                new PropertyMetadata(null,
                    OnItemsSourceChanged));

        public static readonly DependencyProperty MyDisplayMemberProperty =
            DependencyProperty.Register(
                "MyDisplayMember", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyValuePathProperty =
            DependencyProperty.Register(
                "MyValuePath", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MySelectedItemProperty =
            DependencyProperty.Register(
                "MySelectedItem", typeof(object), typeof(ZentanorCombo),
                new PropertyMetadata(null, OnMySelectedItemChanged));

        /// <summary>
        /// Has no change callback, so setting it alone updates neither the label, SelectionChanged
        /// nor a dependent control.
        /// </summary>
        public static readonly DependencyProperty MySelectedValueProperty =
            DependencyProperty.Register(
                "MySelectedValue", typeof(object), typeof(ZentanorCombo));

        public static readonly DependencyProperty IsComboEditableProperty =
            DependencyProperty.Register(
                "IsComboEditable", typeof(bool), typeof(ZentanorCombo));

        /// <summary>
        /// Used together with FilterCallback: when this control's selection changes, the callback
        /// maps MySelectedValue to the item list given to the dependent control.
        /// </summary>
        public static readonly DependencyProperty DependentControlProperty =
            DependencyProperty.Register(
                "DependentControl",
                typeof(ZentanorCombo),
                typeof(ZentanorCombo),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FilterCallbackProperty =
            DependencyProperty.Register(
                "FilterCallback",
                typeof(Func<object, IEnumerable>),
                typeof(ZentanorCombo),
                new PropertyMetadata(null));

        #endregion

        #region Public Properties

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public string MyText
        {
            get => (string)GetValue(MyTextProperty);
            set => SetValue(MyTextProperty, value);
        }

        public IEnumerable MyItemsSource
        {
            get => (IEnumerable)GetValue(MyItemsSourceProperty);
            set => SetValue(MyItemsSourceProperty, value);
        }

        public string MyDisplayMember
        {
            get => (string)GetValue(MyDisplayMemberProperty);
            set => SetValue(MyDisplayMemberProperty, value);
        }

        public string MyValuePath
        {
            get => (string)GetValue(MyValuePathProperty);
            set => SetValue(MyValuePathProperty, value);
        }

        public object MySelectedItem
        {
            get => GetValue(MySelectedItemProperty);
            set
            {
                // Bindings and styles set the dependency property directly and skip this setter,
                // so the label update, SelectionChanged and the dependent refill run in
                // OnMySelectedItemChanged. Assigning the same item does nothing.
                if (!Equals(
                        value,
                        GetValue(MySelectedItemProperty)))
                {
                    SetValue(MySelectedItemProperty, value);
                }
            }
        }

        private static void OnMySelectedItemChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ZentanorCombo control = (ZentanorCombo)d;
            control.SetDefaultLabelVisibility();
            control.OnSelectionChanged();
        }

        public object MySelectedValue
        {
            get => GetValue(MySelectedValueProperty);
            set => SetValue(MySelectedValueProperty, value);
        }

        public bool IsComboEditable
        {
            get => (bool)GetValue(IsComboEditableProperty);
            set => SetValue(IsComboEditableProperty, value);
        }

        public ZentanorCombo DependentControl
        {
            get => (ZentanorCombo)GetValue(DependentControlProperty);
            set => SetValue(DependentControlProperty, value);
        }

        public Func<object, IEnumerable> FilterCallback
        {
            get => (Func<object, IEnumerable>)GetValue(FilterCallbackProperty);
            set => SetValue(FilterCallbackProperty, value);
        }

        #endregion

        #region Selection Behavior
		
        private void ComboBox_SelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            SetDefaultLabelVisibility();

            // Outside a rebuild, a pick made while the saved bindings are off is copied into
            // MySelectedValue and MySelectedItem first, and only then are the bindings reattached;
            // a null selection leaves them detached.
            if (!_rebuilding &&
                _innerSelectionBindingDetached &&
                comboBox.SelectedItem != null)
            {
                PushComboSelectionToProperties();
                AttachInnerSelectionBindings();
            }
        }
		
        private void ComboBox_PreviewKeyDown(
            object sender,
            KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // One Backspace clears the whole entry, not one character: selection and text are
                // emptied and the key is marked handled so the text box does not also process it.
                if (comboBox.SelectedItem != null ||
                    !string.IsNullOrEmpty(comboBox.Text))
                {
                    comboBox.SelectedItem = null;
                    comboBox.Text = string.Empty;

                    // MySelectedValue is set to 0 first, so the SelectionChanged raised by clearing
                    // MySelectedItem sees the emptied selection.
                    // 0 marks "nothing selected". RestoreSelectionAfterItemsSourceChange treats 0
                    // and "" as no previous value.
                    MySelectedValue = 0;
                    MySelectedItem = null;

                    // Drops any filter left by comboBox_KeyUp by showing the full snapshot again.
                    comboBox.ItemsSource = _originalItemsSource;

                    e.Handled = true;

                    var editableTextBox =
                        (TextBox)comboBox.Template.FindName(
                            "PART_EditableTextBox",
                            comboBox);

                    if (editableTextBox != null)
                        editableTextBox.CaretIndex =
                            editableTextBox.Text.Length;

                    // Reopened on the full list so the user can pick again straight away.
                    comboBox.IsDropDownOpen = true;

                    AnimateLabelUp();
                }
            }
        }

        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            AnimateLabelUp();
        }

        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus moves into the editable TextBox *inside* the ComboBox, so
            // the ComboBox itself fires LostFocus while the user is still in
            // the field. Check the real keyboard-focused element instead.
            if (EditorHasKeyboardFocus())
            {
                AnimateLabelUp();
                return;
            }

            if (string.IsNullOrWhiteSpace(comboBox.Text) &&
                comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        /// <summary>
        /// Same rule as ComboBox_LostFocus: the label sits up while the editor has focus and drops
        /// only when the text is blank and nothing is selected; a selected item with blank text
        /// keeps it up.
        /// </summary>
        private void SetDefaultLabelVisibility()
        {
            if (EditorHasKeyboardFocus())
            {
                AnimateLabelUp();
                return;
            }

            if (string.IsNullOrWhiteSpace(comboBox.Text) &&
                comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        // Focus anywhere inside the editor counts as "editing", even with an
        // empty value.
        private bool EditorHasKeyboardFocus()
        {
            // The walk below also counts focused elements outside the combo box's visual tree,
            // following the logical parent where no visual parent exists.
            if (comboBox.IsKeyboardFocusWithin ||
                comboBox.IsKeyboardFocused)
                return true;

            var focused = Keyboard.FocusedElement as DependencyObject;
            return focused != null &&
                IsDescendantOf(comboBox, focused);
        }

        private static bool IsDescendantOf(
            DependencyObject ancestor,
            DependencyObject node)
        {
            // Walks up from node, so node itself counts as a descendant; the loop ends when
            // neither a visual nor a logical parent is found.
            while (node != null)
            {
                if (ReferenceEquals(node, ancestor))
                    return true;

                node = VisualTreeHelper.GetParent(node) ??
                    LogicalTreeHelper.GetParent(node);
            }

            return false;
        }

        #endregion

        #region ItemsSource / Selection Stability

        private static void OnItemsSourceChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ZentanorCombo control)) return;

            // The old collection is released first, so a swapped-out collection no longer triggers
            // rebuilds.
            control.UnsubscribeCollectionChanges();

            // Captured before the rebuild, which replaces the inner combo box's list and so can
            // clear its selection.
            object previousItem = control.MySelectedItem;
            object previousValue = control.MySelectedValue;

            control.RebuildItemsSnapshot(e.NewValue as IEnumerable);
            control.RestoreSelectionAfterItemsSourceChange(
                previousItem,
                previousValue);

            control.SetDefaultLabelVisibility();

            // Only an observable source is watched; a plain list is copied once, and later edits
            // to it are not seen until the source is set again.
            if (e.NewValue is INotifyCollectionChanged incc)
                control.SubscribeCollectionChanges(incc);
        }

        private void SubscribeCollectionChanges(
            INotifyCollectionChanged incc)
        {
            _subscribedCollection = incc;
            _subscribedCollection.CollectionChanged +=
                MyItemsSource_CollectionChanged;
        }

        private void UnsubscribeCollectionChanges()
        {
            if (_subscribedCollection == null) return;

            _subscribedCollection.CollectionChanged -=
                MyItemsSource_CollectionChanged;

            _subscribedCollection = null;
        }

        private void ResubscribeCollectionChanges()
        {
            // Skips when a subscription already exists, so a repeated Loaded does not add the
            // handler twice, and when the source cannot raise CollectionChanged.
            if (_subscribedCollection != null ||
                !(MyItemsSource is INotifyCollectionChanged incc))
                return;

            // Changes made while unloaded were not seen, so the snapshot is rebuilt first.
            MyItemsSource_CollectionChanged(incc, null);
            SubscribeCollectionChanges(incc);
        }

        /// <summary>
        /// Any add, remove, move or reset rebuilds the whole snapshot from MyItemsSource; the event
        /// arguments are not read, which lets ResubscribeCollectionChanges pass null.
        /// </summary>
        private void MyItemsSource_CollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            object previousItem = MySelectedItem;
            object previousValue = MySelectedValue;

            RebuildItemsSnapshot(MyItemsSource);
            RestoreSelectionAfterItemsSourceChange(
                previousItem,
                previousValue);

            SetDefaultLabelVisibility();
        }

        private void RebuildItemsSnapshot(IEnumerable items)
        {
            // The dropdown is closed before the list under it is replaced.
            comboBox.IsDropDownOpen = false;
            _rebuilding = true;

            try
            {
                // The saved bindings come off before ItemsSource is swapped, so the selection the
                // swap clears is not written back through them.
                DetachInnerSelectionBindings();

                if (items != null)
                {
                    // Example: a source of {A, null, B} becomes [A, B]; because it is a copy,
                    // later changes reach the combo box only through another rebuild.
                    _originalItemsSource =
                        items.Cast<object>()
                        .Where(x => x != null)
                        .ToList();

                    comboBox.ItemsSource = _originalItemsSource;
                }
                else
                {
                    _originalItemsSource = null;
                    comboBox.ItemsSource = null;
                }
            }
            finally
            {
                // Reset in finally so an exception while enumerating the source does not leave
                // later selection changes ignored.
                _rebuilding = false;
            }
        }

        private void DetachInnerSelectionBindings()
        {
            // A second call while detached would find no bindings and overwrite the saved ones
            // with null, so it returns here.
            if (_innerSelectionBindingDetached)
                return;

            _selectedValueBinding =
                BindingOperations.GetBinding(
                    comboBox,
                    Selector.SelectedValueProperty);

            _selectedItemBinding =
                BindingOperations.GetBinding(
                    comboBox,
                    Selector.SelectedItemProperty);

            if (_selectedValueBinding != null)
                BindingOperations.ClearBinding(
                    comboBox,
                    Selector.SelectedValueProperty);

            if (_selectedItemBinding != null)
                BindingOperations.ClearBinding(
                    comboBox,
                    Selector.SelectedItemProperty);

            // Stays false when the inner combo box had neither binding; there is then nothing to
            // restore and ComboBox_SelectionChanged does not push picks.
            _innerSelectionBindingDetached =
                _selectedValueBinding != null ||
                _selectedItemBinding != null;
        }

        private void AttachInnerSelectionBindings()
        {
            if (!_innerSelectionBindingDetached)
                return;

            // The item binding goes back before the value binding.
            if (_selectedItemBinding != null)
                BindingOperations.SetBinding(
                    comboBox,
                    Selector.SelectedItemProperty,
                    _selectedItemBinding);

            if (_selectedValueBinding != null)
                BindingOperations.SetBinding(
                    comboBox,
                    Selector.SelectedValueProperty,
                    _selectedValueBinding);

            _innerSelectionBindingDetached = false;
        }

        private void PushComboSelectionToProperties()
        {
            // Example: with MyValuePath "Id" and a picked item whose Id is 7, MySelectedValue
            // becomes 7 and then MySelectedItem becomes the item.
            object selectedItem = comboBox.SelectedItem;

            if (selectedItem != null &&
                !string.IsNullOrWhiteSpace(MyValuePath))
            {
                PropertyInfo property =
                    selectedItem.GetType().GetProperty(MyValuePath);

                object value = property?.GetValue(selectedItem);

                // A null value or a missing property leaves MySelectedValue as it was.
                if (value != null)
                    MySelectedValue = value;
            }

            // Set last so OnSelectionChanged, and any FilterCallback call it makes, already see
            // the new MySelectedValue.
            MySelectedItem = selectedItem;
        }

        #endregion

        #region Keyboard / Alt Activation

        // Moves keyboard focus into the editable TextBox inside the
        // ComboBox template.
        public void FocusEditor()
        {
            // Every request restarts the counters, so a new call gets a fresh try budget even if
            // an earlier one is still polling.
            _focusTries = 0;
            _focusHeld = 0;
            _openedForFocus = false;

            // Single reused timer.
            if (_focusTimer == null)
            {
                _focusTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(50)
                };

                _focusTimer.Tick += (s, e) =>
                {
                    // Polling stops once focus has held for six ticks in a row after the dropdown
                    // opened, about 300 ms, or after 50 ticks; && binds tighter than ||, and with
                    // an empty list the dropdown never opens, so only the 50-tick limit applies.
                    _focusTries++;

                    if (TryFocusEditor())
                    {
                        _focusHeld++;
                    }
                    else
                    {
                        // Focus was lost; reset the hold counter and try again.
                        _focusHeld = 0;
                    }

                    // Once focus has stayed in place for a while we are done;
                    // otherwise keep going until the try budget is spent.
                    if (_focusHeld >= 6 && _openedForFocus ||
                        _focusTries >= 50)
                        _focusTimer.Stop();
                };
            }

            // Stops polling left from an earlier request; the timer starts again only after the
            // idle-priority focus attempt below.
            _focusTimer.Stop();

            // Take focus once the dispatcher is idle, then keep polling until
            // focus is seen a few ticks in a row.
            Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    // SystemIdle defers this attempt until the dispatcher has no higher-priority
                    // work queued; this first attempt does not count toward the tick counters.
                    TryFocusEditor();
                    _focusTimer.Start();
                }),
                DispatcherPriority.SystemIdle);
        }

        private bool TryFocusEditor()
        {
            // Returns false before the control is loaded, which the timer counts as a lost tick
            // and which resets the hold counter.
            if (!IsLoaded || comboBox == null)
                return false;

            // Only ever turns IsEditable on; a false value leaves the combo box as it is.
            if (IsComboEditable)
                comboBox.IsEditable = true;

            // applyTemplate first so PART_EditableTextBox exists in the
            // template, then layout so the element is live before we request
            // real keyboard focus.
            comboBox.ApplyTemplate();
            comboBox.UpdateLayout();

            // Scrolls this control into view inside any scrolling parent before focusing.
            BringIntoView();

            var edit =
                comboBox.Template?.FindName(
                    "PART_EditableTextBox",
                    comboBox) as TextBox;

            // Fallback: grab any TextBox descendant of the combo box.
            if (edit == null)
                edit = FindVisualChild<TextBox>(comboBox);

            if (edit == null)
                return false;

            // The editor is made focusable, tab-reachable and writable so the focus calls below
            // can land.
            edit.Focusable = true;
            edit.IsTabStop = true;
            edit.IsReadOnly = false;

            // Make it the logical focus target of its own window.
            var scope = FocusManager.GetFocusScope(edit);
            if (scope != null)
                FocusManager.SetFocusedElement(scope, edit);

            var window = Window.GetWindow(this);
            if (window != null)
                FocusManager.SetFocusedElement(window, edit);

            Keyboard.Focus(edit);

            // Open the dropdown once the editor holds focus, and only once
            // per focus request.
            if (!_openedForFocus && comboBox.HasItems)
            {
                // The flag is set on the first call that finds items, whether or not keyboard
                // focus has landed yet; later ticks skip this block, and focus is requested again
                // after the dropdown opens.
                _openedForFocus = true;
                comboBox.IsDropDownOpen = true;
                Keyboard.Focus(edit);
            }

            // Caret goes to the end of any existing text, or to 0 when the text is null.
            edit.CaretIndex = edit.Text?.Length ?? 0;

            AnimateLabelUp();

            // Drives the timer's hold counter: true means the editor itself holds keyboard focus
            // right now.
            return edit.IsKeyboardFocused ||
                Keyboard.FocusedElement == edit;
        }

        // Recursively find the first descendant of the desired type in the
        // visual tree.
        private static T FindVisualChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            // Depth-first in child order: each child is tested, then its subtree, before the next
            // sibling, so the first TextBox met on that walk is returned.
            if (parent == null) return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child =
                    VisualTreeHelper.GetChild(parent, i);

                if (child is T typed)
                    return typed;

                T nested = FindVisualChild<T>(child);

                if (nested != null)
                    return nested;
            }

            return null;
        }

        #endregion

        #region Helpers

        private void RestoreSelectionAfterItemsSourceChange(
            object previousItem,
            object previousValue)
        {
            // With no items there is nothing to match; the bindings go back and the selection
            // properties are left untouched.
            if (_originalItemsSource == null ||
                _originalItemsSource.Count == 0)
            {
                AttachInnerSelectionBindings();
                return;
            }

            object replacement = null;

            // Lookups run in order and stop at the first hit: the same or an equal item, then the
            // previous item's MyValuePath value, then a match on MySelectedValue.
            if (previousItem != null)
            {
                replacement = _originalItemsSource.FirstOrDefault(x =>
                    ReferenceEquals(x, previousItem) ||
                    Equals(x, previousItem));

                if (replacement == null &&
                    !string.IsNullOrWhiteSpace(MyValuePath))
                {
                    PropertyInfo idProperty =
                        previousItem.GetType().GetProperty(MyValuePath);

                    object previousId =
                        idProperty?.GetValue(previousItem);

                    if (previousId != null)
                    {
                        // Each candidate's value is converted to the previous id's type, so a long
                        // 5 becomes int 5 and matches a previous int 5; a conversion that throws
                        // here is not caught and leaves the method.
                        replacement =
                            _originalItemsSource.FirstOrDefault(x =>
                            {
                                if (x == null) return false;

                                PropertyInfo p =
                                    x.GetType().GetProperty(MyValuePath);

                                object v = p?.GetValue(x);

                                return v != null &&
                                    Equals(
                                        Convert.ChangeType(
                                            v,
                                            previousId.GetType()),
                                        previousId);
                            });
                    }
                }
            }

            // 0 and "" count as no selection, as Backspace sets them; only a boxed int 0 is
            // treated so, and a long or decimal zero is searched for like any other value.
            if (replacement == null &&
                previousValue != null &&
                !Equals(previousValue, 0) &&
                !Equals(previousValue, "") &&
                !string.IsNullOrWhiteSpace(MyValuePath))
            {
                replacement =
                    _originalItemsSource.FirstOrDefault(x =>
                    {
                        if (x == null) return false;

                        PropertyInfo p =
                            x.GetType().GetProperty(MyValuePath);

                        object v = p?.GetValue(x);

                        if (v == null) return false;

                        // Example: previousValue "12" matches an item value of int 12, since 12
                        // converted to string is "12"; an item value "12a" against previousValue
                        // int 12 fails to convert and falls back to the string comparison, which
                        // does not match.
                        try
                        {
                            return Equals(
                                    Convert.ChangeType(
                                        v,
                                        previousValue.GetType()),
                                    previousValue) ||
                                Equals(
                                    v.ToString(),
                                    previousValue.ToString());
                        }
                        catch
                        {
                            return Equals(
                                v.ToString(),
                                previousValue.ToString());
                        }
                    });
            }

            if (replacement == null)
            {
                // With no earlier selection, the bindings simply go back on.
                bool hadPreviousSelection =
                    previousValue != null &&
                    !Equals(previousValue, 0) &&
                    !Equals(previousValue, "");

                if (!hadPreviousSelection)
                {
                    AttachInnerSelectionBindings();
                }
                else
                {
                    // The earlier selection is gone from the list, so the combo box and
                    // MySelectedItem are cleared while MySelectedValue keeps its old value; the
                    // bindings stay off until ComboBox_SelectionChanged reattaches them on the
                    // user's next pick.
                    comboBox.SelectedIndex = -1;
                    comboBox.Text = string.Empty;
                    MySelectedItem = null;
                }
            }
            else
            {
                // While the bindings are off, this assignment can raise ComboBox_SelectionChanged,
                // which pushes the item into the properties and reattaches the bindings at once;
                // the lines below then repeat the same values, or do this work themselves when
                // that handler did not run.
                comboBox.SelectedItem = replacement;
                MySelectedItem = replacement;

                if (!string.IsNullOrWhiteSpace(MyValuePath))
                {
                    PropertyInfo p =
                        replacement.GetType().GetProperty(MyValuePath);

                    object v = p?.GetValue(replacement);

                    if (v != null)
                        MySelectedValue = v;
                }

                AttachInnerSelectionBindings();
            }
        }

        #endregion

        #region Filtering

        private void comboBox_KeyUp(
            object sender,
            KeyEventArgs e)
        {
            // Does nothing until a snapshot exists; filtering always starts from the full
            // snapshot, never from the last filtered list.
            if (_originalItemsSource == null) return;

            string filterText =
                comboBox.Text?.ToLower() ?? string.Empty;

            string displayMember = MyDisplayMember;

            // Escape or blank text shows the full list again.
            if (e.Key == Key.Escape ||
                string.IsNullOrWhiteSpace(filterText))
            {
                comboBox.ItemsSource = _originalItemsSource;
                comboBox.IsDropDownOpen = true;
                return;
            }

            try
            {
                comboBox.ItemsSource =
                    _originalItemsSource
                    .Where(item =>
                    {
                        if (item == null) return false;

                        // Case-insensitive substring match on the MyDisplayMember property read by
                        // reflection, and items without that property are dropped; for example,
                        // filter text "cr" keeps an item shown as "Crane 1".
                        if (!string.IsNullOrEmpty(displayMember))
                        {
                            PropertyInfo prop =
                                item.GetType().GetProperty(displayMember);

                            if (prop == null) return false;

                            string value =
                                prop.GetValue(item)?.ToString();

                            return value?
                                .ToLower()
                                .Contains(filterText) == true;
                        }

                        // Without a display member, the item's ToString text is matched.
                        return item.ToString()
                            .ToLower()
                            .Contains(filterText);
                    })
                    .ToList();
            }
            catch
            {
                // If reading any item fails, the whole list is matched on ToString instead.
                comboBox.ItemsSource =
                    _originalItemsSource
                    .Where(item =>
                        item?.ToString()
                            .ToLower()
                            .Contains(filterText) == true)
                    .ToList();
            }

            comboBox.IsDropDownOpen = true;
        }

        #endregion

        private void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(
                this,
                EventArgs.Empty);

            // The dependent refill needs all three; after Backspace, MySelectedValue is 0, not
            // null, so the callback still runs, with 0.
            if (DependentControl != null &&
                FilterCallback != null &&
                MySelectedValue != null)
            {
                IEnumerable filtered =
                    FilterCallback(MySelectedValue);

                // Setting MyItemsSource rebuilds the dependent's snapshot and may restore its old
                // selection, which the next line clears; clearing a non-null selection runs the
                // dependent's own OnSelectionChanged in turn.
                DependentControl.MyItemsSource = filtered;
                DependentControl.MySelectedItem = null;
            }
        }

        #region Animations

        private void AnimateLabelUp()
        {
            // Moves the label 22 units up over 200 ms with ease-out; the label's RenderTransform
            // must be a TranslateTransform or the cast throws, and a new animation replaces the
            // running one, so the motion continues from the current position.
            var animation =
                new DoubleAnimation
                {
                    To = -22,
                    Duration =
                        TimeSpan.FromMilliseconds(200),

                    EasingFunction =
                        new QuadraticEase
                        {
                            EasingMode =
                                EasingMode.EaseOut
                        }
                };

            ((TranslateTransform)defaultLabel.RenderTransform)
                .BeginAnimation(
                    TranslateTransform.YProperty,
                    animation);
        }

        private void AnimateLabelDown()
        {
            // Returns the label to its resting offset of 0 with the same timing.
            var animation =
                new DoubleAnimation
                {
                    To = 0,

                    Duration =
                        TimeSpan.FromMilliseconds(200),

                    EasingFunction =
                        new QuadraticEase
                        {
                            EasingMode =
                                EasingMode.EaseOut
                        }
                };

            ((TranslateTransform)defaultLabel.RenderTransform)
                .BeginAnimation(
                    TranslateTransform.YProperty,
                    animation);
        }

        #endregion
    }
}
