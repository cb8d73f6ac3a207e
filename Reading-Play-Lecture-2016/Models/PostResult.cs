/*
 * Holds a reply to send back, made of a status flag, a URL, a message and data. Status starts
 * false and the URL starts empty.
 */
namespace Activity.Models
{
    public class PostResult
    {
        public PostResult()
        {
            Status = false;
            Url = "";
        }

        public bool Status { get; set; }
        public string Url { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }

    }
}
