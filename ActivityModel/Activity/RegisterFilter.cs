/*
 * Criteria for looking up registrations by RegID or SessionID; unset values stay 0.
 */
namespace ActivityModel.Activity
{
    public class RegisterFilter
    {
        public int RegID { get; set; }

        public int SessionID { get; set; }
    }
}
