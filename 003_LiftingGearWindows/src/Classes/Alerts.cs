using LiftingGear_Windows.Views;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Short self-closing notifications at the bottom right of the screen, green for success and
    /// red for failure. Safe to call from background threads.
    /// </summary>
    public class Alerts
    {
        public void ShowNotification(string message, bool success)
        {
            Application.Current?.Dispatcher.Invoke(() =>
                new frmNotificationBox { NotificationText = message, Success = success }.Show());
        }
    }
}
