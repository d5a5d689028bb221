using System;
using System.Net.Sockets;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Tells whether the program's server can be reached: a TCP connect to the host and port of
    /// Globals.BASE_URL within a short timeout.
    /// </summary>
    public static class InternetChecker
    {
        public static bool CheckForInternetConnection(int timeoutMilliseconds = 3000)
        {
            try
            {
                if (!Uri.TryCreate(Globals.BASE_URL, UriKind.Absolute, out Uri uri)) return false;
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(timeoutMilliseconds) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
