/*
 * Snapshot of connector initialisation: flags for KDV read, connector, error and VPN state and
 * SMC-B validity, the current SMC-B's holder, ID and PIN status, and each connected endpoint's
 * registration state. No constructor runs, so ConnectedEndpoints stays null until a caller assigns
 * a list.
 */
using Lanmeria.TIProxyService.Lib.ENUM;

namespace Lanmeria.TIProxyService.Lib.ConnectorClasses
{
	public class ConnectorInitStatusBase
	{
		public bool ReadKDVOK;
		public bool ConnectorOK;
		public bool CurrentConnectorError;
		public bool VPNSIS_Online;
		public bool VPNTI_Online;
		public bool SMCBValid;
		public SMCBInfo CurrentSMCB;

		public System.Collections.Generic.List<Endpoint> ConnectedEndpoints;

		/// <summary>
		/// Registration state of a connector service endpoint.
		/// </summary>
		public enum ConnectorEndpointStatus
		{
			OK = 0,
			ServiceNotRegisterd = 1,
			ServiceVersionNotSupported = 2,
		}

		public class Endpoint
		{
			public string Name { get; set; }
			public ConnectorEndpointStatus Status { get; set; }
			public string Version { get; set; }
		}

		public struct SMCBInfo
		{
			public string cardholdername, id;
			public TIEnums.PinStatusEnum pinStatus;
		}
	}
}
