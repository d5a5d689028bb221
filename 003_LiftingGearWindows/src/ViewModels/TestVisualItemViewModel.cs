/*
 * Fills the lookup lists for an item inspection screen from the data layer. Item types, standard
 * types and inspectors are ordered by name, while manufacturers and locations are kept as
 * returned.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using System.Collections.Generic;
using System.Linq;

namespace LiftingGear_Windows.ViewModels
{
    public class TestVisualItemViewModel : BaseItemViewModel
    {
        public TestVisualItemViewModel()
        {
            CurrentItem = new ItemInspectionDataModel();
            ManufacturersList = new List<ManufacturerModel>();
            LocationsList = new List<LocationModel>();
            StandardTypes = new List<StandardTypeModel>();
            Inspectors = new List<InspectorModel>();
            ItemTypes = new List<ItemTypeModel>();
            // The empty lists created above are replaced by these loads.
            ItemTypes = new ItemType().Get(null).OrderBy(x => x.Name).ToList();
            StandardTypes = new StandardType().Get(null).OrderBy(x => x.StandardName).ToList();
            Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();

            List<JobInspectorModel> jobInspectors = new JobInspector().Get(new JobInspectorModel()
            { JobNo = Models.FetchDataParam.jobNo });
            // Keeps only inspectors assigned to the current job. With job inspector Ids 3 and 7
            // only those two inspectors remain, and a job with none leaves the list empty.
            List<int> jins = jobInspectors.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
            ManufacturersList = new Manufacturer().Get(null);
            LocationsList = new Locations().Get(null);

        }
        public List<ManufacturerModel> ManufacturersList { get; set; }
        public List<LocationModel> LocationsList { get; set; }
        public List<ItemTypeModel> ItemTypes { get; set; }
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<InspectorModel> Inspectors { get; set; }
    }
}
