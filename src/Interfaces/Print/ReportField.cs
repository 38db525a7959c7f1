using System;

namespace Contacts.Interfaces.Print
{
    /// <summary>A field that a print plug-in adds to a printed object.</summary>
    public class ReportField
    {
        public string FieldName { get; set; }

        /// <summary>The caption shown in the report designer.</summary>
        public string DisplayName { get; set; }

        public Type FieldType { get; set; }
    }
}
