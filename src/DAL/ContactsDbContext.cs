using System.Configuration;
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
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["ContactsDbContext"].ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<STGuk>(entity =>
            {
                entity.ToTable("STGuk");
                entity.Property<int>("Id");
                entity.HasKey("Id");
            });
        }
    }
}
