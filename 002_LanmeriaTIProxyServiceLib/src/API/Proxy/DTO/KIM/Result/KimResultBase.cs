/*
 * Status text follows StatusCode: each assignment to StatusCode overwrites Status with the code's
 * description from GetDescription. Setting Status directly leaves StatusCode unchanged.
 */
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib.ENUM;


namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class KimResultBase
    {
        public string Status { get; set; } = "";

        private KimStatusCode statusCode;
        public KimStatusCode StatusCode
        {
            get { return statusCode; }
            set {
                statusCode = value;
                this.Status = value.GetDescription();
            }
        }

        public string ExceptionText { get; set; }
    }
}
