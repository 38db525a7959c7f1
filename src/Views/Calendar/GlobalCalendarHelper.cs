/*
 * Copies the service's activities into a GlobalCalendar's appointment storage, one normal
 * appointment per activity with its id, start, end and subject, and keeps the result in a field so
 * that every later call returns the same instance.
 */
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.XtraScheduler;

namespace Contacts.ApplicationLayer.Views.Calendar
{
    /// <summary>
    /// Holds the application's one calendar (ContactsModule registers this helper once), made on
    /// first use with an appointment for each stored activity.
    /// </summary>
    public class GlobalCalendarHelper : IGlobalCalendarHelper
    {
        private readonly ICalendarApplicationService _calendarApplicationService;
        private GlobalCalendar _calendar;

        public GlobalCalendarHelper(ICalendarApplicationService calendarApplicationService)
        {
            _calendarApplicationService = calendarApplicationService;
        }

        public IGlobalCalendar GetGlobalCalendar()
        {
            // The null check makes the load run once per helper, so activities saved after the
            // first call are not read again by this method.
            if (_calendar == null)
            {
                _calendar = new GlobalCalendar();
                var storage = _calendar.Control.Storage.AppointmentStorage;
                foreach (var activity in _calendarApplicationService.GetAllSchedulerActivities())
                {
                    var appointment = storage.CreateAppointment(AppointmentType.Normal);
                    // The activity id becomes the appointment id, which ties each appointment to
                    // its stored activity.
                    appointment.Id = activity.Id;
                    appointment.Start = activity.StartDate;
                    appointment.End = activity.EndDate;
                    appointment.Subject = activity.Subject;
                    storage.Add(appointment);
                }
            }

            return _calendar;
        }
    }
}
