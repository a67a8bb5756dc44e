using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json
{
	public class VerifySignDocuments
	{
		public string Id { get; set; }
		public string Filename { get; set; }
		/// <summary>
		/// Filename des Signatures zu dem DataToVerify
		/// </summary>
		public string SignatureFile { get; set; }
		/// <summary>
		/// Data to Verify  = signed data
		/// </summary>
		public byte[] DataToVerify { get; set; }
		/// <summary>
		/// bytes of Signature
		/// </summary>
		public byte[] Signature { get; set; }
		/// <summary>
		/// Signature type given as free text.
		/// </summary>
		public string SignatureType { get; set; }

		/// <summary>
		/// VerifySignDocumentsResult
		/// </summary>
		public VerifySignDocumentsResult VerifySignDocumentsResult { get; set; }
	}
}
