/*
 * An offer row; IsOfferStatusUsedByOffer checks its optional status id.
 */
namespace Contacts.BusinessLayer.Model
{
    public class Offer
    {
        public int Id { get; set; }
        public int? OfferStatusId { get; set; }
    }
}
