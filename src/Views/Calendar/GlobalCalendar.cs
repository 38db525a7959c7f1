/*
 * Owns one scheduler control that is created with the object and kept for its lifetime, since the
 * property has no setter.
 */
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.Xpf.Scheduler;

namespace Contacts.ApplicationLayer.Views.Calendar
{
    public class GlobalCalendar : IGlobalCalendar
    {
        public SchedulerControl Control { get; } = new SchedulerControl();
    }
}
