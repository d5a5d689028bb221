/*
 * Carries one integer Id and holds no other data.
 */
namespace LiftingGear_Windows.Models
{
    public class DeletedItem
    {
        public int Id { get; set; }
    }
}
