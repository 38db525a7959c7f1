/*
 * Maps the module's model onto PostgreSQL through Npgsql. Repositories create a short-lived
 * instance per call. The activity's contacts, contractors and attachments are required one-to-many
 * dependents with a shadow foreign key, so they are deleted along with their activity. Contacts
 * and contractors have only a shadow Id as key, which is why CalendarRepository deletes and
 * re-inserts them instead of updating them. Attachment content is mapped to a separate one-to-one
 * table.
 */
using System.Configuration;
using Contacts.BusinessLayer.Model;
using Microsoft.EntityFrameworkCore;
using Sage.PL.Handel.BusinessLayer.Entities;

namespace Contacts.DAL
{
    /// <summary>
    /// The module's database, on the connection string named ContactsDbContext in the
    /// configuration file; it also reads the host's STGuk rows.
    /// </summary>
    public class ContactsDbContext : DbContext
    {
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The configuration file must hold a connection string named ContactsDbContext.
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["ContactsDbContext"].ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<STGuk>(entity =>
            {
                entity.ToTable("STGuk");
                // STGuk is the host's class, which has no key the model can use, so a shadow Id
                // serves as its key.
                entity.Property<int>("Id");
                entity.HasKey("Id");
            });

            // An activity's contacts, contractors and attachments are its own rows and go with it.
            modelBuilder.Entity<SchedulerActivity>(entity =>
            {
                entity.Ignore(x => x.SchedulerUser);
                entity.Ignore(x => x.SchedulerUsersCustomField);
                // IsRequired makes the foreign key non-nullable, so deleting an activity cascades
                // to these rows.
                entity.HasMany(x => x.SchedulerAppointmentContacts).WithOne().IsRequired();
                entity.HasMany(x => x.SchedulerAppointmentContractors).WithOne().IsRequired();
                entity.HasMany(x => x.Attachments).WithOne().IsRequired();
            });
            modelBuilder.Entity<SchedulerActivityContact>(entity =>
            {
                entity.Property<int>("Id");
                entity.HasKey("Id");
            });
            modelBuilder.Entity<SchedulerActivityContractor>(entity =>
            {
                entity.Property<int>("Id");
                entity.HasKey("Id");
            });
            modelBuilder.Entity<SchedulerActivityAttachment>(entity =>
            {
                // Binary is stored in AttachmentBinary; State and UserInfo exist only in memory.
                entity.Ignore(x => x.Binary);
                entity.Ignore(x => x.State);
                entity.Ignore(x => x.UserInfo);
            });
            modelBuilder.Entity<AttachmentBinary>(entity =>
            {
                entity.HasKey(x => x.AttachmentId);
                // The foreign key sits on AttachmentBinary, so a binary row needs an existing
                // attachment and is deleted along with it.
                entity.HasOne<SchedulerActivityAttachment>().WithOne().HasForeignKey<AttachmentBinary>(x => x.AttachmentId);
            });
            // These registrations put the types in the model, so EnsureCreated creates their
            // tables.
            modelBuilder.Entity<ActivityType>();
            modelBuilder.Entity<OfferStatus>();
            modelBuilder.Entity<StatusOfferStatusValue>();
            modelBuilder.Entity<Offer>();
        }
    }
}
