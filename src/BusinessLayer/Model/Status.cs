namespace Contacts.BusinessLayer.Model
{
    /// <summary>The states of an activity; the search form lists their names.</summary>
    public enum Status
    {
        Zaplanowana,
        Wykonana,
        Anulowana
    }
}
