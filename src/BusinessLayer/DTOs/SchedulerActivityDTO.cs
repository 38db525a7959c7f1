using System;
using Contacts.BusinessLayer.Model;

namespace Contacts.BusinessLayer.DTOs
{
    /// <summary>A row of the activity search result.</summary>
    public class SchedulerActivityDTO
    {
        public int Id { get; set; }
        public Status Status { get; set; }
        public ActivityType ActivityType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Description { get; set; }
        public string Subject { get; set; }
        public string Result { get; set; }
        public string ContactsString { get; set; }
        public string ContractorsString { get; set; }
        public string UsersString { get; set; }
        public int Type { get; set; }

        /// <summary>The key of the scheduler appointment or occurrence that the row shows.</summary>
        public string AppointmentKey { get; set; }
    }
}
