using DevExpress.XtraScheduler;

namespace Contacts.ApplicationLayer.Extensions
{
    public static class AppointmentExtensions
    {
        /// <summary>
        /// The stored activity's id: the appointment's own, or its recurrence pattern's for an
        /// occurrence, which has none.
        /// </summary>
        public static int GetId(this Appointment appointment)
        {
            return appointment.Id != null ? (int)appointment.Id : (int)appointment.RecurrencePattern.Id;
        }

        /// <summary>
        /// Tells apart every appointment and every occurrence of a pattern, and stays the same when
        /// the storage is asked again.
        /// </summary>
        public static string GetKey(this Appointment appointment)
        {
            return $"{appointment.GetId()}_{appointment.Start.Ticks}";
        }
    }
}
