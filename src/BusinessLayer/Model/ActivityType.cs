/*
 * A stored kind of activity, listed in Id order.
 */
namespace Contacts.BusinessLayer.Model
{
    public class ActivityType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
