/*
 * EF6 context over activities, sessions, registrations and their mapping tables, opened on the
 * connection string named in its constructor. OnModelCreating gives each child a required parent
 * key. It turns off cascading deletes on all five relationships, so deleting a parent does not
 * delete its children in the database.
 */
namespace ActivityModel.Activity
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;

    public class ActivityContext : DbContext
    {
        /// <summary>
        /// The name= form makes EF look the connection string up in the config file and throw if it
        /// is missing, instead of treating the text as a database name.
        /// </summary>
        public ActivityContext()
            : base("name=ActivityEntites")
        {
        }

        public virtual DbSet<Activity> Activity { get; set; }
        public virtual DbSet<ActivityImageMapping> ActivityImageMapping { get; set; }
        public virtual DbSet<Register> Register { get; set; }
        public virtual DbSet<RegisterIdentityMapping> RegisterIdentityMapping { get; set; }
        public virtual DbSet<RegisterSourceOfInformationMapping> RegisterSourceOfInformationMapping { get; set; }
        public virtual DbSet<Session> Session { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Activity>()
                .HasMany(e => e.ActivityImageMapping)
                .WithRequired(e => e.Activity)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Activity>()
                .HasMany(e => e.Session)
                .WithRequired(e => e.Activity)
                .WillCascadeOnDelete(false);

            // Maps the file extension to a non-Unicode (varchar) column.
            modelBuilder.Entity<ActivityImageMapping>()
                .Property(e => e.Extension)
                .IsUnicode(false);

            modelBuilder.Entity<Register>()
                .HasMany(e => e.RegisterIdentityMapping)
                .WithRequired(e => e.Register)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Register>()
                .HasMany(e => e.RegisterSourceOfInformationMapping)
                .WithRequired(e => e.Register)
                .WillCascadeOnDelete(false);

            // Every registration needs a session, and with cascading off its registrations must be
            // deleted before the session is.
            modelBuilder.Entity<Session>()
                .HasMany(e => e.Register)
                .WithRequired(e => e.Session)
                .WillCascadeOnDelete(false);
        }
    }
}
