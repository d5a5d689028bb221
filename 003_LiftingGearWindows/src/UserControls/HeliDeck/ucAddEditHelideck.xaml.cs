/*
 * Code-behind for the add/edit helideck form, wired to whichever HelideckViewModel is the
 * DataContext. It hooks the view model's focus and form-opened events, keeps the Helideck/Heliport
 * radios in step with the view model, and filters phone input. The helicopter combo acts as an
 * "add to list" picker: a click on an item adds that helicopter to the view model's selection and
 * the combo is then cleared. Wheel input must not add anything, so three flags coordinate the
 * handlers: one marks wheel or click-driven selection changes, one marks changes made while
 * clearing, and one remembers the open combo.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LiftingGear_Windows.Models;
using System.Text.RegularExpressions;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.HeliDeck
{
    /// <summary>
    /// Interaction logic for ucAddEditHelideck.xaml
    /// </summary>
    public partial class ucAddEditHelideck : UserControl
    {
        /// <summary>
        /// The view model whose events are currently attached, kept so they can be detached when
        /// DataContext changes.
        /// </summary>
        private HelideckViewModel _hookedVm;
        /// <summary>
        /// Set when focus on the facility name is requested; stays set until the control is loaded
        /// and focus has actually been moved.
        /// </summary>
        private bool _focusNamePending;

        public ucAddEditHelideck()
        {
            InitializeComponent();
            Loaded += UcAddEditHelideck_Loaded;
            DataContextChanged += UcAddEditHelideck_DataContextChanged;
        }

        private void UcAddEditHelideck_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rehooks for the new DataContext; the radio sync is queued at Loaded priority so it
            // runs after the pending layout and binding work.
            HookViewModel(DataContext as HelideckViewModel);
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(SyncInspectTypeRadios));
        }

        private void UcAddEditHelideck_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the hook in case DataContext was set before loading; HookViewModel returns
            // early for the same instance.
            HookViewModel(DataContext as HelideckViewModel);
            SyncInspectTypeRadios();
            FocusNameIfReady();
            ClearHelicopterCombo(cmbHelicopterDetail);
        }

        private void HookViewModel(HelideckViewModel vm)
        {
            // Same instance (or both null) means nothing to change, which avoids a second
            // subscription.
            if (ReferenceEquals(_hookedVm, vm)) return;

            if (_hookedVm != null)
            {
                _hookedVm.RequestFocusFacilityName -= OnRequestFocusFacilityName;
                _hookedVm.OnAddEditPressed -= OnHelideckFormOpened;
            }

            _hookedVm = vm;

            if (_hookedVm != null)
            {
                _hookedVm.RequestFocusFacilityName += OnRequestFocusFacilityName;
                _hookedVm.OnAddEditPressed += OnHelideckFormOpened;
            }
        }

        private void OnHelideckFormOpened(object sender, EventArgs e)
        {
            // Deferred so the clear runs after the form opened by the view model has updated.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(() => ClearHelicopterCombo(cmbHelicopterDetail)));
        }

        private void OnRequestFocusFacilityName(object sender, EventArgs e)
        {
            _focusNamePending = true;
            FocusNameIfReady();
        }

        private void FocusNameIfReady()
        {
            // When not yet loaded the flag stays set and the Loaded handler calls this again.
            if (!_focusNamePending || cmbFacilityName == null || !IsLoaded)
                return;

            // SystemIdle runs the focus after all other queued work, so nothing else takes focus
            // afterwards.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                new Action(() =>
                {
                    // Rechecked because two requests queue two actions; the first clears the flag
                    // and the second then does nothing.
                    if (!_focusNamePending || cmbFacilityName == null)
                        return;

                    _focusNamePending = false;
                    cmbFacilityName.BringIntoView();
                    cmbFacilityName.FocusEditor();
                }));
        }

        private void SyncInspectTypeRadios()
        {
            var vm = DataContext as HelideckViewModel;
            if (vm == null) return;

            // Lets the view model settle on an inspect type before the radios are copied from
            // IsHelideck and IsHeliport.
            vm.EnsureInspectTypeSelected(null);

            if (rbHelideck != null) rbHelideck.IsChecked = vm.IsHelideck;
            if (rbHeliport != null) rbHeliport.IsChecked = vm.IsHeliport;
        }

        /// <summary>
        /// One or more digits, plus, hyphen, parentheses or space, e.g. "+12 (3) 45-6" passes and
        /// "12a" fails.
        /// </summary>
        private static readonly Regex PhoneChars = new Regex(@"^[0-9+\-() ]+$");

        private void Phone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text with a disallowed character; empty text also fails the pattern
            // and is blocked.
            e.Handled = !PhoneChars.IsMatch(e.Text);
        }

        private void Phone_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text pastes are refused outright.
            if (!e.DataObject.GetDataPresent(typeof(string)))
                e.CancelCommand();
            else
            {
                string text = e.DataObject.GetData(typeof(string)) as string ?? "";
                // The whole pasted text is checked, so one bad character cancels the entire paste.
                if (!PhoneChars.IsMatch(text))
                    e.CancelCommand();
            }
        }

        /// <summary>Stops wheel from changing helicopter selection (closed ComboBox).</summary>
        private void CmbHelicopterDetail_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var combo = sender as ComboBox;
            // While the list is open the wheel is left alone so the list can scroll.
            if (combo != null && !combo.IsDropDownOpen)
                e.Handled = true;
        }

        private void CmbHelicopterDetail_DropDownOpened(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null) return;
            // Remembers the combo so the popup click handler can close and clear it.
            _heloCombo = combo;
            // Queued at Loaded priority so the popup's item containers exist before they are
            // searched for.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new Action(() => AttachHelicopterPopupInput(combo)));
        }

        /// <summary>
        /// Optional extra safety so wheel never picks an item in the list/popup.
        /// The ComboBox does not use PreviewMouseWheel on its own scroll handler for opened dropdown,
        /// so blocking wheel here does not stop mouse-wheel list scrolling.
        /// </summary>
        private void AttachHelicopterPopupInput(ComboBox combo)
        {
            // With no items, or containers not yet generated, no popup handlers are attached.
            var container = combo.ItemContainerGenerator.ContainerFromIndex(0);
            if (container == null) return;

            var root = (DependencyObject)container;
            // Climbs to the top of the visual tree; a popup's content has its own tree, so this is
            // the popup root rather than the window.
            while (VisualTreeHelper.GetParent(root) != null)
                root = VisualTreeHelper.GetParent(root);

            var panel = root as UIElement;
            if (panel == null) return;

            // Removing before adding keeps one subscription however often the dropdown opens.
            panel.PreviewMouseWheel -= HelicopterPopup_PreviewMouseWheel;
            panel.PreviewMouseWheel += HelicopterPopup_PreviewMouseWheel;
            panel.PreviewMouseLeftButtonDown -= HelicopterPopup_PreviewMouseLeftButtonDown;
            panel.PreviewMouseLeftButtonDown += HelicopterPopup_PreviewMouseLeftButtonDown;
        }

        private void HelicopterPopup_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks a SelectionChanged raised by this wheel input as coming from the wheel, so it
            // does not add a helicopter. The mark is cleared once this input has been processed.
            _heloWheelSelection = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                new Action(() => _heloWheelSelection = false));
            // Do not set e.Handled — let ComboBox scroll the item list normally.
        }

        private void HelicopterPopup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element; clicks outside an item, such as on the scrollbar,
            // find nothing and pass through.
            var item = FindParent<ComboBoxItem>(e.OriginalSource as DependencyObject);
            var selected = item?.DataContext as HelicopterTypeModel;
            if (selected == null) return;

            var vm = DataContext as HelideckViewModel;
            if (vm == null) return;

            // Marks the click handled so the combo's own click selection does not also run.
            e.Handled = true;
            // Makes the next SelectionChanged that is not part of a clear return early instead of
            // adding the helicopter a second time.
            _heloWheelSelection = true;
            vm.AddHelicopterToSelection(selected);

            if (_heloCombo != null)
                _heloCombo.IsDropDownOpen = false;
            ClearHelicopterCombo(_heloCombo);
        }

        private void ClearHelicopterCombo(ComboBox combo)
        {
            if (combo == null) return;

            Action clear = () =>
            {
                _clearingHelicopter = true;
                // Both the item and the index are reset so the combo shows no selection.
                combo.SelectedItem = null;
                combo.SelectedIndex = -1;

                var vm = DataContext as HelideckViewModel;
                if (vm != null)
                    vm.SelectedHelicopterType = null;

                _clearingHelicopter = false;
            };

            // Runs now and again once the application is idle, so a selection set later in the
            // same round of queued work is cleared too.
            clear();
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, clear);
        }

        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Returns the nearest element of type T starting with child itself, or null when the
            // tree root is passed.
            while (child != null)
            {
                var typed = child as T;
                if (typed != null) return typed;
                child = VisualTreeHelper.GetParent(child);
            }
            return null;
        }

        private void CmbHelicopterDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores changes caused by ClearHelicopterCombo itself.
            if (_clearingHelicopter)
                return;

            // Wheel: keep list position, do not add the helicopter
            if (_heloWheelSelection)
            {
                _heloWheelSelection = false;
                return;
            }

            // Mouse: only while the list is open
            var combo = sender as ComboBox;
            // Selection changes while the list is closed, such as from the keyboard, add nothing.
            if (combo == null || !combo.IsDropDownOpen)
                return;

            var selectedType = combo.SelectedItem as HelicopterTypeModel;
            if (selectedType == null) return;

            var vm = DataContext as HelideckViewModel;
            if (vm == null) return;

            // Closing the list raises DropDownClosed, which then clears the combo for the next
            // pick.
            vm.AddHelicopterToSelection(selectedType);
            combo.IsDropDownOpen = false;
        }

        private void CmbHelicopterDetail_DropDownClosed(object sender, EventArgs e)
        {
            ClearHelicopterCombo(sender as ComboBox);
        }

        /// <summary>ZentanorCombo facility has its own flyout list (not native ComboBox dropdown). Apply uninspected carry-over here.</summary>
        private void CmbFacilityName_SelectionChanged(object sender, EventArgs e)
        {
            var vm = DataContext as HelideckViewModel;
            if (vm == null) return;

            // Selections that are not a HelideckNameLookup are ignored.
            var facility = cmbFacilityName?.MySelectedItem as HelideckNameLookup;
            if (facility != null)
                vm.ApplyUninspectedFacility(facility);
        }

        #region FLAGS
        /// <summary>
        /// Set by wheel and popup-click input, consumed by the next non-clearing SelectionChanged.
        /// </summary>
        private bool _heloWheelSelection;
        /// <summary>
        /// The helicopter combo whose dropdown opened most recently.
        /// </summary>
        private ComboBox _heloCombo;
        /// <summary>
        /// True only while the clear action runs.
        /// </summary>
        private bool _clearingHelicopter;
        #endregion
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image pic = sender as Image;

            // Without an Image sender or DataContext there is nothing to select.
            if(pic == null || this.DataContext == null)
            {
                return;
            }

            var vvm = this.DataContext as HelideckViewModel;

            if (vvm != null)
            {
                // Tag carries the picture slot number for the view model.
                vvm.SelectPicture(Convert.ToInt32(pic.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image pic = sender as Image;
            
            if (pic == null || this.DataContext == null)
                return;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The target slot comes from the Image's Tag; the dropped file paths go to that
                // slot.
                int picNo = Convert.ToInt32(pic.Tag);
                var vvm = this.DataContext as HelideckViewModel;

                if (vvm != null)
                {
                    vvm.DropPictures(picNo, files);
                }

            }
        }
    }
}
