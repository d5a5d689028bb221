/*
 * Builds the bindable state of the dashboard. It produces two pie charts of item counts, one per
 * category and one per category type, and a column chart of corrective actions per criticality. It
 * also fills short lists of recent inspection items and open corrective actions. Each refresh path
 * first replaces its bound collection on the calling thread, then runs SQLite queries in a worker
 * task, then moves the results back through the dispatcher, where chart series are rebuilt from
 * the new collections. The constructor builds a four-entry criticality palette and then calls
 * RefreshCharts to fill everything. Each of the three commands refreshes a single chart.
 */
using De.TorstenMandelkow.MetroChart;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DORVERIX.Entities;
using LiveCharts;
using LiveCharts.Wpf;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Models;
using System.Collections.ObjectModel;


namespace LiftingGear_Windows.ViewModels
{

    /// <summary>
    /// Assumes construction on the UI thread, because Application.Current.Dispatcher.Invoke is how
    /// every worker task hands its results back to this object.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Per-category item counts that UpdateInspectionItemsChart turns into
        /// InspectionItemsSeries. RefreshCharts and ExecuteRefreshItemsChart fill it from different
        /// queries.
        /// </summary>
        private ObservableCollection<InspectionItemChartDataModel> _data;
        /// <summary>
        /// Per-category-type item counts that UpdateRegisteredItemsChart turns into
        /// RegisteredItemsSeries.
        /// </summary>
        private ObservableCollection<InspectionItemChartDataModel> _registeredItems;
        /// <summary>
        /// Holds up to five corrective actions with Status 1, each paired with its item and
        /// severity rows.
        /// </summary>
        private ObservableCollection<CorrectiveActionDataModel> _corItems;
        private ObservableCollection<CorActionSeriesData> _series;
        /// <summary>
        /// The five most recently created non-deleted rows of VIEW_INSPECTIONITEMS.
        /// </summary>
        private ObservableCollection<ItemInspectionDataModel> _inspectionItems;

        private ObservableCollection<CorActionData> _dataCritical;
        public ObservableCollection<CorActionData> DataCritical
        {
            get { return _dataCritical; }
            set { SetProperty(ref _dataCritical, value, "DataCritical"); }
        }

        private ObservableCollection<CorActionData> _dataMajor;
        public ObservableCollection<CorActionData> DataMajor
        {
            get { return _dataMajor; }
            set { SetProperty(ref _dataMajor, value, "DataMajor"); }
        }

        private ObservableCollection<CorActionData> _dataMinor;
        public ObservableCollection<CorActionData> DataMinor
        {
            get { return _dataMinor; }
            set { SetProperty(ref _dataMinor, value, "DataMinor"); }
        }

        private ObservableCollection<CorActionData> _dataObservation;
        public ObservableCollection<CorActionData> DataObservation
        {
            get { return _dataObservation; }
            set { SetProperty(ref _dataObservation, value, "DataObservation"); }
        }
        /// <summary>
        /// Holds four dictionaries, each with a single brush under the key "Brush1" when its row
        /// exists. They are in the order DAL.Criticality().Get(null) returns the rows, not sorted
        /// by id.
        /// </summary>
        private ResourceDictionaryCollection _corPallet;
        public ObservableCollection<ItemInspectionDataModel> InspectionItems
        {
            get { return _inspectionItems; }
            set { SetProperty(ref _inspectionItems, value, "InspectionItems"); }
        }

        public ObservableCollection<InspectionItemChartDataModel> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value, "Data"); }
        }


        public ObservableCollection<InspectionItemChartDataModel> RegisteredItems
        {
            get { return _registeredItems; }
            set { SetProperty(ref _registeredItems, value, "RegisteredItems"); }
        }

        public ObservableCollection<CorrectiveActionDataModel> CorItems
        {
            get { return _corItems; }
            set { SetProperty(ref _corItems, value, "CorItems"); }
        }

        public ObservableCollection<CorActionSeriesData> Series
        {
            get { return _series; }
            set { SetProperty(ref _series, value, "Series"); }
        }

        public ResourceDictionaryCollection CorPallet
        {
            get { return this._corPallet; }
            set { SetProperty<ResourceDictionaryCollection>(ref this._corPallet, value, "CorPallet"); }
        }

        /// <summary>
        /// Each command runs one refresh method and ignores its parameter.
        /// </summary>
        public ICommand RefreshItemsChart { get; set; }
        public ICommand RefreshCategoryChart { get; set; }
        public ICommand RefreshCorChart { get; set; }

        private SeriesCollection _inspectionItemsSeries;
        public SeriesCollection InspectionItemsSeries
        {
            get { return _inspectionItemsSeries; }
            set { SetProperty(ref _inspectionItemsSeries, value, "InspectionItemsSeries"); }
        }

        private SeriesCollection _registeredItemsSeries;
        public SeriesCollection RegisteredItemsSeries
        {
            get { return _registeredItemsSeries; }
            set { SetProperty(ref _registeredItemsSeries, value, "RegisteredItemsSeries"); }
        }


        private SeriesCollection _corActionSeries;
        public SeriesCollection CorActionSeries
        {
            get { return _corActionSeries; }
            set { SetProperty(ref _corActionSeries, value, "CorActionSeries"); }
        }

        /// <summary>
        /// The setter assigns the field and raises the change itself rather than going through
        /// SetProperty. Each rebuild assigns a new list, so bindings see a new reference.
        /// </summary>
        private List<string> _criticalityLabels;
        public List<string> CriticalityLabels
        {
            get => _criticalityLabels;
            set
            {
                _criticalityLabels = value;
                OnPropertyChanged(nameof(CriticalityLabels));
            }
        }
        

        /// <summary>
        /// The palette is built before RefreshCharts is called. RefreshCharts only starts
        /// background work, so the constructor returns before any chart data exists.
        /// </summary>
        public DashboardViewModel()
        {
            RefreshItemsChart = new RelayCommand(ExecuteRefreshItemsChart);
            RefreshCategoryChart = new RelayCommand(ExecuteRefreshCategoryChart);
            RefreshCorChart = new RelayCommand(ExecuteRefreshCorChart);
            this.CorPallet = new ResourceDictionaryCollection();
            CorActionSeries = new SeriesCollection();
            CriticalityLabels = new List<string>();

            List<CriticalityModel> items = new List<CriticalityModel>();

            // Reads the criticality rows synchronously on the constructing thread.
            items = new DAL.Criticality().Get(null);

            ResourceDictionary critDictionary = new ResourceDictionary();
            ResourceDictionary majDictionary = new ResourceDictionary();
            ResourceDictionary minDictionary = new ResourceDictionary();
            ResourceDictionary obsDictionary = new ResourceDictionary();

            // A dictionary with no row of its own (fewer than four rows come back) stays empty but
            // is still added below, so CorPallet always has four entries.
            if (items != null && items.Count > 0)
            {
                // ColorConverter parses codes such as "#FF0000" into a Color. A code it cannot
                // parse throws, which fails construction of the view model.
                critDictionary.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(items[0].ColorCode)));
                if (items.Count > 1) majDictionary.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(items[1].ColorCode)));
                if (items.Count > 2) minDictionary.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(items[2].ColorCode)));
                if (items.Count > 3) obsDictionary.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(items[3].ColorCode)));
            }

            this.CorPallet.Add(critDictionary);
            this.CorPallet.Add(majDictionary);
            this.CorPallet.Add(minDictionary);
            this.CorPallet.Add(obsDictionary);

            RefreshCharts();
        }

        /// <summary>
        /// Counts items per category through the itemtypecategory link, across all jobs.
        /// RefreshCharts instead groups by subcategory for the current job only, so the same chart
        /// can show different totals depending on which path ran last.
        /// </summary>
        private void ExecuteRefreshItemsChart(object obj)
        {
            // Empties the bound list at once, while the pie series keep showing the old slices
            // until UpdateInspectionItemsChart runs.
            Data = new ObservableCollection<InspectionItemChartDataModel>();

            Task.Factory.StartNew(() =>
            {
                var lstCategories = new DAL.Category().Get(null).OrderBy(x => x.CategoryId).ToList();

                List<InspectionItemChartDataModel> chartData = new List<InspectionItemChartDataModel>();

                foreach(CategoryModel cat in lstCategories)
                {
                    // Runs one scalar query per category. A NULL IsDeleted counts as not deleted,
                    // because IFNULL turns it into 0.
                    double total = Convert.ToDouble(SQLiteHelper.ExecuteScalar("select count(*) from itemmaster where IFNULL(IsDeleted,0) = 0 and itemtype in (select distinct itemtypeid from itemtypecategory where categoryid = " + cat.CategoryId.ToString() + ")"));

                    // Categories with zero items are left out, so they get no slice and no colour.
                    if (total > 0)
                    {
                        chartData.Add(new InspectionItemChartDataModel
                        {
                            CategoryName = cat.CategoryName,
                            TotalItems = total
                        });
                    }
                }

                // Invoke blocks the worker until the UI thread has swapped in the new collection
                // and rebuilt the series.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Data = new ObservableCollection<InspectionItemChartDataModel>(chartData);

                    UpdateInspectionItemsChart(); // 👈 Called after fresh data is set
                });
            });
        }

        /// <summary>
        /// Builds one PieSeries per Data entry and cycles colours through the "ModernColors"
        /// resource, which must be a Color array. For example, with 8 colours the ninth entry
        /// (totalSeries 8) wraps back to index 0. Call it on the UI thread, since it reads
        /// application resources and creates brushes.
        /// </summary>
        private void UpdateInspectionItemsChart()
        {
            var seriesCollection = new SeriesCollection();

            int totalSeries = 0;
            var chartColors = (Color[])Application.Current.Resources["ModernColors"];

            foreach (var item in Data)
            {
                var colorIndex = totalSeries % chartColors.Length;
                var color = chartColors[colorIndex];

                seriesCollection.Add(new PieSeries
                {
                    Title = item.CategoryName,
                    Values = new ChartValues<double> { (double)item.TotalItems },
                    DataLabels = true,
                    LabelPoint = point => $"{point.Y}",
                    Fill = new SolidColorBrush(color),
                    Stroke = Brushes.White,
                    StrokeThickness = 2,
                    FontSize = 11
                });

                totalSeries++;
            }

            InspectionItemsSeries = seriesCollection;
        }

        /// <summary>
        /// Uses the same colouring scheme over RegisteredItems. Colours restart at the first entry,
        /// so slices in the two pie charts share colours by position, not by name.
        /// </summary>
        private void UpdateRegisteredItemsChart()
        {
            var seriesCollection = new SeriesCollection();

            int totalSeries = 0;
            var chartColors = (Color[])Application.Current.Resources["ModernColors"];

            foreach (var item in RegisteredItems)
            {
                var colorIndex = totalSeries % chartColors.Length;
                var color = chartColors[colorIndex];

                seriesCollection.Add(new PieSeries
                {
                    Title = item.CategoryName,
                    Values = new ChartValues<double> { (double)item.TotalItems },
                    DataLabels = true,
                    LabelPoint = point => $"{point.Y}",
                    Fill = new SolidColorBrush(color),
                    Stroke = Brushes.White,
                    StrokeThickness = 2,
                    FontSize = 11
                });

                totalSeries++;
            }

            RegisteredItemsSeries = seriesCollection;
        }

        /// <summary>
        /// Refreshes only the category-type pie chart.
        /// </summary>
        private void ExecuteRefreshCategoryChart(object obj)
        {
            PopulateRegisteredItems();
        }

        private void ExecuteRefreshCorChart(object obj)
        {         
            // Items are added later to this new instance from inside the dispatcher call, so the
            // bound list fills in place.
            CorItems = new ObservableCollection<CorrectiveActionDataModel>();

            Task.Factory.StartNew(() =>
            {
                // Keeps actions with Status 1, sorts them by ascending CriticalityId and takes the
                // first five. Ties keep the order the DAL returned.
                var coractions = new DAL.CorrectiveActions().Get(null).Where(y => y.Status == 1).OrderBy(x => x.CriticalityId).Take(5).ToList<CorrectiveActionsModel>();

                Application.Current.Dispatcher.Invoke(() =>
                {                    
                    foreach (CorrectiveActionsModel cor in coractions)
                    {
                        // The item and severity lookups run on the UI thread, one DAL call each
                        // per action. When no row matches, FirstOrDefault leaves Item or Severity
                        // null.
                        CorItems.Add(new CorrectiveActionDataModel
                        {
                            Item = new DAL.InspectionItem().Get(new InspectionItemModel { Id = cor.LocalItemId }).FirstOrDefault(),
                            Severity = new DAL.Criticality().Get(new CriticalityModel { CriticalityId = cor.CriticalityId }).FirstOrDefault(),
                            CorActionModel = cor
                        });
                    }
                });
            });

            // Queues the column chart rebuild at Background priority. That rebuild starts its own
            // worker, and nothing orders it against the list task above.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                        new Action(() => PopulateCorrectiveActionsData()));
        }


        /// <summary>
        /// Resets all four bound collections, then loads the pie data and both lists in one worker
        /// task, then starts the category-type and corrective-action refreshes.
        /// </summary>
        public void RefreshCharts()
        {
            Data = new ObservableCollection<InspectionItemChartDataModel>();
            RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>();
            CorItems = new ObservableCollection<CorrectiveActionDataModel>();
            InspectionItems = new ObservableCollection<ItemInspectionDataModel>();

            Task.Factory.StartNew(() =>
            {
                var items = new DAL.InspectionItem().Get(null).OrderByDescending(x => x.CreatedOn).Take(5).ToList<InspectionItemModel>();
                var coractions = new DAL.CorrectiveActions().Get(null).Where(y => y.Status == 1).OrderBy(x => x.CriticalityId).Take(5).ToList<CorrectiveActionsModel>();
                var lstCategories = new DAL.Category().Get(null).OrderBy(x => x.CategoryId).ToList();

                // Counts non-deleted items of the job in FetchDataParam.jobNo, joined through
                // SubCategory to Category and grouped by category name. The aliases CategoryName
                // and TotalItems match the InspectionItemChartDataModel properties.
                string itemQuery = "SELECT cat.CategoryName AS CategoryName, COUNT(*) AS TotalItems FROM ItemMaster inspitems INNER JOIN SubCategory subcat ON subcat.Id = inspitems.SubCategoryId INNER JOIN Category cat ON cat.CategoryId = subcat.CategoryId WHERE inspitems.JobNo = " + FetchDataParam.jobNo.ToString() + " AND IFNULL(inspitems.IsDeleted, 0) = 0  GROUP BY cat.CategoryName";

                var chartItems = SQLite.GetAll<InspectionItemChartDataModel>("",
                itemQuery);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Adds rows into the collection created at the start of this method. Unlike
                    // ExecuteRefreshItemsChart, zero-count categories cannot appear here, because
                    // GROUP BY yields only categories that have rows.
                    foreach (var item in chartItems)
                    {
                        Data.Add(item);
                    }

                    UpdateInspectionItemsChart();

                    // Replaces the collection assigned earlier with a fresh list of the latest
                    // five items.
                    InspectionItems = CommonMethods.ConvertList<ItemInspectionDataModel>(SQLite.GetAll<ItemInspectionDataModel>("","SELECT * FROM VIEW_INSPECTIONITEMS WHERE IFNULL(IsDeleted,0) = 0 ORDER BY CreatedOn DESC LIMIT 5"));

                    foreach (CorrectiveActionsModel cor in coractions)
                    {
                        CorItems.Add(new CorrectiveActionDataModel
                        {
                            Item = new DAL.InspectionItem().Get(new InspectionItemModel { Id = cor.LocalItemId }).FirstOrDefault(),
                            Severity = new DAL.Criticality().Get(new CriticalityModel { CriticalityId = cor.CriticalityId }).FirstOrDefault(),
                            CorActionModel = cor
                        });
                    }
                });
            });

            // Both calls start right away on the calling thread, without waiting for the task
            // above. Each one runs its own worker, so the three loads finish in any order.
            PopulateRegisteredItems();
            PopulateCorrectiveActionsData();
        }

        /// <summary>
        /// Counts items per category type. A type counts an item when the item's itemtype belongs
        /// to that type in the itemtype table.
        /// </summary>
        private void PopulateRegisteredItems()
        {
            RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>();
            Task.Factory.StartNew(() =>
            {
                var lstCategories = new DAL.CategoryType().Get(null).OrderBy(x => x.CategoryTypeId).ToList();

                List<InspectionItemChartDataModel> chartData = new List<InspectionItemChartDataModel>();


                foreach (CategoryTypeModel cat in lstCategories)
                {
                    double total = Convert.ToDouble(SQLiteHelper.ExecuteScalar("select count(*) from itemmaster where IFNULL(IsDeleted,0) = 0 and itemtype in (select distinct itemtypeid from itemtype where categorytypeid = " + cat.CategoryTypeId.ToString() + ")"));

                    // Category types with no items are skipped and get no slice.
                    if (total > 0)
                    {
                        chartData.Add(new InspectionItemChartDataModel
                        {
                            CategoryName = cat.CategoryTypeName,
                            TotalItems = total
                        });
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Replaces the collection instead of adding to it, so RegisteredItems is never
                    // partly filled while the chart reads it.
                    RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>(chartData);

                    UpdateRegisteredItemsChart(); // 👈 Called after fresh data is set
                });
            });
        }

        /// <summary>
        /// Counts every non-deleted corrective action per criticality, whatever its Status. These
        /// totals can therefore exceed the open actions listed in CorItems.
        /// </summary>
        private void PopulateCorrectiveActionsData()
        {
            Task.Run(() =>
            {
                var lstCriticalities = new DAL.Criticality().Get(null).OrderBy(c => c.CriticalityId).ToList();

                // ToList makes all the count queries run on the worker before anything is passed
                // to the dispatcher.
                var temp = lstCriticalities.Select(crit => new
                {
                    Name = crit.CriticalityName,
                    crit.ColorCode,
                    Count = Convert.ToInt32(SQLiteHelper.ExecuteScalar($"SELECT COUNT(*) FROM corrective_actions WHERE IFNULL(IsDeleted,0) = 0 AND criticalityid = {crit.CriticalityId}"))
                }).ToList();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var seriesCollection = new SeriesCollection();
                    var labels = new List<string>();

                    foreach (var item in temp)
                    {
                        // Skips a zero-count criticality in both the series and the labels, so the
                        // two stay aligned by index. For example, counts 3, 0, 2 and 5 give three
                        // columns and three labels.
                        if (item.Count == 0) continue;

                        // Each column takes its colour from the row's ColorCode. An unparseable
                        // code throws inside the dispatcher call.
                        var color = (Color)ColorConverter.ConvertFromString(item.ColorCode);
                        seriesCollection.Add(new ColumnSeries()
                        {
                            Title = item.Name,
                            Values = new ChartValues<double> { item.Count },
                            Fill = new SolidColorBrush(color),
                            DataLabels = true
                        });

                        labels.Add(item.Name);
                    }

                    // Series and labels are assigned together in one dispatcher call, so the axis
                    // never pairs new columns with old labels.
                    CorActionSeries = seriesCollection;
                    CriticalityLabels = labels;
                });
            });
        }
    }


    /// <summary>
    /// Groups a named, described set of CorActionData points.
    /// </summary>
    public class CorActionSeriesData
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ObservableCollection<CorActionData> Items { get; set; }
    }

    /// <summary>
    /// Only IsVisible raises PropertyChanged, and only when the value actually changes. Value,
    /// CriticalityName and ColorCode change silently.
    /// </summary>
    public class CorActionPlotData : INotifyPropertyChanged
    {
        public double Value { get; set; }
        public string CriticalityName { get; set; }
        public string ColorCode { get; set; }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Number raises PropertyChanged on every assignment, even when the value is unchanged.
    /// Category and CatColor raise nothing.
    /// </summary>
    public class CorActionData : INotifyPropertyChanged
    {
        public string Category { get; set; }
        public string CatColor { get; set; }

        private float _number = 0;
        public float Number
        {
            get
            {
                return this._number;
            }
            set
            {
                this._number = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Number"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
