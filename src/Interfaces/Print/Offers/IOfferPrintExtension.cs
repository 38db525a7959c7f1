using System.Collections.Generic;
using Contacts.BusinessLayer.Model;

namespace Contacts.Interfaces.Print.Offers
{
    /// <summary>A print plug-in for offers; the host hands them in.</summary>
    public interface IOfferPrintExtension
    {
        IEnumerable<ReportField> OfferExtraFields { get; }
        IEnumerable<ReportField> OfferArticleExtraFields { get; }
        void FillOfferPrintObject(dynamic offerPrintObject, Offer offer);
        void FillOfferArticlePrintObject(dynamic articlePrintObject, OfferArticle offerArticle);
    }
}
