/*
 * Plain data holder for a connector's product details: type and version, vendor ID and name,
 * product code and name, and hardware and firmware versions.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO
{
	public class DTO_ConnectorProductInformation
	{
		public string ProductType { get; set; }
		public string ProductTypeVersion { get; set; }
		public string ProductVendorID { get; set; }
		public string ProductCode { get; set; }
		public string HWVersion { get; set; }
		public string FWVersion { get; set; }
		public string ProductVendorName { get; set; }
		public string ProductName { get; set; }
	}
}
