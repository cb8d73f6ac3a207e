/*
 * Information sources numbered 1 to 10, with Other at 99. Casting any other int, such as 0 or 50,
 * yields an unnamed value.
 */
namespace ActivityModel.Enum
{
    public enum InformationEnum
    {
        LittleSunChildrenMagazineOneToThree=1,
        LittleSunChildrenMagazineFourToSeven=2,
        PrilenorParentingStudy=3,
        KIMY=4,
        EPaper=5,
        PrilenorXiaoSunFans=6,
        KIMYFans=7,
        InformOthers=8,
        PeopleASk=9,
        SMS=10,
        Other=99
    }
}
