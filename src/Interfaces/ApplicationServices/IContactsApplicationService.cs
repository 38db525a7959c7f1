namespace Contacts.Interfaces.ApplicationServices
{
    /// <summary>The same contact service under the name that other parts of the module ask for.</summary>
    public interface IContactsApplicationService : IContactsApplicationAdapter
    {
    }
}
