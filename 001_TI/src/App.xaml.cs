/*
 * Starts the application: it builds the Serilog logger from the app settings, checks the program
 * license and its vsdm sub-flag, then turns command-line options into settings on a new MainWindow
 * before showing it. Without a valid license a tray balloon reports the error and the application
 * shuts down. The licensed-module flags must be set on the window before the option checks,
 * because the KIM and NewKimMail options are honored only when the KIM flag is present. OnExit
 * flushes and closes the shared static logger created at startup.
 */
using Hl7.Fhir.Utility;
using Lanmeria.Libs.Utils;
using Serilog;
using System;
using System.Diagnostics;
using System.Windows;

namespace TI
{
    public partial class App : Application
    {
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Flushing after base.OnExit writes out any log events the sinks still hold before the
            // process ends.
            Serilog.Log.CloseAndFlush();
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            base.OnSessionEnding(e);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        private void _ShutdownApp(string notifytext)
        {
            // The tray icon lives only inside this using block: it is made visible to carry the
            // balloon, then hidden and disposed before shutdown is requested.
            using (System.Windows.Forms.NotifyIcon icon = new System.Windows.Forms.NotifyIcon(new System.ComponentModel.Container())) {
                icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
                icon.Text = "LanmeRia TI";
                icon.Visible = true;
                icon.ShowBalloonTip(5000, "LanmeRia TI", notifytext, System.Windows.Forms.ToolTipIcon.Error);
                icon.Visible = false;
            }
            Application.Current.Shutdown();
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
          
            // The logger is configured first so that later startup steps can log. Its sinks and
            // level come from the appSettings section that ReadFrom.AppSettings reads.
            var loggerConfiguration = new Serilog.LoggerConfiguration();
            loggerConfiguration.ReadFrom.AppSettings();
            Serilog.Log.Logger = loggerConfiguration.CreateLogger();

            // Both the TI license and its vsdm sub-flag are required; if either is missing, the
            // else branch calls _ShutdownApp.
            if (Lanmeria.Libs.Utils.Lizenz.IsValidLizenz("TI")  && Lanmeria.Libs.Utils.Lizenz.IsSubFlagSet("vsdm")) {

                SimpleCommandlineParser commandlineParser = new SimpleCommandlineParser(e.Args);

                // With the ? option only a short message box is shown and the app shuts down;
                // returning keeps the window from being built.
                if (commandlineParser.IsOptionSet("?")) {
                    MessageBox.Show("TI Aufrufparameter");
                    Application.Current.Shutdown();
                    return;
                }
                
                MainWindow sw = new MainWindow(commandlineParser.GetOptionValue("WPID"));
                // Module flags are OR-ed in one at a time. Since vsdm was already required above,
                // lmVSDM is set here, so the HasFlag test below passes for it.
                if (Lanmeria.Libs.Utils.Lizenz.IsSubFlagSet("kim")) {
                    sw.LizenzedModules |= TI.MainWindow.TILicModule.lmKIM;
                }
                if (Lanmeria.Libs.Utils.Lizenz.IsSubFlagSet("vsdm")) {
                    sw.LizenzedModules |= TI.MainWindow.TILicModule.lmVSDM;
                }

                if (sw.LizenzedModules.HasFlag(TI.MainWindow.TILicModule.lmVSDM)) {

                    sw.miTest.Visibility = Debugger.IsAttached ? Visibility.Visible : Visibility.Collapsed;

                    if (commandlineParser.IsOptionSet("StartMinimized")) {
                        sw.WindowState = WindowState.Minimized;
                    }

                    if (commandlineParser.IsOptionSet("WPID")) {
                        sw.WPID = commandlineParser.GetOptionValue("WPID");
                    }

                    // The mode options are checked in this order and each one overwrites OnlyMode,
                    // so the last one present wins: for example, IPC together with ERP ends in
                    // lmERP. KIM and NewKimMail need the KIM license flag, while EAU sets lmKIM
                    // without that check.
                    if (commandlineParser.IsOptionSet("KIM") && sw.LizenzedModules.HasFlag(TI.MainWindow.TILicModule.lmKIM)) {
                        sw.OnlyMode = TI.MainWindow.TILicModule.lmKIM;
                    }

                    if (commandlineParser.IsOptionSet("NewKimMail") && sw.LizenzedModules.HasFlag(TI.MainWindow.TILicModule.lmKIM)) {
                        sw.OnlyMode = TI.MainWindow.TILicModule.lmKIM;
                        sw.NewMailDataParamFile = commandlineParser.GetOptionValue("NewKimMail");
                    }

                    if (commandlineParser.IsOptionSet("IPC")) {
                        sw.OnlyMode = TI.MainWindow.TILicModule.lmVSDM;
                        sw.IPCName = commandlineParser.GetOptionValue("IPC");
                    }

                    if (commandlineParser.IsOptionSet("EAU")) {
                        sw.OnlyMode = TI.MainWindow.TILicModule.lmKIM;
                        sw.EAUIPCName = commandlineParser.GetOptionValue("EAU");
                    }

                    if (commandlineParser.IsOptionSet("ERP")) {
                        sw.OnlyMode = TI.MainWindow.TILicModule.lmERP;
                        sw.ERPIPCName = commandlineParser.GetOptionValue("ERP");
                    }

                    
                    if (commandlineParser.IsOptionSet("SignFile")) {
                        sw.SignFileOptionFile = commandlineParser.GetOptionValue("SignFile");
                    }
                    if (commandlineParser.IsOptionSet("VerifySignFile")) {
                        sw.VerifySignFileOptionFile = commandlineParser.GetOptionValue("VerifySignFile");
                    }

                    if (commandlineParser.IsOptionSet("ReturnFileName")) {
                        sw.DataFileName = commandlineParser.GetOptionValue("ReturnFileName");
                    }
                    // The suffix is added only when a return file name was given. For example,
                    // dir\data.xml becomes dir\data_ followed by the local time as yyyyMMddHHmmss,
                    // then .xml, so runs get distinct names unless they fall within the same
                    // second.
                    if (commandlineParser.IsOptionSet("ReturnFileAddSuffix") && !string.IsNullOrEmpty(sw.DataFileName)) {
                        string path = sw.DataFileName;
                        string filename = System.IO.Path.GetFileName(path);
                        path = System.IO.Path.GetDirectoryName(path);
                        string extension = System.IO.Path.GetExtension(filename);
                        filename = System.IO.Path.GetFileNameWithoutExtension(filename) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + extension;
                        sw.DataFileName = System.IO.Path.Combine(path, filename);
                    }

                    // The window starts on the VSDM module only when no option picked a single
                    // mode.
                    if (sw.OnlyMode == TI.MainWindow.TILicModule.lmNotDef) {
                        sw.CurrentActiveModule = TI.MainWindow.TILicModule.lmVSDM;
                    }

                    sw.Show();

                    return;
                }


            } else {
                _ShutdownApp("keine gültige Programmlizenz gefunden!");
            }


        }

    }
}
