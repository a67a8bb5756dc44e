/*
 * Carries a connector's error states, each with a condition, severity, type, boolean value and the
 * time from which it holds.
 */
using System;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO
{
	public class DTO_ErrorState
	{
		public string ErrorCondition { get; set; }
		public string Severity { get; set; }
		public string Type { get; set; }
		public bool Value { get; set; }
		public DateTime ValidFrom { get; set; }
	}

	public class DTO_ConnectorResourceInformation
	{
		public DTO_ErrorState[] ErrorStates { get; set; }
	}
}
