/*
 * Describes one document to sign by ID, file name, MIME type and raw bytes, with a slot for its
 * signing result.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json
{
	public class SignDocuments
	{
		public string Id { get; set; }
		public string Filename { get; set; }
		public byte[] DataToSign { get; set; }
		public string MimeType { get; set; }

		public SignDocumentsResult SignDocumentsResult { get; set; }
	}
}
