/*
 * Entity for an image attached to an activity, mapped to the ActivityImageMapping table and tied
 * to its owning activity by the required ActivityID.
 */
namespace ActivityModel.Activity
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ActivityImageMapping")]
    public class ActivityImageMapping
    {
        public Guid ActivityImageMappingID { get; set; }

        public int ActivityID { get; set; }

        [Required]
        [StringLength(100)]
        public string ImageName { get; set; }

        /// <summary>
        /// A Guid kept apart from the key ActivityImageMappingID; setting one does not set the
        /// other.
        /// </summary>
        public Guid ImageFieldName { get; set; }

        [Required]
        [StringLength(25)]
        public string Extension { get; set; }

        public int ImageUseType { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public bool IsShow { get; set; }

        public bool IsDelete { get; set; }

        public virtual Activity Activity { get; set; }
    }
}
