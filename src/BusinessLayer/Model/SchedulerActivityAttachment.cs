using Contacts.BusinessLayer.Common;

namespace Contacts.BusinessLayer.Model
{
    public class SchedulerActivityAttachment
    {
        public int Id { get; set; }
        public string FileName { get; set; }

        /// <summary>The user who added the attachment.</summary>
        public int UserId { get; set; }

        /// <summary>The file's content; stored apart from the attachment's row.</summary>
        public byte[] Binary { get; set; }

        /// <summary>Not stored.</summary>
        public ObjectState State { get; set; }

        /// <summary>The login of the user who added it; not stored.</summary>
        public string UserInfo { get; set; }
    }
}
