/*
 * Passes offer status requests straight to the offer repository: saving and listing status
 * definitions, reading status values, checking whether a status is in use, and setting an offer's
 * status.
 */
namespace Contacts.ApplicationLayer.ApplicationServices
{
    using System.Collections.Generic;

    using Contacts.BusinessLayer.Model;
    using Contacts.Interfaces.ApplicationServices;
    using Contacts.Interfaces.Repositories;

    public class OfferStatusService : IOfferStatusService
    {
        private readonly IOfferRepository _offerRepository;

        public OfferStatusService(IOfferRepository offerRepository)
        {
            _offerRepository = offerRepository;
        }
        public void SaveOfferStatuses(List<OfferStatus> offerStatuses)
        {
            _offerRepository.SaveOfferStatuses(offerStatuses);
        }

        public List<StatusOfferStatusValue> GetStatusOfferStatusValues()
        {
            return _offerRepository.GetStatusOfferStatusValues();
        }

        public StatusOfferStatusValue GetStatusOfferStatusValueById(int? id)
        {
            // A missing id gives null at once and the repository is not queried.
            if (!id.HasValue)
            {
                return null;
            }
            return _offerRepository.GetStatusOfferStatusValueById(id.Value);
        }

        public bool IsOfferStatusUsedByOffer(int id)
        {
            // Lets callers see whether any offer refers to this status before they change or
            // remove it.
            return _offerRepository.IsOfferStatusUsedByOffer(id);
        }

        public List<OfferStatus> GetOfferStatuses()
        {
            return _offerRepository.GetOfferStatuses();
        }

        public List<OfferStatus> GetOfferStatusesForCopy()
        {
            return _offerRepository.GetOfferStatusesForCopy();
        }

        public void SetOfferStatus(int offerId, int statusId)
        {
            _offerRepository.SetOfferStatus(offerId, statusId);
        }

        public OfferStatus GetOfferStatusById(int id)
        {
            return _offerRepository.GetOfferStatusById(id);
        }
    }
}
