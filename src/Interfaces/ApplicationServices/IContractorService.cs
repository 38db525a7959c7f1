/*
 * Lists contractors as DTOs and gives one contractor's name by its id.
 */
using System.Collections.Generic;
using Contacts.BusinessLayer.DTOs;

namespace Contacts.Interfaces.ApplicationServices
{
    public interface IContractorService
    {
        List<ContractorDTO> GetAllContractors();
        string GetContractorName(int id);
    }
}
