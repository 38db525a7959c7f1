/*
 * Tests that the offer print generator builds offer and article print types from its plug-ins'
 * extra fields, and that its fill methods hand each print object to every plug-in. Both plug-ins
 * come from one class. Each adds a string offer field named by its constructor argument, a second
 * int field under that same name, and an article field named Weight, so the tests also show which
 * duplicate declaration the generated types keep.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Contacts.ApplicationLayer.ApplicationServices;
using Contacts.BusinessLayer.DTOs.LocalizableDTOs;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.Print;
using Contacts.Interfaces.Print.Offers;
using Xunit;

namespace Contacts.Tests
{
    public class OfferPrintObjectsGeneratorTests
    {
        /// <summary>A print plug-in that adds one offer and one article field and fills them.</summary>
        private class PrintPlugin : IOfferPrintExtension
        {
            private readonly string _offerField;

            public PrintPlugin(string offerField)
            {
                _offerField = offerField;
            }

            public IEnumerable<ReportField> OfferExtraFields => new[]
            {
                new ReportField { FieldName = _offerField, DisplayName = "Pole " + _offerField, FieldType = typeof(string) },
                new ReportField { FieldName = _offerField, DisplayName = "Drugie", FieldType = typeof(int) }
            };

            public IEnumerable<ReportField> OfferArticleExtraFields => new[]
            {
                new ReportField { FieldName = "Weight", DisplayName = "Waga", FieldType = typeof(decimal) }
            };

            public void FillOfferPrintObject(dynamic offerPrintObject, Offer offer)
            {
                // The property name is only known at run time, so it is looked up by reflection on
                // the generated type instead of being written as a dynamic member.
                offerPrintObject.GetType().GetProperty(_offerField).SetValue(offerPrintObject, "offer " + offer.Id);
            }

            public void FillOfferArticlePrintObject(dynamic articlePrintObject, OfferArticle offerArticle)
            {
                // Starts from the decimal default of 0; with two plug-ins each adding 1, the test
                // expects 2.
                articlePrintObject.Weight += 1m;
            }
        }

        /// <summary>
        /// Both plug-ins declare Weight, and each declares its offer field name twice, once as
        /// string and once as int.
        /// </summary>
        private readonly OfferPrintObjectsGenerator _generator =
            new OfferPrintObjectsGenerator(new[] { new PrintPlugin("Number"), new PrintPlugin("Note") });

        [Fact]
        public void PluginFieldsBecomePropertiesOfTheGeneratedTypes()
        {
            var offerType = _generator.GetOfferExtendedType();
            var articleType = _generator.GetArticleExtendedType();

            Assert.Equal(typeof(OfferLocalizableDTO), offerType.BaseType);
            Assert.Equal(typeof(OfferArticleLocalizableDTO), articleType.BaseType);
            var number = offerType.GetProperty("Number");
            Assert.Equal(typeof(string), number.PropertyType);
            // The expected string type and this display name come from the first declaration of
            // Number, not the later int one named "Drugie".
            Assert.Equal("Pole Number", number.GetCustomAttribute<DisplayNameAttribute>().DisplayName);
            Assert.Equal(typeof(string), offerType.GetProperty("Note").PropertyType);
            Assert.Equal(typeof(List<>).MakeGenericType(articleType), offerType.GetProperty("Articles").PropertyType);
            Assert.Equal("Waga", articleType.GetProperty("Weight").GetCustomAttribute<DisplayNameAttribute>().DisplayName);
            // Expected as a string property, though no plug-in declares a field of this name.
            Assert.Equal(typeof(string), articleType.GetProperty("Extension1").PropertyType);
        }

        [Fact]
        public void BothFillMethodsReachEveryPlugin()
        {
            dynamic offer = Activator.CreateInstance(_generator.GetOfferExtendedType());
            dynamic article = Activator.CreateInstance(_generator.GetArticleExtendedType());

            _generator.FillOfferPrintObject(offer, new Offer { Id = 7 });
            _generator.FillOfferArticlePrintObject(article, new OfferArticle());

            // Each plug-in sets only its own field, and both set it to "offer " plus the offer's
            // id.
            Assert.Equal("offer 7", offer.Number);
            Assert.Equal("offer 7", offer.Note);
            Assert.Equal(2m, article.Weight);
        }
    }
}
