/*
 * Checks which contact persons the adapter returns. In the normal view only some contacts appear,
 * depending on the STGuk rows that assign contractors to users. In the alternative view every
 * contact appears and anonymised names are masked in the list.
 */
using System.Linq;
using Contacts.Interfaces.ApplicationServices;
using Sage.PL.Handel.BusinessLayer.Entities;
using Xunit;

namespace Contacts.Tests
{
    public class ContactsApplicationAdapterTests
    {
        private readonly TestHost _host = new TestHost();

        [Fact]
        public void ListsTheContactsOfTheCurrentUsersContractors()
        {
            TestHost.Add(new STGuk { UserId = TestHost.Anna.Id, ContractorId = 10 }, new STGuk { UserId = TestHost.Bob.Id, ContractorId = 20 });
            var adapter = _host.Resolve<IContactsApplicationAdapter>();

            // Contact 2 is missing from the normal view here, unlike in the alternative-view test,
            // where all three contacts appear.
            var contacts = adapter.GetAllContactDtos();
            Assert.Equal(new[] { 1, 3 }, contacts.Select(x => x.Id));
            var jan = contacts[0];
            // A DTO joins first name and surname into one field and carries the contractor's name,
            // a phone number and an email address.
            Assert.Equal(("Jan Kowalski", "Alfa", "222", "jan@alfa.pl"), (jan.NameAndSurname, jan.Contractor, jan.Phone, jan.Email));
            Assert.Equal(new[] { 1, 3 }, adapter.GetAllContacts().Select(x => x.ContactId));
            // Asking by id does not get past the filter: id 2 is dropped because it is not in the
            // filtered list.
            Assert.Equal(new[] { 3 }, adapter.GetContactsByIds(new[] { 2, 3 }).Select(x => x.ContactId));

            // The blank first row stays, and inactive contacts go only when asked.
            Assert.Equal(new[] { 0, 1, 3 }, adapter.GetAllContactDtos(true).Select(x => x.Id));
            // Contact 3 is the one dropped here, which marks it as the inactive contact.
            Assert.Equal(new[] { 0, 1 }, adapter.GetAllContactDtos(true, false).Select(x => x.Id));
        }

        [Fact]
        public void TheAlternativeViewShowsEveryContactAndHidesAnonymisedNames()
        {
            // No STGuk rows are added in this test, yet all three contacts appear, so the
            // alternative view does not filter by contractor assignment.
            _host.CardIndex.UseAlternativeView = true;
            var adapter = _host.Resolve<IContactsApplicationAdapter>();

            var contacts = adapter.GetAllContactDtos();
            Assert.Equal(new[] { 1, 2, 3 }, contacts.Select(x => x.Id));
            // The list masks contact 2's name, while the single lookup below still gives the real
            // surname.
            Assert.Equal("Osoba zanonimizowana", contacts[1].NameAndSurname);
            Assert.Equal("Nowak", adapter.GetContactDtoById(2).Surname);
        }
    }
}
