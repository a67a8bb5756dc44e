using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json
{
    /// <summary>
    /// Outcome of verifying one document.
    /// </summary>
    public class VerifySignDocumentsResult
    {
        /// <summary>
        /// Success
        /// </summary>
        public bool Ok { get; set; }
        /// <summary>
        /// Error Message wenn ok == false
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Signed File Content
        /// </summary>
        public byte[] VerifiedFileContent { get; set; }
        /// <summary>
        /// Signer der SMC-B wenn ok == true
        /// </summary>
        public string Signer { get; set; }
        /// <summary>
        /// ICCSN der SMC-B wenn ok == true
        /// </summary>
        public string ICCSN { get; set; }
        /// <summary>
        /// Datum der Signatur
        /// </summary>
        public string SignDate { get; set; }
    }
}
