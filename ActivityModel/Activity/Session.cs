/*
 * Entity for one session of an activity, carrying its registration window, mail settings and
 * counts, and owning the registrations made for it.
 */
namespace ActivityModel.Activity
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Session")]
    public class Session
    {
        /// <summary>
        /// Starts the registration collection empty, so registrations can be added without a null
        /// check.
        /// </summary>
        public Session()
        {
            this.Register = new HashSet<Register>();
        }

        public int SessionID { get; set; }

        public int ActivityID { get; set; }

        [Required]
        [StringLength(500)]
        public string SessionName { get; set; }

        /// <summary>
        /// Free text up to 500 characters, not a DateTime, so no date logic applies to it.
        /// </summary>
        [StringLength(500)]
        public string Time { get; set; }

        [StringLength(500)]
        public string Place { get; set; }

        [StringLength(500)]
        public string CheckInTimeText { get; set; }

        [StringLength(500)]
        public string Lecturer { get; set; }

        public string Description { get; set; }

        public DateTime RegStartDate { get; set; }

        public DateTime RegEndDate { get; set; }

        /// <summary>
        /// Nullable, so code reading it must handle true, false and unset.
        /// </summary>
        public bool? IsSendMail { get; set; }

        public string MailSubject { get; set; }

        public string MailContent { get; set; }

        public bool IsDelete { get; set; }

        public bool IsShow { get; set; }

        public int Applications { get; set; }

        public int Limit { get; set; }

        public virtual Activity Activity { get; set; }

        public virtual ICollection<Register> Register { get; set; }
    }
}
