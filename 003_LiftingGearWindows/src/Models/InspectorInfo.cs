using DORVERIX.Entities;

namespace LiftingGear_Windows
{
    /// <summary>
    /// An inspector as the reports and daily meetings show him: the inspector record plus the
    /// total hours that the report queries add up.
    /// </summary>
    public class InspectorInfo : InspectorModel
    {
        public decimal TotaHours { get; set; }
    }
}
