namespace JalveRen.Member
{
    /// <summary>
    /// Member read from the profile cookie; any field but MemberID may be null.
    /// </summary>
    public class WebMember
    {
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string Account { get; set; }
        public string Email { get; set; }
        public int MemberID { get; set; }
    }
}
