/*
 * Version report of the proxy: its own version, the Mandant, client system and service IDs, and
 * name and version pairs for the assemblies it uses. UsedAssemblys stays null until a caller
 * assigns a list.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO
{
	public class UsedAssemblysVersion
	{
		public UsedAssemblysVersion()
		{

		}
		public UsedAssemblysVersion(string assemblyName, string version)
		{
			AssemblyName = assemblyName;
			Version = version;
		}

		public string AssemblyName { get; set; }
		public string Version { get; set; }
	}


	public class ProxyVersion
	{
		public string Version { get; set; }

		public string Mandant { get; set; }
		public string ClientsystemId { get; set; }
		public string ServiceId { get; set; }

		public List<UsedAssemblysVersion> UsedAssemblys { get; set; }
	}
}
