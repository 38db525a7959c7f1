// Stand-in for the host's contact persons (Sage.PL.Common.Business): the service the module calls,
// an in-memory implementation over the contact persons its creator gives, and the activity opener's
// interface, which the module implements.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.ContactPersons.DTO;
using Sage.PL.Common.Business.Interfaces.ContactPersons.Enums;

namespace Sage.PL.Common.Business.Interfaces.ContactPersons.Enums
{
    public enum ContactDetailType
    {
        PhoneNumber,
        MobilePhoneNumber,
        Email
    }
}

namespace Sage.PL.Common.Business.Interfaces.ContactPersons.DTO
{
    public class ContactDetailDTO
    {
        public bool IsDefault { get; set; }
        public ContactDetailType Type { get; set; }
        public string Content { get; set; }
    }

    public class ContractorContactPersonDTO
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string SurName { get; set; }

        /// <summary>The contractor's name.</summary>
        public string Name { get; set; }

        public int? ContractorId { get; set; }
        public bool IsActive { get; set; }
        public bool IsAnonymized { get; set; }
        public List<ContactDetailDTO> ContactDetails { get; set; }
    }
}

namespace Sage.PL.Common.Business.Interfaces.ContactPersons
{
    public interface IContactPersonsService
    {
        List<ContractorContactPersonDTO> GetAllContactDtos();
        List<ContractorContactPersonDTO> GetContactDtos(IEnumerable<int> ids);
        ContractorContactPersonDTO GetContactById(int id);
    }

    public class ContactPersonsService : IContactPersonsService
    {
        private readonly List<ContractorContactPersonDTO> _contacts;

        public ContactPersonsService(params ContractorContactPersonDTO[] contacts)
        {
            _contacts = contacts.ToList();
        }

        public List<ContractorContactPersonDTO> GetAllContactDtos() => _contacts.ToList();

        public List<ContractorContactPersonDTO> GetContactDtos(IEnumerable<int> ids) => _contacts.Where(x => ids.Contains(x.Id)).ToList();

        public ContractorContactPersonDTO GetContactById(int id) => _contacts.FirstOrDefault(x => x.Id == id);
    }
}

namespace Sage.PL.Common.Business.Interfaces.Services
{
    public interface ISchedulerActivityOpenerService
    {
        void OpenSchedulerActivity();
        void OpenSchedulerActivity(IEnumerable<int> contactsIds);
    }
}
