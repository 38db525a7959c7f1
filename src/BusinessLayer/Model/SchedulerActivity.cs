using System;
using System.Collections.Generic;
using System.Linq;

namespace Contacts.BusinessLayer.Model
{
    /// <summary>
    /// An activity of the calendar: one scheduler appointment with its contacts, contractors and
    /// attachments.
    /// </summary>
    public class SchedulerActivity
    {
        public SchedulerActivity()
        {
        }

        /// <summary>
        /// Copies every member; the collections are new lists holding the same items.
        /// </summary>
        public SchedulerActivity(SchedulerActivity other)
        {
            Id = other.Id;
            Subject = other.Subject;
            Description = other.Description;
            Result = other.Result;
            StartDate = other.StartDate;
            EndDate = other.EndDate;
            Status = other.Status;
            ActivityType = other.ActivityType;
            Type = other.Type;
            SchedulerUserId = other.SchedulerUserId;
            SchedulerUserIds = other.SchedulerUserIds;
            SchedulerUser = other.SchedulerUser;
            SchedulerUsersCustomField = other.SchedulerUsersCustomField;
            SchedulerAppointmentContacts = other.SchedulerAppointmentContacts.ToList();
            SchedulerAppointmentContractors = other.SchedulerAppointmentContractors.ToList();
            Attachments = other.Attachments.ToList();
        }

        public int Id { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Result { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Status Status { get; set; }
        public ActivityType ActivityType { get; set; }

        /// <summary>The scheduler's appointment type.</summary>
        public int Type { get; set; }

        /// <summary>The owner's user id.</summary>
        public int SchedulerUserId { get; set; }

        /// <summary>The assigned users' ids as the scheduler's resource id XML.</summary>
        public string SchedulerUserIds { get; set; }

        /// <summary>The assigned users' names for display; not stored.</summary>
        public string SchedulerUser { get; set; }

        /// <summary>The assigned users' ids as a List&lt;object&gt; of boxed ints; not stored.</summary>
        public object SchedulerUsersCustomField { get; set; }

        public ICollection<SchedulerActivityContact> SchedulerAppointmentContacts { get; set; } = new List<SchedulerActivityContact>();
        public ICollection<SchedulerActivityContractor> SchedulerAppointmentContractors { get; set; } = new List<SchedulerActivityContractor>();
        public ICollection<SchedulerActivityAttachment> Attachments { get; set; } = new List<SchedulerActivityAttachment>();
    }
}
