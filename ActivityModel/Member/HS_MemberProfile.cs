/*
 * Entity for the HS_MemberProfile table, holding a member's account, contact, address, family and
 * device details. Most columns are nullable, so an unset value stays null rather than 0 or false.
 * MemberContext maps it, marks FbId, MobileType and MobileToken as non-Unicode, and pairs the two
 * self-typed navigations into a one-to-zero-or-one link between profiles.
 */
namespace ActivityModel.Member
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("HS_MemberProfile")]
    public class HS_MemberProfile
    {
        /// <summary>
        /// Explicit key, because MemberID fits neither the ID nor the HS_MemberProfileID naming
        /// convention.
        /// </summary>
        [Key]
        public int MemberID { get; set; }

        public int? MemberType { get; set; }

        public Guid? UserId { get; set; }

        /// <summary>
        /// A short, so stored values must fit -32768 to 32767.
        /// </summary>
        public short? MemberStatus { get; set; }

        public int? RegisterSourceId { get; set; }

        [StringLength(50)]
        public string UserName { get; set; }

        [StringLength(50)]
        public string NickName { get; set; }

        public short? Gender { get; set; }

        public DateTime? BirthDate { get; set; }

        public bool? BirthDateCirca { get; set; }

        [StringLength(255)]
        public string PrimaryEmail { get; set; }

        public bool? IsPrimaryEmailConfirm { get; set; }

        [StringLength(255)]
        public string SecondaryEmail { get; set; }

        public bool? IsSecondaryEmailConfirm { get; set; }

        public bool? IsPregnant { get; set; }

        public DateTime? BabyDueDate { get; set; }

        [StringLength(50)]
        public string NationCode { get; set; }

        [StringLength(50)]
        public string HomePhone { get; set; }

        [StringLength(50)]
        public string OfficePhone { get; set; }

        [StringLength(50)]
        public string OfficePhoneExtension { get; set; }

        [StringLength(50)]
        public string MobilePhone { get; set; }

        public bool? IsMobileConfirm { get; set; }

        [StringLength(50)]
        public string Fax { get; set; }

        [StringLength(50)]
        public string Zip { get; set; }

        [StringLength(50)]
        public string City { get; set; }

        [StringLength(100)]
        public string District { get; set; }

        [StringLength(100)]
        public string Street { get; set; }

        [StringLength(500)]
        public string Address { get; set; }

        public bool? IsCompanyAddress { get; set; }

        [StringLength(50)]
        public string CompanyName { get; set; }

        /// <summary>
        /// These Id columns are plain nullable ints with no navigation in this model, so nothing
        /// here checks them against another table.
        /// </summary>
        public int? CareerId { get; set; }

        public int? EducationLevelId { get; set; }

        public int? LivingAreaId { get; set; }

        public int? WayToKnowId { get; set; }

        [StringLength(50)]
        public string WayToKnowDesc { get; set; }

        public bool? IsTeacher { get; set; }

        [StringLength(255)]
        public string TeachingPreschoolAddress { get; set; }

        public int? TeacherPositionId { get; set; }

        public int? UseMaterialId { get; set; }

        public int? UsekangarooMaterialId { get; set; }

        public int? NurturingRoleId { get; set; }

        public int? MaritalStatusId { get; set; }

        [StringLength(50)]
        public string MateName { get; set; }

        public DateTime? MateBirthDate { get; set; }

        [StringLength(50)]
        public string MateEmail { get; set; }

        [StringLength(50)]
        public string RegisterIP { get; set; }

        /// <summary>
        /// Both timestamps are nullable, so rows may lack them.
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [StringLength(128)]
        public string KimyPwd { get; set; }

        [StringLength(128)]
        public string ShipPwd { get; set; }

        [StringLength(128)]
        public string ShipEncryptPwd { get; set; }

        /// <summary>
        /// Has no length attribute, so EF maps it as an unbounded binary column.
        /// </summary>
        public byte[] Password { get; set; }

        [StringLength(50)]
        public string FbId { get; set; }

        [StringLength(255)]
        public string FbEmail { get; set; }

        [StringLength(50)]
        public string MobileType { get; set; }

        /// <summary>
        /// Mapped to varchar by MemberContext, so only non-Unicode characters are stored as
        /// written.
        /// </summary>
        [StringLength(250)]
        public string MobileToken { get; set; }
        /// <summary>
        /// Self-typed navigations. MemberContext makes HS_MemberProfile1 the optional dependent end
        /// and HS_MemberProfile2 its required principal, linked through the shared MemberID key
        /// rather than a separate foreign key column.
        /// </summary>
        public virtual HS_MemberProfile HS_MemberProfile1 { get; set; }
        public virtual HS_MemberProfile HS_MemberProfile2 { get; set; }
    }
}
