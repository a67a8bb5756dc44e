/*
 * Base result with a status text that starts empty, a numeric status code starting at 0, and
 * exception text.
 */
namespace Lanmeria.TIProxyService.Lib
{
    public class ResultBase
    {
        int statusCode = 0;
        public string Status { get; set; } = "";
        public int StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }
        public string ExceptionText {  get; set; }
    }
}
