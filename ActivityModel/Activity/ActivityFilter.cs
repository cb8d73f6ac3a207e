/*
 * Query criteria for activities; unset ints stay 0 and the string stays null.
 */
namespace ActivityModel.Activity
{
    public class ActivityFilter
    {
        public int ActivityID { get; set; }

        public int ImageUseType { get; set; }

        public string ActivityHrefName { get; set; }
    }
}
