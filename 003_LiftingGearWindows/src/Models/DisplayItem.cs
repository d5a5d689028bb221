/*
 * Builds a flat, indented display list from media types and their media names, filling each row
 * from a saved media record where one matches. Header rows carry IsMediaType = true and only the
 * type name and IDs. Child rows carry either the saved details or blank defaults.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LiftingGear_Windows.Models
{
    public class DisplayItem
    {
        public string Name { get; set; }
        public bool IsMediaType { get; set; }
        public int MediaId { get; set; }
        public int ItemId { get; set; }
        public int ItemMasterId { get; set; }
        public string Description { get; set; }
        public string Media { get; set; }
        public string MediaType { get; set; }
        public string IDNumber { get; set; }
        public string MBL_SWL { get; set; }
        public string Manufacturer_DOM { get; set; }
        public string ECDeclarationOfConformity { get; set; }
        public string SyncId { get; set; }
        public DateTime? DateOfInstallation { get; set; }
    }

    public static class DisplayItemHelper
    {
        /// <summary>
        /// For each media type, adds one header row and then one row per name in its Medias,
        /// keeping input order. savedMedias may be null, in which case every child row takes the
        /// blank default.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<DisplayItem> BuildDisplayList(
            List<MediaTypeModel> mediaTypes,
            int itemId,
            int itemMasterId,
            List<CraneLiftingMediaModel> savedMedias = null)
        {

            var list = new System.Collections.ObjectModel.ObservableCollection<DisplayItem>();

            foreach (var mt in mediaTypes)
            {
                list.Add(new DisplayItem
                {
                    Name = mt.MediaType,
                    IsMediaType = true,
                    MediaType = mt.MediaType,
                    ItemId = itemId,
                    ItemMasterId = itemMasterId
                });

                foreach (var m in mt.Medias)
                {
                    // A saved record matches when both its MediaType and its Media equal the
                    // current ones, ignoring case; if several match, FirstOrDefault takes the
                    // first. For example, a saved "Sling"/"Shackle" record matches type "SLING"
                    // and media "shackle", and the row then shows the saved spelling.
                    var saved = savedMedias != null
                        ? savedMedias.FirstOrDefault(x =>
                            x.MediaType.Equals(mt.MediaType, StringComparison.OrdinalIgnoreCase) &&
                            x.Media.Equals(m, StringComparison.OrdinalIgnoreCase))
                        : null;

                    if (saved != null)
                    {
                        // Matched rows take MediaId, ItemId and ItemMasterId from the saved
                        // record, not from the method's itemId and itemMasterId arguments. The
                        // three leading spaces in Name indent the row under its header.
                        list.Add(new DisplayItem
                        {
                            Name = "   " + saved.Media,
                            Media = saved.Media,
                            MediaType = saved.MediaType,
                            IsMediaType = false,
                            MediaId = saved.MediaId,
                            ItemId = saved.ItemId,
                            ItemMasterId = saved.ItemMasterId,
                            Description = saved.Description,
                            IDNumber = saved.IDNumber,
                            MBL_SWL = saved.MBL_SWL,
                            Manufacturer_DOM = saved.Manufacturer_DOM,
                            ECDeclarationOfConformity = saved.ECDeclarationOfConformity,
                            DateOfInstallation = saved.DateOfInstallation,
                            SyncId = saved.SyncId
                        });
                    }
                    else
                    {
                        // Unmatched rows use the arguments' IDs, MediaId 0 and an empty SyncId,
                        // and leave all detail fields unset.
                        list.Add(new DisplayItem
                        {
                            Name = "   " + m,
                            Media = m,
                            MediaType = mt.MediaType,
                            IsMediaType = false,
                            MediaId = 0,
                            ItemId = itemId,
                            ItemMasterId = itemMasterId,
                            SyncId = ""
                        });
                    }
                }
            }

            return list;
        }
    }
}
