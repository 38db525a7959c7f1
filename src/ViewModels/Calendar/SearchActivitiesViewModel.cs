/*
 * Backs the activity filter form. Every selection list starts with a blank entry meaning "any",
 * and PrepeareQuery treats that entry as no filter: Id 0 for contractor, contact and user, Id -1
 * for activity type, and an empty string for status. The date setters keep the range at no more
 * than 60 days by moving the other end. A caller first passes SearchFormSettingsArgs to
 * SetFileterAction, which stores them and may lock one field. After that, PrepeareQuery builds
 * predicates from the selections and hands them, with the dates, to the stored reload callback.
 * Validate is separate and reports date errors through IShowMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Sage.PL.Common.Wpf.ViewModel;
using Contacts.BusinessLayer.DTOs;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Sage.PL.Common.Interfaces;
using Sage.PL.Users.Interfaces.DTO;
using Sage.PL.Users.Interfaces.Services;

namespace Contacts.ApplicationLayer.ViewModels.Calendar
{
    public class SearchActivitiesViewModel : ViewModelBase
    {
        #region Private fields
        private readonly IContractorService _contractorService;
        private readonly IContactsApplicationAdapter _contactsApplicationService;
        private readonly ICalendarApplicationService _calendarApplicationService;
        private readonly ILoginService _loginService;
        private readonly IModulePermissionManager _modulePermissionManager;
        private readonly IShowMessage _showMessage;
        private SearchFormSettingsArgs _searchArgs;
        private ContractorDTO _contractor;
        private bool _canEditContractor;
        private ContactDTO _contact;
        private bool _canEditContact;
        private SchedulerUser _user;
        private bool _canEditUser;
        private ActivityType _activityType;
        private string _status;
        private DateTime _dateFrom;
        private DateTime _dateTo;
        /// <summary>
        /// Longest allowed range in days. Both date setters enforce it, and Validate checks it too.
        /// </summary>
        private const int _maxTotalDays = 60;
        /// <summary>
        /// Default range length, counted from today, used on start and on clear.
        /// </summary>
        private const int _defaultDays = 30;
        #endregion

        #region Ctor
        public SearchActivitiesViewModel(
            IContractorService contractorService,
            IContactsApplicationAdapter contactsApplicationService,
            ICalendarApplicationService calendarApplicationService,
            ILoginService loginService,
            IModulePermissionManager modulePermissionManager,
            IShowMessage showMessage)
        {
            _contractorService = contractorService;
            _contactsApplicationService = contactsApplicationService;
            _calendarApplicationService = calendarApplicationService;
            _loginService = loginService;
            _modulePermissionManager = modulePermissionManager;
            _showMessage = showMessage;

            InitializeSources();

            ClearFieldsCommand = new DelegateCommand(ClearFields);
        }

        /// <summary>
        /// Resets every filter to its "any" value. Contact, contractor and user are reset only
        /// while editable, so a field locked by SetFileterAction keeps its value. First() picks the
        /// blank entry that InitializeSources inserted at index 0.
        /// </summary>
        private void ClearFields()
        {
            ActivityType = new ActivityType { Id = -1 };
            Status = string.Empty;
            // DateFrom is set before DateTo. If the old DateTo lay more than 60 days after today,
            // the DateFrom setter moves it first, and then the next line overwrites it with today
            // plus 30 days anyway.
            DateFrom = DateTime.Today;
            DateTo = DateTime.Today.AddDays(_defaultDays);

            if (CanEditContact)
            {
                Contact = ContactsSource.First();
            }

            if (CanEditContractor)
            {
                Contractor = ContractorsSource.First();
            }

            if (CanEditUser)
            {
                User = UsersSource.First();
            }
        }

        /// <summary>
        /// Loads every list from its service, inserts a blank entry at index 0 of each, and selects
        /// that entry. All fields start editable.
        /// </summary>
        private void InitializeSources()
        {
            DateFrom = DateTime.Today;
            DateTo = DateTime.Today.AddDays(_defaultDays);
            CanEditContractor = true;
            CanEditContact = true;
            CanEditUser = true;

            ContractorsSource = new ObservableCollection<ContractorDTO>(_contractorService.GetAllContractors());
            Contractor = new ContractorDTO();

            ContractorsSource.Insert(0, Contractor);

            ContactsSource = new ObservableCollection<ContactDTO>(_contactsApplicationService.GetAllContactDtos());
            Contact = new ContactDTO();
            ContactsSource.Insert(0, Contact);
            User currentUser = _loginService.CurrentUser;

            // With this operation permission the user list holds every scheduler user. Without it,
            // the list holds only the logged-in user, plus the blank entry.
            if (_modulePermissionManager.HasOperationPermission("{'Symfonia':'1010','SymfoniaERP':'CMF1010'}"))
            {
                UsersSource = new ObservableCollection<SchedulerUser>(_calendarApplicationService.GetSchedulerUsers());
            }
            else
            {
                UsersSource = new ObservableCollection<SchedulerUser>(_calendarApplicationService.GetSchedulerUsers()
                    .Where(x => x.Id == currentUser.Id));
            }

            User = new SchedulerUser();
            UsersSource.Insert(0, User);


            // The blank type carries Id -1, the value PrepeareQuery checks to skip the type
            // filter.
            ActivityTypesSource = new ObservableCollection<ActivityType>(_calendarApplicationService.GetActivityTypes());
            ActivityType = new ActivityType { Id = -1 };
            ActivityTypesSource.Insert(0, ActivityType);

            // Status choices are the Status enum's names. PrepeareQuery compares each activity's
            // Status.ToString() with the chosen name.
            StatusesSource = new ObservableCollection<string>(Enum.GetNames(typeof(Status)));
            Status = string.Empty;
            StatusesSource.Insert(0, string.Empty);

        }
        #endregion

        #region Properties
        public ObservableCollection<ICommand> ToolbarCommands { get; set; }

        public ObservableCollection<ContractorDTO> ContractorsSource { get; set; }
        public ObservableCollection<ContactDTO> ContactsSource { get; set; }
        public ObservableCollection<SchedulerUser> UsersSource { get; set; }
        public ObservableCollection<ActivityType> ActivityTypesSource { get; set; }
        public ObservableCollection<string> StatusesSource { get; set; }
        public ICommand ClearFieldsCommand { get; set; }

        public ContractorDTO Contractor
        {
            get => _contractor;
            set
            {
                _contractor = value;
                OnPropertyChanged(nameof(Contractor));
            }
        }

        public bool CanEditContractor
        {
            get => _canEditContractor;
            set
            {
                _canEditContractor = value;
                OnPropertyChanged(nameof(CanEditContractor));
            }
        }

        public ContactDTO Contact
        {
            get => _contact;
            set
            {
                _contact = value;
                OnPropertyChanged(nameof(Contact));
            }
        }

        public bool CanEditContact
        {
            get => _canEditContact;
            set
            {
                _canEditContact = value;
                OnPropertyChanged(nameof(CanEditContact));
            }
        }

        public string HeaderInfo => "Filtrowanie czynności";

        public SchedulerUser User
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
            }
        }
        public bool CanEditUser
        {
            get => _canEditUser;
            set
            {
                _canEditUser = value;
                OnPropertyChanged(nameof(CanEditUser));
            }
        }

        public ActivityType ActivityType
        {
            get => _activityType;
            set
            {
                _activityType = value;
                OnPropertyChanged(nameof(ActivityType));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// If the new start leaves the end more than 60 days away, the end moves to start plus 60.
        /// For example, with DateTo at day 70, setting DateFrom to day 5 gives 65 days, so DateTo
        /// becomes day 65. The DateTo setter then sees exactly 60 days, which is not over the
        /// limit, so it does not change DateFrom again.
        /// </summary>
        public DateTime DateFrom
        {
            get => _dateFrom;
            set
            {
                _dateFrom = value;
                OnPropertyChanged(nameof(DateFrom));

                if ((_dateTo - _dateFrom).TotalDays > _maxTotalDays)
                {
                    DateTo = _dateFrom.AddDays(_maxTotalDays);
                }
            }
        }

        /// <summary>
        /// This mirrors DateFrom: an end more than 60 days after the start pulls the start to end
        /// minus 60. An end earlier than the start gives a negative span and is left as is here;
        /// Validate reports that case.
        /// </summary>
        public DateTime DateTo
        {
            get => _dateTo;
            set
            {
                _dateTo = value;
                OnPropertyChanged(nameof(DateTo));

                if ((_dateTo - _dateFrom).TotalDays > _maxTotalDays)
                {
                    DateFrom = _dateTo.AddDays(-_maxTotalDays);
                }

            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Checks order first, then span. It shows at most one error message and returns false when
        /// either check fails.
        /// </summary>
        public bool Validate()
        {
            string message = null;
            if (DateTo < DateFrom)
            {
                message = "Data końcowa nie może być wcześniejsza niż początkowa.";
            
            }
            else if ((DateTo - DateFrom).TotalDays > _maxTotalDays)
            {
                message = $"Zakres dat nie może przekraczać {_maxTotalDays} dni.";
            }

            if (message != null)
            {
                _showMessage.ShowError(message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Locks one filter field to a fixed object from the caller. A user missing from the user
        /// list (which may hold only the current user) is still locked as given. A missing contact
        /// or contractor, or one not in its source list, leaves the field null and PrepeareQuery
        /// would then fail dereferencing it.
        /// </summary>
        public void SetFileterAction(SearchFormSettingsArgs args)
        {
            _searchArgs = args;

            // The field name is matched against fixed strings, case-sensitively. An unknown name
            // locks nothing, but the args are still stored for PrepeareQuery.
            if (args.HardwiredSearchField == "SchedulerAppointmentContractors")
            {
                ContractorDTO contractorDto = args.HardwiredObject as ContractorDTO;
                Contractor = ContractorsSource.FirstOrDefault(x => contractorDto != null && x.Id == contractorDto.Id);
                CanEditContractor = false;
            }
            else if (args.HardwiredSearchField == "Contacts")
            {
                ContactDTO contactDto = args.HardwiredObject as ContactDTO;
                Contact = ContactsSource.FirstOrDefault(x => contactDto != null && x.Id == contactDto.Id);
                CanEditContact = false;
            }
            else if (args.HardwiredSearchField == "SchedulerUser")
            {
                User user = args.HardwiredObject as User;
                User = UsersSource.FirstOrDefault(x => user != null && x.Id == user.Id)
                    ?? (user == null ? null : new SchedulerUser { Id = user.Id, UserName = user.Name });
                CanEditUser = false;
            }
        }

        /// <summary>
        /// Must run after SetFileterAction, since _searchArgs is assigned only there. Each
        /// criterion is added only when its field differs from its "any" value.
        /// </summary>
        public void PrepeareQuery()
        {
            var criteriaList = new List<Predicate<SchedulerActivity>>();
            var currentUser = _loginService.CurrentUser;
            // The predicates run again on each reload, so they take the form's values as they
            // were when it was submitted, not as later edits leave them.
            var status = Status;
            var activityTypeId = ActivityType.Id;
            var contactId = Contact.Id;
            var contractorId = Contractor.Id;
            var userId = User.Id;

            // Without this permission, results are always limited to activities the current user
            // owns or is listed on in the users custom field. This applies whether or not a User
            // filter is chosen.
            if (!_modulePermissionManager.HasOperationPermission("{'Symfonia':'1020','SymfoniaERP':'CMF1020'}"))
            {
                criteriaList.Add(a => a.SchedulerUserId == currentUser.Id || ((List<object>)a.SchedulerUsersCustomField).Contains(currentUser.Id));
            }

            if (!string.IsNullOrEmpty(Status))
            {
                criteriaList.Add(a => a.Status.ToString() == status);
            }

            // -1 is the blank type's Id, meaning any type.
            if (ActivityType.Id != -1)
            {
                criteriaList.Add(a => a.ActivityType.Id == activityTypeId);
            }

            if (Contact.Id != 0)
            {
                criteriaList.Add(a => a.SchedulerAppointmentContacts.Any(x => x.ContactId == contactId));
            }

            if (Contractor.Id != 0)
            {
                criteriaList.Add(a => a.SchedulerAppointmentContractors.Any(x => x.ContractorId == contractorId));
            }

            // The user filter checks only the users custom field list, unlike the permission rule
            // above, which also accepts the owner's SchedulerUserId.
            if (User.Id != 0)
            {
                criteriaList.Add(a => ((List<object>)a.SchedulerUsersCustomField).Contains(userId));
            }

            // The callback reloads the result list immediately. FormIsAccepted is set after it, so
            // it stays false if the callback throws.
            _searchArgs.ReloadActivityListAction(DateFrom, DateTo, criteriaList);
            _searchArgs.FormIsAccepted = true;
        }

        #endregion
    }
}
