namespace Contacts.BusinessLayer.DTOs.LocalizableDTOs
{
    /// <summary>The base of the generated offer print type.</summary>
    public class OfferLocalizableDTO
    {
    }
}
