namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// The report logo and footer of the organisation whose data was fetched.
    /// </summary>
    public static class OrganizationHelper
    {
        public static byte[] GetOrganizationLogoBytes()
        {
            return Globals.CurrentOrganization?.OrgLogoImageBinary;
        }

        public static string GetOrganizationFooter()
        {
            return Globals.CurrentOrganization?.ReportFooter ?? string.Empty;
        }
    }
}
