/*
 * One identity value recorded for a registration, stored as a row with its own serial key.
 */
namespace ActivityModel.Activity
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("RegisterIdentityMapping")]
    public class RegisterIdentityMapping
    {
        /// <summary>
        /// Explicit key, since this name fits no EF naming convention.
        /// </summary>
        [Key]
        public long RegisterIdentityMappingSN { get; set; }

        public int Identity { get; set; }

        public int RegID { get; set; }

        public virtual Register Register { get; set; }
    }
}
