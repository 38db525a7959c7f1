/*
 * Offer status operations that match IOfferRepository method for method, except that the
 * status-value lookup here takes a nullable id: save the list, read, look up, assign to an offer,
 * check use.
 */
using System.Collections.Generic;
using Contacts.BusinessLayer.Model;

namespace Contacts.Interfaces.ApplicationServices
{
    public interface IOfferStatusService
    {
        void SaveOfferStatuses(List<OfferStatus> offerStatuses);
        List<StatusOfferStatusValue> GetStatusOfferStatusValues();
        StatusOfferStatusValue GetStatusOfferStatusValueById(int? id);
        bool IsOfferStatusUsedByOffer(int id);
        List<OfferStatus> GetOfferStatuses();
        List<OfferStatus> GetOfferStatusesForCopy();
        void SetOfferStatus(int offerId, int statusId);
        OfferStatus GetOfferStatusById(int id);
    }
}
