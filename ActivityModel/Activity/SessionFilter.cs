/*
 * Criteria for sessions by SessionID or ActivityID; unset values stay 0.
 */
namespace ActivityModel.Activity
{
    public class SessionFilter
    {
        public int SessionID { get; set; }

        public int ActivityID { get; set; }
    }
}
