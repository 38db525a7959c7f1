/*
 * Shows the calendar activities that match the last submitted search. The constructor puts
 * SetResultList into SearchFormSettingsArgs as its reload callback, and the search form's
 * PrepeareQuery calls it with a date range and a predicate list. SetResultList stores those
 * values, and ReloadList then reads the scheduler storage for that range, filters the appointments
 * through the calendar service and refills Activities. OnLoaded and OnUnloaded must be called in
 * pairs: between them, every storage or aggregator change event runs ReloadList again with the
 * stored range and query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Contacts.ApplicationLayer.Extensions;
using Contacts.BusinessLayer.DTOs;
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.ApplicationServices;
using Contacts.Interfaces.Events;
using Contacts.Interfaces.ViewsInterfaces;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Internal.Implementations;
using Prism.Commands;
using Prism.Events;
using Sage.PL.App.Interfaces.Commands;
using Sage.PL.Common.Wpf.ViewModel;
using Unity;

namespace Contacts.ApplicationLayer.ViewModels.Calendar
{
    public class SearchActivitiesResultViewModel : ViewModelBase
    {
        #region Private fields
        /// <summary>
        /// Initial header text; the HeaderInfo setter raises a change only when the new text
        /// differs.
        /// </summary>
        private string headerInfo = "Lista czynności";
        private readonly IUnityContainer _container;
        private readonly ICalendarApplicationService _calendarApplicationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGlobalCalendar _calendar;
        private DateTime _dateFrom;
        private DateTime _dateTo;

        /// <summary>
        /// Predicates from the last accepted search. Every reload reuses them, including reloads
        /// caused by change events. Before SetResultList first runs, this is null and both dates
        /// hold DateTime's default.
        /// </summary>
        private List<Predicate<SchedulerActivity>> _actualQuery;
        private bool? _dialogResult;
        private ICommand _openSearchActivityFormCommand;
        private ICommand _openActivityCommand;
        private ICommand _closeWindowCommand;
        #endregion

        #region ctor
        public SearchActivitiesResultViewModel(
            IUnityContainer container,
            ICalendarApplicationService calendarApplicationService,
            IEventAggregator eventAggregator,
            IGlobalCalendarHelper globalCalendarHelper)
        {
            _container = container;
            _calendarApplicationService = calendarApplicationService;
            _eventAggregator = eventAggregator;
            _calendar = globalCalendarHelper.GetGlobalCalendar();

            // Resolved by name from the container. It must be assigned before InitializeCommands
            // runs, because that method copies it into ToolbarCommands.
            _openSearchActivityFormCommand = _container
                .Resolve<ICommandPlugin<SearchFormSettingsArgs>>("OpenSearchFormCommandPlugin");

            Activities = new ObservableCollection<SchedulerActivityDTO>();

            InitializeCommands();

            // Wires the search form back to this list: when the form calls
            // ReloadActivityListAction, SetResultList runs here.
            SearchFormSettingsArgs = new SearchFormSettingsArgs
            {
                ReloadActivityListAction = SetResultList
            };
        }
        #endregion

        #region Properties
        public SearchFormSettingsArgs SearchFormSettingsArgs { get; set; }

        public SchedulerActivityDTO SelectedActivity { get; set; }

        /// <summary>
        /// CloseWindow sets this to false. The change is raised only when the value actually
        /// changes.
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                if (_dialogResult == value) return;
                _dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));
            }
        }

        public string HeaderInfo
        {
            get => headerInfo;
            set
            {
                if (headerInfo != value)
                {
                    headerInfo = value;
                    OnPropertyChanged(nameof(HeaderInfo));
                }
            }
        }
        public ObservableCollection<ICommand> ToolbarCommands { get; set; }

        public ObservableCollection<SchedulerActivityDTO> Activities { get; set; }
        public ICommand OpenSearchActivityFormCommand => _openSearchActivityFormCommand;

        public ICommand OpenActivityCommand => _openActivityCommand;

        public ICommand CloseWindowCommand => _closeWindowCommand;
        #endregion

        #region Private methods
        /// <summary>
        /// Both ReloadList and OpenActivity search only inside the range stored by SetResultList.
        /// </summary>
        private AppointmentBaseCollection GetAppointments()
        {
            return _calendar.Control.Storage.GetAppointments(new TimeInterval(_dateFrom, _dateTo));
        }
        /// <summary>
        /// The storage event is a plain .NET event, so every call adds another handler. Each call
        /// must be matched by OnUnloaded.
        /// </summary>
        public void OnLoaded()
        {
            _calendar.Control.Storage.AppointmentsChanged += OnAppointmentsChanged;

            _eventAggregator.GetEvent<PubSubEvent<AppointmentsChangedEvent>>().Subscribe(OnAppointmentsChanged);
            _eventAggregator.GetEvent<PubSubEvent<NewAppointmentsEvent>>().Subscribe(OnAppointmentsChanged);
            _eventAggregator.GetEvent<PubSubEvent<AppointmentsRemovedEvent>>().Subscribe(OnAppointmentsChanged);
        }

        public void OnUnloaded()
        {
            _calendar.Control.Storage.AppointmentsChanged -= OnAppointmentsChanged;

            _eventAggregator.GetEvent<PubSubEvent<AppointmentsChangedEvent>>().Unsubscribe(OnAppointmentsChanged);
            _eventAggregator.GetEvent<PubSubEvent<NewAppointmentsEvent>>().Unsubscribe(OnAppointmentsChanged);
            _eventAggregator.GetEvent<PubSubEvent<AppointmentsRemovedEvent>>().Unsubscribe(OnAppointmentsChanged);
        }

        /// <summary>
        /// Overload used for the aggregator events. It ignores the payload and reloads with the
        /// stored query.
        /// </summary>
        private void OnAppointmentsChanged(object obj)
        {
            ReloadList();
        }

        /// <summary>
        /// Overload that matches the storage's AppointmentsChanged handler signature.
        /// </summary>
        private void OnAppointmentsChanged(object sender, PersistentObjectsEventArgs e)
        {
            ReloadList();
        }
        private void InitializeCommands()
        {
            ICommand[] commands =
            {
                _openSearchActivityFormCommand
            };

            ToolbarCommands = new ObservableCollection<ICommand>(commands);

            _openActivityCommand = new DelegateCommand(async () => await OpenActivity());
            _closeWindowCommand = new DelegateCommand(CloseWindow);
        }

        private void CloseWindow()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Does nothing when no row is selected. It also does nothing when no appointment in the
        /// current range has the selected key, for example one removed since the last reload.
        /// </summary>
        private async Task OpenActivity()
        {
            if (SelectedActivity == null) return;
            Appointment appointment = GetAppointments().
                FirstOrDefault(x => x.GetKey() == SelectedActivity.AppointmentKey);

            if (appointment != null)
            {
                _calendar.Control.ShowEditAppointmentForm(appointment);
            }
        }


        /// <summary>
        /// An activity with Id 0 gets a new blank AppointmentInstance. Any other Id is matched
        /// against all storage items, not just the search range, with each item's Id cast to int.
        /// If nothing matches, FirstOrDefault returns null, which replaces the blank instance.
        /// </summary>
        public Appointment GetAppointment(SchedulerActivityDTO activity)
        {
            Appointment appointment = new AppointmentInstance();

            if (activity.Id != 0)
            {
                appointment =_calendar.Control.
                    Storage.AppointmentStorage.Items.
                    FirstOrDefault(x => (int)x.Id == activity.Id);
            }

            return appointment;
        }

        /// <summary>
        /// The range and query are stored before reloading so that later event-driven reloads
        /// repeat this same search.
        /// </summary>
        private void SetResultList(DateTime dateFrom, DateTime dateTo, List<Predicate<SchedulerActivity>> queryList)
        {
            _dateFrom = dateFrom;
            _dateTo = dateTo;
            _actualQuery = queryList;

            ReloadList();
        }

        private void ReloadList()
        {
            AppointmentBaseCollection appointments = GetAppointments();

            // The list is cleared first so that it holds only the results of the current query,
            // not results added on top of earlier ones.
            Activities.Clear();

            Activities.AddRange(
                _calendarApplicationService.GetFilteredActivities(appointments, _actualQuery)
                .Where(x => x.Type != 4)
                .ToList());
        }
        #endregion
    }
}
