namespace Contacts.BusinessLayer.Model
{
    /// <summary>An article of an offer, as handed to the print plug-ins.</summary>
    public class OfferArticle
    {
    }
}
