/*
 * Carries one session's status: its ID, whether it is full, an optional limit and the current
 * count.
 */
namespace Activity.Models
{
    public class SessionStatusData
    {
        public int SessionId { get; set; }
        public bool IsFull { get; set; }
        public int? Limit { get; set; }
        public int? CurrentRegister { get; set; }

    }
}
