/*
 * Finds offer report templates on disk and makes paths for new templates.
 */
namespace Contacts.ApplicationLayer.ApplicationServices
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;

    using Contacts.BusinessLayer.Model;
    using Contacts.Interfaces.ApplicationServices;

    public class ReportTemplateService : IReportTemplateService
    {
        private const string ReportTemplateExtension = "*.repx";

        public List<ReportTemplate> GetReportTemplates()
        {
            // Expands environment variables in the configured path and creates the folder if it is
            // missing, so on a first run an empty list is returned instead of an error.
            var path = Environment.ExpandEnvironmentVariables(GetPathToReportTemplates());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Only *.repx files directly in the folder are returned, each named after its file,
            // for example Standard.repx as Standard.
            return Directory.GetFiles(path, ReportTemplateExtension)
                .Select(x => new ReportTemplate
                                 {
                                     FilePath = x,
                                     Name = Path.GetFileNameWithoutExtension(x)
                                 }).ToList();
        }

        public string GetPathToReportTemplates()
        {
            string pathTo = ConfigurationManager.AppSettings["OfferReportTemplatePath"];
            if (string.IsNullOrEmpty(pathTo))
            {
                // The base directory is joined to the folder name with no separator added.
                pathTo = AppDomain.CurrentDomain.BaseDirectory + "SzablonyOfert";
            }

            return pathTo;
        }
        public string GetPathToNewReportTemplate()
        {
            // The name comes from the current time to the second, so two calls within one second
            // return the same path.
            return Path.Combine($"{Path.GetTempPath()}\\{DateTime.Now.ToString("dd-MM-yyy_H-mm-ss")}.repx");
        }

    }
}
