/*
 * Image uses numbered 1 and 2; 0, the default, is not a named value.
 */
namespace ActivityModel.Enum
{
    public enum ImageUseTypeEnum
    {
        WebImage=1,
        EmailImage=2
    }
}
