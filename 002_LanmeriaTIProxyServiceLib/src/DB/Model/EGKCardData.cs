/*
 * Card data of an insured person read from an EGK card. The raw XML results are stored, and the
 * constructor extracts the ID, names, birth date, coverage period, cost-bearer identifiers and
 * check result from them. Parsing runs inside one try with an empty catch, so it never makes the
 * constructor throw. A missing element or bad value ends parsing at that point and leaves the
 * remaining fields at their defaults. Only DataMember properties take part in data-contract
 * serialisation, which does not run this constructor.
 */
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib.ENUM;
using System;

using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Lanmeria.TIProxyService.Lib.DB.Model
{
	[DataContract()]
	public class EGKCardData : IEGKCardInfo
	{
		[DataMember]
		public string VersichertenID { get; set; }

		[DataMember]
		public DateTime? LastRead { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Vorname { get; set; }

		[DataMember]
		public TIEnums.PNErgebnis? PNStatus { get; set; }

		[DataMember]
		public DateTime? PNTimestamp { get; set; }

		[DataMember]
		public DateTime? VersicherungsschutzBeginn { get; set; }

		[DataMember]
		public DateTime? VersicherungsschutzEnde { get; set; }

		[DataMember]
		public DateTime Geburtsdatum { get; set; }

		[DataMember]
		public string AbrechnenderKostentraegerKostentraegerkennung { get; set; }

		[DataMember]
		public string KostentraegerKostentraegerkennung { get; set; }

		[DataMember]
		public string UC_PersoenlicheVersichertendatenXML { get; set; } = null;

		[DataMember]
		public string UC_AllgemeineVersicherungsdatenXML { get; set; } = null;

		[DataMember]
		public string UC_GeschuetzteVersichertendatenXML { get; set; } = null;

		[DataMember]
		public string UC_PruefungsnachweisXML { get; set; } = null;

		public EGKCardData(string UC_PersoenlicheVersichertendatenXML, string UC_AllgemeineVersicherungsdatenXML = null, string UC_GeschuetzteVersichertendatenXML = null, string UC_PruefungsnachweisXML = null)
		{
			// LastRead is UTC, and PNStatus starts null, so it is non-null only when the proof's E
			// element was read.
			LastRead = DateTime.UtcNow;
			PNStatus = null;

			// The raw XML is stored before parsing, so it is kept even when parsing fails; the
			// protected data XML is stored but never parsed here.
			this.UC_AllgemeineVersicherungsdatenXML = UC_AllgemeineVersicherungsdatenXML;
			this.UC_PersoenlicheVersichertendatenXML = UC_PersoenlicheVersichertendatenXML;
			this.UC_GeschuetzteVersichertendatenXML = UC_GeschuetzteVersichertendatenXML;
			this.UC_PruefungsnachweisXML = UC_PruefungsnachweisXML;

			try
			{
				if (UC_PersoenlicheVersichertendatenXML != null && !string.IsNullOrEmpty(UC_PersoenlicheVersichertendatenXML))
				{
					XNamespace pvdNS = "http://ws.gematik.de/fa/vsdm/vsd/v5.2";

					XDocument pvdDoc = XDocument.Parse(UC_PersoenlicheVersichertendatenXML);
					// Each step of this path is required: a missing Versicherter, Person or name
					// element throws and stops the rest of parsing.
					VersichertenID = pvdDoc.Document.Root.Element(pvdNS + "Versicherter").Element(pvdNS + "Versicherten_ID").Value;
					Name = pvdDoc.Document.Root.Element(pvdNS + "Versicherter").Element(pvdNS + "Person").Element(pvdNS + "Nachname").Value;
					Vorname = pvdDoc.Document.Root.Element(pvdNS + "Versicherter").Element(pvdNS + "Person").Element(pvdNS + "Vorname").Value;
					Geburtsdatum = pvdDoc.Document.Root.Element(pvdNS + "Versicherter").Element(pvdNS + "Person").Element(pvdNS + "Geburtsdatum").Value.ParseReverseDateTimeString();
				}

				if (UC_AllgemeineVersicherungsdatenXML != null && !string.IsNullOrEmpty(UC_AllgemeineVersicherungsdatenXML))
				{
					XNamespace avdNS = "http://ws.gematik.de/fa/vsdm/vsd/v5.2";

					XDocument avdDoc = XDocument.Parse(UC_AllgemeineVersicherungsdatenXML);
					var vs = avdDoc.Document.Root.Element(avdNS + "Versicherter").Element(avdNS + "Versicherungsschutz");
					// Beginn and Ende are optional, and when one is absent its date stays null.
					var vsBeginn = vs.Element(avdNS + "Beginn")?.Value;
					VersicherungsschutzBeginn = vsBeginn?.ParseReverseDateTimeString();
					var vsEnde = vs.Element(avdNS + "Ende");
					VersicherungsschutzEnde = vsEnde?.Value.ParseReverseDateTimeString();
					XElement Kostentraeger = avdDoc.Document.Root.Element(avdNS + "Versicherter").Element(avdNS + "Versicherungsschutz").Element(avdNS + "Kostentraeger");
					if (Kostentraeger != null)
					{
						// AbrechnenderKostentraeger is optional, but when it is present its
						// Kostentraegerkennung must exist.
						AbrechnenderKostentraegerKostentraegerkennung = Kostentraeger.Element(avdNS + "AbrechnenderKostentraeger")?.Element(avdNS + "Kostentraegerkennung").Value;
						KostentraegerKostentraegerkennung = Kostentraeger.Element(avdNS + "Kostentraegerkennung").Value;
					}
				}

				if (UC_PruefungsnachweisXML != null && !string.IsNullOrEmpty(UC_PruefungsnachweisXML))
				{
					XNamespace pnwNS = "http://ws.gematik.de/fa/vsdm/pnw/v1.0";

					XDocument pnwDoc = XDocument.Parse(UC_PruefungsnachweisXML);
					// The numeric E value is cast to the enum as is, so a number outside its
					// members still gives a PNErgebnis value.
					PNStatus = (Lib.ENUM.TIEnums.PNErgebnis)Convert.ToInt32(pnwDoc.Root.Element(pnwNS + "E").Value);
					PNTimestamp = pnwDoc.Root.Element(pnwNS + "TS").Value.ParseReverseDateTimeString();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// MemberwiseClone is enough because every member is a string, a DateTime or a nullable
		/// value, so the copy shares no mutable state.
		/// </summary>
		public EGKCardData ShallowCopy()
		{
			return (EGKCardData)this.MemberwiseClone();
		}
	}
}
