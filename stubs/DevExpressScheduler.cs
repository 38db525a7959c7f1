// Stand-in for the DevExpress scheduler (not served here): only the members the module calls.
// The storage holds appointments, finds those that overlap an interval and reports their changes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Xml.Internal;

namespace DevExpress.Utils
{
    /// <summary>A collection that reports every item added to it or removed from it.</summary>
    public class NotifyingCollection<T> : Collection<T>
    {
        public event Action<T> ItemAdded;
        public event Action<T> ItemRemoved;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ItemAdded?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            ItemRemoved?.Invoke(item);
        }
    }
}

namespace DevExpress.XtraScheduler
{
    public enum AppointmentType
    {
        Normal
    }

    public class Appointment
    {
        private DateTime _start;
        private DateTime _end;
        private string _subject;

        /// <summary>Set by the storage that holds the appointment.</summary>
        internal Action<Appointment> Changed;

        public object Id { get; set; }
        public Appointment RecurrencePattern { get; set; }
        public Dictionary<string, object> CustomFields { get; } = new Dictionary<string, object>();

        public DateTime Start
        {
            get => _start;
            set { _start = value; Changed?.Invoke(this); }
        }

        public DateTime End
        {
            get => _end;
            set { _end = value; Changed?.Invoke(this); }
        }

        public TimeSpan Duration
        {
            get => End - Start;
            set => End = Start + value;
        }

        public string Subject
        {
            get => _subject;
            set { _subject = value; Changed?.Invoke(this); }
        }
    }

    public class AppointmentBaseCollection : List<Appointment>
    {
    }

    public class ResourceIdCollection : List<object>
    {
    }

    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
    }

    public class PersistentObjectsEventArgs : EventArgs
    {
        public PersistentObjectsEventArgs(object changedObject)
        {
            Object = changedObject;
        }

        public object Object { get; }
    }
}

namespace DevExpress.XtraScheduler.Xml.Internal
{
    /// <summary>The plain XML form of an id list: &lt;ResourceIds&gt;&lt;ResourceId Value="1" /&gt;&lt;/ResourceIds&gt;.</summary>
    public static class ResourceIdXmlNames
    {
        public const string Item = "ResourceId";
        public const string Value = "Value";
    }
}

namespace DevExpress.XtraScheduler.Xml
{
    public class AppointmentResourceIdCollectionXmlPersistenceHelper
    {
        private readonly ResourceIdCollection _collection;

        public AppointmentResourceIdCollectionXmlPersistenceHelper(ResourceIdCollection collection)
        {
            _collection = collection;
        }

        /// <summary>Adds the int ids of the XML to the collection; null or empty XML adds none.</summary>
        public object FromXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                _collection.AddRange(XElement.Parse(xml).Elements(ResourceIdXmlNames.Item)
                    .Select(x => (object)(int)x.Attribute(ResourceIdXmlNames.Value)));
            }

            return _collection;
        }
    }
}

namespace DevExpress.XtraScheduler.Internal.Implementations
{
    public class AppointmentInstance : Appointment
    {
    }
}

namespace DevExpress.Xpf.Scheduler
{
    /// <summary>No window here: the edit form only keeps the appointment being edited.</summary>
    public class SchedulerControl
    {
        public SchedulerStorage Storage { get; } = new SchedulerStorage();

        public Appointment EditedAppointment { get; private set; }

        public void ShowEditAppointmentForm(Appointment appointment)
        {
            EditedAppointment = appointment;
        }
    }

    public class SchedulerStorage
    {
        public SchedulerStorage()
        {
            AppointmentStorage = new AppointmentStorage(x => AppointmentsChanged?.Invoke(this, new PersistentObjectsEventArgs(x)));
        }

        public event EventHandler<PersistentObjectsEventArgs> AppointmentsChanged;

        public AppointmentStorage AppointmentStorage { get; }

        public AppointmentBaseCollection GetAppointments(TimeInterval interval)
        {
            var appointments = new AppointmentBaseCollection();
            // Only stored items that overlap the interval come back here, whereas DevExpress also
            // expands recurring appointments into their occurrences within the interval.
            appointments.AddRange(AppointmentStorage.Items.Where(x => x.Start < interval.End && x.End > interval.Start));
            return appointments;
        }
    }

    public class AppointmentStorage
    {
        public AppointmentStorage(Action<Appointment> changed)
        {
            // Adding or removing an appointment raises AppointmentsChanged here as well, whereas
            // DevExpress reports insertions and deletions through its separate
            // AppointmentsInserted and AppointmentsDeleted events.
            Items.ItemAdded += x =>
            {
                x.Changed = changed;
                changed(x);
            };
            Items.ItemRemoved += x =>
            {
                x.Changed = null;
                changed(x);
            };
        }

        public NotifyingCollection<Appointment> Items { get; } = new NotifyingCollection<Appointment>();

        /// <summary>
        /// The type argument is ignored and a plain Appointment comes back for any value, whereas
        /// the DevExpress storage creates an appointment of the requested type.
        /// </summary>
        public Appointment CreateAppointment(AppointmentType type)
        {
            return new Appointment();
        }

        public void Add(Appointment appointment)
        {
            Items.Add(appointment);
        }
    }
}
