/*
 * One source-of-information answer for a registration, keyed by its own serial number;
 * OthrtInformation holds up to 50 characters of free text.
 */
namespace ActivityModel.Activity
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    [Table("RegisterSourceOfInformationMapping")]
    public class RegisterSourceOfInformationMapping
    {
        [Key]
        public long RegisterSourceOfInformationMappingSN { get; set; } 
        public int Information { get; set; } 
        public int RegID { get; set; }

        [StringLength(50)]
        public string OthrtInformation { get; set; }

        public virtual Register Register { get; set; }
    }
}
