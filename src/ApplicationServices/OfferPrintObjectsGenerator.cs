/*
 * Builds, at run time, the types that offer reports print from. The offer type derives from
 * OfferLocalizableDTO and the article type derives from OfferArticleLocalizableDTO, and each gets
 * one extra read/write property per registered ReportField. Print extensions passed to the
 * constructor add their fields, and later the same extensions fill the values through the Fill
 * methods. Both types are built on first request and cached, so every field must be added before
 * GetArticleExtendedType or GetOfferExtendedType is first called. The offer type also gets an
 * Articles property, a List of the article type.
 */
namespace Contacts.ApplicationLayer.ApplicationServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Emit;

    using Contacts.BusinessLayer;
    using Contacts.BusinessLayer.DTOs.LocalizableDTOs;
    using Contacts.BusinessLayer.Model;
    using Contacts.Interfaces.Print;
    using Contacts.Interfaces.Print.Offers;

    public class OfferPrintObjectsGenerator
    {
        private const string PrivateFieldPrefix = "m_";

        private const string GetterPrefix = "get_";

        private const string SetterPrefix = "set_";

        /// <summary>
        /// Static, so the first article type built is shared by every instance of this generator,
        /// and fields added later to any instance do not change it.
        /// </summary>
        private static Type articleExtendedType;

        /// <summary>
        /// Cached per instance once GetOfferExtendedType has built it.
        /// </summary>
        private Type offerExtendedType;

        private readonly IEnumerable<IOfferPrintExtension> printExtensions;

        private readonly List<Type> articleInterfaces = new List<Type>();

        /// <summary>
        /// Article types always start with this field, so an extension field named Extension1 is
        /// skipped by the duplicate check and this entry's type and display name are kept.
        /// </summary>
        private readonly List<ReportField> articleDynamicPropertiesData = new List<ReportField>
        {
            new ReportField { FieldName = "Extension1", DisplayName = "Pole1", FieldType = typeof(string) }
        };
        
        private readonly List<Type> offerInterfaces = new List<Type>();

        private readonly List<ReportField> offerDynamicPropertiesData = new List<ReportField>();

        private Type listArticleExtendedType;

        /// <summary>
        /// Merges the offer and article fields of each extension, in extension order, and skips
        /// extensions whose field lists are null.
        /// </summary>
        public OfferPrintObjectsGenerator(IEnumerable<IOfferPrintExtension> printExtensions)
        {
            this.printExtensions = printExtensions;

            foreach (var extension in printExtensions)
            {
                if (extension.OfferExtraFields != null)
                {
                    foreach (var extendedField in extension.OfferExtraFields)
                    {
                        AddOfferDynamicProperties(extendedField);
                    }
                }

                if (extension.OfferArticleExtraFields != null)
                {
                    foreach (var articleField in extension.OfferArticleExtraFields)
                    {
                        AddArticleDynamicProperties(articleField);
                    }
                }
            }
        }

        public void AddArticleDynamicProperties(params ReportField[] propertiesData)
        {
            if (propertiesData == null)
            {
                return;
            }

            foreach (var propertyData in propertiesData)
            {
                // Duplicates are matched by exact, case-sensitive FieldName and the first entry
                // wins, because the emitted type cannot define two properties with one name.
                if (articleDynamicPropertiesData.Any(d => d.FieldName.Equals(propertyData.FieldName)))
                {
                    continue;
                }

                this.articleDynamicPropertiesData.Add(propertyData);
            }
        }

        /// <summary>
        /// Clears only the article field list, including the default Extension1 entry; an article
        /// type that is already built keeps its properties.
        /// </summary>
        public void ClearDynamicProperties()
        {
            this.articleDynamicPropertiesData.Clear();
        }

        public Type GetArticleExtendedType()
        {
            // Built once, from whatever article fields have been added by the time of this first
            // call.
            if (articleExtendedType == null)
            {
                articleExtendedType = this.CreateDynamicType(
                    "ArticleExtended",
                    typeof(OfferArticleLocalizableDTO),
                    this.articleDynamicPropertiesData,
                    this.articleInterfaces.ToArray());
            }

            return articleExtendedType;
        }

        public Type GetListArticleExtendedType()
        {
            if (this.listArticleExtendedType == null)
            {
                // Closes List<> over the emitted article type, for example List<ArticleExtended>,
                // and is used as the type of the offer's Articles property.
                this.listArticleExtendedType = typeof(List<>).MakeGenericType(this.GetArticleExtendedType());
            }

            return this.listArticleExtendedType;
        }

        public void AddOfferDynamicProperties(params ReportField[] propertiesData)
        {
            if (propertiesData == null)
            {
                return;
            }

            foreach (var propertyData in propertiesData)
            {
                if (this.offerDynamicPropertiesData.Any(d => d.FieldName.Equals(propertyData.FieldName)))
                {
                    continue;
                }

                this.offerDynamicPropertiesData.Add(propertyData);
            }
        }

        public Type GetOfferExtendedType()
        {
            if (offerExtendedType == null)
            {
                // Added on top of the extension fields, so a print template can reach the articles
                // through the offer object.
                var articlesProperty = new ReportField
                {
                    FieldName = "Articles",
                    FieldType = this.GetListArticleExtendedType(),
                    DisplayName = "Artykuły"
                };
                // Copies the list so the Articles entry does not end up in the stored offer
                // fields.
                var offerPropertiesData = new List<ReportField>(this.offerDynamicPropertiesData);
                offerPropertiesData.Add(articlesProperty);
                offerExtendedType = this.CreateDynamicType(
                    "OfferExtended",
                    typeof(OfferLocalizableDTO),
                    offerPropertiesData,
                    this.offerInterfaces.ToArray());
            }

            return offerExtendedType;
        }

        public Type CreateDynamicType(
            string typeName,
            Type baseType,
            List<ReportField> dynamicPropertiesData,
            Type[] interfaces)
        {
            // Each call defines a new run-only dynamic assembly named after the executing
            // assembly, so each type it returns lives in its own assembly.
            var assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
            var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            var moduleBuilder = assemblyBuilder.DefineDynamicModule(this.GetType().Assembly.ToString());
            TypeBuilder typeBuilder = moduleBuilder.DefineType(
                typeName,
                TypeAttributes.Public,
                baseType,
                interfaces);
            // A public parameterless constructor, which lets callers create instances without
            // passing arguments.
            typeBuilder.DefineDefaultConstructor(MethodAttributes.Public);

            foreach (ReportField propertyData in dynamicPropertiesData)
            {
                AddDynamicProperty(propertyData, typeBuilder);
            }

            return typeBuilder.CreateType();
        }

        private void AddDynamicProperty(ReportField propertyData, TypeBuilder typeBuilder)
        {
            // For FieldName Extension1 of type string this defines the private field m_Extension1,
            // the property Extension1, and the accessors get_Extension1 and set_Extension1.
            FieldBuilder fieldBuilder = typeBuilder.DefineField(
                PrivateFieldPrefix + propertyData.FieldName,
                propertyData.FieldType,
                FieldAttributes.Private);
            PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(
                propertyData.FieldName,
                PropertyAttributes.HasDefault,
                propertyData.FieldType,
                null);
            const MethodAttributes getSetAttr = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.Family | MethodAttributes.HideBySig;

            MethodBuilder getPropertyMethodBuilder = typeBuilder.DefineMethod(
                GetterPrefix + propertyData.FieldName,
                getSetAttr,
                propertyData.FieldType,
                Type.EmptyTypes);
            MethodBuilder setPropertyMethodBuilder = typeBuilder.DefineMethod(
                SetterPrefix + propertyData.FieldName,
                getSetAttr,
                null,
                new Type[] { propertyData.FieldType });

            // Getter body: load this, read the backing field and return its value.
            ILGenerator getPropertyIL = getPropertyMethodBuilder.GetILGenerator();
            getPropertyIL.Emit(OpCodes.Ldarg_0);
            getPropertyIL.Emit(OpCodes.Ldfld, fieldBuilder);
            getPropertyIL.Emit(OpCodes.Ret);

            // Setter body: load this and the incoming value, then store the value into the backing
            // field.
            ILGenerator setPropertyIL = setPropertyMethodBuilder.GetILGenerator();
            setPropertyIL.Emit(OpCodes.Ldarg_0);
            setPropertyIL.Emit(OpCodes.Ldarg_1);
            setPropertyIL.Emit(OpCodes.Stfld, fieldBuilder);
            setPropertyIL.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getPropertyMethodBuilder);
            propertyBuilder.SetSetMethod(setPropertyMethodBuilder);

            // DisplayNameAttribute is added only when a display name is given, so a field without
            // one shows under its property name.
            if (!string.IsNullOrEmpty(propertyData.DisplayName))
            {
                CustomAttributeBuilder displayNameAttributeBuilder =
                    new CustomAttributeBuilder(
                        typeof(DisplayNameAttribute).GetConstructor(new Type[] { typeof(string) }),
                        new object[] { propertyData.DisplayName });
                propertyBuilder.SetCustomAttribute(displayNameAttributeBuilder);
            }
        }

        /// <summary>
        /// The print object is dynamic, so each extension can set its own emitted properties by
        /// name; extensions run in order, and a later one can overwrite a value set by an earlier
        /// one.
        /// </summary>
        public void FillOfferArticlePrintObject(dynamic articlePrintObject, OfferArticle offerArticle)
        {
            if (this.printExtensions != null)
            {
                foreach (var extension in printExtensions)
                {
                    extension.FillOfferArticlePrintObject(articlePrintObject, offerArticle);
                }
            }
        }

        public void FillOfferPrintObject(dynamic offerPrintObject, Offer offer)
        {
            if (this.printExtensions != null)
            {
                foreach (var extension in printExtensions)
                {
                    extension.FillOfferPrintObject(offerPrintObject, offer);
                }
            }
        }
    }
}
