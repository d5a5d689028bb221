// Stand-in for the package De.TorstenMandelkow.MetroChart, which the package registry does not serve.
// It holds only the palette type the dashboard builds (DashboardViewModel.CorPallet).
using System.Collections.ObjectModel;
using System.Windows;

namespace De.TorstenMandelkow.MetroChart
{
    public class ResourceDictionaryCollection : ObservableCollection<ResourceDictionary> { }
}
