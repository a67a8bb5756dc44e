/*
 * Root data set for a prescription: patient, insurer, doctor, optional attester, practice, a date
 * string and a test number, all handled with DataContractSerializer. SavetoFile writes indented
 * XML plus a JSON copy, and ToString returns the indented XML. LoadFromXMLString and LoadFromFile
 * both hand a stream to LoadFromStream. LoadFromStream deserializes the requested subtype T, runs
 * ValidateModel and throws ValidationException with the collected messages when any check fails,
 * so a returned model has passed its annotations.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using LanmeRia.FHIRBundle;
using LanmeRia.FHIRBundle.XML.BaseData;

// ReSharper disable once CheckNamespace
namespace LanmeRia.FHIRBundle.XML
{
	/// <summary>
	/// Base data for Prescription
	/// </summary>
	[DataContract(Name = "BundleData", Namespace = NSBasedata)]
	public class BundleBaseData : IBundleDataBase
	{
		public const string NSBasedata = "http://www.lanmeria.de/2023/XML/KA/basedata";

		#region IO
		public void SavetoFile(string filename)
		{
			Trace.TraceInformation("BundleBaseData.SavetoFile {0}", filename);

			var xsettings = new XmlWriterSettings { Indent = true };
			using (var writer = XmlWriter.Create(filename, xsettings))
			{
				// GetType() makes a subclass serialize with its own data contract rather than this
				// base contract.
				var serializer = new DataContractSerializer(GetType());
				serializer.WriteObject(writer, this);
			}

			// The JSON copy goes to the same name with ".json" appended, for example rx.xml gives
			// rx.xml.json. FileMode.Create truncates an existing file.
			using (var stream = new FileStream(filename + ".json", FileMode.Create))
			{
				var jsonser = new DataContractJsonSerializer(GetType());
				jsonser.WriteObject(stream, this);
			}
		}

		public override string ToString()
		{
			// An XmlWriter over a StringWriter takes the writer's UTF-16 encoding, so the
			// declaration reads utf-16 despite Encoding.UTF8 in the settings.
			using (var stringWriter = new StringWriter())
			{
				var settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
				using (var writer = XmlWriter.Create(stringWriter, settings))
				{
					var serializer = new DataContractSerializer(GetType());

					serializer.WriteObject(writer, this);
				}

				return stringWriter.ToString();
			}
		}

		public static T LoadFromXMLString<T>(string xml) where T : BundleBaseData
		{
			using (var stream = new MemoryStream())
			{
				// The string is turned into UTF-16 bytes, which matches the utf-16 declaration
				// produced by ToString, so its output loads back through here.
				var data = Encoding.Unicode.GetBytes(xml);
				stream.Write(data, 0, data.Length);
				stream.Position = 0;
				return LoadFromStream<T>(stream);
			}
		}

		public static T LoadFromFile<T>(string filename) where T : BundleBaseData
		{
			Trace.TraceInformation("BundleBaseData.LoadFromFile {0}", filename);

			using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				return LoadFromStream<T>(stream);
			}
		}

		public static T LoadFromStream<T>(Stream stream) where T : BundleBaseData
		{
			Trace.TraceInformation("BundleBaseData.LoadFromStream");

			// A null stream returns default(T), which is null for these classes, without
			// validating anything.
			if (stream != null)
			{
				var serializer = new DataContractSerializer(typeof(T));

				var model = (T)serializer.ReadObject(stream);

				// IsRequired on the data members only demands that the elements are present. Value
				// rules such as the IK pattern are checked here.
				string valid = ValidateModel.Validate(model);

				if (string.IsNullOrEmpty(valid))
					return model;
				else
					throw new System.ComponentModel.DataAnnotations.ValidationException(valid);
			}

			return default(T);
		}
		#endregion

		/// <summary>
		/// Datum defaults to the current local time in the current culture's format. Attester stays
		/// null.
		/// </summary>
		public BundleBaseData() //Header
		{
			Datum = DateTime.Now.ToString();
			Patient = new Patient();
			Krankenkasse = new Krankenkasse();
			Arzt = new Arzt();
			KlinikPraxis = new KlinikPraxis();
		}

		[DataMember(IsRequired = true)]
		public Patient Patient { get; set; }

		[DataMember(IsRequired = true)]
		public Krankenkasse Krankenkasse { get; set; }

		[DataMember(IsRequired = true)]
		public Arzt Arzt { get; set; }

		/// <summary>
		/// A null Attester is left out of the output, and ValidateModel skips it because it is
		/// null.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public Attester Attester { get; set; }

		[DataMember(IsRequired = true)]
		public KlinikPraxis KlinikPraxis { get; set; }

		[DataMember(IsRequired = true)]
        public string Datum { get; set; }

        /// <summary>
        /// The constructor does not set this; a freshly built instance holds null until a caller
        /// assigns it.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string KBV_Pruefnummer { get; set; }
	}
}
