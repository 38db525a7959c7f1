/*
 * Stores calendar activities, opening a new context for each call, so returned objects are
 * detached. Reads go through LoadActivities, which includes the type, contacts and contractors,
 * orders by start date and rebuilds the user id list from the XML. Child rows are matched to their
 * activity through the shadow foreign key named by ActivityIdColumn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.Repositories;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Xml;
using Microsoft.EntityFrameworkCore;
using Sage.PL.Common.Application;

namespace Contacts.DAL
{
    public class CalendarRepository : ICalendarRepository
    {
        /// <summary>
        /// EF's conventional name for the shadow foreign key of the activity's three one-to-many
        /// relations; it follows the SchedulerActivity class name and its Id key.
        /// </summary>
        private const string ActivityIdColumn = "SchedulerActivityId";

        private readonly IAttachmentOperationsRepository _attachmentOperationsRepository;

        public CalendarRepository(IAttachmentOperationsRepository attachmentOperationsRepository)
        {
            _attachmentOperationsRepository = attachmentOperationsRepository;
        }

        /// <summary>
        /// Inserts an activity whose Id is 0 and updates any other. Its contacts and contractors are
        /// written anew; stored attachments left out of its list are deleted with their binaries.
        /// </summary>
        public int SaveSchedulerActivity(SchedulerActivity schedulerActivity)
        {
            using (var db = new ContactsDbContext())
            using (var transaction = db.Database.BeginTransaction())
            {
                // Example: an activity with Id 5 and an attachment list of 3 and 4, where 3, 4 and
                // 7 are stored, loses attachment 7 and all its contact and contractor rows. The
                // database cascade removes 7's binary with it.
                if (schedulerActivity.Id != 0)
                {
                    // Saved deletions are no longer tracked, so the rows below cannot clash with them.
                    var keptAttachments = schedulerActivity.Attachments.Select(x => x.Id).ToList();
                    db.RemoveRange(RowsOf<SchedulerActivityContact>(db, schedulerActivity.Id));
                    db.RemoveRange(RowsOf<SchedulerActivityContractor>(db, schedulerActivity.Id));
                    db.RemoveRange(RowsOf<SchedulerActivityAttachment>(db, schedulerActivity.Id).Where(x => !keptAttachments.Contains(x.Id)));
                    db.SaveChanges();
                }

                // The re-added contacts and contractors are tracked as Added, so each becomes a
                // new row with a new shadow Id.
                db.AddRange(schedulerActivity.SchedulerAppointmentContacts);
                db.AddRange(schedulerActivity.SchedulerAppointmentContractors);
                // Update marks the activity as Added when its Id is 0 and as Modified otherwise.
                // Attachments with an Id are updated and new ones are inserted.
                db.Update(schedulerActivity);
                if (schedulerActivity.ActivityType != null)
                {
                    // Update also marks the type as Modified. Setting it to Unchanged only links
                    // the activity to the stored type and leaves the type's row as it is.
                    db.Entry(schedulerActivity.ActivityType).State = EntityState.Unchanged;
                }

                // After this save a new activity carries its generated Id. Both saves commit
                // together, and an exception before Commit rolls back the deletions too.
                db.SaveChanges();
                transaction.Commit();
                return schedulerActivity.Id;
            }
        }

        public void RemoveSchedulerActivity(int id)
        {
            using (var db = new ContactsDbContext())
            {
                // The activity's contacts, contractors and attachments are required dependents, so
                // the database cascade deletes them with it.
                db.Remove(db.Set<SchedulerActivity>().Find(id));
                db.SaveChanges();
            }
        }

        public List<SchedulerActivity> GetAllSchedulerActivities()
        {
            return LoadActivities(x => x);
        }

        /// <summary>
        /// Every activity is read into memory, so any filter on the result runs in memory, not in
        /// the database.
        /// </summary>
        public IEnumerable<SchedulerActivity> GetSchedulerActivitiesQueryable(WorkingContext workingContext)
        {
            return GetAllSchedulerActivities().AsQueryable();
        }

        public List<ActivityType> GetActivityTypes()
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<ActivityType>().OrderBy(x => x.Id).ToList();
            }
        }

        public SchedulerActivity GetSchedulerActivity(int id)
        {
            // Returns null when no activity has this id.
            return LoadActivities(x => x.Where(a => a.Id == id)).SingleOrDefault();
        }

        public List<SchedulerActivity> GetShedulerActivitiesForContractor(int contractorId)
        {
            // Keeps the activities that have at least one contractor row with this id.
            return LoadActivities(x => x.Where(a => a.SchedulerAppointmentContractors.Any(c => c.ContractorId == contractorId)));
        }

        public List<SchedulerActivity> GetShedulerActivities(List<int> ids)
        {
            // An empty id list matches no activity.
            return LoadActivities(x => x.Where(a => ids.Contains(a.Id)));
        }

        public SchedulerActivityAttachment GetAttachmentWithBinaryById(int id)
        {
            return _attachmentOperationsRepository.GetAttachmentWithBinaryById(id);
        }

        /// <summary>The attachments' rows only; their binaries stay unread.</summary>
        public List<SchedulerActivityAttachment> GetAttachmentsForActivity(int id)
        {
            using (var db = new ContactsDbContext())
            {
                return RowsOf<SchedulerActivityAttachment>(db, id).ToList();
            }
        }

        public bool HasAttachments(int id)
        {
            using (var db = new ContactsDbContext())
            {
                return RowsOf<SchedulerActivityAttachment>(db, id).Any();
            }
        }

        private static IQueryable<T> RowsOf<T>(ContactsDbContext db, int activityId) where T : class
        {
            // EF.Property lets the query filter on the shadow foreign key, which the model classes
            // have no property for.
            return db.Set<T>().Where(x => EF.Property<int>(x, ActivityIdColumn) == activityId);
        }

        /// <summary>
        /// Reads the activities with their type, contacts and contractors, and fills each one's
        /// SchedulerUsersCustomField with the user ids of its SchedulerUserIds.
        /// </summary>
        private static List<SchedulerActivity> LoadActivities(Func<IQueryable<SchedulerActivity>, IQueryable<SchedulerActivity>> filter)
        {
            using (var db = new ContactsDbContext())
            {
                // The filter runs after the includes and before the ordering, so each caller gets
                // results sorted by start date.
                var activities = filter(db.Set<SchedulerActivity>()
                        .Include(x => x.ActivityType)
                        .Include(x => x.SchedulerAppointmentContacts)
                        .Include(x => x.SchedulerAppointmentContractors))
                    .OrderBy(x => x.StartDate)
                    .ToList();
                foreach (var activity in activities)
                {
                    // Parses SchedulerUserIds, e.g. two ResourceId elements with values 1 and 2,
                    // into the resource ids [1, 2]; this needs no database work.
                    var userIds = (ResourceIdCollection)new AppointmentResourceIdCollectionXmlPersistenceHelper(
                            new ResourceIdCollection())
                        .FromXml(activity.SchedulerUserIds);
                    activity.SchedulerUsersCustomField = userIds.ToList();
                }

                return activities;
            }
        }
    }
}
