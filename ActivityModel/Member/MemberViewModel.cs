/*
 * Subset of a member profile for display. MemberID is a plain int, so 0 means unset, while
 * CreatedDate stays nullable as in the entity.
 */
namespace ActivityModel.Member
{
    using System;
    public class MemberViewModel
    {
        public int MemberID { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string PrimaryEmail { get; set; }
        public string SecondaryEmail { get; set; }
        public string MobilePhone { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
