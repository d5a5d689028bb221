/*
 * Role id, name and description in plain auto-properties, without BaseModel.
 */
namespace DORVERIX.Entities
{
    public class UserRole
    {
        public string ID { get; set; }
        public string Role { get; set; }
        public string Description { get; set; }
    }
}
