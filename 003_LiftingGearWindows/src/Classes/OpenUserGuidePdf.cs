using System.Diagnostics;
using System.IO;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Writes the user guide held in the program's resources to the data folder and opens it with
    /// the system's PDF viewer.
    /// </summary>
    public class OpenUserGuidePdf
    {
        public void OpenPdfForUserGuide()
        {
            try
            {
                string path = Path.Combine(Globals.BASE_DIR, "UserGuide.pdf");
                File.WriteAllBytes(path, Properties.Resources.DORVERIX_Desktop_Basics_Steps);
                Process.Start(path);
            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, "OpenUserGuidePdf.OpenPdfForUserGuide", true);
            }
        }
    }
}
