/*
 * A contact person as the module lists it, with the contractor's id and name, phone and email.
 */
namespace Contacts.BusinessLayer.DTOs
{
    public class ContactDTO
    {
        public int Id { get; set; }
        public int? ContractorId { get; set; }
        public string NameAndSurname { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Contractor { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
