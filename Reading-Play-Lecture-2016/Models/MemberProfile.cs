namespace Activity.Models
{
    /// <summary>
    /// Properties are bound by column name from the HS_MemberProfile query in
    /// MemberService.GetMember.
    /// </summary>
    public class MemberProfile
    {
        public int MemberID { get; set; }
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string SecondaryEmail { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Address { get; set; }
    }
}
