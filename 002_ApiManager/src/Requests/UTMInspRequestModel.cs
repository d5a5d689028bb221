/*
 * Carries one ultrasonic thickness inspection row. It records the measured original and rule
 * thickness, allowed dimension, port and starboard gauge readings with their dimensions and
 * percentages, and comments. Several local-only fields are excluded from JSON. A nested
 * ItemPictures type groups the pictures that belong to such inspections.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
namespace ApiManager.Requests
{
    public class UTMInspRequestModel
    {
        /// <summary>
        /// JsonIgnore on UTMId, ItemTypeName, RigId and CategoryId means these values are never
        /// sent or read; after deserialization they stay 0 or null until code fills them.
        /// </summary>
        [JsonIgnore]
        public int UTMId { get; set; }
        public int UTMInspectId { get; set; }
        public int ItemtypeId { get; set; }
        [JsonIgnore]
        public string ItemTypeName { get; set; }
        /// <summary>
        /// JobNo is an int here, while InspectionItemRequestModel keeps JobNo as a string.
        /// </summary>
        public int JobNo { get; set; }
        [JsonIgnore]
        public int RigId { get; set; }
        public int InspectorId { get; set; }
        public int StandardId { get; set; }
        public int SubcategoryId { get; set; }
        [JsonIgnore]
        public int CategoryId { get; set; }
        public string SerialNumber { get; set; }
        public string Representative { get; set; }
        public string OrgThk { get; set; }    //Original Thickness
        public string RuleThk { get; set; }   //Rule Thickness
        public string MaxAllowDim { get; set; }
        public string GaugedPort { get; set; }  //Gauged Port
        public string GaugedStarboard { get; set; } //Gauged Starboard
        public string DimPort { get; set; } // Dimension Port
        /// <summary>
        /// Percentages are stored as text; nothing in this model computes them from the dimensions.
        /// </summary>
        public string DimPortPct { get; set; }    //Dimension Port %
        public string DimStarboard { get; set; }     //Dimension Starboard
        public string DimStarboardPct { get; set; } //Dimension Starboard %
        public string Comments { get; set; }
        public string SyncId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Nested, so it is referenced as UTMInspRequestModel.ItemPictures and does not clash with
        /// ApiManager.Requests.ItemPictures; its constructor starts the list empty.
        /// </summary>
        public class ItemPictures
        {
            public ItemPictures()
            {

                UTMInspectionItemPictures = new List<UTMInspectionPicturesRequestModel>();
            }
            public List<UTMInspectionPicturesRequestModel> UTMInspectionItemPictures { get; set; }
        }
    }
}
