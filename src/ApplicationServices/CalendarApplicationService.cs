/*
 * Wraps the calendar repository for the calendar screens, adding permission filtering, user and
 * attachment details, and mapping to DTOs. Reads check module permission first and return nothing
 * without it. Without the extra operation permission, they keep only activities whose contacts all
 * belong to the current user. Each activity stores its assigned users as XML of scheduler resource
 * ids, and the list methods decode this with the DevExpress persistence helper into a "; "-joined
 * name string. GetFilteredActivities matches scheduler appointments, including recurring
 * occurrences, back to stored activities, applies caller predicates and builds DTOs through the
 * private Map helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Contacts.ApplicationLayer.Extensions;
using Contacts.BusinessLayer.DTOs;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.Repositories;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Xml;
using DevExpress.XtraScheduler.Xml.Internal;
using Sage.PL.Common.Application;
using Sage.PL.Users.Interfaces.Services;

namespace Contacts.ApplicationLayer.ApplicationServices
{
    public class CalendarApplicationService : ICalendarApplicationService
    {
        private readonly ICalendarRepository _calendarRepository;
        private readonly IUsersService _usersService;
        private readonly IAttachmentOperationsRepository _attachmentOperationsRepository;
        private readonly IContractorService _contractorService;
        private readonly IModulePermissionManager _modulePermissionManager;
        private readonly ILoginService _loginService;

        public CalendarApplicationService(ICalendarRepository calendarRepository, IUsersService usersService,
            IAttachmentOperationsRepository attachmentOperationsRepository,
            IContractorService contractorService, IContactsApplicationAdapter contactsApplicationAdapter, 
            IModulePermissionManager modulePermissionManager, ILoginService loginService)
        {
            _calendarRepository = calendarRepository;
            _usersService = usersService;
            _attachmentOperationsRepository = attachmentOperationsRepository;
            _contractorService = contractorService;
            _modulePermissionManager = modulePermissionManager;
            _loginService = loginService;
        }

        /// <summary>
        /// The activity is saved before any attachment binaries are written. Only attachments in
        /// the Created state get their binary added, so attachments that already exist are not sent
        /// again. The returned id is the one the repository reports.
        /// </summary>
        public int SaveSchedulerActivity(SchedulerActivity schedulerActivity)
        {
            var activityId = _calendarRepository.SaveSchedulerActivity(schedulerActivity);
            foreach (var attachment in schedulerActivity.Attachments.Where(x => x.State == BusinessLayer.Common.ObjectState.Created))
            {
                _attachmentOperationsRepository.AddBinaryToAttachment(attachment);
            }

            return activityId;
        }

        public void RemoveSchedulerActivity(int id)
        {
            _calendarRepository.RemoveSchedulerActivity(id);
        }

        public List<SchedulerUser> GetSchedulerUsers()
        {
            return _usersService.GetAllActiveUsers()
                .Select(user => new SchedulerUser() { Hidden = false, Id = user.Id, UserName = user.Name }).ToList();
        }

        public List<SchedulerActivity> GetAllSchedulerActivities()
        {
            // Without module permission the repository is not queried at all and an empty list is
            // returned.
            if (!_modulePermissionManager.HasModulePermission()) 
            {
                return new List<SchedulerActivity>();
            }
            var allSchedulerActivities = _calendarRepository.GetAllSchedulerActivities();
            // Without this operation permission, an activity stays only if no contact has an owner
            // other than the current user. An activity with no contacts also stays, because Any
            // over an empty collection is false.
            if (!_modulePermissionManager.HasOperationPermission("{'Lorvomex':'1000','LorvomexERP':'CMF1000'}"))
            {
                allSchedulerActivities = allSchedulerActivities.Where(x => !x.SchedulerAppointmentContacts.Any(y => y.OwnerId != _loginService.CurrentUser.Id)).ToList();
            }
            // All users are loaded once so that each resource id is resolved in memory. An id with
            // no matching user adds an empty name but still adds its "; " separator.
            var allUsers = _usersService.GetAllUsers();
            foreach (var schedulerActivity in allSchedulerActivities)
            {
                // SchedulerUserIds holds the XML form of the activity's resource ids, and the
                // DevExpress helper parses it back into a ResourceIdCollection.
                var collection = (ResourceIdCollection)new AppointmentResourceIdCollectionXmlPersistenceHelper(
                                    new ResourceIdCollection())
                                .FromXml(schedulerActivity.SchedulerUserIds);
                string userLogin = string.Empty;
                foreach (int resourceId in collection)
                {
                    // For example, ids 3 and 7 belonging to Ann and Bob build "Ann; Bob; " before
                    // the trim below.
                    userLogin += allUsers.Where(x => x.Id == resourceId).Select(x => x.Name).FirstOrDefault();
                    userLogin += "; ";
                }

                // Drops the trailing "; ", e.g. "Ann; Bob; " becomes "Ann; Bob". An empty
                // collection leaves the empty string.
                schedulerActivity.SchedulerUser = userLogin.Length > 0 ? userLogin.Substring(0, userLogin.Length - 2) : userLogin;
            }

            return allSchedulerActivities;
        }

        /// <summary>
        /// Applies the same two permission checks as GetAllSchedulerActivities. Here the owner
        /// filter is added to the query rather than run at once, so it is evaluated, and
        /// CurrentUser is read, only when the caller enumerates the result.
        /// </summary>
        public IQueryable<SchedulerActivity> GetSchedulerActivitiesQueryable(WorkingContext workingContext)
        {
            if (!_modulePermissionManager.HasModulePermission())
            {
                return new List<SchedulerActivity>().AsQueryable();
            }
            var queryable = _calendarRepository.GetSchedulerActivitiesQueryable(workingContext).AsQueryable();
            if (!_modulePermissionManager.HasOperationPermission("{'Lorvomex':'1000','LorvomexERP':'CMF1000'}"))
            {
                queryable = queryable.Where(x => !x.SchedulerAppointmentContacts.Any(y => y.OwnerId != _loginService.CurrentUser.Id));
            }
            return queryable;
        }

        public List<ActivityType> GetActivityTypes()
        {
            return _calendarRepository.GetActivityTypes();
        }

        public SchedulerActivity GetSchedulerActivity(int id)
        {
            return _calendarRepository.GetSchedulerActivity(id);
        }

        public List<SchedulerActivity> GetShedulerActivitiesForContractor(int contractorId)
        {
            var schedulerActivities = _calendarRepository.GetShedulerActivitiesForContractor(contractorId);
            foreach (var schedulerActivity in schedulerActivities)
            {
                var collection = (ResourceIdCollection)new AppointmentResourceIdCollectionXmlPersistenceHelper(
                                    new ResourceIdCollection())
                                .FromXml(schedulerActivity.SchedulerUserIds);
                string userLogin = string.Empty;
                // Each assigned user's login is fetched from the users service one id at a time.
                foreach (int resourceId in collection)
                {
                    userLogin += _usersService.GetUserLoginById(resourceId);
                    userLogin += "; ";
                }

                // Trims the trailing "; "; an activity with no assigned users gets the empty
                // string.
                schedulerActivity.SchedulerUser = userLogin.Length > 0 ? userLogin.Substring(0, userLogin.Length - 2) : userLogin;
            }

            return schedulerActivities;
        }

        /// <summary>
        /// The activity is loaded through GetSchedulerActivity. A null contacts collection gives an
        /// empty list rather than an error.
        /// </summary>
        public List<int> GetContactsIds(int id)
        {
            var contactsIds = new List<int>();
            var schedulerActivity = GetSchedulerActivity(id);
            if (schedulerActivity.SchedulerAppointmentContacts != null)
            {
                contactsIds.AddRange(schedulerActivity.SchedulerAppointmentContacts.Select(contact => contact.ContactId));
            }
            return contactsIds;
        }

        public List<int> GetContractorsIds(int id)
        {
            var contractorsIds = new List<int>();
            var schedulerActivity = GetSchedulerActivity(id);
            if (schedulerActivity.SchedulerAppointmentContractors != null)
            {
                contractorsIds.AddRange(
                    schedulerActivity.SchedulerAppointmentContractors.Select(contractor => contractor.ContractorId));
            }
            return contractorsIds;
        }

        public SchedulerActivityAttachment GetAttachmentWithBinaryById(int id)
        {
            return _calendarRepository.GetAttachmentWithBinaryById(id);
        }

        public List<SchedulerActivityAttachment> GetAttachmentsForActivity(int id)
        {
            var attachments = _calendarRepository.GetAttachmentsForActivity(id);
            // Each attachment's UserInfo is filled with the login of the user who owns it.
            foreach (var attachment in attachments)
            {
                attachment.UserInfo = _usersService.GetUserLoginById(attachment.UserId);
            }
            return attachments;
        }

        public bool HasAttachments(int id)
        {
            return _calendarRepository.HasAttachments(id);
        }

        public IEnumerable<SchedulerActivityDTO> GetFilteredActivities(AppointmentBaseCollection baseAppointments, List<System.Predicate<SchedulerActivity>> queryList)
        {
            // Occurrences of a recurring series can have a null Id, in which case the recurrence
            // pattern's id names the stored activity. Distinct makes the repository load each
            // stored activity only once, however many occurrences it has.
            var listOfIds = baseAppointments.Select(x => x.Id != null ? (int)x.Id : (int)x.RecurrencePattern.Id).Distinct().ToList();
            
            var schedulerActivities = _calendarRepository.GetShedulerActivities(listOfIds);

            Dictionary<int, string> keys = new Dictionary<int, string>();

            var counter = -1;

            List<SchedulerActivity> returnList = new List<SchedulerActivity>();
            foreach (var appointment in baseAppointments)
            {
                int appointmentId = appointment.GetId();
                var schedulerActivity =
                    schedulerActivities.FirstOrDefault(x => x.Id == appointmentId);

                if (schedulerActivity != null)
                {
                    // Each appointment gets its own SchedulerActivity built from the stored one,
                    // carrying that appointment's Start and End. As a result, occurrences of one
                    // series keep separate dates.
                    var tempActivity = new SchedulerActivity(schedulerActivity)
                    {
                        StartDate = appointment.Start,
                        EndDate = appointment.End
                    };
                    // Appointments without an Id get falling negative ids, -1 then -2 and so on.
                    // This keeps them as separate entries in keys, where they would otherwise
                    // share the id of their series.
                    if (appointment.Id == null)
                    {
                        tempActivity.Id = counter;
                        counter--;
                    }
                    returnList.Add(tempActivity);

                    // The appointment key is recorded under the activity's id here and read back
                    // as AppointmentKey when the DTO is built.
                    keys[tempActivity.Id] = appointment.GetKey();
                }
            }

            // Each predicate narrows the result left by the one before. With an empty queryList
            // every matched appointment is kept.
            foreach (var predicate in queryList)
            {
                returnList = returnList.Where(x => predicate(x)).ToList();
            }

            // The projection is not materialized here. The contact, contractor and user lookups in
            // the Map helpers run only when the caller enumerates the result.
            return returnList.Select(x => new SchedulerActivityDTO()
            {
                Id = x.Id,
                Status = x.Status,
                ActivityType = x.ActivityType,
                StartDate = x.StartDate,
                EndDate = x.EndDate,
                Description = x.Description,
                Subject = x.Subject,
                Result = x.Result,
                ContactsString = MapContactsToString(x.SchedulerAppointmentContacts),
                ContractorsString = MapContractorsToString(x.SchedulerAppointmentContractors),
                UsersString = MapUsersToString((List<object>)x.SchedulerUsersCustomField),
                Type = x.Type,
                AppointmentKey = keys[x.Id]
            });
        }

        private string MapUsersToString(List<object> users)
        {
            // Each entry of the custom field is cast to int as a user id and resolved to a login,
            // and the logins are joined with "; ".
            return string.Join("; ",users.Select(x => _usersService.GetUserLoginById((int)x)));
        }

        private string MapContractorsToString(ICollection<SchedulerActivityContractor> contractors)
        {
            return string.Join("; ", contractors.Select(x => _contractorService.GetContractorName(x.ContractorId)));
        }

        private string MapContactsToString(ICollection<SchedulerActivityContact> schedulerActivityContacts)
        {
            // The anonymized placeholder name is fetched once per call and replaces the real name
            // of every anonymized contact.
            string annonymisedName = Contact.GetAnonimisedContactName();
            return string.Join("; ", schedulerActivityContacts.Select(x=> x.IsAnonymized ? annonymisedName : x.ContactName));
        }
    }
}
