/*
 * Decodes a Base64 string of card insurance data into the template type and shows each of its
 * public properties as a label with a read-only text box, all built in the constructor. It also
 * holds a check-digit test for seven-digit numbers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TI
{
	/// <summary>
	/// Interaktionslogik für ShowKVKWindow.xaml 
	/// </summary>
	public partial class ShowKVKWindow : Window
    {
        string kvkdata;
        public Lanmeria.Libs.Utils.KVKVersicherungsdatenTemplate kvkvdt;
        public ShowKVKWindow(string kvkdata)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.kvkdata = kvkdata;
            // LoadData adds controls to the panel sp, which exists only after InitializeComponent
            // has run, so it has to come last.
            LoadData();
        }


        /// <summary>
        /// Checks a seven-digit number against its last digit. "10" is prepended, the six digits
        /// before the check digit are weighted 2,1,2,1,2,1, and each product is reduced to its
        /// digit sum. The total mod 10 must equal the last digit. For "1234561" that is
        /// 2+2+6+4+(10→1)+6 = 21, and 21 mod 10 = 1 matches, so it returns true. Any other length
        /// returns false.
        /// </summary>
        private bool KVKPrüfziffer(string kknr)
        {
            int Quersumme(int iNumber)
            {
                string text = iNumber.ToString();
                iNumber = 0;
                List<int> Quer = new List<int>();
                foreach (char c in text)
                    Quer.Add(Convert.ToInt32(c.ToString()));
                foreach (int i in Quer)
                    iNumber += i;
                return iNumber;
            }

            if (kknr.Length == 7)
            {
                //Vorlauf Kennung anhängen
                kknr = "10"+ kknr;
                string pz = kknr.Substring(8, 1);
                string woPz = kknr.Substring(2, 6);
                int faktor = 0;
                int wechsler = 1;
                int Quer = 0;

                foreach (char b in woPz)
                {
                    if (wechsler == 1)
                        wechsler = 2;
                    else
                        wechsler = 1;
                    faktor = Convert.ToInt32(b.ToString()) * wechsler;
                    faktor = Quersumme(faktor);
                    Quer += faktor;
                }
                int cPZ = Quer % 10;
                return cPZ.ToString() == pz;
            }
            else
                return false;
        }

        private void LoadData()
        {
            byte[] base64Bytes = Convert.FromBase64String(kvkdata);
            kvkvdt = new Lanmeria.Libs.Utils.KVKVersicherungsdatenTemplate(base64Bytes);
            // Properties appear in the order reflection returns them, each as a label with its
            // name followed by a read-only box with its ToString value.
            foreach (var a in typeof(Lanmeria.Libs.Utils.KVKVersicherungsdatenTemplate).GetProperties())
            {
                string fieldname = a.Name;
                string fieldvalue = a.GetValue(kvkvdt).ToString();
                sp.Children.Add(new Label { Content = fieldname });
                sp.Children.Add(new TextBox { Text = fieldvalue, IsReadOnly = true });
            }
        }
    }
}
