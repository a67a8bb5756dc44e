/*
 * One file to sign, given as an identifier, a file name and raw bytes.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN
{
	public class SignFile
	{
		public string Id { get; set; }
		public byte[] DataToSign { get; set; }
		public string FileName { get; set; }
	}
}
