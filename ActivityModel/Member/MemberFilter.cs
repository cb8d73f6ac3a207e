/*
 * Carries a set of member IDs to match; the list starts empty rather than null.
 */
namespace ActivityModel.Member
{
    using System.Collections.Generic;

    public class MemberFilter
    {
        public MemberFilter()
        {
            MemberIDs = new List<int>();
        }

        public List<int> MemberIDs { get; set; }
    }
}
