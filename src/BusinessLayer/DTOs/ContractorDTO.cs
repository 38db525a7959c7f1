/*
 * A contractor's id and display name, as ContractorService builds them.
 */
namespace Contacts.BusinessLayer.DTOs
{
    public class ContractorDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
