/*
 * Exercises the calendar service through a test host. The tests cover saving and updating an
 * activity with its users, contacts, contractors and attachments, listing activities under the
 * current permissions with the users' logins joined, filtering by contractor, and removing an
 * activity together with its attachments. Every test saves its own activities through a helper
 * that builds a one-hour activity of the shared call type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.Common;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Xunit;

namespace Contacts.Tests
{
    public class CalendarApplicationServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own host and the
        /// constructor below runs before each one.
        /// </summary>
        private readonly TestHost _host = new TestHost();
        private readonly ActivityType _call = new ActivityType { Id = 1, Name = "Telefon" };

        public CalendarApplicationServiceTests()
        {
            // Registers the call activity type that every saved activity refers to; the first test
            // reads its name back after saving.
            TestHost.Add(_call);
        }

        private ICalendarApplicationService Service => _host.Resolve<ICalendarApplicationService>();

        /// <summary>Saves an activity of the given day with contacts of the given owners.</summary>
        private int Save(string subject, int day, string userIds, int contractorId, params int[] contactOwners)
        {
            // Each owner x becomes a contact whose ContactId and OwnerId are both x. The
            // contractor line adds to the activity's existing collection, because a collection
            // initializer without new calls Add on the property's current value. The result is the
            // id returned by the save.
            return Service.SaveSchedulerActivity(new SchedulerActivity
            {
                Subject = subject,
                StartDate = new DateTime(2026, 12, day, 10, 0, 0),
                EndDate = new DateTime(2026, 12, day, 11, 0, 0),
                ActivityType = _call,
                SchedulerUserIds = userIds,
                SchedulerAppointmentContacts = contactOwners.Select(x => new SchedulerActivityContact { ContactId = x, OwnerId = x }).ToList(),
                SchedulerAppointmentContractors = { new SchedulerActivityContractor { ContractorId = contractorId } }
            });
        }

        private static SchedulerActivityAttachment NewAttachment(string fileName, int userId, byte binary)
        {
            // A one-byte binary lets a test tell which content was stored for which attachment,
            // and Created marks the attachment as new.
            return new SchedulerActivityAttachment { FileName = fileName, UserId = userId, Binary = new[] { binary }, State = ObjectState.Created };
        }

        [Fact]
        public void SavesAnActivityWithItsRowsAndStoresOnlyNewAttachments()
        {
            // This activity has users 1 and 2, contractor 10 and one contact, with owner 1.
            var id = Save("Spotkanie", 14, TestHost.UserIds(1, 2), 10, 1);
            var activity = Service.GetSchedulerActivity(id);
            // The first attachment, by user 2 with byte 1, is stored by the save on the next line.
            activity.Attachments.Add(NewAttachment("umowa.pdf", 2, 1));
            Service.SaveSchedulerActivity(activity);

            // The stored attachment comes back without its binary; saving it again must not store one.
            activity = Service.GetSchedulerActivity(id);
            activity.Subject = "Spotkanie w biurze";
            // Clearing and then adding replaces the contacts, so after the save only contact 3
            // remains.
            activity.SchedulerAppointmentContacts.Clear();
            activity.SchedulerAppointmentContacts.Add(new SchedulerActivityContact { ContactId = 3, OwnerId = 1 });
            activity.Attachments = Service.GetAttachmentsForActivity(id);
            activity.Attachments.Add(NewAttachment("oferta.pdf", 1, 2));
            // Saving an activity that already exists returns its same id instead of a new one.
            Assert.Equal(id, Service.SaveSchedulerActivity(activity));

            activity = Service.GetSchedulerActivity(id);
            Assert.Equal(("Spotkanie w biurze", "Telefon"), (activity.Subject, activity.ActivityType.Name));
            // The stored user id string comes back as a list of boxed ints, 1 then 2.
            Assert.Equal(new object[] { 1, 2 }, (List<object>)activity.SchedulerUsersCustomField);
            Assert.Equal(new[] { 3 }, Service.GetContactsIds(id));
            Assert.Equal(new[] { 10 }, Service.GetContractorsIds(id));
            var attachments = Service.GetAttachmentsForActivity(id).OrderBy(x => x.Id).ToList();
            // UserInfo holds the login of the attachment's UserId: user 2's for the first
            // attachment and user 1's for the second.
            Assert.Equal(new[] { "umowa.pdf bob", "oferta.pdf anna" }, attachments.Select(x => x.FileName + " " + x.UserInfo));
            Assert.All(attachments, x => Assert.Null(x.Binary));
            // Fetched one at a time, each attachment still has the byte it was first saved with,
            // so the re-save without a binary left the first attachment's content intact.
            Assert.Equal(new byte[] { 1 }, Service.GetAttachmentWithBinaryById(attachments[0].Id).Binary);
            Assert.Equal(new byte[] { 2 }, Service.GetAttachmentWithBinaryById(attachments[1].Id).Binary);
        }

        [Fact]
        public void ListsTheActivitiesThatThePermissionsAllowWithTheirUsersNames()
        {
            // Three activities on consecutive days: the first has one contact of owner 1, the
            // second has contacts of owners 1 and 2, and the third has no users and no contacts.
            Save("Anny", 14, TestHost.UserIds(1, 2), 10, 1);
            Save("Boba", 15, TestHost.UserIds(2, 3), 20, 1, 2);
            Save("Bez kontaktów", 16, null, 20);

            // Logins are joined with a semicolon and a space in save order, and a null user id
            // string yields an empty list of users.
            Assert.Equal(new[] { "Anny: anna; bob", "Boba: bob; cezary", "Bez kontaktów: " },
                Service.GetAllSchedulerActivities().Select(x => x.Subject + ": " + x.SchedulerUser));

            // Without the all-owners permission only activities whose contacts are all Anna's.
            _host.Permit(true, x => !x.Contains("1000"));
            // Every operation permission containing 1000 is denied here. The second activity drops
            // out because one of its contacts has owner 2, while the activity without contacts
            // still passes.
            Assert.Equal(new[] { "Anny", "Bez kontaktów" }, Service.GetAllSchedulerActivities().Select(x => x.Subject));
            // The working-context listing applies the same filter, even when the context is null.
            Assert.Equal(new[] { "Anny", "Bez kontaktów" }, Service.GetSchedulerActivitiesQueryable(null).Select(x => x.Subject));

            // With the module permission off, both listings are empty even though every operation
            // permission is granted.
            _host.Permit(false, _ => true);
            Assert.Empty(Service.GetAllSchedulerActivities());
            Assert.Empty(Service.GetSchedulerActivitiesQueryable(null));
        }

        [Fact]
        public void ListsTheActivitiesOfAContractor()
        {
            // Users are given as 2 then 1, and the expected text keeps that order, so the logins
            // are not sorted.
            Save("Alfa", 14, TestHost.UserIds(2, 1), 10);
            Save("Beta", 15, TestHost.UserIds(1), 20);
            Save("Alfa bez osób", 16, "", 10);

            // The second activity belongs to contractor 20 and is left out, while the activity
            // with an empty user string stays and shows no logins.
            Assert.Equal(new[] { "Alfa: bob; anna", "Alfa bez osób: " },
                Service.GetShedulerActivitiesForContractor(10).Select(x => x.Subject + ": " + x.SchedulerUser));
        }

        [Fact]
        public void RemovesAnActivityWithItsAttachments()
        {
            var id = Save("Spotkanie", 14, TestHost.UserIds(1), 10, 1);
            var activity = Service.GetSchedulerActivity(id);
            // An attachment is saved first so that the removal has one to delete.
            activity.Attachments.Add(NewAttachment("umowa.pdf", 1, 1));
            Service.SaveSchedulerActivity(activity);
            Assert.True(Service.HasAttachments(id));

            Service.RemoveSchedulerActivity(id);

            // After removal, the activity lookup gives null and no attachments remain under its
            // id.
            Assert.Null(Service.GetSchedulerActivity(id));
            Assert.False(Service.HasAttachments(id));
        }
    }
}
