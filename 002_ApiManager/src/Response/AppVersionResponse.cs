/*
 * Carries an app version check result: a latest flag, the version text and an error message.
 */
namespace ApiManager.Response
{
    public class AppVersionResponse
    {
        public bool IsLatest { get; set; }

        public string LatestVersion { get; set; }

        public string ErrorMessage { get; set; }
    }
}
