/*
 * An offer status row; OfferRepository saves these as a whole list.
 */
namespace Contacts.BusinessLayer.Model
{
    public class OfferStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
