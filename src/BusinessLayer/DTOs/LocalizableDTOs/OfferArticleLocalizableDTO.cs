namespace Contacts.BusinessLayer.DTOs.LocalizableDTOs
{
    /// <summary>The base of the generated offer article print type.</summary>
    public class OfferArticleLocalizableDTO
    {
    }
}
