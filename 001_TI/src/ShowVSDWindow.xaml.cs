/*
 * Shows sets of insurance data held as XML strings, one tab per XML document, each tab holding a
 * data grid fed from a DataTable. Every leaf element becomes a row with its group path, element
 * name and formatted value. When comparing, a first pass puts the stored set in Wert1 and, through
 * an XPath built from each leaf's position, the matching value of the other set in Wert2. A second
 * pass then adds rows only for leaves of the other set that have no counterpart, and a computed
 * Compare column marks rows whose two values agree.
 */
using Hl7.Fhir.Model;
using Lanmeria.Libs.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TI
{
	/// <summary>
	/// Interaktionslogik für ShowVSDWindow.xaml
	///
	/// Fenster: Zeigt die Daten der Karte aus der Speicherung (VSD) zur Begleitung der Terminals (z.B. Einlesen oder Prüfung online)
	/// </summary>
	public partial class ShowVSDWindow : Window
    {
        /// <summary>
        /// Constructors
        /// </summary>
        public ShowVSDWindow() : base()
        {
            // Every other constructor chains to this one, so each window gets its owner, its
            // Escape handler and itself as DataContext, which lets bindings resolve CardInfo,
            // CardDataNeu and CardDataAlt.
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.PreviewKeyDown += HandleEsc;
            this.DataContext = this;
        }
        /// <summary>
        /// PreviewKeyDown tunnels down from the window before child controls see the key, so Escape
        /// closes the window even while a text box or the grid has focus.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        public CardDataItem CardInfo
        {
            get;set;
        }

        public Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData CardDataNeu
        {
            get; set;
        }

        public Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData CardDataAlt
        {
            get; set;
        }
        /// <summary>
        /// Aufruf mit neu gelesenen Daten
        /// </summary>
        /// <param name="card"></param>
        /// <param name="egkneu"></param>
        /// <param name="mode">Alt(1) Neu (2)</param>
        public ShowVSDWindow(CardDataItem card, Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData egkneu, int mode) : this()
        {
            // A null set leaves the window without tabs. Otherwise each of the four XML strings
            // gets its own tab in the given mode, and RenderValues skips empty ones. Mode 1 fills
            // the Wert1 column and mode 2 fills Wert2.
            if (egkneu == null)
                return;

            CardInfo = card;
            CardDataNeu = egkneu;

            RenderValues(mode, egkneu.UC_AllgemeineVersicherungsdatenXML);
            RenderValues(mode, egkneu.UC_PersoenlicheVersichertendatenXML);
            RenderValues(mode, egkneu.UC_GeschuetzteVersichertendatenXML);
            RenderValues(mode, egkneu.UC_PruefungsnachweisXML);
        }

        /// <summary>
        /// Vergleichen zweier(!) VSD Sets (gespeichert, neu gelesen)
        /// </summary>
        /// <param name="card"></param>
        /// <param name="egkneu"></param>
        /// <param name="egkalt"></param>
        public ShowVSDWindow(CardDataItem card, Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData egkneu, Lanmeria.TIProxyService.Lib.DB.Model.EGKCardData egkalt) : this()
        {
            // Both sets are required. egkalt goes into the first pass, so stored values land in
            // Wert1 and the card's values in Wert2.
            if (egkneu == null)
                return;
            if (egkalt == null)
                return;

            CardInfo = card;

            CardDataNeu = egkneu;
            CardDataAlt = egkalt;

            RenderValuesCompare(egkalt.UC_AllgemeineVersicherungsdatenXML, egkneu.UC_AllgemeineVersicherungsdatenXML);
            RenderValuesCompare(egkalt.UC_PersoenlicheVersichertendatenXML, egkneu.UC_PersoenlicheVersichertendatenXML);
            RenderValuesCompare(egkalt.UC_GeschuetzteVersichertendatenXML, egkneu.UC_GeschuetzteVersichertendatenXML);
            RenderValuesCompare(egkalt.UC_PruefungsnachweisXML, egkneu.UC_PruefungsnachweisXML);
        }

        /// <summary>
        /// gespeicherte VSD von der Karte rendern
        /// </summary>
        /// <param name="card"></param>
        /// <param name="vsd"></param>
        public ShowVSDWindow(CardDataItem card, string[] vsd) : this()
        {
            this.CardInfo = card;
            // Mode 2 puts every value in Wert2 and leaves Wert1 empty.
            foreach (string str in vsd)
                RenderValues(2, str);
        }

        /// <summary>
        /// Zwei Kartendatensätze vergleichen zum Test von Phänomenen.
        /// </summary>
        /// <param name="card"></param>
        /// <param name="vsdalt"></param>
        /// <param name="vsdneu"></param>
        public ShowVSDWindow(CardDataItem card, string[] vsdalt, string[] vsdneu) : this()
        {
            this.CardInfo = card;

            // Documents are paired by array index, so both arrays must list them in the same
            // order. If the lengths differ, no tab is created at all.
            if (vsdalt.Length == vsdneu.Length)
            {
                for (int i = 0; i < vsdalt.Length; i++)
                {
                    string xmlalt = vsdalt[i];
                    string xmlneu = vsdneu[i];
                    RenderValuesCompare(xmlalt, xmlneu);
                }
            }
        }

        /// <summary>
        /// Builds an XPath from the root down to element, one step per ancestor. Each step is
        /// prefixed with the prefix nsp holds for that element's default namespace and carries a
        /// position only when it is not the first of its name. For the second Name under Person
        /// under Root, with x mapped, the result is "x:Root/x:Person/x:Name[2]". An empty prefix
        /// yields bare local names.
        /// </summary>
        public static string GetPath(XElement element, System.Xml.XmlNamespaceManager nsp)
        {
            return string.Join("/", element.AncestorsAndSelf().Reverse().Select(e =>
            {
                var index = GetIndex(e);
                var ns = nsp.LookupPrefix(e.GetDefaultNamespace().NamespaceName);

                if (index == 1)
                {
                    if (ns != "")
                    {
                        return string.Format("{0}:{1}", ns, e.Name.LocalName);
                    }
                    else
                        return e.Name.LocalName;
                }
                else
                {
                    if (ns != "")
                    {
                        return string.Format("{0}:{1}[{2}]", ns, e.Name.LocalName, index);
                    }
                    else
                        return string.Format("{0}[{1}]", e.Name.LocalName, index);
                }
            }));
        }

        private DataTable CreateCompareDataTable()
        {
            System.Data.DataTable dt = new DataTable();

            // Compare is true when both values are present and equal, or when comparing is off and
            // there is no second value. "A"/"A" gives true and "A"/"B" false. A one-sided row in a
            // compare gives false because EnableCompare keeps its default true. A mode 1 row
            // without a compare document gives true (EnableCompare false, Wert2 empty).
            dt.Columns.AddRange(new DataColumn[] {
                        new DataColumn() { ColumnName="Path",Caption="Gruppe" },
                        new DataColumn() { ColumnName="Name",Caption="Element" },
                        new DataColumn() { ColumnName="Wert1",Caption="gespeichert im Klinikassistent" },
                        new DataColumn() { ColumnName="Wert2",Caption="gelesen von Karte" },
                        new DataColumn() { ColumnName="EnableCompare",DefaultValue=true ,DataType=System.Type.GetType("System.Boolean")},
                        new DataColumn() { ColumnName ="Compare" ,DataType=System.Type.GetType("System.Boolean"), Caption="Vergleich",Expression="(Wert1 is not null and Wert2 is not null and Wert1=Wert2) or (EnableCompare=false and Wert2 is null)" }
            });

            return dt;

        }

        /// <summary>
        /// Returns the 1-based position of element among its parent's children of the same name, so
        /// the third Name child gives 3. Siblings with other names are not counted, and a
        /// parentless element counts as 1.
        /// </summary>
        static int GetIndex(XElement element)
        {
            var index = 1;
            if (element.Parent == null)
            {
                return 1;
            }
            foreach (var e in element.Parent.Elements(element.Name))
            {
                if (e == element)
                {
                    break;
                }

                index++;
            }

            return index;
        }

        /// <summary>
        /// Values starting with 19 or 20 are treated as possible dates. Exactly eight digits, such
        /// as 19800115, become a short date in the current culture. A value containing a run of
        /// twelve or fourteen digits becomes a date and time. Anything else, such as 20095, is
        /// returned unchanged. Otherwise an element named E is read as a number, cast to
        /// PNErgebnis, and shown as the number followed by the enum description in brackets.
        /// </summary>
        private string FormatValue(string v, string tagname)
        {
            if (v.StartsWith("19") || v.StartsWith("20"))
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(v, "^[0-9]{8}$"))
                {
                    return v.ParseReverseDateTimeString().ToShortDateString();
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(v, "[0-9]{14}") || System.Text.RegularExpressions.Regex.IsMatch(v, "[0-9]{12}"))
                {
                    return v.ParseReverseDateTimeString().ToString();
                }
                else
                    return v;
            }
            else
            if (tagname == "E")
            {
                var en = (Lanmeria.TIProxyService.Lib.ENUM.TIEnums.PNErgebnis)Convert.ToInt32(v);
                return v + " (" + en.GetDescription() + ")";
            }
            else
                return v;

        }

        /// <summary>
        /// Walks elements depth first. An element with children recurses with its name appended to
        /// path, joined by " -&gt; " (for example "Person -&gt; Address"), and each leaf adds one
        /// row under that path.
        /// </summary>
        private void XMLTag2DT(int mode, System.Data.DataTable dt, string path, IEnumerable<XElement> elements, XDocument elementscompare = null)
        {
            foreach (var d in elements)
            {
                string name = d.Name.LocalName;
                if (d.HasElements)
                {
                    XMLTag2DT(mode, dt, path != "" ? path + " -> " + name : name, d.Elements(), elementscompare);
                }
                else
                {
                    DataRow dr;
                    // Every mode adds a new row. In a compare, pass 2 drops the rows of leaves that
                    // pass 1 already paired, so pass 1 must run before pass 2.
                    if (mode == 1)
                    {
                        dr = dt.NewRow();
                        dr["Path"] = path;
                        dr["Name"] = name;
                        dr["Wert1"] = FormatValue(d.Value.ToString(), name);
                        if (elementscompare == null)
                        {
                            dr["EnableCompare"] = false;
                        }
                        dt.Rows.Add(dr);
                    }
                    else
                    {
                        // Every leaf gets its own row, so repeated elements with the same Path
                        // and Name keep their own values.
                        dr = dt.NewRow();
                        dr["Path"] = path;
                        dr["Name"] = name;
                        dt.Rows.Add(dr);
                        dr["Wert2"] = FormatValue(d.Value.ToString(), name);
                    }

                    if (elementscompare != null)
                    {
                        // The manager maps prefix x to the leaf's default namespace so GetPath's
                        // steps carry x:, because unprefixed XPath 1.0 names match only elements
                        // in no namespace. A match therefore needs the same namespace and the same
                        // element positions in the other document; without one, the row keeps one
                        // empty value.
                        System.Xml.XmlNamespaceManager nsp = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
                        nsp.AddNamespace("x", d.GetDefaultNamespace().NamespaceName);
                        string pathcompare
                         = GetPath(d, nsp);

                        XElement matchingelementcompare = elementscompare.XPathSelectElement(pathcompare, nsp);
                        if (matchingelementcompare != null)
                        {
                            // In pass 1 the partner's value goes into the same row, so paired
                            // leaves appear side by side.
                            if (mode == 1)
                            {
                                dr["Wert2"] = FormatValue(matchingelementcompare.Value.ToString(), name);
                            }
                            else
                                // Pass 1 already filled a row for this pair at the same XPath.
                                dt.Rows.Remove(dr);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds nested controls instead of a grid. Each element with children becomes a GroupBox
        /// holding a StackPanel for its children, and caption is added to the header only at the
        /// first level. Each leaf becomes a label and a text box. With a compare document, the box
        /// turns red when the partner at the same XPath differs and yellow when there is no
        /// partner.
        /// </summary>
        private void RenderXMLTags(string caption, StackPanel spvalues, int level, IEnumerable<XElement> elements, XDocument elementscompare = null)
        {
            //Render levels
            foreach (var d in elements)
            {
                string name = d.Name.LocalName;
                if (d.HasElements)
                {
                    GroupBox gb = new GroupBox() { Header = (caption != "" ? name + " (" + caption + ")" : name), Width = spvalues.Width };
                    StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical };
                    gb.Content = sp;
                    spvalues.Children.Add(gb);
                    //subelements
                    RenderXMLTags("", sp, level + 1, d.Elements(), elementscompare);
                }
                else
                {
                    Label l = new Label() { Content = name };
                    spvalues.Children.Add(l);
                    TextBox t = new TextBox() { Text = FormatValue(d.Value.ToString(), name) };
                    if (elementscompare != null)
                    {
                        System.Xml.XmlNamespaceManager nsp = new System.Xml.XmlNamespaceManager(new System.Xml.NameTable());
                        nsp.AddNamespace("x", d.GetDefaultNamespace().NamespaceName);
                        string path
                         = GetPath(d, nsp);

                        XElement matchingelementcompare = elementscompare.XPathSelectElement(path, nsp);
                        if (matchingelementcompare != null)
                        {
                            if (!matchingelementcompare.Value.Equals(d.Value))
                                t.Background = Brushes.Red;
                        }
                        else
                            t.Background = Brushes.Yellow;
                    }

                    spvalues.Children.Add(t);
                }
            }
        }

        /// <summary>
        /// Rendern eines XML-Strings
        /// </summary>
        /// <param name="dataxml"></param>
        private void RenderValues(int mode, string dataxml)
        {
            // A null or empty string adds no tab. The header is the root's local name with every
            // "UC" and "XML" removed, so a root named UC_FooXML shows as "_Foo".
            if (!string.IsNullOrEmpty(dataxml))
            {
                //Element aus dem Header adaptieren
                XDocument doc = XDocument.Parse(dataxml);
                string element = doc.Root.Name.LocalName;
                TabItem tabitem1 = new TabItem();
                tabitem1.Header = element.Replace("UC", "").Replace("XML", "");
                tabitem1.Name = element;
                this.tabControl1.Items.Add(tabitem1);
                StackPanel sp = new StackPanel();
                ScrollViewer sv = new ScrollViewer();
                sv.Content = sp;
                tabitem1.Content = sv;
                System.Data.DataTable dt = CreateCompareDataTable();
                // No compare document is passed, so each row holds one value. In mode 1
                // EnableCompare is set false and Compare comes out true. In mode 2 EnableCompare
                // keeps its default and Compare comes out false.
                XMLTag2DT(mode, dt, "", doc.Root.Elements());

                var dgv = new Controls.VSDDataGrid() { DataContext = dt.DefaultView };
                sp.Children.Add(dgv);
            }
        }

        /// <summary>
        /// Rendern zweier(!) XML-Strings in einem Tab
        /// 
        /// </summary>
        /// <param name="dataxmlalt"></param>
        /// <param name="dataxmlneu"></param>
        private void RenderValuesCompare(string dataxmlalt, string dataxmlneu)
        {
            // The stored document decides whether a tab is created and supplies its header; the
            // new document is optional.
            if (!string.IsNullOrEmpty(dataxmlalt))
            {
                //Element aus dem Header adaptieren
                XDocument docalt = XDocument.Parse(dataxmlalt);
                XDocument docneu = null;
                if (!string.IsNullOrEmpty(dataxmlneu))
                {
                    docneu = XDocument.Parse(dataxmlneu);
                }
                string element = docalt.Root.Name.LocalName;
                TabItem tabitem1 = new TabItem();
                tabitem1.Header = element.Replace("UC", "").Replace("XML", "");
                tabitem1.Name = element;
                this.tabControl1.Items.Add(tabitem1);
                // The grid has three auto-sized columns in one row. The data grid is added without
                // a column setting, so it sits in column 0, while the panels in columns 1 and 2
                // receive no children.
                Grid gpv = new Grid();
                gpv.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                gpv.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                gpv.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                gpv.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                tabitem1.Content = gpv;
                StackPanel spvalues = new StackPanel();
                gpv.Children.Add(spvalues);
                Grid.SetColumn(spvalues, 1);
                System.Data.DataTable dt = CreateCompareDataTable();
                if (docneu != null)
                {
                    StackPanel spvaluescomp = new StackPanel();
                    gpv.Children.Add(spvaluescomp);
                    Grid.SetColumn(spvaluescomp, 2);
                    // Pass 1 writes a row for each stored leaf and pairs it with the new document.
                    // Pass 2 keeps only the new leaves that pass 1 could not pair.
                    XMLTag2DT(1, dt, "", docalt.Root.Elements(), docneu);
                    XMLTag2DT(2, dt, "", docneu.Root.Elements(), docalt);
                }
                else
                    XMLTag2DT(1, dt, "", docalt.Root.Elements());

                var dgv = new Controls.VSDDataGrid() { DataContext = dt.DefaultView };
                gpv.Children.Add(dgv);
            }
        }
    }
}
