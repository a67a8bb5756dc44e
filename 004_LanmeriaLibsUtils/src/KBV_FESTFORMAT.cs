using System;
using System.IO;
using System.Text;

namespace Lanmeria.Libs.Utils
{
	/// <summary>
	/// Struktur für das KBV Festformat mit den Speicherroutinen
	/// </summary>
	public struct KBV_FESTFORMAT
	{
		public string KrankenKassenName;
		public string KrankenKassenNummer;
		public string VersichertenNummer;
		public string VKNR;
		public string VersichertenStatus;
		public string StatusErgaenzung;
		public string Titel;
		public string VorName;
		public string Namenszusatz_Vorsatzwort;
		public string FamilienName;
		public string GeburtsDatum;
		public string StrassenName_HausNummer;
		public string WohnsitzLaenderCode;
		public string Postleitzahl;
		public string OrtsName;
		public string GueltigkeitsDatum;
		public string Geschlecht;
		public byte Pruefsumme;

		/// <summary>
		/// erzeugt die Daten des KBV Festformat im Festformat des LKA
		/// </summary>
		/// <returns>den String im Festformat</returns>
		public override string ToString()
		{
			// Fields are padded to fixed widths in a set order, 28+7+12+...+4 = 220 characters
			// before the sex and checksum; a field longer than its width shifts every later field.
			return this.KrankenKassenName.PadRight(28) +
			this.KrankenKassenNummer.PadRight(7) +
			this.VersichertenNummer.PadRight(12) +
			this.VKNR.PadRight(5) +
			this.VersichertenStatus.PadRight(4) +
			this.StatusErgaenzung.PadRight(3) +
			this.Titel.PadRight(15) +
			this.VorName.PadRight(28) +
			this.Namenszusatz_Vorsatzwort.PadRight(15) +
			this.FamilienName.PadRight(28) +
			this.GeburtsDatum.PadRight(8) +
			this.StrassenName_HausNummer.PadRight(28) +
			this.WohnsitzLaenderCode.PadRight(3) +
			this.Postleitzahl.PadRight(7) +
			this.OrtsName.PadRight(23) +
			this.GueltigkeitsDatum.PadRight(4) +
			this.Geschlecht.ToString() +
			this.Pruefsumme.ToString();
		}
		/// <summary>
		/// procedure to read the Festformatstring in this structure
		/// </summary>
		/// <param name="stream">stream with the Data</param>
		public void LoadFromStream(Stream stream)
		{
			// Reading always starts at offset 0, whatever the caller's stream position.
			stream.Position = 0;
			int rb = 0;
			int length = 0;
			byte[] filedata = new byte[255];

			length = 28;
			// Every field decodes the whole 255-byte buffer and takes the first length characters,
			// which depends on the default code page being single-byte.
			// length becomes the count actually read, so a record that ends early gives short or
			// empty fields instead of bytes left over from the previous field.
			rb += length = stream.Read(filedata, 0, length);
			KrankenKassenName = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 7;
			rb += length = stream.Read(filedata, 0, length);
			KrankenKassenNummer = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 12;
			rb += length = stream.Read(filedata, 0, length);
			VersichertenNummer = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 5;
			rb += length = stream.Read(filedata, 0, length);
			VKNR = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 4;
			rb += length = stream.Read(filedata, 0, length);
			VersichertenStatus = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 3;
			rb += length = stream.Read(filedata, 0, length);
			StatusErgaenzung = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 15;
			rb += length = stream.Read(filedata, 0, length);
			Titel = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 28;
			rb += length = stream.Read(filedata, 0, length);
			VorName = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 15;
			rb += length = stream.Read(filedata, 0, length);
			Namenszusatz_Vorsatzwort = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 28;
			rb += length = stream.Read(filedata, 0, length);
			FamilienName = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 8;
			rb += length = stream.Read(filedata, 0, length);
			GeburtsDatum = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 28;
			rb += length = stream.Read(filedata, 0, length);
			StrassenName_HausNummer = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 3;
			rb += length = stream.Read(filedata, 0, length);
			WohnsitzLaenderCode = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 7;
			rb += length = stream.Read(filedata, 0, length);
			Postleitzahl = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 23;
			rb += length = stream.Read(filedata, 0, length);
			OrtsName = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 4;
			rb += length = stream.Read(filedata, 0, length);
			GueltigkeitsDatum = Encoding.Default.GetString(filedata).Substring(0, length);

			length = 1;
			// The sex field is the last one read; the checksum is not taken from the data but
			// reset to zero.
			length = stream.Read(filedata, 0, length);
			Geschlecht = Encoding.Default.GetString(filedata).Substring(0, length);

			Pruefsumme = 0;
		}

		/// <summary>
		/// procedure to read the Festformatstring in this structure
		/// </summary>
		/// <param name="datastring">string of Data</param>
		public void LoadFromString(string datastring)
		{
			using (MemoryStream mem = new MemoryStream())
			{
				// Encoding.Default matches the decoding in LoadFromStream, so each character maps
				// back to one byte.
				StreamWriter sw = new StreamWriter(mem, Encoding.Default);
				sw.Write(datastring);
				sw.Flush();
				mem.Position = 0;
				LoadFromStream(mem);
			}
		}

		/// <summary>
		/// procedure to read the Festformatstring in this structure
		/// </summary>
		/// <param name="Filename">name of file with the Data</param>
		public void LoadFromFile(string Filename)
		{
			// FileMode.Open throws if the file is missing.
			using (FileStream fs = new FileStream(Filename, FileMode.Open))
			{
				LoadFromStream(fs);
			}
		}

	}
}
