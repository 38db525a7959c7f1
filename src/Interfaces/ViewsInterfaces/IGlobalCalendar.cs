using DevExpress.Xpf.Scheduler;

namespace Contacts.Interfaces.ViewsInterfaces
{
    /// <summary>The one calendar of the application.</summary>
    public interface IGlobalCalendar
    {
        SchedulerControl Control { get; }
    }
}
