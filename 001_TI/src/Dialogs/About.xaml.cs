/*
 * Shows product, version, build date and licence details in an About window that binds to its own
 * properties. The constructor reads version metadata from the running assembly's file and licence
 * values from `Lanmeria.Libs.Utils.Lizenz`, and fills the properties from them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace TI.Dialogs
{
    public partial class About : Window
    {
        #region Properties & Member
        public string Productname { get; private set; }
        public string CompanyName { get; private set; }
        public string ProductVersion { get; private set; }
        public string Stand { get; private set; }
        public string CopyRight { get; private set; }
        public string InfoText { get; private set; }
        public string LizenzIK { get; private set; }
        public string LizenzInhaber { get; private set; }
        public string LizenzGültigbis { get; private set; }
        public List<string> LizenzProgrammteile { get; private set; }
        #endregion

        #region Constructor

        public About()
        {
            InitializeComponent();
            DataContext = this;
            // If any step throws, the exception is swallowed, and every property not yet assigned
            // stays null.
            try
            {
                FileVersionInfo vinf = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                CompanyName = vinf.CompanyName;
                Productname = vinf.ProductName;
                ProductVersion = vinf.ProductVersion;
                CopyRight = vinf.LegalCopyright;
                InfoText = vinf.FileDescription + "\r\n" + vinf.Comments;
                // The build date comes from the version number: the build part counts days after 1
                // Jan 2000, and the private part counts two-second steps after midnight. For
                // example, build 31 and private part 1800 give 1 Feb 2000, 01:00:00 (1800 × 2 =
                // 3600 seconds).
                DateTime dt = new DateTime(2000, 1, 1);
                dt = dt.AddDays(vinf.FileBuildPart);
                dt= dt.AddSeconds(vinf.FilePrivatePart*2);
                Stand = vinf.FileVersion + " vom " + dt.ToString();
                LizenzIK = "IK: " + Lanmeria.Libs.Utils.Lizenz.IK;
                LizenzInhaber = "Inhaber: " + Lanmeria.Libs.Utils.Lizenz.Inhaber;
                // Any licence date on or after 31 Dec 9999 is shown as unlimited rather than as a
                // date.
                LizenzGültigbis = "Gültig bis: " + (Lanmeria.Libs.Utils.Lizenz.Datum>=DateTime.Parse("31.12.9999")?"unbegrenzt gültig": Lanmeria.Libs.Utils.Lizenz.Datum.ToString());
                LizenzProgrammteile = Lanmeria.Libs.Utils.Lizenz.SubFlags.ToList();
            }
            catch (Exception) { }
        }

        #endregion
    }

}
