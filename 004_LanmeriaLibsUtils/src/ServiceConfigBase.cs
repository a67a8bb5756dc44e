using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lanmeria.Libs.Utils
{
	/// <summary>
	/// base class for service configs
	/// </summary>
	public abstract class ServiceConfigBase
	{

		/// <summary>
		/// check if the configuration is valid
		/// </summary>
		/// <param name="Message">messagecollection</param>
		/// <returns>true if the configuration is valid</returns>
		public abstract bool CheckConfig(out List<string> Message);

		/// <summary>
		/// load the config or create a new with default values and save it
		/// </summary>
		/// <typeparam name="U">type</typeparam>
		/// <param name="FileName">filename with path to the config</param>
		/// <returns>the config</returns>
		public static U Load<U>(string FileName) where U : ServiceConfigBase, new()
		{
			U result;
			// When the file exists it is only deserialized; defaults are written only when it is
			// missing.
			if (File.Exists(FileName))
			{
				using (FileStream fs = File.OpenRead(FileName))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(U));
					// A type that does not match the file makes the 'as' cast give null, which is
					// returned.
					result = serializer.Deserialize(fs) as U;
				}
			}
			else
			{
				U config = new U();
				config.Save(FileName);
				return config;
			};
			return result;
		}

		/// <summary>
		/// save a config
		/// </summary>
		/// <param name="FileName">filename with path</param>
		public void Save(string FileName)
		{
			using (StreamWriter sw = new StreamWriter(FileName))
			{
				// GetType() serializes the runtime subclass, matching typeof(U) used in Load.
				XmlSerializer serializer = new XmlSerializer(GetType());
				serializer.Serialize(sw, this);
				sw.Flush();
			}
		}
	}
}
