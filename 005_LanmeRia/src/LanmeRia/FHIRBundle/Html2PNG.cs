/*
 * Renders an HTML file to a PNG saved next to it. The file is streamed into a WinForms WebBrowser,
 * and the message loop is pumped until the page is loaded. The control is then sized to four times
 * the page's scroll area, drawn into a 24-bit bitmap and saved. When loading completes, the
 * DocumentCompleted handler sets the browser's optical zoom to 400 percent, which matches the
 * factor 4 applied to the size. The WebBrowser ActiveX control needs to be created on an STA
 * thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using SHDocVw;

namespace LanmeRia.FHIRBundle
{
	/// <summary>
	/// A class for rendering a HTML file to an image
	/// http://excellalabs.com/blog/rendering-html-to-an-image-using-csharp/
	/// Modified to support STA and supply full resolution
	/// </summary>
	public static class Html2PNG
	{

		[STAThread]
		public static string Render(string htmlfile)
		{
			var browser = new WebBrowser();
            var width = -1;
            var height = -1;
            string path = htmlfile;
            var saveFilePath = "";

            browser.AllowNavigation = true;
            browser.ScrollBarsEnabled = false;
            browser.ScriptErrorsSuppressed = true;
            // The stream is closed once the page is drawn, so the HTML file is not left open.
            var f1 = new FileStream(path, FileMode.Open, FileAccess.Read);
            browser.DocumentStream = f1;

            // The handler is attached before the loop below, so it runs while DoEvents pumps the
            // load. The value 400 is the zoom percentage passed to ExecWB.
            browser.DocumentCompleted += (sender, args) => {
				WebBrowser wb = (WebBrowser)sender;
				SHDocVw.InternetExplorer ie = wb.ActiveXInstance as SHDocVw.InternetExplorer; //IWebBrowser2
				object pvaIn = 400;
				object pvaOut = IntPtr.Zero;
				ie.ExecWB(SHDocVw.OLECMDID.OLECMDID_OPTICAL_ZOOM, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref pvaIn, ref pvaOut);
			};

			// DoEvents lets this thread process the browser's messages. Without it, ReadyState
			// would never reach Complete and the loop would spin forever.
			while (browser.ReadyState != WebBrowserReadyState.Complete)
			{
				Debug.WriteLine("Loading loop..");
				Application.DoEvents();
			}

			// width and height are never changed from -1, so both branches below always size from
			// the page. For example, an 800x1200 scroll area gives a 3200x4800 control and bitmap.
			browser.Width = width;
			browser.Height = height;

			if (width == -1)
			{
				browser.Width = browser.Document.Body.ScrollRectangle.Width * 4;
			}

			if (height == -1)
			{
				browser.Height = browser.Document.Body.ScrollRectangle.Height * 4;
			}

			var bitmap = new Bitmap(browser.Width, browser.Height, PixelFormat.Format24bppRgb);
			browser.DrawToBitmap(bitmap, new Rectangle(0, 0, browser.Width, browser.Height));
			browser.Dispose();
			f1.Dispose();

			// Sets only the DPI metadata written into the PNG; the pixel dimensions stay as drawn.
			bitmap.SetResolution(300, 300);
			// For an input of dir\rx.html the output is dir\rx.png, and that path is returned.
			saveFilePath = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(path) + ".png";
			bitmap.Save(saveFilePath, ImageFormat.Png);
			bitmap.Dispose();

            Debug.WriteLine("Saved");

			return saveFilePath;
		}
	}
}
