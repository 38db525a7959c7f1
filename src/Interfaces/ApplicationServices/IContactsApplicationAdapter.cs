/*
 * Reads the host's contact persons in two forms, as display DTOs and as model contacts: all of
 * them, a set chosen by id, or a single one by id.
 */
using System.Collections.Generic;
using Contacts.BusinessLayer.DTOs;
using Contacts.BusinessLayer.Model;

namespace Contacts.Interfaces.ApplicationServices
{
    /// <summary>The host's contact persons as the module sees them.</summary>
    public interface IContactsApplicationAdapter
    {
        List<ContactDTO> GetAllContactDtos();
        /// <summary>
        /// Passing true for firstRowEmpty puts a blank entry with id 0 ahead of the contacts, and
        /// passing false for the second flag drops inactive contacts.
        /// </summary>
        List<ContactDTO> GetAllContactDtos(bool firstRowEmpty, bool includeInactieveUsers = true);
        List<Contact> GetAllContacts();
        List<Contact> GetContactsByIds(IEnumerable<int> ids);
        Contact GetById(int id);
        ContactDTO GetContactDtoById(int id);
    }
}
