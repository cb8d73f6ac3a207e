/*
 * Identity options numbered 1 to 5, then Other at 99; 0 and 6 to 98 have no name.
 */
namespace ActivityModel.Enum
{
    public enum IdentityEnum
    {
        ParentChildMember=1,
        ParentChildClassroomStudent=2,
        LittleSunMagazineSubscriber=3,
        StudyVIPMember=4,
        KIMYMMember=5,
        Other=99
    }
}
