/*
 * Carries one asset inventory record as a plain property bag, with no logic, attributes or
 * validation of its own. Quantities, dates and stock figures are held as strings. Links to other
 * records are nullable ints, and the audit stamps are nullable DateTime values, so a caller can
 * leave any of them unset.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ApiManager.Requests
{
    public class AssetInventoryRequestModel
    {
        /// <summary>
        /// This is a non-nullable int, so it defaults to 0 when not set.
        /// </summary>
        public int AssetInventoryId { get; set; }
        public string Description { get; set; }
        public string TypesofAsset { get; set; }
        public string AssetName { get; set; }
        public string Category { get; set; }
        public string Brand { get; set; }
        public string UseFor { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// The purchase, delivery and later date fields are strings, so no format is enforced, and
        /// whatever text the caller sets is carried unchanged.
        /// </summary>
        public string PurchaseDate { get; set; }
        public string DeliveryDate { get; set; }
        public string Condition { get; set; }
        /// <summary>
        /// The quantity and reorder fields are strings as well, so no arithmetic or range check
        /// takes place in this type.
        /// </summary>
        public string UnitQty { get; set; }
        public string TotalQtyOrder { get; set; }
        public string QtyDistributed { get; set; }
        public string CurrentQtyStock { get; set; }
        public string StockLocation { get; set; }
        public string ReOrder { get; set; }
        public string ItemReOrderQty { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// These four ids are nullable, so null can stand for no link. JobNo below is a plain int
        /// and falls back to 0 instead.
        /// </summary>
        public int? StorePersonnelId { get; set; }
        public int? KitBoxId { get; set; }
        public int? RACategoryId { get; set; }
        public int? RAEquipTypeId { get; set; }
        public string AssetNo { get; set; }
        public string BatchAndCertNo { get; set; }
        public string ManufactureDate { get; set; }
        public string ManufacturerName { get; set; }
        public string CalibrationDate { get; set; }
        public string NextCalibDueDate { get; set; }
        public string ExpiryDate { get; set; }
        public string UserId { get; set; }
        public string SyncId { get; set; }

        public int JobNo { get; set; }
        public string EQUIPMENT { get; set; }
        public string Type { get; set; }
        public string Angle { get; set; }
        public string Frequency { get; set; }
        public string DAC { get; set; }
        public string Sensitivity { get; set; }
        public string Crystal { get; set; }
        public string CalRange { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
