/*
 * A scheduler user's id and user name, and whether the user is hidden.
 */
namespace Contacts.BusinessLayer.Model
{
    public class SchedulerUser
    {
        public bool Hidden { get; set; }
        public int Id { get; set; }
        public string UserName { get; set; }
    }
}
