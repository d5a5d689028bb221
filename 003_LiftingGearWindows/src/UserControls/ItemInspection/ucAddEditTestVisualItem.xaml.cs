/*
 * Code-behind for the test or visual item form, bound to an ItemDetailViewModel whose
 * CurrentTestVisualItem holds the values edited here. The sub-category list and the view model
 * stay in step both ways: on load the stored SubCategoryId selects the matching list entry, and
 * each selection writes that entry's Tag back as SubCategoryId and DisplayMode. Picture clicks,
 * file drops, the next-exam period and the blocked date keyboard work as on the other item forms.
 * Two handlers keep number boxes to integers by checking each typed or pasted piece of text, and
 * the constructor fixes this thread's short date pattern to dd-MM-yyyy.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditTestVisualItem.xaml
    /// </summary>
    public partial class ucAddEditTestVisualItem : UserControl
    {
        public ucAddEditTestVisualItem()
        {
            this.InitializeComponent();
            //Set the current cultures short date pattern as standard
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            // Only the short date pattern is overridden on a copy of the current culture, which
            // then becomes this thread's culture.
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // Only a positive id is looked up; a zero or negative id is reset to 0 instead.
                if (viewModel.CurrentTestVisualItem.SubCategoryId > 0)
                {
                    foreach (ListBoxItem item in lbSubCategory.Items)
                    {
                        // Tags are compared as numbers, so a Tag of "3" matches a SubCategoryId of
                        // 3.
                        if (Convert.ToInt32(item.Tag) == viewModel.CurrentTestVisualItem.SubCategoryId)
                        {
                            // Selecting the item raises lbSubCategory_SelectionChanged, which
                            // writes the same id back and also sets DisplayMode. If no Tag
                            // matches, nothing is selected and the id keeps its value.
                            item.IsSelected = true;
                            return;
                        }
                    }
                }
                else
                    viewModel.CurrentTestVisualItem.SubCategoryId = 0;
            }
        }
        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // Items are scanned in list order and the first selected one wins; when none is
                // selected, the view model keeps its previous values.
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected)
                    {
                        viewModel.CurrentTestVisualItem.SubCategoryId = Convert.ToInt32(item.Tag);

                        // DisplayMode receives the Tag text itself, so a Tag of "2" gives a
                        // DisplayMode of "2".
                        viewModel.DisplayMode = item.Tag.ToString();

                        break;

                    }
                }

            }
        }

        /// <summary>
        /// Open for change for selected picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag carries the picture slot number, converted to int before it goes to
            // SelectPicture.
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        /// <summary>
        /// For drag and drop functionality allows to select specific pictures  can pass more than one 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Only file drops reach DropPictures, as an array of paths plus the target slot index.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] f = (string[])e.Data.GetData(DataFormats.FileDrop);
                int imgIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.DropPictures(imgIndex, f);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing selected means there is no period to record.
            if (cboPeriod.SelectedItem == null) return;

            ComboBoxItem comboItem = cboPeriod.SelectedItem as ComboBoxItem;
            
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // The duration from the chosen item's Tag is stored only once an inspection date
                // is set.
                if (!string.IsNullOrEmpty(viewModel.CurrentTestVisualItem.InspectDate))
                    viewModel.CurrentTestVisualItem.NextExamDuration = Convert.ToInt32(comboItem.Tag);
            }
        }

        /// <summary>
        /// Swallowing every key leaves the calendar as the only way to set the date.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //do not change
            e.Handled = true;
        }

        /// <summary>
        /// Searches the visual tree below parent depth first: each child is tested, then its own
        /// descendants are searched, before the next sibling. The parent itself is never tested,
        /// and the method returns null when no descendant is a T.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                T result = child as T;
                if (result != null)
                    return result;
                T childOfChild = FindChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int v;
            // Each typed piece is parsed on its own, not joined with the box's existing text, so
            // "7" passes while "a", "." or a lone "-" is rejected.
            e.Handled = !int.TryParse(e.Text, out v);
        }
        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Paste data with no text form is refused outright.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                int v;
                // The whole pasted string must parse as one int: "42" passes, while "4 2" or "12a"
                // cancels the paste.
                if (!int.TryParse(text, out v))
                {
                    e.CancelCommand();
                }
            }
            else
            {   
                e.CancelCommand();
            }
        }
    }
}
