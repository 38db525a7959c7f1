/*
 * Builds the host side for each test. It deletes the database, registers the host services in a
 * Unity container with fixed users, contact persons, login, message sink, event aggregator and
 * permissions, then initializes the module on that container. Tests resolve services from the
 * container, change permissions through Permit, and write rows straight to the database through
 * Add. Each instance deletes the one database that Add and the module's services share, so test
 * parallelization is turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contacts.ApplicationLayer;
using Contacts.DAL;
using Prism.Events;
using Sage.PL.Common.Business.Interfaces.ContactPersons;
using Sage.PL.Common.Business.Interfaces.ContactPersons.DTO;
using Sage.PL.Common.Business.Interfaces.ContactPersons.Enums;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Users.Interfaces.DTO;
using Sage.PL.Users.Interfaces.Services;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Contacts.Tests
{
    /// <summary>
    /// Does the host's part for a test: a new database, the host's stand-ins with three users (the
    /// third inactive) and three contact persons, Anna logged in, and the module started.
    /// </summary>
    public class TestHost
    {
        /// <summary>
        /// Static so tests can refer to them, for example to lock a search to Bob.
        /// </summary>
        public static readonly User Anna = new User { Id = 1, Name = "anna" };
        public static readonly User Bob = new User { Id = 2, Name = "bob" };
        public static readonly User Cezary = new User { Id = 3, Name = "cezary" };

        /// <summary>
        /// Public so tests can switch card index features, read shown errors and publish events on
        /// the same instances the module was given.
        /// </summary>
        public readonly IUnityContainer Container = new UnityContainer();
        public readonly CardIndexFeaturesSwitch CardIndex = new CardIndexFeaturesSwitch();
        public readonly ShowMessage Messages = new ShowMessage();
        public readonly EventAggregator Events = new EventAggregator();

        public TestHost()
        {
            using (var db = new ContactsDbContext())
            {
                // Every TestHost begins by deleting the database, so rows from earlier tests do
                // not remain.
                db.Database.EnsureDeleted();
            }

            // Anna and Bob go in the first user list and Cezary alone in the second, and Anna is
            // logged in. Contact persons 1 and 3 both belong to contractor 10; person 3 is not
            // marked active, and person 2, of contractor 20, is anonymized.
            Container.RegisterInstance<IUsersService>(new UsersService(new[] { Anna, Bob }, new[] { Cezary }))
                .RegisterInstance<ILoginService>(new LoginService { CurrentUser = Anna })
                .RegisterInstance<ICardIndexFeaturesSwitch>(CardIndex)
                .RegisterInstance<IContactPersonsService>(new ContactPersonsService(
                    new ContractorContactPersonDTO
                    {
                        Id = 1, FirstName = "Jan", SurName = "Kowalski", Name = "Alfa", ContractorId = 10, IsActive = true,
                        ContactDetails = new List<ContactDetailDTO>
                        {
                            new ContactDetailDTO { Type = ContactDetailType.PhoneNumber, Content = "111" },
                            new ContactDetailDTO { IsDefault = true, Type = ContactDetailType.MobilePhoneNumber, Content = "222" },
                            new ContactDetailDTO { IsDefault = true, Type = ContactDetailType.Email, Content = "jan@alfa.pl" }
                        }
                    },
                    new ContractorContactPersonDTO { Id = 2, FirstName = "Ewa", SurName = "Nowak", Name = "Beta", ContractorId = 20, IsActive = true, IsAnonymized = true },
                    new ContractorContactPersonDTO { Id = 3, FirstName = "Piotr", SurName = "Lis", Name = "Alfa", ContractorId = 10 }));
            Container.RegisterInstance<IShowMessage>(Messages).RegisterInstance<IEventAggregator>(Events);
            // Starts with the module allowed and every operation permitted.
            Permit(true, _ => true);
            // Runs last, so the module receives a container that already holds every host service.
            new ContactsModule().Initialize(Container);
        }

        /// <summary>Sets the permissions of the services resolved after it.</summary>
        public void Permit(bool module, Predicate<string> operation)
        {
            // The new registration replaces the earlier one for later resolutions; instances
            // resolved before it keep the manager they got.
            Container.RegisterInstance<IModulePermissionManager>(new ModulePermissionManager(module, operation));
        }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>The scheduler's XML form of the assigned users' ids.</summary>
        public static string UserIds(params int[] ids)
        {
            // For example, UserIds(1, 2) gives <ResourceIds><ResourceId Value="1" /><ResourceId
            // Value="2" /></ResourceIds>.
            return "<ResourceIds>" + string.Concat(ids.Select(x => $"<ResourceId Value=\"{x}\" />")) + "</ResourceIds>";
        }

        /// <summary>Stores rows that the host or an administrator would hold.</summary>
        public static void Add(params object[] rows)
        {
            // Each call uses its own context and saves at once, so the rows are stored before any
            // service reads them; rows of different types can go in one call.
            using (var db = new ContactsDbContext())
            {
                db.AddRange(rows);
                db.SaveChanges();
            }
        }
    }
}
