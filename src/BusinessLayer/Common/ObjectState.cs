namespace Contacts.BusinessLayer.Common
{
    /// <summary>What has happened to an object since it was read.</summary>
    public enum ObjectState
    {
        Unchanged,
        Created
    }
}
