/*
 * EF6 context over the member database, opened on the MemberEntites connection string and exposing
 * child and member profiles.
 */
namespace ActivityModel.Member
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;

    public class MemberContext : DbContext
    {
        public MemberContext()
            : base("name=MemberEntites")
        {
        }

        public virtual DbSet<HS_ChildProfile> HS_ChildProfile { get; set; }
        public virtual DbSet<HS_MemberProfile> HS_MemberProfile { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // These three columns map to varchar rather than nvarchar.
            modelBuilder.Entity<HS_MemberProfile>()
                .Property(e => e.FbId)
                .IsUnicode(false);

            modelBuilder.Entity<HS_MemberProfile>()
                .Property(e => e.MobileType)
                .IsUnicode(false);

            modelBuilder.Entity<HS_MemberProfile>()
                .Property(e => e.MobileToken)
                .IsUnicode(false);

            // Configures the self-reference as one-to-zero-or-one, which EF6 keys through the
            // shared primary key.
            modelBuilder.Entity<HS_MemberProfile>()
                .HasOptional(e => e.HS_MemberProfile1)
                .WithRequired(e => e.HS_MemberProfile2);
        }
    }
}
