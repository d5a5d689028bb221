/*
 * Holds one inspector's name, qualification, contact, signature reference, image bytes, permit
 * number and decimal hour figures, each written through the inherited SetProperty. No JSON
 * attributes are applied, so any serialization uses the property names as they stand.
 */
namespace DORVERIX.Entities
{
    public class InspectorModel : BaseModel
    {
        private int _inspectorid;
        private string _inspectorname;
        private string _qualification;
        private string _emailaddress;
        private string _signatureurl;
        private byte[] _singImageBinary;

        private int _id;
        private decimal _workingHours;
        private string _permitNo;
        private decimal _onRope;
        private decimal _offRope;
        private decimal _other;
        public int InspectorId { get => _inspectorid; set => SetProperty(ref _inspectorid, value); }
        public string InspectorName { get => _inspectorname; set => SetProperty(ref _inspectorname, value); }
        public string Qualification { get => _qualification; set => SetProperty(ref _qualification, value); }
        public string EmailAddress { get => _emailaddress; set => SetProperty(ref _emailaddress, value); }
        public string SignatureUrl { get => _signatureurl; set => SetProperty(ref _signatureurl, value); }

        public int Id { get => _id; set => SetProperty(ref _id, value); }

        /// <summary>
        /// Stores the array reference, so changing bytes inside the array later does not go through
        /// this setter. Json.NET writes a byte array as a base64 string.
        /// </summary>
        public byte[] SingImageBinary { get => _singImageBinary; set => SetProperty(ref _singImageBinary, value); }

        /// <summary>
        /// Decimal keeps hour values such as 7.5 exact, without binary rounding.
        /// </summary>
        public decimal WorkingHours { get => _workingHours; set => SetProperty(ref _workingHours, value); }

        public string PermitNo { get => _permitNo; set => SetProperty(ref _permitNo, value); }

        public decimal OnRope { get => _onRope; set => SetProperty(ref _onRope, value); }

        public decimal OffRope { get => _offRope; set => SetProperty(ref _offRope, value); }

        public decimal Other { get => _other; set => SetProperty(ref _other, value); }
    }
}
