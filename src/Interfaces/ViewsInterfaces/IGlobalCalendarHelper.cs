/*
 * Gives access to the calendar, which GlobalCalendarHelper builds on its first call.
 */
namespace Contacts.Interfaces.ViewsInterfaces
{
    public interface IGlobalCalendarHelper
    {
        IGlobalCalendar GetGlobalCalendar();
    }
}
