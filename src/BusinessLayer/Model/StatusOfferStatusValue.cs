/*
 * A named status value row, which OfferRepository reads by id or in full.
 */
namespace Contacts.BusinessLayer.Model
{
    public class StatusOfferStatusValue
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
