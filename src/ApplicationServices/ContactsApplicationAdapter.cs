/*
 * Turns contact persons from the contact-persons service into this module's ContactDTO and Contact
 * models, and narrows list results to contractors linked to the logged-in user. Each list method
 * fetches ContractorContactPersonDTO records from the service, maps them with MapContactToDto or
 * MapToContact, then passes the list to the matching FilterContacts overload. The card-index
 * feature switch decides the filtering. When UseAlternativeView is off, a new ContactsDbContext is
 * opened on each call to read the current user's contractor ids. When it is on, lists are returned
 * unchanged.
 */
using Contacts.BusinessLayer.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.Model;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.ContactPersons;
using Sage.PL.Common.Business.Interfaces.ContactPersons.DTO;
using Sage.PL.Common.Business.Interfaces.ContactPersons.Enums;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Users.Interfaces.Services;
using ContractorContactPersonDTO = Sage.PL.Common.Business.Interfaces.ContactPersons.DTO.ContractorContactPersonDTO;

namespace Contacts.ApplicationLayer.ApplicationServices
{
    public class ContactsApplicationAdapter : Contacts.Interfaces.ApplicationServices.IContactsApplicationAdapter,
        Contacts.Interfaces.ApplicationServices.IContactsApplicationService
    {
        private readonly IContactPersonsService _contactPersonsService;
        private readonly ILoginService _loginService;
        private readonly ICardIndexFeaturesSwitch _cardIndexFeaturesSwitch;

        public ContactsApplicationAdapter(IContactPersonsService contactPersonsService, ILoginService loginService,
            ICardIndexFeaturesSwitch cardIndexFeaturesSwitch)
        {
            _contactPersonsService = contactPersonsService;
            _loginService = loginService;
            _cardIndexFeaturesSwitch = cardIndexFeaturesSwitch;
        }

        /// <summary>
        /// Inactive contacts are kept here, and the result is filtered by contractor like every
        /// other list method.
        /// </summary>
        public List<ContactDTO> GetAllContactDtos()
        {
            var list = _contactPersonsService.GetAllContactDtos().Select(MapContactToDto).ToList();
            return FilterContacts(list);
        }

        public List<ContactDTO> GetAllContactDtos(bool firstRowEmpty, bool includeInactieveUsers = true)
        {
            List<ContactDTO> dtoList;
            // When includeInactieveUsers is false, records whose IsActive is false are dropped
            // before mapping, so they never reach the filter.
            if (includeInactieveUsers)
                dtoList = _contactPersonsService.GetAllContactDtos().Select(MapContactToDto).ToList();
            else
                dtoList = _contactPersonsService.GetAllContactDtos().Where(x => x.IsActive).Select(MapContactToDto).ToList();
            
            // The blank row is inserted after filtering, so the contractor check cannot drop it.
            dtoList = FilterContacts(dtoList);
            if (firstRowEmpty)
            {
                // The placeholder row is a ContactDTO holding only its default values, placed at
                // index 0.
                dtoList.Insert(0, new ContactDTO());
            }

            return dtoList;
        }

        public List<Contact> GetAllContacts()
        {
            var list = _contactPersonsService.GetAllContactDtos().Select(MapToContact).ToList();
            return FilterContacts(list);
        }

        /// <summary>
        /// The service decides which ids it returns, and the contractor filter can then remove more
        /// of them.
        /// </summary>
        public List<Contact> GetContactsByIds(IEnumerable<int> ids)
        {
            var list =  _contactPersonsService.GetContactDtos(ids).Select(MapToContact).ToList();
            return FilterContacts(list);
        }

        /// <summary>
        /// Unlike the list methods, this applies no contractor filter, so any contact the service
        /// returns for the id is mapped.
        /// </summary>
        public Contact GetById(int id)
        {
            return MapToContact(_contactPersonsService.GetContactById(id));
        }

        /// <summary>
        /// LastName comes from SurName and Contractor from Name. No anonymisation is applied here,
        /// unlike MapContactToDto.
        /// </summary>
        private Contact MapToContact(ContractorContactPersonDTO contractorContactPersonDTO)
        {
            return new Contact
            {
                ContactId = contractorContactPersonDTO.Id,
                FirstName = contractorContactPersonDTO.FirstName,
                LastName = contractorContactPersonDTO.SurName,
                Contractor = contractorContactPersonDTO.Name,
                ContractorId = contractorContactPersonDTO.ContractorId
            };
        }

        public ContactDTO GetContactDtoById(int id)
        {
            return MapContactToDto(_contactPersonsService.GetContactById(id));
        }

        private ContactDTO MapContactToDto(Sage.PL.Common.Business.Interfaces.ContactPersons.DTO.ContractorContactPersonDTO contact)
        {
            // Takes the first default detail of phone or mobile type in the service's order, so a
            // default mobile listed before a default phone wins. The result is null when
            // ContactDetails is null or nothing matches.
            var phone = contact.ContactDetails?.Where(x => x.IsDefault && (x.Type == ContactDetailType.PhoneNumber || x.Type == ContactDetailType.MobilePhoneNumber)).Select(x => x.Content)
                .FirstOrDefault();
            var email = contact.ContactDetails?.Where(x => x.IsDefault && x.Type == ContactDetailType.Email).Select(x => x.Content)
                .FirstOrDefault();

            // This is read for every contact but used only when IsAnonymized is set. Name and
            // Surname below still carry the raw values either way.
            var anonimisedString = Contact.GetAnonimisedContactName();
            return new ContactDTO()
            {
                Id = contact.Id,
                ContractorId = contact.ContractorId,
                NameAndSurname = contact.IsAnonymized ? anonimisedString : contact.FirstName + " " + contact.SurName,
                Name = contact.FirstName,
                Surname = contact.SurName,
                Contractor = contact.Name,
                Phone = phone,
                Email = email
            };
        }

        private List<ContactDTO> FilterContacts(List<ContactDTO> contactDTOs)
        {
            // Filtering only runs while UseAlternativeView is false.
            if (!_cardIndexFeaturesSwitch.UseAlternativeView)
            {
                using (var db = new Contacts.DAL.ContactsDbContext())
                {
                    // ToList runs the query while the context is still open. A user with no
                    // matching rows gets an empty id list, so every contact is dropped.
                    var userContractors = db.Set<Sage.PL.Handel.BusinessLayer.Entities.STGuk>()
                        .Where(a => a.UserId == _loginService.CurrentUser.Id)
                        .Select(a => a.ContractorId).ToList();
                    return
                        contactDTOs.Where(u => userContractors.Contains(u.ContractorId)).ToList();
                }
            }
            else
            {
                return contactDTOs;
            }
        }

        /// <summary>
        /// Same logic as the ContactDTO overload, applied to Contact.ContractorId, and it also
        /// opens its own context on each call.
        /// </summary>
        private List<Contact> FilterContacts(List<Contact> contacts)
        {
            if (!_cardIndexFeaturesSwitch.UseAlternativeView)
            {
                using (var db = new Contacts.DAL.ContactsDbContext())
                {
                    var userContractors = db.Set<Sage.PL.Handel.BusinessLayer.Entities.STGuk>()
                        .Where(a => a.UserId == _loginService.CurrentUser.Id)
                        .Select(a => a.ContractorId).ToList();
                    return
                        contacts.Where(u => userContractors.Contains(u.ContractorId)).ToList();
                }
            }
            else
            {
                return contacts;
            }
        }

    }
}
