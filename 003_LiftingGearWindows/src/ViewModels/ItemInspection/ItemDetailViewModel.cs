/*
 * Holds the lookup lists, selections and organization-dependent field labels that the item
 * inspection detail screen binds to, as one part of a partial view model built on BaseViewModel.
 * Many list setters ignore a null assignment and, before storing, copy each element's Id into its
 * domain ID field wherever that field is still 0, so later code can match on one ID field whatever
 * the record's source. Other list setters store whatever they are given, null included. Two asset
 * selectors act as one-shot pickers: choosing an asset adds an ultrasonic row, and the selection
 * is then cleared through the dispatcher. The label properties re-read the current organization's
 * name on every get.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using DORVERIX.Entities;
using System.Net.Http;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        // ItemTypeModel variables
        private ItemTypeModel _selectedItemType;
        /// <summary>
        /// Each tab-specific selection has its own field, so choosing an item type for one
        /// inspection kind does not change the selection held for another.
        /// </summary>
        private ItemTypeModel _selectedItemTypeTestVisual;
        private ItemTypeModel _selectedItemTypeMPI;
        private ItemTypeModel _selectedItemTypeDyePen;
        private ItemTypeModel _selectedItemTypeEddyCurrent;
        private ItemTypeModel _selectedItemTypeRejected;
        private ItemTypeModel _selectedItemTypeQuarantine;
        private ItemTypeModel _selectedItemTypeAnomalyVisual;
        private ItemTypeModel _selectedVisualItemType;
        private ItemTypeModel _selectedUltraSonicItemType;

        // StandardModel variables
        private List<StandardModel> _standards;
        /// <summary>
        /// Per-tab standards lists. Their public setters below store values as given, without the
        /// StandardID fill that Standards applies.
        /// </summary>
        private List<StandardModel> _standardsTestVisual;
        private List<StandardModel> _standardsContainer;
        private List<StandardModel> _standardsMPI;
        private List<StandardModel> _standardsDyePen;
        private List<StandardModel> _standardsAnomalyVisual;
        private List<StandardModel> _standardsRopeAccess;
        private List<StandardModel> _standardsEddyCurrent;
        private List<StandardModel> _standardsRejected;
        private List<StandardModel> _standardsQuarantine;
        private List<StandardModel> _standardsVisual;
        private List<StandardModel> _standardsUltraSonic;

        // SuspectAreaModel variables
        private List<SuspectAreaModel> _suspectAreas;

        // SOPModel variables
        private List<SOPModel> _sops;

        // ManufacturerModel variables
        private List<ManufacturerModel> _manufacturers;
        /// <summary>
        /// Per-tab manufacturer lists. The MPI, dye penetrant, eddy current, rejected and
        /// quarantine setters fill ManufactureId from Id, while the test/visual setter does not.
        /// </summary>
        private List<ManufacturerModel> _manufacturersListTestVisual;
        private List<ManufacturerModel> _manufacturersListMPI;
        private List<ManufacturerModel> _manufacturersListDyePen;
        private List<ManufacturerModel> _manufacturersListEddyCurrent;
        private List<ManufacturerModel> _manufacturersListRejected;
        private List<ManufacturerModel> _manufacturersListQuarantine;
        private List<ManufacturerModel> _manufacturersListVisual;
        private List<ManufacturerModel> _manufacturersListUltraSonic;

        // InspectionUnitModels
        private List<InspectionUnitModel> _inspectionUnitsTestVisual;
        /// <summary>
        /// Per-tab inspection unit lists. Only the eddy current and ultrasonic setters fill
        /// InspectionUnitId from Id.
        /// </summary>
        private List<InspectionUnitModel> _inspectionUnitsMPI;
        private List<InspectionUnitModel> _inspectionUnitsDyePen;
        private List<InspectionUnitModel> _inspectionUnitsEddyCurrent;
        private List<InspectionUnitModel> _inspectionUnitsRejected;
        private List<InspectionUnitModel> _inspectionUnitsQuarantine;
        private List<InspectionUnitModel> _inspectionUnitsVisual;
        private List<InspectionUnitModel> _inspectionUnitsUltraSonic;
        /// <summary>
        /// Backing field for LocationsList, whose setter fills InternalRigLocationId before
        /// storing.
        /// </summary>
        private ObservableCollection<LocationModel> _locationsList;
        #region ======= Public ItemTypeModel Methods

        /// <summary>
        /// This is an ObservableCollection rather than a List like the per-tab lists, so adding or
        /// removing items in place raises collection-change notifications as well as the
        /// property-level one from SetProperty.
        /// </summary>
        private ObservableCollection<ItemTypeModel> _itemTypes;
        /// <summary>
        /// The setter fills ItemTypeID from Id on every element where ItemTypeID is 0, writing into
        /// the caller's objects, then stores the collection. A null assignment is dropped, so the
        /// previous collection stays bound.
        /// </summary>
        public ObservableCollection<ItemTypeModel> ItemTypes
        {
            get { return _itemTypes; }
            set
            {
                if (value != null)
                {
                    // Example: an item with Id 17 and ItemTypeID 0 leaves this loop with
                    // ItemTypeID 17. An item whose ItemTypeID is already 5 keeps 5, even if its Id
                    // differs.
                    foreach (ItemTypeModel Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    // This runs only after every element has been normalized, so bindings notified
                    // by SetProperty never see a zero ItemTypeID that had a usable Id.
                    SetProperty(ref _itemTypes, value);
                }
            }
        }
        /// <summary>
        /// Same null-guarded pattern as ItemTypes, but for locations. Where InternalRigLocationId
        /// is 0, it is taken from LocalInternalLocationId.
        /// </summary>
        public ObservableCollection<LocationModel> LocationsList
        {
            get { return _locationsList; }
            set
            {
                if (value != null)
                {
                    foreach (LocationModel loc in value)
                    {
                        if (loc.InternalRigLocationId == 0)
                        {
                            // Example: a location with InternalRigLocationId 0 and
                            // LocalInternalLocationId 42 ends up with InternalRigLocationId 42. If
                            // LocalInternalLocationId is also 0, the value stays 0.
                            loc.InternalRigLocationId = loc.LocalInternalLocationId;
                        }
                    }
                    SetProperty(ref _locationsList, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesTestVisual;

        /// <summary>
        /// Follows the same rule as ItemTypes: null is ignored, and a zero ItemTypeID on each item
        /// is replaced with that item's Id before the list is stored.
        /// </summary>
        public List<ItemTypeModel> ItemTypesTestVisual
        {
            get { return _itemTypesTestVisual; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesTestVisual, value);
                }
            }
        }
        private List<JobModel> _reportingoffices;

        /// <summary>
        /// A plain pass-through. Null is accepted and stored, and no IDs are adjusted.
        /// </summary>
        public List<JobModel> ReportingOffices
        {
            get { return _reportingoffices; }
            set { SetProperty(ref _reportingoffices, value); }
        }
        /// <summary>
        /// Backing field for SelectedReportingOffice. Assigning this field directly skips both the
        /// change notification and the report type copy done in the property setter.
        /// </summary>
        public JobModel _selectedReportingOffice;
        /// <summary>
        /// When a different office is chosen, its ReportType is copied onto CurrentTestVisualItem.
        /// Example: the office has "A" and the item has "B", so the item becomes "A". If either
        /// value is blank or whitespace, or CurrentTestVisualItem is null, nothing is copied.
        /// </summary>
        public JobModel SelectedReportingOffice
        {
            get { return _selectedReportingOffice; }
            set
            {
                // The copy runs only when SetProperty reports a change. Re-selecting the same
                // office does not copy its report type again.
                if (SetProperty(ref _selectedReportingOffice, value))
                {
                    if (value != null)
                    {
                        if (!string.IsNullOrWhiteSpace(value.ReportType))
                        {
                            // The copy needs the item to already have a non-blank ReportType. An
                            // item whose ReportType is empty keeps it empty rather than taking the
                            // office's value.
                            if (CurrentTestVisualItem != null && !string.IsNullOrWhiteSpace(CurrentTestVisualItem.ReportType))
                            {
                                CurrentTestVisualItem.ReportType = value.ReportType;
                            }
                        }
                    }
                }
            }
        }
        private List<ItemTypeModel> _itemTypesMPI;

        /// <summary>
        /// Follows the same null guard and ItemTypeID-from-Id fill as ItemTypes, for the MPI list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesMPI
        {
            get { return _itemTypesMPI; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesMPI, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesEddyCurrent;

        /// <summary>
        /// Same null guard and ItemTypeID fill, for the eddy current list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesEddyCurrent
        {
            get { return _itemTypesEddyCurrent; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesEddyCurrent, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesDyePen;

        /// <summary>
        /// Same null guard and ItemTypeID fill, for the dye penetrant list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesDyePen
        {
            get { return _itemTypesDyePen; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesDyePen, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesRejected;

        /// <summary>
        /// Same null guard and ItemTypeID fill, for the rejected list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesRejected
        {
            get { return _itemTypesRejected; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesRejected, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesQuarantine;

        /// <summary>
        /// Same null guard and ItemTypeID fill, for the quarantine list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesQuarantine
        {
            get { return _itemTypesQuarantine; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesQuarantine, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesAnomalyVisual;

        /// <summary>
        /// Same null guard and ItemTypeID fill, for the anomaly visual list.
        /// </summary>
        public List<ItemTypeModel> ItemTypesAnomalyVisual
        {
            get { return _itemTypesAnomalyVisual; }
            set
            {
                if (value != null)
                {
                    foreach (var Itm in value)
                    {
                        if (Itm.ItemTypeID == 0)
                        {
                            Itm.ItemTypeID = Itm.Id;
                        }
                    }

                    SetProperty(ref _itemTypesAnomalyVisual, value);
                }
            }
        }
        private List<ItemTypeModel> _itemTypesVisual;
        private List<ItemTypeModel> _itemTypesUltraSonic;

        #endregion

        #region ======= Public ManufacturerModel Methods

        /// <summary>
        /// A null assignment is ignored. For each manufacturer whose ManufactureId is 0, the Id is
        /// copied in before the list is stored, so a manufacturer with Id 8 and ManufactureId 0
        /// ends up with ManufactureId 8.
        /// </summary>
        public List<ManufacturerModel> Manufacturers
        {
            get { return _manufacturers; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturers, value);
                }
            }
        }
        #endregion

        #region ======= Public StandardModel Methods

        /// <summary>
        /// A null assignment is ignored. A zero StandardID on each standard is replaced with its Id
        /// before storing. The per-tab standards properties further down do not do this.
        /// </summary>
        public List<StandardModel> Standards
        {
            get { return _standards; }
            set
            {
                if (value != null)
                {
                    foreach (var std in value)
                    {
                        if (std.StandardID == 0)
                        {
                            std.StandardID = std.Id;
                        }
                    }

                    SetProperty(ref _standards, value);
                }
            }
        }
        /// <summary>
        /// Only the null guard applies here. Manufacturers are stored without the ManufactureId
        /// fill that the other per-tab manufacturer setters perform.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListTestVisual
        {
            get { return _manufacturersListTestVisual; }
            set
            {
                if (value != null)
                {
                    SetProperty(ref _manufacturersListTestVisual, value);
                }
            }
        }
        /// <summary>
        /// Null is ignored and a zero ManufactureId is filled from Id, the same as Manufacturers.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListMPI
        {
            get { return _manufacturersListMPI; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListMPI, value);
                }
            }
        }
        /// <summary>
        /// Same null guard and ManufactureId fill, for the dye penetrant list.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListDyePen
        {
            get { return _manufacturersListDyePen; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListDyePen, value);
                }
            }
        }
        /// <summary>
        /// Same null guard and ManufactureId fill, for the eddy current list.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListEddyCurrent
        {
            get { return _manufacturersListEddyCurrent; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListEddyCurrent, value);
                }
            }
        }
        /// <summary>
        /// Same null guard and ManufactureId fill, for the rejected list.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListRejected
        {
            get { return _manufacturersListRejected; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListRejected, value);
                }
            }
        }
        /// <summary>
        /// Same null guard and ManufactureId fill, for the quarantine list.
        /// </summary>
        public List<ManufacturerModel> ManufacturersListQuarantine
        {
            get { return _manufacturersListQuarantine; }
            set
            {
                if (value != null)
                {
                    foreach (var man in value)
                    {
                        if (man.ManufactureId == 0)
                        {
                            man.ManufactureId = man.Id;
                        }
                    }

                    SetProperty(ref _manufacturersListQuarantine, value);
                }
            }
        }
        /// <summary>
        /// Null is ignored. Each unit with InspectionUnitId 0 takes its Id before the list is
        /// stored, so a unit with Id 3 and InspectionUnitId 0 becomes InspectionUnitId 3.
        /// </summary>
        public List<InspectionUnitModel> InspectionUnitsEddyCurrent
        {
            get { return _inspectionUnitsEddyCurrent; }
            set
            {
                if (value != null)
                {
                    foreach (var iu in value)
                    {
                        if (iu.InspectionUnitId == 0)
                        {
                            iu.InspectionUnitId = iu.Id;
                        }
                    }

                    SetProperty(ref _inspectionUnitsEddyCurrent, value);
                }
            }
        }
        /// <summary>
        /// Same null guard and InspectionUnitId fill as the eddy current units.
        /// </summary>
        public List<InspectionUnitModel> InspectionUnitsUltraSonic
        {
            get { return _inspectionUnitsUltraSonic; }
            set
            {
                if (value != null)
                {
                    foreach (var iu in value)
                    {
                        if (iu.InspectionUnitId == 0)
                        {
                            iu.InspectionUnitId = iu.Id;
                        }
                    }

                    SetProperty(ref _inspectionUnitsUltraSonic, value);
                }
            }
        }
        #endregion

        #region ======= Public StandardModel Methods

        /// <summary>
        /// Per-tab standards setters are plain pass-throughs. Null replaces the current list, and
        /// StandardID is left as given.
        /// </summary>
        public List<StandardModel> StandardsTestVisual
        {
            get { return _standardsTestVisual; }
            set { SetProperty(ref _standardsTestVisual, value); }
        }

        public List<StandardModel> StandardsContainer
        {
            get { return _standardsContainer; }
            set { SetProperty(ref _standardsContainer, value); }
        }
        public List<StandardModel> StandardsMPI
        {
            get { return _standardsMPI; }
            set { SetProperty(ref _standardsMPI, value); }
        }
        public List<StandardModel> StandardsUltraSonic
        {
            get { return _standardsUltraSonic; }
            set { SetProperty(ref _standardsUltraSonic, value); }
        }
        public List<StandardModel> StandardsDyePen
        {
            get { return _standardsDyePen; }
            set { SetProperty(ref _standardsDyePen, value); }
        }
        public List<StandardModel> StandardsAnomalyVisual
        {
            get { return _standardsAnomalyVisual; }
            set { SetProperty(ref _standardsAnomalyVisual, value); }
        }
        public List<StandardModel> StandardsRopeAccess
        {
            get { return _standardsRopeAccess; }
            set { SetProperty(ref _standardsRopeAccess, value); }
        }
        public List<StandardModel> StandardsEddyCurrent
        {
            get { return _standardsEddyCurrent; }
            set { SetProperty(ref _standardsEddyCurrent, value); }
        }
        public List<StandardModel> StandardsRejected
        {
            get { return _standardsRejected; }
            set { SetProperty(ref _standardsRejected, value); }
        }
        public List<StandardModel> StandardsQuarantine
        {
            get { return _standardsQuarantine; }
            set { SetProperty(ref _standardsQuarantine, value); }
        }
        #endregion

        #region ======= Public InspectionUnitModel Methods

        /// <summary>
        /// These inspection unit setters accept null and leave InspectionUnitId as given. The eddy
        /// current and ultrasonic setters above, by contrast, both guard and normalize.
        /// </summary>
        public List<InspectionUnitModel> InspectionUnitsTestVisual
        {
            get { return _inspectionUnitsTestVisual; }
            set { SetProperty(ref _inspectionUnitsTestVisual, value); }
        }
        public List<InspectionUnitModel> InspectionUnitsMPI
        {
            get { return _inspectionUnitsMPI; }
            set { SetProperty(ref _inspectionUnitsMPI, value); }
        }
        public List<InspectionUnitModel> InspectionUnitsDyePen
        {
            get { return _inspectionUnitsDyePen; }
            set { SetProperty(ref _inspectionUnitsDyePen, value); }
        }
        public List<InspectionUnitModel> InspectionUnitsRejected
        {
            get { return _inspectionUnitsRejected; }
            set { SetProperty(ref _inspectionUnitsRejected, value); }
        }
        public List<InspectionUnitModel> InspectionUnitsQuarantine
        {
            get { return _inspectionUnitsQuarantine; }
            set { SetProperty(ref _inspectionUnitsQuarantine, value); }
        }

        #endregion

        #region ======= Public SuspectAreaModel Methods

        /// <summary>
        /// Null is ignored. For each suspect area whose SusAreaId is 0, the Id is copied in before
        /// storing.
        /// </summary>
        public List<SuspectAreaModel> SuspectAreas
        {
            get { return _suspectAreas; }
            set
            {
                if (value != null)
                {
                    foreach (var sa in value)
                    {
                        if (sa.SusAreaId == 0)
                        {
                            sa.SusAreaId = sa.Id;
                        }
                    }

                    SetProperty(ref _suspectAreas, value);
                }
            }
        }

        #endregion

        #region ======= Public SOPModel Methods

        /// <summary>
        /// A plain pass-through; null is accepted.
        /// </summary>
        public List<SOPModel> SOPs
        {
            get { return _sops; }
            set { SetProperty(ref _sops, value); }
        }

        #endregion

        #region ======= Public CraneLifting Methods

        private ObservableCollection<DisplayItem> _craneMedias;

        /// <summary>
        /// Replacing the whole collection notifies through SetProperty. Adding or removing items
        /// afterwards relies on ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<DisplayItem> CraneMedias
        {
            get { return _craneMedias; }
            set { SetProperty(ref _craneMedias, value); }
        }

        #endregion

        private ObservableCollection<AssetInventoryModel> _assetInventoryList;

        /// <summary>
        /// Each of these three asset collections notifies only when the whole collection is
        /// replaced. Item-level changes rely on ObservableCollection's events.
        /// </summary>
        public ObservableCollection<AssetInventoryModel> AssetInventoryList
        {
            get { return _assetInventoryList; }
            set { SetProperty(ref _assetInventoryList, value); }
        }

        private ObservableCollection<AssetInventoryModel> _utAssetInventoryList;

        public ObservableCollection<AssetInventoryModel> UTAssetInventoryList
        {
            get { return _utAssetInventoryList; }
            set { SetProperty(ref _utAssetInventoryList, value); }
        }
        private ObservableCollection<AssetInventoryModel> _transducerAssetInventoryList;

        public ObservableCollection<AssetInventoryModel> TransducerAssetInventoryList
        {
            get { return _transducerAssetInventoryList; }
            set { SetProperty(ref _transducerAssetInventoryList, value); }
        }

        #region ======= Public ContainerEquipmentModel Methods

        private ObservableCollection<ContainerEquipmentModel> _wsConItemsCollection;

        /// <summary>
        /// A plain pass-through, with no null guard or ID adjustment.
        /// </summary>
        public ObservableCollection<ContainerEquipmentModel> WSConItemsCollection
        {
            get { return _wsConItemsCollection; }
            set { SetProperty(ref _wsConItemsCollection, value); }
        }

        #endregion
        /// <summary>
        /// Holds a selection only briefly. After each pick, the setter clears it again on the
        /// dispatcher.
        /// </summary>
        private AssetInventoryModel _selectedUTAsset;

        /// <summary>
        /// Works as a one-shot picker. A non-null asset is stored, passed to AddUltraSonicAssetRow
        /// tagged "UT", and then a dispatcher callback clears the field and raises PropertyChanged
        /// so the bound combo box shows no selection. Because the field returns to null, picking
        /// the same asset twice in a row adds a row both times.
        /// </summary>
        public AssetInventoryModel SelectedUTAsset
        {
            get { return _selectedUTAsset; }
            set
            {
                // A null write, such as the one a combo box sends back after the reset below, sets
                // the field without a notification and adds no row. This keeps the reset from
                // looping.
                if (value == null)
                {
                    _selectedUTAsset = null;
                    return;
                }

                // Bind the value like a normal ViewModel
                SetProperty(ref _selectedUTAsset, value);

                // The row is added before the selection is cleared, so the added row does not
                // depend on the selection surviving the reset.
                AddUltraSonicAssetRow(value, "UT");

                // Instantly clear the ComboBox UI binding
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This is queued at ContextIdle priority, which is lower than input and render
                    // work. The combo box therefore finishes handling the current selection before
                    // its binding is reset to null.
                    _selectedUTAsset = null;
                    OnPropertyChanged(nameof(SelectedUTAsset));
                }),
                System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        private AssetInventoryModel _selectedTransducerAsset;

        /// <summary>
        /// Uses the same one-shot picker pattern as SelectedUTAsset, with the row tagged
        /// "Transducer". The null branch absorbs the write-back, and the dispatcher callback at
        /// ContextIdle clears the combo box afterwards.
        /// </summary>
        public AssetInventoryModel SelectedTransducerAsset
        {
            get { return _selectedTransducerAsset; }
            set
            {
                if (value == null)
                {
                    _selectedTransducerAsset = null;
                    return;
                }

                // Bind normally
                SetProperty(ref _selectedTransducerAsset, value);

                AddUltraSonicAssetRow(value, "Transducer");

                // Reset UI binding instantly
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clears the field and notifies only after the current selection has finished
                    // processing, so a null written back by the UI lands in the silent null branch
                    // above.
                    _selectedTransducerAsset = null;
                    OnPropertyChanged(nameof(SelectedTransducerAsset));
                }),
                System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }
        private ObservableCollection<InspectionItemPicturesModel> _anomalyPhotos;
        private PhotosDataModel _photos;

        private bool _showAllStandards;

        private List<StandardModel> _allStandardsListTestVisual;

        private bool _isVisualSelected;

        private bool _isLoadTestSelected;

        private string _displayMode;

        #region Inspection Detail Lists Properties

        /// <summary>
        /// String option lists for the inspection detail fields. The mpi-prefixed lists are a
        /// separate set held alongside the general ones.
        /// </summary>
        private List<string> _results;
        private List<string> _statuses;
        private List<string> _criterias;
        private List<string> _itemValidity;
        private List<string> _detectionMediaList;
        private List<string> _techniqueList;

        private List<string> _mpiDetectionMediaList;
        private List<string> _mpiTechniqueList;
        private List<string> _mpiCurrentList;
        private List<string> _mpiStrengths;
        private List<string> _mpiTypes;

        private List<string> _yesNoOptions;

        #endregion

        #region Control States Properties

        /// <summary>
        /// Control-state fields. The _current*Item fields hold one working inspection record per
        /// inspection kind.
        /// </summary>
        private bool _canSave;
        private bool _isDORVERIXTracks;
        private int _currentCategory;
        private int _currentSubCategory;
        private ItemInspectionDataModel _currentTestVisualItem;
        private ItemInspectionDataModel _currentMpiItem;
        private ItemInspectionDataModel _currentDyePenItem;
        private ItemInspectionDataModel _currentEddyItem;
        private ItemInspectionDataModel _currentRejectedItem;
        private ItemInspectionDataModel _currentQuarantineItem;
        private ItemInspectionDataModel _currentItem;
        private ItemInspectionDataModel _currentVisualItem;
        private ItemInspectionDataModel _currentUltraSonicItem;
        #endregion

        #region Tab Type Items

        /// <summary>
        /// One photo model per inspection kind, kept in separate fields so each kind has its own
        /// photo set.
        /// </summary>
        private PhotosDataModel _photosTestVisual;
        private PhotosDataModel _photosMpi;
        private PhotosDataModel _photosDyePen;
        private PhotosDataModel _photosEddyCurrent;
        private PhotosDataModel _photosRejected;
        private PhotosDataModel _photosQuarantine;
        private PhotosDataModel _photosAnomalyVisual;
        private PhotosDataModel _visualPhotos;
        private PhotosDataModel _ultraSonicPhotos;

        private ObservableCollection<CraneLiftingMediaModel> _craneItemCollection;

        #endregion

        #region InspectionUnit Dialogs

        /// <summary>
        /// These dialog instances are held as fields rather than locals, so each reference outlives
        /// the method that creates it.
        /// </summary>
        frmInspectionUnitAddDialog unitDialog;
        frmEddyCurrentInspectionUnitAddDialog unitDialogEddyCurrent;
        frmUFIUnitAddDialog unitDialogUFI;

        #endregion

        private frmAddEditCorrectiveAction corActionScreen;

        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification.
        /// </summary>
        public CorrectiveActionsViewModel CAViewModel;
        /// <summary>
        /// Returns one alternate label when the current organization's name, upper-cased, equals
        /// the single case listed, and the generic label for every other organization.
        /// </summary>
        public string MagneticParticlesHint
        {
            get
            {
                // Requires Globals.CurrentOrganization and its Organization to be non-null,
                // because the getter dereferences both. ToUpper makes the match ignore case under
                // the current culture. The value is not cached, and no change notification is
                // raised when the organization changes.
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Particle & Light Type";
                    default:
                        return "Magnetic Particles";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch: the listed organization gets the UV light serial
        /// label, and every other organization gets the light meter label.
        /// </summary>
        public string LightMeterNHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "UV Light Serial No.:";
                    default:
                        return "Light Meter S/N";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch. Each branch returns its own spelling, and the text is
        /// returned exactly as written in that branch.
        /// </summary>
        public string DemagnatisationHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Demagnetisation Performed:";
                    default:
                        return "Demagnatisation";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the probe protection label and the
        /// plain probe label.
        /// </summary>
        public string ProbekHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Probe Protection Used";
                    default:
                        return "Probe";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the probe frequency label and the
        /// plain frequency label.
        /// </summary>
        public string FrequencyHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Probe Frequency";
                    default:
                        return "Frequency";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the sensitivity settings label and
        /// the plain sensitivity label.
        /// </summary>
        public string SensitivitykHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Sensitivity Settings";
                    default:
                        return "Sensitivity";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the gain settings label and the
        /// plain gain label.
        /// </summary>
        public string GainkHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Gain Settings";
                    default:
                        return "Gain";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the scanning technique label and the
        /// plain technique label.
        /// </summary>
        public string TechniquekHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Scanning Technique";
                    default:
                        return "Technique";
                }
            }
        }

        /// <summary>
        /// Uses the same organization switch to choose between the unit make / model label and the
        /// make type label.
        /// </summary>
        public string MakeTypeHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Unit Make / Model";
                    default:
                        return "Make Type";
                }
            }
        }

        /// <summary>
        /// The two branches label different things. The listed organization gets "Calibration
        /// Date", while every other organization gets "Calibration Due On".
        /// </summary>
        public string CalDateHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Calibration Date";
                    default:
                        return "Calibration Due On";
                }
            }
        }
        /// <summary>
        /// Uses the same organization switch. The listed organization gets the calibration shim
        /// label, including its trailing colon, and every other organization gets the plain
        /// calibration label.
        /// </summary>
        public string CalibrationHint
        {
            get
            {
                switch (Globals.CurrentOrganization.Organization.ToUpper())
                {
                    case "KEA PROJECTS":
                        return "Cal. Shim Used:";
                    default:
                        return "Calibration";
                }
            }
        }
    }
}
