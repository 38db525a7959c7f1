/*
 * Registers the module's repositories, services and commands into the container that the host
 * passes in, then makes sure the database exists. Nothing is resolved here, so the host's services
 * only need to be registered by the time the module's types are resolved. Types registered with
 * RegisterType give a new instance on each Resolve. GlobalCalendarHelper is a singleton, so every
 * consumer shares one calendar. ContactsApplicationAdapter serves two interfaces, and each resolve
 * of either one gives its own instance.
 */
using Contacts.ApplicationLayer.ApplicationServices;
using Contacts.ApplicationLayer.Commands;
using Contacts.ApplicationLayer.ViewModels.Calendar;
using Contacts.ApplicationLayer.Views.Calendar;
using Contacts.DAL;
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.Repositories;
using Contacts.Interfaces.ViewsInterfaces;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.Common.Business.Interfaces.Services;
using Unity;

namespace Contacts.ApplicationLayer
{
    /// <summary>
    /// The start of the module, which the host calls once with the container that holds its own
    /// services.
    /// </summary>
    public class ContactsModule
    {
        public void Initialize(IUnityContainer container)
        {
            // The command plugin is registered under a name, so it is added next to any other
            // ICommandPlugin<SearchFormSettingsArgs> registrations instead of replacing them.
            container.RegisterType<ICalendarRepository, CalendarRepository>()
                .RegisterType<IAttachmentOperationsRepository, AttachmentOperationsRepository>()
                .RegisterType<IOfferRepository, OfferRepository>()
                .RegisterType<ICalendarApplicationService, CalendarApplicationService>()
                .RegisterType<IContactsApplicationAdapter, ContactsApplicationAdapter>()
                .RegisterType<IContactsApplicationService, ContactsApplicationAdapter>()
                .RegisterType<IContractorService, ContractorService>()
                .RegisterType<IOfferStatusService, OfferStatusService>()
                .RegisterType<IReportTemplateService, ReportTemplateService>()
                .RegisterType<ISchedulerActivityOpenerService, SchedulerActivityOpenerService>()
                .RegisterSingleton<IGlobalCalendarHelper, GlobalCalendarHelper>()
                .RegisterType<ICommandPlugin<SearchFormSettingsArgs>, OpenSearchFormCommandPlugin>(nameof(OpenSearchFormCommandPlugin));

            using (var db = new ContactsDbContext())
            {
                // EnsureCreated builds the schema only when the database is missing; it leaves an
                // existing database as it is.
                db.Database.EnsureCreated();
            }
        }
    }
}
