/*
 * Opens the calendar's appointment editor on a new one-hour appointment that starts now. The
 * appointment is linked, through two custom fields, to the chosen contact ids and to the distinct
 * contractors of those contacts.
 */
using System.Collections.Generic;
using System.Linq;
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.XtraScheduler;
using Sage.PL.Common.Business.Interfaces.ContactPersons;
using Sage.PL.Common.Business.Interfaces.ContactPersons.DTO;
using Sage.PL.Common.Business.Interfaces.Services;

namespace Contacts.ApplicationLayer.ApplicationServices
{
    public class SchedulerActivityOpenerService : ISchedulerActivityOpenerService
    {
        private readonly IContactPersonsService _contactPersonsService;
        private readonly IGlobalCalendarHelper _globalCalendarHelper;

        public SchedulerActivityOpenerService(IContactPersonsService contactPersonsService,
            IGlobalCalendarHelper globalCalendarHelper)
        {
            _contactPersonsService = contactPersonsService;
            _globalCalendarHelper = globalCalendarHelper;
        }

        public void OpenSchedulerActivity()
        {
            OpenSchedulerActivity(null);
        }

        public void OpenSchedulerActivity(IEnumerable<int> contactsIds)
        {
            // A null list becomes empty, so the parameterless overload opens an appointment with
            // no linked contacts or contractors.
            contactsIds = contactsIds ?? Enumerable.Empty<int>();

            // Lazy: each contact is looked up only when the loop below enumerates it.
            var contacts = contactsIds
                .Select(x => _contactPersonsService.GetContactById(x));

            var contractorsIds = new List<int?>();

            // Keeps distinct non-null contractor ids in the order first seen; contacts with
            // contractors 5, null, 5 and 7 give [5, 7].
            foreach (var item in contacts)
                if (item.ContractorId != null && contractorsIds.All(x => x != item.ContractorId))
                    contractorsIds.Add(item.ContractorId);

            var globalCalendar = _globalCalendarHelper.GetGlobalCalendar();

            var newAppointment = globalCalendar.Control.Storage.AppointmentStorage.CreateAppointment(AppointmentType.Normal);

            newAppointment.Start = System.DateTime.Now;
            newAppointment.Duration = System.TimeSpan.FromHours(1);

            // Custom fields hold lists of boxed ids, so code reading them must cast each element
            // back to int.
            newAppointment.CustomFields["ContactsCustomField"] = contactsIds.Cast<object>().ToList();

            newAppointment.CustomFields["ContractorsCustomField"] = contractorsIds.Cast<object>().ToList();

            globalCalendar.Control.ShowEditAppointmentForm(newAppointment);
        }
    }
}
