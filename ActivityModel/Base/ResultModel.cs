/*
 * Outcome of an operation, with an ID, a message and a return URL.
 */
namespace ActivityModel.Base
{
    public class ResultModel
    {
        /// <summary>
        /// A new result reports success until a caller sets IsSuccessful to false.
        /// </summary>
        public ResultModel()
        {
            IsSuccessful = true;
        }
        public int ID { get; set; }
        public bool IsSuccessful { get; set; }
        public string ResultMessage { get; set; }
        public string ReturnUrl { get; set; }
    }
}
