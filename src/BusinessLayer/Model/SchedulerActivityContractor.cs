/*
 * A contractor linked to one activity, stored as its own row.
 */
namespace Contacts.BusinessLayer.Model
{
    public class SchedulerActivityContractor
    {
        public int ContractorId { get; set; }
    }
}
