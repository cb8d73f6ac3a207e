/*
 * Entity for a child profile row. It is linked to a member only by the plain MemberID column; no
 * navigation or relationship is configured for it.
 */
namespace ActivityModel.Member
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Has no Table attribute, unlike HS_MemberProfile, so EF's default table naming applies.
    /// </summary>
    public class HS_ChildProfile
    {
        [Key]
        public long ChildID { get; set; }
        public int MemberID { get; set; }

        [StringLength(50)]
        public string Name { get; set; }

        public byte Gender { get; set; }

        public DateTime? BirthDate { get; set; }

        public bool BirthDateCirca { get; set; }

        public bool IsFetal { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public bool IsDelete { get; set; }

        public DateTime? DeletedDate { get; set; }

        public bool? IsPregnancy { get; set; }

        /// <summary>
        /// Pins the column type to SQL datetime instead of leaving the choice to EF.
        /// </summary>
        [Column(TypeName = "datetime")]
        public DateTime? DueDate { get; set; }

        public int? Sort { get; set; }
    }
}
