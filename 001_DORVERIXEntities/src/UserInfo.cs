/*
 * Plain pair of user id and name held in auto-properties, outside the BaseModel SetProperty
 * plumbing.
 */
namespace DORVERIX.Entities
{
    public class UserInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
