/*
 * A contact person with an optional contractor id and the contractor's name; the static method
 * gives the fixed name that replaces an anonymised contact's.
 */
namespace Contacts.BusinessLayer.Model
{
    public class Contact
    {
        public int ContactId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Contractor { get; set; }
        public int? ContractorId { get; set; }

        /// <summary>The name shown instead of an anonymised contact's own.</summary>
        public static string GetAnonimisedContactName()
        {
            return "Osoba zanonimizowana";
        }
    }
}
