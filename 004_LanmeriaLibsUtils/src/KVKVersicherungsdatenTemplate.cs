using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lanmeria.Libs.Utils
{
	/// <summary>
	/// parser for read datafrom kvk with kvk template
	/// </summary>
	public class KVKVersicherungsdatenTemplate
	{
		/// <summary>
		/// read a template instance from data
		/// </summary>
		/// <param name="asn1bs">data as asn1</param>
		public KVKVersicherungsdatenTemplate(byte[] asn1bs)
		{
			// The parser returns a list of top-level TLV objects; the getters below expect exactly
			// one with tag 0x60.
			asn1obj = BerTlv.ParseTlv(asn1bs);
		}
		List<BerTlv> asn1obj;

		private string GetASN1Value(int tag)
		{
			// Any other structure makes every property return an empty string instead of throwing.
			if (asn1obj.Count == 1 && asn1obj[0].Tag == 0x60)
			{
				// Takes the first sub-element with the tag; a missing tag gives an empty string.
				BerTlv value = asn1obj[0].SubTlv.Where(x => x.Tag == tag).FirstOrDefault();
				if (value != null)
					return Encoding.GetEncoding(20106).GetString(value.Value);
			}
			return "";
		}

		/// <summary>
		/// writes as asn.1 string
		/// </summary>
		/// <returns>asn.1 as string</returns>
		public override string ToString()
		{
			string Output = "";
			// Unlike the getters, this indexes the first element directly and throws on an empty
			// list.
			foreach (BerTlv item in asn1obj[0].SubTlv)
			{
				// Writes each tag in hex, e.g. tag 0x80 becomes "80: " followed by the value.
				Output += string.Format("{0:x}: {1}\r\n", item.Tag, Encoding.GetEncoding(20106).GetString(item.Value));
			}
			return Output;
		}

		/// <summary>
		/// Name der Krankenkasse zur Anzeige
		/// </summary>
		public string Krankenkassenname
		{
			get { return GetASN1Value(0x80); }
		}
		/// <summary>
		/// Krankenkasse - IK 
		/// eine Auswertung dieser Eigenschaft ist nicht mehr zulässig!
		/// </summary>
		public string Krankenkassennummer
		{
			get { return GetASN1Value(0x81); }
		}
		/// <summary>
		/// Familienname des Versicherten
		/// </summary>
		public string Familienname
		{
			get { return GetASN1Value(0x87); }
		}
		/// <summary>
		/// Vorname des Versicherten
		/// </summary>
		public string Vorname
		{
			get { return GetASN1Value(0x85); }
		}
		/// <summary>
		/// Versicherungsschutz
		/// </summary>
		public string VKNRWOPKennzeichen
		{
			get { return GetASN1Value(0x8f); }
		}
		/// <summary>
		/// Versichertennummer - Das 14. Zeichen ist ein Prüfsummenzeichen und wird von der GIC generiert.
		/// </summary>
		public string Versichertennummer
		{
			get { return GetASN1Value(0x82); }
		}
		/// <summary>
		/// Versichertenstatus
		/// </summary>
		public string Versichertenstatus
		{
			get { return GetASN1Value(0x83); }
		}
		/// <summary>
		/// Statusergänzung
		/// </summary>
		public string Statusergänzung
		{
			get { return GetASN1Value(0x90); }
		}
		/// <summary>
		/// Akademischer Titel 
		/// (im Strukturtyp Einzel- und Familienversicherter enthalten)
		/// </summary>
		public string Titel
		{
			get { return GetASN1Value(0x84); }
		}
		/// <summary>
		/// NamenszusatzVorsatzwort des Versicherten
		/// </summary>
		public string NamenszusatzVorsatzwort
		{
			get { return GetASN1Value(0x86); }
		}
		/// <summary>
		/// Geburtsdatum des Versicherten
		/// </summary>
		public string Geburtsdatum
		{
			get { return GetASN1Value(0x88); }
		}
		/// <summary>
		/// StraßennameHausnummer des Wohnsitzes des Versicherten
		/// </summary>
		public string StraßennameHausnummer
		{
			get { return GetASN1Value(0x89); }
		}
		/// <summary>
		/// Wohnsitzländercode des Versicherten
		/// </summary>
		public string Wohnsitzländercode
		{
			get { return GetASN1Value(0x8A); }
		}
		/// <summary>
		/// Postleitzahl des Wohnsitzes des Versicherten
		/// </summary>
		public string Postleitzahl
		{
			get { return GetASN1Value(0x8B); }
		}
		/// <summary>
		/// Ortsname des Wohnsitzes des Versicherten
		/// </summary>
		public string Ortsname
		{
			get { return GetASN1Value(0x8C); }
		}
		/// <summary>
		/// Gültigkeitsdatum der auf der eGK aufgebrachten Daten im Format YYMM.
		/// </summary>
		public string Gültigkeitsdatum
		{
			get { return GetASN1Value(0x8D); }
		}
	}
}
