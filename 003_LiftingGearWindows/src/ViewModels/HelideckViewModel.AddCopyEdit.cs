/*
 * Runs the add, copy and edit flows of the helideck inspection screen, along with its eight photo
 * slots. LoadLookups fills the inspector, location, item type and helicopter type lists and
 * normalises their ids so local and server keys can be compared. Edit loads the inspection row and
 * its item, relinks missing local or server item ids, selects the item type, then loads helicopter
 * types and pictures and attaches a checklist when that type has prompts. Copy runs Edit first,
 * then blanks keys and identifying fields. Photos are copied under the app's Photos folder with a
 * thumbnail and kept in 1-based slots mirrored in HelideckPictures and HelideckPhotos.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LiftingGear_Windows.ViewModels
{
    public partial class HelideckViewModel : BaseViewModel
    {
        /// <summary>
        /// Fills the lookup collections in a fixed order: item types must be stored in
        /// _allItemTypes before the inspect-type filter and facility names are refreshed. Any
        /// exception is logged and swallowed, so collections assigned before the failure keep their
        /// new values and the rest keep their old ones.
        /// </summary>
        private void LoadLookups()
        {
            try
            {
                var inspectors = new DAL.Inspector().Get(null) ?? new List<InspectorModel>();
                // Ids are normalised before filtering so that an inspector carrying only the local
                // Id can still match the job's InspectorId list.
                foreach(var inspector in inspectors) NormalizeInspectorIds(inspector);
                var jobInspectors = new DAL.JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo }) ?? new List<JobInspectorModel>();
                var ids = jobInspectors.Select(x => x.InspectorId).ToList();
                // An inspector is kept when either key appears in the job's list. For example, job
                // ids {12} keep an inspector with InspectorId 30 and Id 12, through the Id test.
                Inspectors = new ObservableCollection<InspectorModel>(
                    inspectors
                        .Where(x => ids.Contains(x.InspectorId) || (x.Id > 0 && ids.Contains(x.Id)))
                        .OrderBy(x => x.InspectorName));

                var locs = new DAL.Locations().GetByRig2(null) ?? new List<LocationModel>();
                foreach(var loc in locs) NormalizeLocationIds(loc);
                Locations = new ObservableCollection<LocationModel>(locs);

                var allItemTypes = new DAL.ItemType().GetOrderedByName() ?? new List<ItemTypeModel>();
                foreach(var it in allItemTypes) NormalizeItemTypeIds(it);
                _allItemTypes = allItemTypes;
        // Neither refresh clears the user's current selection here, because lookups can be
        // reloaded in the middle of an edit.
        ApplyItemTypeFilterForInspectType(clearSelectionIfInvalid: false);
        RefreshFacilityNames(clearNameIfNotInList: false);

        var helicopterTypes = new HelicopterTypeDAL().Get(null) ?? new List<HelicopterTypeModel>();
        // Deleted helicopter types are dropped and the rest sorted by TypeName before
        // RefreshAvailableHelicopterTypes computes what can still be picked.
        AllHelicopterTypes = new ObservableCollection<HelicopterTypeModel>(helicopterTypes.Where(x => !x.IsDeleted).OrderBy(x => x.TypeName));

                OnPropertyChanged("Inspectors");
                OnPropertyChanged("Locations");
                OnPropertyChanged("ItemTypes");
                OnPropertyChanged("Helidecks");
                OnPropertyChanged("AllHelicopterTypes");
                RefreshAvailableHelicopterTypes();
            }
            catch(Exception ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.LoadLookups");
            }
        }

        /// <summary>
        /// Copies the local Id into ItemTypeID only when ItemTypeID is unset, so later lookups by
        /// ItemTypeID also find rows that only have a local key.
        /// </summary>
        private static void NormalizeItemTypeIds(ItemTypeModel it)
        {
            if(it == null)
                return;
            if(it.ItemTypeID <= 0 && it.Id > 0)
                it.ItemTypeID = it.Id;
        }

        /// <summary>
        /// Fills both location keys from the first positive of LocalInternalLocationId and Id, and
        /// never overwrites a positive value. Example: Local 0, Id 5, Rig 0 gives Local 5 and Rig
        /// 5; Local 7, Rig 3 stays unchanged.
        /// </summary>
        private static void NormalizeLocationIds(LocationModel loc)
        {
            if(loc == null)
                return;
            int local = loc.LocalInternalLocationId > 0 ? loc.LocalInternalLocationId : loc.Id;
            if(loc.LocalInternalLocationId <= 0 && local > 0)
                loc.LocalInternalLocationId = local;
            if(loc.InternalRigLocationId <= 0 && local > 0)
                loc.InternalRigLocationId = local;
        }

        /// <summary>
        /// Same rule as for item types: a positive local Id fills an unset InspectorId, which
        /// LoadLookups then filters on.
        /// </summary>
        private static void NormalizeInspectorIds(InspectorModel insp)
        {
            if(insp == null)
                return;
            if(insp.InspectorId <= 0 && insp.Id > 0)
                insp.InspectorId = insp.Id;
        }

        /// <summary>
        /// Resets the screen to a blank, unsaved inspection for the current job and rig, with no
        /// checklist, today's date and eight empty photo slots. OnAddEditPressed then asks the view
        /// to switch to the form.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            SetIsEditing(false);
            IsItemSaved = false;
            SelectedTabIndex = 0;
            ChecklistViewModel = null;
            CurrentModel = new HLLItemInspectionModel { JobNo = FetchDataParam.jobNo, RigId = FetchDataParam.rigId };
            CurrentItem = new InspectionItemModel { JobNo = FetchDataParam.jobNo };
            EnsureInspectTypeSelected(preferHeliport: false);
            InspDate = DateTime.Today;
            SelectedItemType = null;
            SelectedHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
            OnPropertyChanged("SelectedHelicopterTypes");
            RefreshAvailableHelicopterTypes();
            // The logged-in user's inspector becomes the default only when their InspectorId has a
            // value; otherwise both models keep the default id.
            if(GetLoginParameter.SystemUser?.InspectorId != null)
            {
                CurrentModel.InspectorId = GetLoginParameter.SystemUser.InspectorId.Value;
                CurrentItem.InspectorId = CurrentModel.InspectorId;
            }
            HelideckPhotos = new PhotosDataModel();
            HelideckPictures = CreateEmptyPictureSlots();
            OnAddEditPressed?.Invoke(this, null);
        }

     /// <summary>
     /// Reuses the whole edit load for the chosen row, then turns the loaded models into unsaved
     /// copies: all local and server keys are zeroed, the item is flagged for saving, and the
     /// helideck name, serial number, helicopter types and photos are cleared.
     /// </summary>
     private void ExecuteCopyCommand(object obj)
    {
      if(obj == null)
        return;

      ExecuteEditCommand(obj);
      SetIsEditing(false);
      IsItemSaved = false;
      SelectedTabIndex = 0;
      ChecklistViewModel = null;

      if(CurrentModel != null)
      {
        // If CopyTo returns null or something that is not this model type, a blank model is used,
        // which loses the copied values.
        var copy = CommonMethods.CopyTo<HLLItemInspectionModel>(CurrentModel) as HLLItemInspectionModel ?? new HLLItemInspectionModel();
        copy.mHLLId = 0;
        copy.HLLId = 0;
        copy.ItemId = 0;
        copy.mItemId = 0;
        copy.IsUpdated = true;
        copy.IsSynced = false;
        copy.IsDeleted = false;
        copy.HelideckName = "";
        CurrentModel = copy;
      }

      if(CurrentItem != null)
      {
        var copy = CommonMethods.CopyTo<InspectionItemModel>(CurrentItem) as InspectionItemModel ?? new InspectionItemModel();
        copy.Id = 0;
        copy.ItemId = 0;
        copy.CertId = 0;
        copy.SyncId = null;
        copy.IsUpdated = 1;
        copy.SerialNo = "";
        CurrentItem = copy;
      }

      // Clearing runs once now and again at ApplicationIdle priority, which runs after the
      // Loaded-priority item type restore that Edit queued. Values that bindings or that callback
      // write back are therefore blanked again before the facility name field gets focus.
      ClearCopyOnlyFields();
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        ClearCopyOnlyFields();
        RequestFocusFacilityName?.Invoke(this, EventArgs.Empty);
      }), DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Blanks the fields a copy must not inherit. It sets the _selectedHelicopterType backing field
    /// instead of the property and raises the change events by hand, including for CurrentItem and
    /// CurrentModel whose inner fields were changed in place.
    /// </summary>
    private void ClearCopyOnlyFields()
    {
      if(CurrentItem != null)
        CurrentItem.SerialNo = "";
      if(CurrentModel != null)
        CurrentModel.HelideckName = "";

      _selectedHelicopterType = null;
      OnPropertyChanged("SelectedHelicopterType");
      SelectedHelicopterTypes = new ObservableCollection<HelicopterTypeModel>();
      OnPropertyChanged("SelectedHelicopterTypes");
      RefreshAvailableHelicopterTypes();
      HelideckPhotos = new PhotosDataModel();
      HelideckPictures = CreateEmptyPictureSlots();
      OnPropertyChanged("HelideckPhotos");
      OnPropertyChanged("HelideckPictures");
      OnPropertyChanged("CurrentItem");
      OnPropertyChanged("CurrentModel");
    }

    /// <summary>
    /// Loads a grid row for editing. It repairs the links between the inspection row and its local
    /// item (mItemId) and server item (ItemId), selects matching lookups and attaches the
    /// checklist. A missing local item leaves an unsaved InspectionItemModel prefilled from the
    /// row.
    /// </summary>
    private void ExecuteEditCommand(object obj)
    {
      if(obj == null)
        return;

      SetIsEditing(true);
      IsItemSaved = true;
      SelectedTabIndex = 0;

      CurrentModel = (HLLItemInspectionModel)obj;
      HLLItemInspectionDAL.NormalizeRoundTripFields(CurrentModel);
      // A server item id with no local pointer means the local master ids may not be linked yet.
      // Linking them and reloading the row by its local key can then supply mItemId.
      if(CurrentModel.mItemId <= 0 && CurrentModel.ItemId > 0)
      {
        new HLLItemInspectionDAL().LinkLocalItemMasterIds();
        var hllReloaded = new HLLItemInspectionDAL().Get(new HLLItemInspectionModel { mHLLId = HllPk(CurrentModel) }).FirstOrDefault();
        if(hllReloaded != null)
        {
          CurrentModel = hllReloaded;
          HLLItemInspectionDAL.NormalizeRoundTripFields(CurrentModel);
        }
      }

      CurrentItem = new InspectionItemModel();
      var itemDal = new InspectionItem();

      // The local id is tried first; the server ItemId query runs only when no local item was
      // found.
      if(CurrentModel.mItemId > 0)
      {
        CurrentItem = itemDal.Get(new InspectionItemModel { Id = CurrentModel.mItemId }).FirstOrDefault() ?? CurrentItem;
      }

      if((CurrentItem == null || CurrentItem.Id == 0) && CurrentModel.ItemId > 0)
      {
        CurrentItem = itemDal.Get(new InspectionItemModel { ItemId = CurrentModel.ItemId }).FirstOrDefault() ?? new InspectionItemModel();
      }

      if(CurrentItem == null)
        CurrentItem = new InspectionItemModel();

      if(CurrentModel.InspectorId <= 0 && CurrentItem.InspectorId > 0)
        CurrentModel.InspectorId = CurrentItem.InspectorId;

      // Local item exists but hll.itemId pointer missing — restore for Save/grid round trip.
      if(CurrentItem.Id > 0 && !(CurrentModel.mItemId > 0))
      {
        CurrentModel.mItemId = CurrentItem.Id;
        int hllPk = HllPk(CurrentModel);
        if(hllPk > 0)
          new HLLItemInspectionDAL().StampServerItemIds(hllPk, CurrentItem.ItemId > 0 ? CurrentItem.ItemId : CurrentModel.ItemId, CurrentItem.Id);
      }

      if(CurrentItem.Id == 0)
      {
        CurrentModel.mItemId = 0;
        CurrentItem.JobNo = FetchDataParam.jobNo;
        CurrentItem.ItemId = CurrentModel.ItemId > 0 ? CurrentModel.ItemId : 0;
        CurrentItem.InspectorId = CurrentModel.InspectorId;
        string helideckFromGrid = CurrentModel.HelideckName;
        // Placeholder grid texts are not real helideck names, so they and blank names fall back to
        // OIMName as the serial number of the new item.
        if(!string.IsNullOrWhiteSpace(helideckFromGrid) &&
           (helideckFromGrid.Contains("re-save needed") || helideckFromGrid.Contains("incomplete")))
          helideckFromGrid = null;
        if(string.IsNullOrWhiteSpace(helideckFromGrid))
          helideckFromGrid = CurrentModel.OIMName;
        CurrentItem.SerialNo = helideckFromGrid ?? "";
      }
      else if(CurrentItem.ItemId <= 0 && CurrentModel.ItemId > 0)
      {
        CurrentItem.ItemId = CurrentModel.ItemId;
      }

      // InspectDate is parsed with the invariant culture into the backing field; empty or
      // unparseable text leaves the date blank rather than keeping the previous item's value.
      if(!string.IsNullOrWhiteSpace(CurrentItem.InspectDate) &&
        DateTime.TryParse(CurrentItem.InspectDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var inspectDate))
        _inspDate = inspectDate;
      else
        _inspDate = null;

      OnPropertyChanged("InspDate");

      // LastInspDate is filled only when it is unset and the item's text is a real date. Values
      // such as "N/A" or "null" in any case are skipped, and only the date part is kept.
      if(!CurrentModel.LastInspDate.HasValue &&
        !string.IsNullOrWhiteSpace(CurrentItem.DateLastThInspection) &&
        !string.Equals(CurrentItem.DateLastThInspection.Trim(), "N/A", StringComparison.OrdinalIgnoreCase) &&
        !string.Equals(CurrentItem.DateLastThInspection.Trim(), "null", StringComparison.OrdinalIgnoreCase) &&
        DateTime.TryParse(CurrentItem.DateLastThInspection, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var lastInsp))
      {
        CurrentModel.LastInspDate = lastInsp.Date;
      }

      // Lookups must be loaded before assigning SelectedItemType.
      if(_allItemTypes == null || _allItemTypes.Count == 0)
        LoadLookups();

      var itemTypeFromDb = FindItemTypeForItem(CurrentItem);
      // The inspect type must be chosen first because it decides which types ItemTypes holds, and
      // the match is searched for in that filtered list.
      bool preferHeliport = ResolvePreferHeliportForEdit(CurrentItem, CurrentModel, itemTypeFromDb);
      EnsureInspectTypeSelected(preferHeliport);
      var indMatch = FindItemTypeInList(ItemTypes, CurrentItem, itemTypeFromDb);
      // When the item's stored type is filtered out, it is put first in the list so the combo can
      // still show it instead of an empty selection.
      if(indMatch == null && itemTypeFromDb != null)
      {
        var withDbType = ItemTypes?.ToList() ?? new List<ItemTypeModel>();
        withDbType.Insert(0, itemTypeFromDb);
        ItemTypes = new ObservableCollection<ItemTypeModel>(withDbType);
        OnPropertyChanged("ItemTypes");
        indMatch = itemTypeFromDb;
      }

      ApplySelectedItemTypeForEdit(indMatch);

      OnPropertyChanged("CurrentItem");
      // Helicopter types, pictures and the checklist load only after CurrentItem is final; the
      // checklist stays on the current tab during edit.
      LoadSelectedHelicopterTypes();
      LoadHelideckPictures();
      AttachChecklistForCurrentItem(goToTab: false);
      OnAddEditPressed?.Invoke(this, null);

      var restoreType = indMatch;
      // The type is set again once the dispatcher reaches Loaded priority, after pending binding
      // and layout work has run, so a combo reset by that work ends up holding the chosen entry.
      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        ApplySelectedItemTypeForEdit(restoreType);
      }), DispatcherPriority.Loaded);
    }

    /// <summary>Bind Edit-screen Combo.SelectedItem to an entry in <see cref="ItemTypes"/> (reference must match the list).</summary>
    private void ApplySelectedItemTypeForEdit(ItemTypeModel matchInCombo)
    {
      // With no match given, the item's own ItemType is looked up again, first in the shown list
      // and then through FindItemTypeForItem.
      if(matchInCombo == null && CurrentItem != null && CurrentItem.ItemType > 0)
        matchInCombo = FindItemTypeInList(ItemTypes, CurrentItem, null) ?? FindItemTypeForItem(CurrentItem);

      if(matchInCombo == null)
        return;

      // The combo compares references, so an equivalent entry already in ItemTypes is preferred.
      // Otherwise the resolved object is put first in the list.
      var resolved = FindMatchingItemType(ItemTypes, matchInCombo) ?? matchInCombo;
      if(ItemTypes != null && FindMatchingItemType(ItemTypes, resolved) == null)
      {
        var withResolved = ItemTypes.ToList();
        withResolved.Insert(0, resolved);
        ItemTypes = new ObservableCollection<ItemTypeModel>(withResolved);
        OnPropertyChanged("ItemTypes");
      }

      // Assigns the backing field directly and raises the change by hand, then applies the
      // selection through ApplyItemTypeSelection.
      _selectedItemType = resolved;
      OnPropertyChanged("SelectedItemType");
      ApplyItemTypeSelection(resolved);
    }

    /// <summary>True when any section of the given item type has checklist prompts.</summary>
    private bool HasChecklistPrompts(int itemTypeId)
    {
      // Ids of zero or below return false without a query. Otherwise sections are checked one by
      // one and the first section with any prompt ends the search.
      if(itemTypeId <= 0)
        return false;
      try
      {
        var sections = new DAL.Sections().Get(new SectionModel { ItemTypeId = itemTypeId }) ?? new List<SectionModel>();
        foreach(var sec in sections)
        {
          var prompts = new DAL.InspectionPrompts().Get(new InspectionPromptModel { SectionId = sec.SectionId });
          if(prompts != null && prompts.Count > 0)
            return true;
        }
      }
      catch(Exception ex)
      {
        CommonMethods.LogError(ex.ToString(), "HelideckViewModel.HasChecklistPrompts");
      }
      return false;
    }

    /// <summary>
    /// Explicit DB itemType id first.
    /// Only fall back to LocalItemTypeId when the explicit key has no prompts.
    /// </summary>
    private int ResolveChecklistItemTypeId(InspectionItemModel item)
    {
      if(item == null)
        return 0;
      if(item.ItemType > 0 && HasChecklistPrompts(item.ItemType))
        return item.ItemType;
      try
      {
        if(item.LocalItemTypeId > 0)
        {
          var local = ItemTypes?.FirstOrDefault(x => x.Id == item.LocalItemTypeId)
            ?? new DAL.ItemType().Get(new ItemTypeModel { Id = item.LocalItemTypeId })?.FirstOrDefault();
          if(local != null)
          {
            var key = local.ItemTypeID > 0 ? local.ItemTypeID : local.Id;
            if(key > 0 && HasChecklistPrompts(key))
              return key;
          }
        }
        if(SelectedItemType != null)
        {
          var key = SelectedItemType.ItemTypeID > 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id;
          if(key > 0 && HasChecklistPrompts(key))
            return key;
        }
        if(item.ItemType > 0)
        {
          var fromType = ItemTypes?.FirstOrDefault(x => x.ItemTypeID == item.ItemType)
            ?? new DAL.ItemType().Get(new ItemTypeModel { ItemTypeID = item.ItemType })?.FirstOrDefault();
          if(fromType != null && fromType.Id > 0 && HasChecklistPrompts(fromType.Id))
            return fromType.Id;
        }
      }
      catch(Exception ex)
      {
        CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ResolveChecklistItemTypeId");
      }
      return item.ItemType;
    }

    /// <summary>
    /// Returns "(none)" for ids of zero or below, the trimmed name of a type matching on either
    /// key, or for example "ItemType 15" when no named entry is found.
    /// </summary>
    private string GetItemTypeDisplayName(int itemTypeId)
    {
      if(itemTypeId <= 0)
        return "(none)";
      var it = ItemTypes?.FirstOrDefault(x => x.ItemTypeID == itemTypeId || x.Id == itemTypeId);
      if(it != null && !string.IsNullOrWhiteSpace(it.Name))
        return it.Name.Trim();
      return "ItemType " + itemTypeId;
    }

    /// <summary>
    /// A checklist is attached only to an item that already has a local Id and whose resolved type
    /// has prompts. Otherwise ChecklistViewModel is cleared.
    /// </summary>
    private void AttachChecklistForCurrentItem(bool goToTab)
    {
      if(CurrentItem == null || CurrentItem.Id <= 0)
      {
        ChecklistViewModel = null;
        return;
      }

      IsItemSaved = true;
      int ct = ResolveChecklistItemTypeId(CurrentItem);
      // The resolved key is written back to the item before the checklist view model is built from
      // it, so the checklist reads prompts for that type.
      if(ct > 0 && ct != CurrentItem.ItemType)
        CurrentItem.ItemType = ct;
      if(!HasChecklistPrompts(ct))
      {
        ChecklistViewModel = null;
        return;
      }

      ChecklistViewModel = new InspectionChecklistViewModel(CurrentItem);
      // Save and sync events from the checklist are passed on through this view model's own
      // events.
      ChecklistViewModel.OnItemSaved += (s, ev) => OnItemSaved?.Invoke(s, ev);
      ChecklistViewModel.OnItemSynced += (s, ev) => OnItemSynced?.Invoke(s, ev);
      if(goToTab)
        SelectedTabIndex = 1;
    }

    /// <summary>
    /// Acts only while the checklist tab (index 1) is shown: it returns to the grid and reloads it
    /// with the current Keyword.
    /// </summary>
    private void ChecklistSavedReturnToGrid(object sender, EventArgs e)
    {
      if(SelectedTabIndex != 1)
        return;
      OnBackPressed?.Invoke(null, null);
      LoadData(Keyword);
    }

    /// <summary>
    /// Finds the server item id from the cheapest source first: item.ItemId, then hll.ItemId, then
    /// database reloads of the item by its local id, of hll.mItemId, and of the inspection row by
    /// its local key. Errors are logged, and 0 means no server id was found.
    /// </summary>
    private static int ResolveServerItemId(InspectionItemModel item, HLLItemInspectionModel hll, DAL.InspectionItem itemDal)
    {
      if(item != null && item.ItemId > 0) return item.ItemId;
      if(hll != null && hll.ItemId > 0) return hll.ItemId;
      try
      {
        if(item != null && item.Id > 0)
        {
          var r = itemDal.Get(new InspectionItemModel { Id = item.Id }).FirstOrDefault();
          if(r != null && r.ItemId > 0) return r.ItemId;
        }
        if(hll != null && hll.mItemId > 0)
        {
          var r = itemDal.Get(new InspectionItemModel { Id = hll.mItemId }).FirstOrDefault();
          if(r != null && r.ItemId > 0) return r.ItemId;
        }
        int hllId = HllPk(hll);
        if(hllId > 0)
        {
          var h = new DAL.HLLItemInspectionDAL().Get(new HLLItemInspectionModel { mHLLId = hllId })?.FirstOrDefault();
          if(h != null && h.ItemId > 0) return h.ItemId;
        }
      }
      catch(Exception ex)
      {
        CommonMethods.LogError(ex.ToString(), "HelideckViewModel.ResolveServerItemId");
      }
      return 0;
    }

        /// <summary>
        /// Slot n of the screen is element n-1 of this list, for n from 1 to 8.
        /// </summary>
        private static ObservableCollection<InspectionItemPicturesModel> CreateEmptyPictureSlots()
        {
            var pics = new ObservableCollection<InspectionItemPicturesModel>();
            for(int i = 0; i < 8; i++)
                pics.Add(new InspectionItemPicturesModel());
            return pics;
        }

        /// <summary>
        /// Only image extensions are offered; if the dialog is cancelled nothing changes.
        /// </summary>
        public void SelectPicture(int index)
        {
            var dlg = new OpenFileDialog
            {
                Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png"
            };
            if(dlg.ShowDialog() == true && !string.IsNullOrEmpty(dlg.FileName))
                AddPhoto(index, dlg.FileName);
        }

        public void DropPictures(int index, string[] files)
        {
            if(files == null || files.Length == 0) return;
            // Dropped files fill consecutive slots starting at index. Example: index 6 with five
            // files fills slots 6, 7 and 8, and the rest are ignored.
            for(int i = 0; i < files.Length && index + i <= 8; i++)
                AddPhoto(index + i, files[i]);
        }

        private void AddPhoto(int index, string filePath)
        {
            // Indexes outside 1 to 8 and paths that are blank or point to missing files are
            // ignored silently.
            if(index < 1 || index > 8 || string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return;
            string destFolder = Path.Combine(Globals.BASE_DIR, "Photos");
            if(!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);

            string ext = Path.GetExtension(filePath);
            if(string.IsNullOrWhiteSpace(ext))
                ext = ".jpg";
            // The timestamp down to milliseconds plus the slot index keeps names apart for files
            // added at nearly the same moment.
            string destName = "HLL_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + index + ext;
            string destPath = Path.Combine(destFolder, destName);
            // If the copy fails, the slot points to the source file instead.
            try { File.Copy(filePath, destPath, true); }
            catch { destPath = filePath; }

            var img = CommonMethods.GetBitmapImage(destPath, false);
            string thumbFolder = Path.Combine(Globals.BASE_DIR, "Photos", "thumbs");
            if(!Directory.Exists(thumbFolder)) Directory.CreateDirectory(thumbFolder);
            string baseName = Path.GetFileNameWithoutExtension(destPath);
            string thumbPath = Path.Combine(thumbFolder, baseName + "_thumb.png");
            try
            {
                // A file that Bitmap cannot read as an image throws ArgumentException here; it is
                // logged and the slot is left unchanged. Other exception types are not caught.
                using(var originalImage = new Bitmap(destPath))
                using(var thumb = CommonMethods.resizeImage(originalImage, new System.Windows.Size(200, 200)))
                {
                    thumb.Save(thumbPath, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch(ArgumentException ex)
            {
                CommonMethods.LogError(ex.ToString(), "HelideckViewModel.AddPhoto");
                return;
            }

            EnsurePictureSlots();
            var picture = HelideckPictures[index - 1];
            picture.PicturePath = destPath;
            picture.ThumbnailPath = thumbPath;
            // Old embedded image data is cleared and IsUpdated set, so the new file path is what
            // gets saved for this slot.
            picture.ImageBase64 = null;
            picture.ItemImageBinary = null;
            picture.IsUpdated = 1;
            picture.IsDeleted = 0;
            // A blank caption defaults to the stored file name without extension; an existing
            // caption is kept.
            picture.Comments = string.IsNullOrWhiteSpace(picture.Comments) ? baseName : picture.Comments;
            SetHelideckPhoto(index, img);
        }

        /// <summary>
        /// Guarantees that elements 0 to 7 exist before AddPhoto indexes by slot, padding a shorter
        /// list with empty pictures.
        /// </summary>
        private void EnsurePictureSlots()
        {
            if(HelideckPictures == null)
                HelideckPictures = CreateEmptyPictureSlots();
            while(HelideckPictures.Count < 8)
                HelideckPictures.Add(new InspectionItemPicturesModel());
        }

        /// <summary>
        /// Puts the preview image into the matching Pic property; indexes outside 1 to 8 change
        /// nothing.
        /// </summary>
        private void SetHelideckPhoto(int index, BitmapImage img)
        {
            if(HelideckPhotos == null)
                HelideckPhotos = new PhotosDataModel();
            switch(index)
            {
                case 1: HelideckPhotos.Pic1 = img; break;
                case 2: HelideckPhotos.Pic2 = img; break;
                case 3: HelideckPhotos.Pic3 = img; break;
                case 4: HelideckPhotos.Pic4 = img; break;
                case 5: HelideckPhotos.Pic5 = img; break;
                case 6: HelideckPhotos.Pic6 = img; break;
                case 7: HelideckPhotos.Pic7 = img; break;
                case 8: HelideckPhotos.Pic8 = img; break;
            }
        }
    }
}
