using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.Repositories;

namespace Contacts.DAL
{
    public class OfferRepository : IOfferRepository
    {
        /// <summary>
        /// The list is the whole set: new statuses are added, the others updated, and stored ones
        /// missing from it deleted.
        /// </summary>
        public void SaveOfferStatuses(List<OfferStatus> offerStatuses)
        {
            using (var db = new ContactsDbContext())
            {
                var ids = offerStatuses.Select(x => x.Id).ToList();
                db.RemoveRange(db.Set<OfferStatus>().Where(x => !ids.Contains(x.Id)));
                db.UpdateRange(offerStatuses);
                db.SaveChanges();
            }
        }

        public List<StatusOfferStatusValue> GetStatusOfferStatusValues()
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<StatusOfferStatusValue>().ToList();
            }
        }

        public StatusOfferStatusValue GetStatusOfferStatusValueById(int id)
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<StatusOfferStatusValue>().Find(id);
            }
        }

        public bool IsOfferStatusUsedByOffer(int id)
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<Offer>().Any(x => x.OfferStatusId == id);
            }
        }

        public List<OfferStatus> GetOfferStatuses()
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<OfferStatus>().OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Every read has a context of its own, so the statuses are new objects that nothing else
        /// holds: a dialog may edit them and hand them back to SaveOfferStatuses.
        /// </summary>
        public List<OfferStatus> GetOfferStatusesForCopy()
        {
            return GetOfferStatuses();
        }

        public void SetOfferStatus(int offerId, int statusId)
        {
            using (var db = new ContactsDbContext())
            {
                db.Set<Offer>().Find(offerId).OfferStatusId = statusId;
                db.SaveChanges();
            }
        }

        public OfferStatus GetOfferStatusById(int id)
        {
            using (var db = new ContactsDbContext())
            {
                return db.Set<OfferStatus>().Find(id);
            }
        }
    }
}
