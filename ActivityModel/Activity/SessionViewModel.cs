/*
 * Flat copy of a session's columns for display, with its registrations held as view models instead
 * of an EF navigation.
 */
namespace ActivityModel.Activity
{
    using System;
    using System.Collections.Generic;

    public class SessionViewModel
    {
        public int SessionID { get; set; }

        public int ActivityID { get; set; }

        public string SessionName { get; set; }

        public string Time { get; set; }

        public string Place { get; set; }

        public string CheckInTimeText { get; set; }

        public string Lecturer { get; set; }

        public string Description { get; set; }

        public DateTime RegStartDate { get; set; }

        public DateTime RegEndDate { get; set; }

        public bool? IsSendMail { get; set; }

        public string MailSubject { get; set; }

        public string MailContent { get; set; }

        public bool IsDelete { get; set; }

        public bool IsShow { get; set; }

        public int Applications { get; set; }

        public int Limit { get; set; }

        /// <summary>
        /// Unlike the lists in the other view models, no constructor creates this one, so it is
        /// null until assigned.
        /// </summary>
        public List<RegisterViewModel> Registers { get; set; }
    }
}
