/*
 * Storage for calendar activities. Saving returns the activity's id. Activities can be removed,
 * listed in full, listed for a working context, or fetched by id, by id list or by contractor.
 * Attachments can be listed per activity, fetched one at a time with their binary, or just checked
 * for.
 */
using System.Collections.Generic;
using Contacts.BusinessLayer.Model;
using Sage.PL.Common.Application;

namespace Contacts.Interfaces.Repositories
{
    public interface ICalendarRepository
    {
        int SaveSchedulerActivity(SchedulerActivity schedulerActivity);
        void RemoveSchedulerActivity(int id);
        List<SchedulerActivity> GetAllSchedulerActivities();
        IEnumerable<SchedulerActivity> GetSchedulerActivitiesQueryable(WorkingContext workingContext);
        List<ActivityType> GetActivityTypes();
        SchedulerActivity GetSchedulerActivity(int id);
        List<SchedulerActivity> GetShedulerActivitiesForContractor(int contractorId);
        List<SchedulerActivity> GetShedulerActivities(List<int> ids);
        SchedulerActivityAttachment GetAttachmentWithBinaryById(int id);
        List<SchedulerActivityAttachment> GetAttachmentsForActivity(int id);
        bool HasAttachments(int id);
    }
}
