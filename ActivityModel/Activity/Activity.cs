/*
 * EF entity for the Activity table. One activity owns its image mappings and its sessions, and the
 * context ties each child back to it through a required ActivityID key.
 */
namespace ActivityModel.Activity
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Activity")]
    public class Activity
    {
        /// <summary>
        /// Starts both navigation collections empty, so images or sessions can be added to a new
        /// activity without a null check.
        /// </summary>
        public Activity()
        {
            this.ActivityImageMapping = new HashSet<ActivityImageMapping>();
            this.Session = new HashSet<Session>();
        }

        public int ActivityID { get; set; }

        [Required]
        [StringLength(500)]
        public string ActivityName { get; set; }

        public string Description { get; set; }

        public bool IsShow { get; set; }

        public bool IsDelete { get; set; }

        [StringLength(500)]
        public string Organizer { get; set; }

        [Required]
        [StringLength(500)]
        public string ActivityHrefName { get; set; }

        public int ActivityTypes { get; set; }

        /// <summary>
        /// Virtual, so EF can load it lazily through a proxy.
        /// </summary>
        public virtual ICollection<ActivityImageMapping> ActivityImageMapping { get; set; }

        public virtual ICollection<Session> Session { get; set; }
    }
}
