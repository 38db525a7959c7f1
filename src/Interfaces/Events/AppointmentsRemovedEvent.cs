namespace Contacts.Interfaces.Events
{
    /// <summary>Published through the event aggregator by the parts of the application that change appointments.</summary>
    public class AppointmentsRemovedEvent
    {
    }
}
