/*
 * A report template's display name and the path of its file.
 */
namespace Contacts.BusinessLayer.Model
{
    public class ReportTemplate
    {
        public string FilePath { get; set; }
        public string Name { get; set; }
    }
}
