/*
 * Entity for one registration row. It belongs to a required session and owns identity and
 * source-of-information mapping rows, each joined back by RegID.
 */
namespace ActivityModel.Activity
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Register")]
    public class Register
    {
        public Register()
        {
            this.RegisterIdentityMapping = new HashSet<RegisterIdentityMapping>();
            this.RegisterSourceOfInformationMapping = new HashSet<RegisterSourceOfInformationMapping>();
        }

        /// <summary>
        /// Needed because RegID fits neither the ID nor the RegisterID key naming convention.
        /// </summary>
        [Key]
        public int RegID { get; set; }

        [Required]
        [StringLength(50)]
        public string RegNO { get; set; }

        public int SessionID { get; set; }

        /// <summary>
        /// Nullable and without a navigation: a registration may have no member, and member data
        /// lives in MemberContext on another connection.
        /// </summary>
        public int? MemberID { get; set; }

        [Required]
        [StringLength(50)]
        public string IP { get; set; }

        public bool IsDelete { get; set; }

        public DateTime CreateDate { get; set; }

        public bool IsCheckIn { get; set; }

        public int? AdultCount { get; set; }

        public int? ChildCount { get; set; }

        public virtual Session Session { get; set; }

        public virtual ICollection<RegisterIdentityMapping> RegisterIdentityMapping { get; set; }

        public virtual ICollection<RegisterSourceOfInformationMapping> RegisterSourceOfInformationMapping { get; set; }
    }
}
