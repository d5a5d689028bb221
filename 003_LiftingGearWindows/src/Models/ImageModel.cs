/*
 * An image path with a description. These are plain auto-properties, so changing them raises no
 * notification.
 */
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Models
{
    public class ImageModel: ViewModelBase
    {
        public string ImagePath { get; set; }
        public string Description { get; set; }
    }
}
