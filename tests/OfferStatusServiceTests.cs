/*
 * Runs the offer status service against a fresh test database. It saves a status list, edits a
 * copy and saves again, then checks lookups by id and whether an offer uses a status. It also
 * reads status values stored straight into the database.
 */
using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Xunit;

namespace Contacts.Tests
{
    public class OfferStatusServiceTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own TestHost and
        /// therefore a database that has just been deleted.
        /// </summary>
        private readonly IOfferStatusService _service = new TestHost().Resolve<IOfferStatusService>();

        [Fact]
        public void SavesTheStatusListAndSetsAnOffersStatus()
        {
            _service.SaveOfferStatuses(new List<OfferStatus> { new OfferStatus { Name = "Nowa" }, new OfferStatus { Name = "Wysłana" } });
            var statuses = _service.GetOfferStatusesForCopy();
            statuses[0].Name = "Robocza";
            statuses.RemoveAt(1);
            statuses.Add(new OfferStatus { Name = "Przyjęta" });
            // The expected names show that the saved list replaces the old one: the rename is
            // kept, the removed entry is gone and the new entry is appended.
            _service.SaveOfferStatuses(statuses);

            Assert.Equal(new[] { "Robocza", "Przyjęta" }, _service.GetOfferStatuses().Select(x => x.Name));
            var accepted = _service.GetOfferStatuses()[1];
            Assert.Equal("Przyjęta", _service.GetOfferStatusById(accepted.Id).Name);

            // The offer is stored directly, so it has no status until the service call below.
            TestHost.Add(new Offer { Id = 5 });
            Assert.False(_service.IsOfferStatusUsedByOffer(accepted.Id));
            _service.SetOfferStatus(5, accepted.Id);
            Assert.True(_service.IsOfferStatusUsedByOffer(accepted.Id));
        }

        [Fact]
        public void ReadsTheStatusValues()
        {
            TestHost.Add(new StatusOfferStatusValue { Id = 1, Name = "Otwarta" }, new StatusOfferStatusValue { Id = 2, Name = "Zamknięta" });

            Assert.Equal(2, _service.GetStatusOfferStatusValues().Count);
            Assert.Equal("Zamknięta", _service.GetStatusOfferStatusValueById(2).Name);
            // A null id is expected to give null, not an error.
            Assert.Null(_service.GetStatusOfferStatusValueById(null));
        }
    }
}
