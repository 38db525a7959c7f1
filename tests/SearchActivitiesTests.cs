/*
 * Drives the activity search through its two view models: a search form resolved afresh for each
 * query, and one loaded result list whose settings object every form is given. The constructor
 * stores four activities through the calendar service. Default searches are expected to return
 * only Alfa and Beta, because one of the others has appointment type 4 and the other lies 40 days
 * ahead. The tests then check each filter, the form's date and locking rules, reloading on
 * calendar events only while the list is loaded, the list's commands, and opening a new activity
 * for chosen contacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.ApplicationLayer.ViewModels.Calendar;
using Contacts.BusinessLayer.DTOs;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.Events;
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.Xpf.Scheduler;
using Prism.Events;
using Sage.PL.Common.Business.Interfaces.Services;
using Xunit;

namespace Contacts.Tests
{
    public class SearchActivitiesTests
    {
        /// <summary>
        /// A new TestHost for each test instance, so each test starts from a deleted database.
        /// </summary>
        private readonly TestHost _host = new TestHost();
        private readonly SchedulerActivity _alfa;
        private readonly SchedulerActivity _beta;
        private readonly SearchActivitiesResultViewModel _results;

        /// <summary>
        /// Anna's meeting with Jan of Alfa tomorrow, Bob's call with Ewa of Beta the day after, an
        /// activity of type 4 and one in 40 days; then the result list, loaded.
        /// </summary>
        public SearchActivitiesTests()
        {
            _host.CardIndex.UseAlternativeView = true;
            var meeting = new ActivityType { Id = 1, Name = "Spotkanie" };
            var call = new ActivityType { Id = 2, Name = "Telefon" };
            TestHost.Add(meeting, call);
            _alfa = Save("Alfa", 1, meeting, Status.Zaplanowana, 1, 1, 10);
            _beta = Save("Beta", 2, call, Status.Wykonana, 2, 2, 20);
            Save("Typ 4", 3, meeting, Status.Zaplanowana, 1, 1, 10, 4);
            Save("Później", 40, meeting, Status.Zaplanowana, 1, 1, 10);
            _results = _host.Resolve<SearchActivitiesResultViewModel>();
            _results.OnLoaded();
        }

        /// <summary>
        /// Fetched through the helper on each use, so it returns the calendar the module's services
        /// act on.
        /// </summary>
        private SchedulerControl Calendar => _host.Resolve<IGlobalCalendarHelper>().GetGlobalCalendar().Control;

        /// <summary>
        /// Each activity runs from 10:00 to 11:00 on the given day counted from today. It is
        /// assigned to one user through the scheduler's resource XML and links one contact and one
        /// contractor.
        /// </summary>
        private SchedulerActivity Save(string subject, int day, ActivityType type, Status status, int userId, int contactId, int contractorId, int appointmentType = 0)
        {
            var activity = new SchedulerActivity
            {
                Subject = subject,
                StartDate = DateTime.Today.AddDays(day).AddHours(10),
                EndDate = DateTime.Today.AddDays(day).AddHours(11),
                ActivityType = type,
                Status = status,
                Type = appointmentType,
                SchedulerUserId = userId,
                SchedulerUserIds = TestHost.UserIds(userId),
                SchedulerAppointmentContacts = { new SchedulerActivityContact { ContactId = contactId, ContactName = "Osoba " + contactId, OwnerId = userId } },
                SchedulerAppointmentContractors = { new SchedulerActivityContractor { ContractorId = contractorId } }
            };
            _host.Resolve<ICalendarApplicationService>().SaveSchedulerActivity(activity);
            return activity;
        }

        /// <summary>Fills a new search form as its window does, for the result list, and accepts it.</summary>
        private string[] Search(Action<SearchActivitiesViewModel> fill = null)
        {
            var form = _host.Resolve<SearchActivitiesViewModel>();
            // Binds the form to the loaded list's settings object, as its window does; a field
            // fixed on that object, as in the last form test, reaches the form through this call.
            form.SetFileterAction(_results.SearchFormSettingsArgs);
            fill?.Invoke(form);
            Assert.True(form.Validate());
            // Submitting the query is what updates the loaded result list that Found reads.
            form.PrepeareQuery();
            return Found();
        }

        private string[] Found() => _results.Activities.Select(x => x.Subject).ToArray();

        [Fact]
        public void FindsTheActivitiesOfTheSearchedRange()
        {
            Assert.Equal(new[] { "Alfa", "Beta" }, Search());
            // Index 1 is Beta, matching the order Alfa, Beta asserted just above.
            var beta = _results.Activities[1];
            // The contractor string is the name the host gives contractor 20, and the user string
            // is the name of user 2.
            Assert.Equal(("Osoba 2", "Beta", "bob", "Telefon"), (beta.ContactsString, beta.ContractorsString, beta.UsersString, beta.ActivityType.Name));
        }

        [Fact]
        public void EachFilterNarrowsTheList()
        {
            // Contact 1 and contractor 10 belong to Alfa only; user 2 and activity type 2 belong
            // to Beta only.
            Assert.Equal(new[] { "Alfa" }, Search(x => x.Contact = x.ContactsSource.First(c => c.Id == 1)));
            Assert.Equal(new[] { "Beta" }, Search(x => x.Contractor = x.ContractorsSource.First(c => c.Id == 20)));
            Assert.Equal(new[] { "Beta" }, Search(x => x.User = x.UsersSource.First(u => u.Id == 2)));
            SearchActivitiesViewModel form = null;
            Assert.Equal(new[] { "Beta" }, Search(x => (form = x).ActivityType = x.ActivityTypesSource.First(t => t.Id == 2)));
            // A submitted query keeps its values when the form is cleared before the list reloads.
            form.ClearFieldsCommand.Execute(null);
            // Only this event triggers the reload, and the form has already been cleared.
            _host.Events.GetEvent<PubSubEvent<AppointmentsChangedEvent>>().Publish(new AppointmentsChangedEvent());
            Assert.Equal(new[] { "Beta" }, Found());
            // Typ 4 is also Zaplanowana but stays out, as in the default search, and Później lies
            // outside the default range.
            Assert.Equal(new[] { "Alfa" }, Search(x => x.Status = nameof(Status.Zaplanowana)));
            Assert.Equal(new[] { "Później" }, Search(x =>
            {
                // Days 35 to 45 contain only the activity on day 40.
                x.DateTo = DateTime.Today.AddDays(45);
                x.DateFrom = DateTime.Today.AddDays(35);
            }));

            // Without the 1020 permission only the current user's activities are found.
            _host.Permit(true, x => !x.Contains("1020"));
            // Search resolves its form after Permit, so the form takes the new permissions; Alfa
            // is Anna's, and Anna is the logged-in user.
            Assert.Equal(new[] { "Alfa" }, Search());
        }

        [Fact]
        public void TheFormKeepsItsRulesOnDatesAndLockedFields()
        {
            var form = _host.Resolve<SearchActivitiesViewModel>();
            // A span over 60 days is expected to be shortened by moving the other end; here
            // DateFrom moves to 60 days before DateTo.
            form.DateTo = form.DateFrom.AddDays(90);
            Assert.Equal(form.DateTo.AddDays(-60), form.DateFrom);
            // Moving DateFrom 100 days back pulls DateTo to 60 days after it.
            form.DateFrom = form.DateFrom.AddDays(-100);
            Assert.Equal(form.DateFrom.AddDays(60), form.DateTo);
            // An end before the start is not corrected; instead it fails validation with one error
            // message.
            form.DateTo = form.DateFrom.AddDays(-1);
            Assert.False(form.Validate());
            Assert.Equal("Data końcowa nie może być wcześniejsza niż początkowa.", Assert.Single(_host.Messages.Errors));

            form = _host.Resolve<SearchActivitiesViewModel>();
            form.SetFileterAction(new SearchFormSettingsArgs { HardwiredSearchField = "Contacts", HardwiredObject = new ContactDTO { Id = 2 } });
            form.Contractor = form.ContractorsSource.Last();
            form.ClearFieldsCommand.Execute(null);
            // Clearing keeps the fixed contact and its lock, while the contractor goes back to the
            // entry with id 0 and stays editable.
            Assert.Equal((2, false, 0, true), (form.Contact.Id, form.CanEditContact, form.Contractor.Id, form.CanEditContractor));

            // Locked to a user whom the current user may not list, the form still searches for that user.
            _host.Permit(true, x => !x.Contains("1010"));
            // Set on the list's settings object, which the next Search passes to its form.
            _results.SearchFormSettingsArgs.HardwiredSearchField = "SchedulerUser";
            _results.SearchFormSettingsArgs.HardwiredObject = TestHost.Bob;
            Assert.Equal(new[] { "Beta" }, Search());
        }

        [Fact]
        public void TheListReloadsOnChangesOnlyWhileLoaded()
        {
            Search();
            // Appointment ids are held as object, hence the cast.
            var beta = Calendar.Storage.AppointmentStorage.Items.First(x => (int)x.Id == _beta.Id);
            // No event is published, yet the list is expected to drop Beta at once, so it follows
            // changes in the calendar's storage directly.
            beta.Start = DateTime.Today.AddDays(50);
            Assert.Equal(new[] { "Alfa" }, Found());

            _alfa.Subject = "Alfa po zmianie";
            _host.Resolve<ICalendarApplicationService>().SaveSchedulerActivity(_alfa);
            // The list reloads on this event and picks up the new subject.
            _host.Events.GetEvent<PubSubEvent<AppointmentsChangedEvent>>().Publish(new AppointmentsChangedEvent());
            Assert.Equal(new[] { "Alfa po zmianie" }, Found());

            // Once the list is unloaded, neither the storage change nor the event below reaches
            // it, so Beta stays out.
            _results.OnUnloaded();
            beta.Start = _beta.StartDate;
            _host.Events.GetEvent<PubSubEvent<NewAppointmentsEvent>>().Publish(new NewAppointmentsEvent());
            Assert.Equal(new[] { "Alfa po zmianie" }, Found());
        }

        [Fact]
        public void TheCommandsOpenTheSelectedActivityAndCloseTheWindow()
        {
            Search();
            _results.SelectedActivity = _results.Activities[1];
            _results.OpenActivityCommand.Execute(null);
            // Opening is expected to make the selected activity the calendar's edited appointment.
            Assert.Equal(_beta.Id, Calendar.EditedAppointment.Id);

            _results.CloseWindowCommand.Execute(null);
            Assert.False(_results.DialogResult);
        }

        [Fact]
        public void OpensANewOneHourActivityForTheContactsAndTheirContractors()
        {
            // Contacts 1 and 3 both belong to contractor 10, and contact 2 belongs to contractor
            // 20.
            _host.Resolve<ISchedulerActivityOpenerService>().OpenSchedulerActivity(new[] { 1, 3, 2 });

            var appointment = Calendar.EditedAppointment;
            Assert.Equal(TimeSpan.FromHours(1), appointment.Duration);
            Assert.Equal(new object[] { 1, 3, 2 }, (List<object>)appointment.CustomFields["ContactsCustomField"]);
            // The contacts keep the given order 1, 3, 2, while each contractor appears once, 10
            // then 20, in the order they first occur.
            Assert.Equal(new object[] { 10, 20 }, (List<object>)appointment.CustomFields["ContractorsCustomField"]);
        }
    }
}
