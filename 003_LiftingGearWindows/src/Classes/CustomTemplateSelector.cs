/*
 * Lets WPF pick a template per data item: picture models flagged as sketches get SketchTemplate,
 * other picture models get ImageTemplate, and any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using DORVERIX.Entities;

namespace LiftingGear_Windows.Classes
{
    public class CustomTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate SketchTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is InspectionItemPicturesModel model)
            {
                return model.IsSketch ? SketchTemplate : ImageTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
