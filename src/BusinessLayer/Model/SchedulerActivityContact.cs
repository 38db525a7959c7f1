/*
 * A contact linked to one activity; ContactsDbContext keys each of these rows by a shadow Id.
 */
namespace Contacts.BusinessLayer.Model
{
    public class SchedulerActivityContact
    {
        public int ContactId { get; set; }
        public string ContactName { get; set; }

        /// <summary>The user who owns the contact.</summary>
        public int OwnerId { get; set; }

        public bool IsAnonymized { get; set; }
    }
}
