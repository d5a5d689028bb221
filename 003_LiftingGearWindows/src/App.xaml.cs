using System.Windows;

namespace LiftingGear_Windows
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public partial class App : Application
    {
    }
}
