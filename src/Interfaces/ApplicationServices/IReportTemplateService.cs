/*
 * Lists report templates and gives two paths, one to existing templates and one for a new
 * template.
 */
using System.Collections.Generic;
using Contacts.BusinessLayer.Model;

namespace Contacts.Interfaces.ApplicationServices
{
    public interface IReportTemplateService
    {
        List<ReportTemplate> GetReportTemplates();
        string GetPathToReportTemplates();
        string GetPathToNewReportTemplate();
    }
}
