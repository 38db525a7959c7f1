/*
 * Builds a host container from fixed data: two users with the first one logged in, two contact
 * persons of contractors 10 and 20, and the host's other services. It then drops the database and
 * lets ContactsModule register its types and recreate the schema. It seeds activity types and
 * STGuk rows, and saves three activities through the calendar service. Next it filters the search
 * results by one contractor and prints them. Last, it opens an activity, and then a new one,
 * through the shared global calendar control, printing each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.ApplicationLayer;
using Contacts.ApplicationLayer.ViewModels.Calendar;
using Contacts.BusinessLayer.Model;
using Contacts.DAL;
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.XtraScheduler;
using Prism.Events;
using Sage.PL.Common.Business.Interfaces.ContactPersons;
using Sage.PL.Common.Business.Interfaces.ContactPersons.DTO;
using Sage.PL.Common.Business.Interfaces.Services;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Handel.BusinessLayer.Entities;
using Sage.PL.Users.Interfaces.DTO;
using Sage.PL.Users.Interfaces.Services;
using Unity;

namespace Contacts.Example
{
    /// <summary>
    /// Does the host's part (its services, a few users and contact persons, the module's start and
    /// a few activities), then searches the activities as a user would.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var anna = new User { Id = 1, Name = "anna" };
            var container = new UnityContainer()
                .RegisterInstance<IUsersService>(new UsersService(new[] { anna, new User { Id = 2, Name = "bob" } }, new User[0]))
                .RegisterInstance<ILoginService>(new LoginService { CurrentUser = anna })
                .RegisterInstance<IModulePermissionManager>(new ModulePermissionManager(true, _ => true))
                .RegisterInstance<ICardIndexFeaturesSwitch>(new CardIndexFeaturesSwitch())
                .RegisterInstance<IShowMessage>(new ShowMessage())
                .RegisterInstance<IEventAggregator>(new EventAggregator())
                .RegisterInstance<IContactPersonsService>(new ContactPersonsService(
                    new ContractorContactPersonDTO { Id = 1, FirstName = "Jan", SurName = "Kowalski", Name = "Alfa", ContractorId = 10, IsActive = true },
                    new ContractorContactPersonDTO { Id = 2, FirstName = "Ewa", SurName = "Nowak", Name = "Beta", ContractorId = 20, IsActive = true }));

            // Each run starts from an empty database.
            using (var db = new ContactsDbContext())
            {
                // ContactsModule.Initialize only creates the schema when no database exists, so
                // deleting first makes it match the current model.
                db.Database.EnsureDeleted();
            }

            // Initialize must come before the seeding below, because it is what creates the
            // tables.
            new ContactsModule().Initialize(container);
            using (var db = new ContactsDbContext())
            {
                // Both STGuk rows belong to the first user and cover contractors 10 and 20, the
                // contractors of the two contact persons.
                db.AddRange(new ActivityType { Id = 1, Name = "Spotkanie" }, new ActivityType { Id = 2, Name = "Telefon" },
                    new STGuk { UserId = anna.Id, ContractorId = 10 }, new STGuk { UserId = anna.Id, ContractorId = 20 });
                db.SaveChanges();
            }

            var calendarService = container.Resolve<ICalendarApplicationService>();
            // CalendarRepository orders the types by Id, so types[0] is Id 1 and types[1] is Id 2.
            var types = calendarService.GetActivityTypes();
            // Day 1, contractor 10, users 1 and 2; user 1 is the owner.
            Save(calendarService, "Omówienie oferty", 1, types[0], 1, "Jan Kowalski", 10, 1, 2);
            // Day 2, contractor 20, with user 2 as the only user and owner.
            Save(calendarService, "Telefon w sprawie dostawy", 2, types[1], 2, "Ewa Nowak", 20, 2);
            // Day 5, contractor 10, users 2 and 1, so the owner is user 2.
            Save(calendarService, "Podpisanie umowy", 5, types[0], 1, "Jan Kowalski", 10, 2, 1);

            var results = container.Resolve<SearchActivitiesResultViewModel>();
            results.OnLoaded();
            var form = container.Resolve<SearchActivitiesViewModel>();
            // Gives the form the result list's settings args, as OpenSearchFormCommandPlugin does
            // before showing the dialog.
            form.SetFileterAction(results.SearchFormSettingsArgs);
            // ContractorService names contractor 10 after its contact person's Name, "Alfa".
            form.Contractor = form.ContractorsSource.First(x => x.Name == "Alfa");
            if (form.Validate())
            {
                // The query is prepared only when validation passes.
                form.PrepeareQuery();
            }

            Console.WriteLine($"{results.HeaderInfo}, kontrahent {form.Contractor.Name}, {form.DateFrom:d} - {form.DateTo:d}:");
            foreach (var activity in results.Activities)
            {
                Console.WriteLine($"  {activity.StartDate:g} {activity.Subject} ({activity.ActivityType.Name}, {activity.Status}); " +
                    $"kontakty: {activity.ContactsString}; kontrahenci: {activity.ContractorsString}; użytkownicy: {activity.UsersString}");
            }

            // GlobalCalendarHelper is registered as a singleton, so this is the same control that
            // the command and the opener service below work on.
            var control = container.Resolve<IGlobalCalendarHelper>().GetGlobalCalendar().Control;
            results.SelectedActivity = results.Activities.First();
            results.OpenActivityCommand.Execute(null);
            Print("Otwarta do edycji", control.EditedAppointment);

            // The ids are passed as an array; the resulting appointment is read back from the same
            // control.
            container.Resolve<ISchedulerActivityOpenerService>().OpenSchedulerActivity(new[] { 1, 2 });
            Print("Nowa czynność", control.EditedAppointment);
        }

        /// <summary>Saves an activity of the given day; the first of the users is its owner.</summary>
        private static void Save(ICalendarApplicationService service, string subject, int day, ActivityType type,
            int contactId, string contactName, int contractorId, params int[] userIds)
        {
            // Starts at 10:00 on today plus the given number of days and lasts one hour; Id stays
            // 0, so the repository inserts it.
            var start = DateTime.Today.AddDays(day).AddHours(10);
            // For users 1 and 2 the XML is <ResourceIds><ResourceId Value="1" /><ResourceId
            // Value="2" /></ResourceIds>, which LoadActivities parses back into boxed ids.
            service.SaveSchedulerActivity(new SchedulerActivity
            {
                Subject = subject,
                StartDate = start,
                EndDate = start.AddHours(1),
                ActivityType = type,
                SchedulerUserId = userIds[0],
                SchedulerUserIds = "<ResourceIds>" + string.Concat(userIds.Select(x => $"<ResourceId Value=\"{x}\" />")) + "</ResourceIds>",
                SchedulerAppointmentContacts = { new SchedulerActivityContact { ContactId = contactId, ContactName = contactName, OwnerId = 1 } },
                SchedulerAppointmentContractors = { new SchedulerActivityContractor { ContractorId = contractorId } }
            });
        }

        private static void Print(string title, Appointment appointment)
        {
            Console.WriteLine($"{title}: {appointment.Start:g} - {appointment.End:t} {appointment.Subject}");
            foreach (var field in appointment.CustomFields)
            {
                // The cast requires each custom field to hold a List<object>, like the boxed user
                // ids that LoadActivities puts in SchedulerUsersCustomField.
                Console.WriteLine($"  {field.Key}: {string.Join(", ", (List<object>)field.Value)}");
            }
        }
    }
}
