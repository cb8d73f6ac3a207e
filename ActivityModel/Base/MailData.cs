/*
 * Pairs a mail subject with its content text; both start null.
 */
namespace ActivityModel.Base
{
    public class MailData
    {
        public string Subject { get; set; }
        public string Content { get; set; }
    }
}
