/*
 * Reads and writes attachment file content, which lives in AttachmentBinary rows keyed by the
 * attachment's id rather than in the attachment row.
 */
using Contacts.BusinessLayer.Model;
using Contacts.Interfaces.Repositories;

namespace Contacts.DAL
{
    public class AttachmentOperationsRepository : IAttachmentOperationsRepository
    {
        public void AddBinaryToAttachment(SchedulerActivityAttachment attachment)
        {
            using (var db = new ContactsDbContext())
            {
                // The attachment must already be stored so that its Id is set; the foreign key
                // requires a matching attachment row.
                db.Add(new AttachmentBinary { AttachmentId = attachment.Id, Binary = attachment.Binary });
                db.SaveChanges();
            }
        }

        public SchedulerActivityAttachment GetAttachmentWithBinaryById(int id)
        {
            using (var db = new ContactsDbContext())
            {
                var attachment = db.Set<SchedulerActivityAttachment>().Find(id);
                // Binary is null when the attachment has no content row.
                attachment.Binary = db.Set<AttachmentBinary>().Find(id)?.Binary;
                return attachment;
            }
        }
    }
}
