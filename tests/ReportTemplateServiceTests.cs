/*
 * Checks that the report template service lists the template files of its folder, SzablonyTestowe
 * under the working directory, and creates that folder when it is missing. Also checks that a new
 * template gets a path in the temporary folder.
 */
using System.IO;
using System.Linq;
using Contacts.ApplicationLayer.ApplicationServices;
using Xunit;

namespace Contacts.Tests
{
    public class ReportTemplateServiceTests
    {
        [Fact]
        public void ListsTheTemplatesOfTheConfiguredFolderAndCreatesItWhenMissing()
        {
            var service = new ReportTemplateService();
            var folder = Path.GetFullPath("SzablonyTestowe");
            if (Directory.Exists(folder))
            {
                // Deleting the folder first lets the test see the service create it on the first
                // listing.
                Directory.Delete(folder, true);
            }

            Assert.Empty(service.GetReportTemplates());
            Assert.True(Directory.Exists(folder));

            File.WriteAllText(Path.Combine(folder, "Oferta.repx"), "");
            File.WriteAllText(Path.Combine(folder, "Notatka.txt"), "");
            // Only the .repx file is expected, named without its extension; the text file is left
            // out.
            var template = Assert.Single(service.GetReportTemplates());
            Assert.Equal("Oferta", template.Name);
            Assert.Equal(Path.Combine(folder, "Oferta.repx"), Path.GetFullPath(template.FilePath));
        }

        [Fact]
        public void PutsANewTemplateInTheTempFolder()
        {
            var path = new ReportTemplateService().GetPathToNewReportTemplate();

            Assert.StartsWith(Path.GetTempPath(), path);
            Assert.EndsWith(".repx", path);
        }
    }
}
