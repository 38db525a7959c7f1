/*
 * Writes an attachment's binary content and reads one attachment back with its binary included.
 */
using Contacts.BusinessLayer.Model;

namespace Contacts.Interfaces.Repositories
{
    public interface IAttachmentOperationsRepository
    {
        void AddBinaryToAttachment(SchedulerActivityAttachment attachment);
        SchedulerActivityAttachment GetAttachmentWithBinaryById(int id);
    }
}
