/*
 * Activity kinds numbered from 1. No member is 0, so default(ActivityTypeEnum) names none of them.
 */
namespace ActivityModel.Enum
{
    public enum ActivityTypeEnum
    { 
        Register=1,
        GatherList=2
    }
}
