/*
 * Builds contractors from the host's contact persons. Persons without a ContractorId are skipped,
 * and the rest are grouped by that id. Each contractor takes the Name of the first person in its
 * group.
 */
using System.Collections.Generic;
using System.Linq;
using Contacts.BusinessLayer.DTOs;
using Contacts.Interfaces.ApplicationServices;
using Sage.PL.Common.Business.Interfaces.ContactPersons;

namespace Contacts.ApplicationLayer.ApplicationServices
{
    /// <summary>
    /// The contractors are the host's: each distinct contractor of the host's contact persons,
    /// with its name.
    /// </summary>
    public class ContractorService : IContractorService
    {
        private readonly IContactPersonsService _contactPersonsService;

        public ContractorService(IContactPersonsService contactPersonsService)
        {
            _contactPersonsService = contactPersonsService;
        }

        public List<ContractorDTO> GetAllContractors()
        {
            // For persons (10, "Alfa"), (10, "X") and (20, "Beta"), the result is 10 "Alfa" and 20
            // "Beta", in order of first appearance.
            return _contactPersonsService.GetAllContactDtos()
                .Where(x => x.ContractorId.HasValue)
                .GroupBy(x => x.ContractorId.Value)
                .Select(x => new ContractorDTO { Id = x.Key, Name = x.First().Name })
                .ToList();
        }

        public string GetContractorName(int id)
        {
            // Returns null when no person has this contractor; each call reads all the contact
            // persons again.
            return _contactPersonsService.GetAllContactDtos().FirstOrDefault(x => x.ContractorId == id)?.Name;
        }
    }
}
