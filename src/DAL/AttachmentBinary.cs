namespace Contacts.DAL
{
    /// <summary>An attachment's file content, kept apart from the attachment's row.</summary>
    public class AttachmentBinary
    {
        public int AttachmentId { get; set; }
        public byte[] Binary { get; set; }
    }
}
