using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
namespace Lanmeria.Libs.Utils
{
	/// <summary>
	/// generation of xml document for columnfields from jqDatatable ajax parameter
	/// </summary>
	public class JqDataTableParamParser
	{
		/// <summary>
		/// parse name value collection to an paramlist xml document
		/// </summary>
		/// <param name="nameValueCollection">the name value collection from jqdatatable client ajax request</param>
		/// <returns>an Xml document with a paramlist as root element and the columns for the queries</returns>
		public static XDocument Parse(NameValueCollection nameValueCollection)
		{
			// A key like "columns[0][data]" becomes <columns id="0"><data>value</data></columns>
			// under the root.
			XDocument xdoc = XDocument.Parse("<paramlist />");
			foreach (var key in nameValueCollection.AllKeys)
			{
				XElement current = null;
				foreach (var namePart in key.Split('['))
				{
					// Each part after splitting on '[' still ends in ']', which is trimmed to get
					// the plain name or index.
					string trimstring = namePart.TrimEnd(']');
					int Index;
					// A numeric part sets an id on the current element; a numeric first part has
					// no element yet and is dropped.
					if (int.TryParse(trimstring, out Index))
					{//in bracket
						if (current != null)
							current.SetAttributeValue("id", Index);
					}
					else
					{//block
						if (current == null)
						{
							// A name that is not a valid XML name makes the XElement constructor
							// throw.
							current = new XElement(trimstring);
							xdoc.Root.Add(current);
						}
						else
						{
							XElement subelement = new XElement(trimstring);
							current.Add(subelement);
							current = subelement;
						}
					}
				}
				// The value goes on the innermost element built for this key.
				if (current != null)
					current.Value = nameValueCollection[key];
			}



			return xdoc;
		}


	}
}
