// Stand-in for the Windows shell's SHDocVw interop (ShellWindows, InternetExplorer), which these
// machines lack. The open browser windows are files in a folder, named by the environment variable
// SHELLWINDOWS, else ShellWindows in the temp folder: one file a window, named by its HWND, with
// three lines: program path, title, address. stubs/iexplore writes and removes them. A timer on
// the UI thread compares the folder with its last look and raises the shell's events.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace SHDocVw
{
	public delegate void DShellWindowsEvents_WindowRegisteredEventHandler(int lCookie);
	public delegate void DShellWindowsEvents_WindowRevokedEventHandler(int lCookie);
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

	public class ShellWindows : IEnumerable
	{
		public event DShellWindowsEvents_WindowRegisteredEventHandler WindowRegistered;
		public event DShellWindowsEvents_WindowRevokedEventHandler WindowRevoked;

		private string folder;
		private Hashtable browsers = new Hashtable();
		private Hashtable addresses;
		private Timer timer = new Timer();

		public ShellWindows()
		{
			this.folder = Environment.GetEnvironmentVariable("SHELLWINDOWS");
			if (this.folder == null || this.folder == string.Empty)
				this.folder = Path.Combine(Path.GetTempPath(), "ShellWindows");
			this.addresses = this.Addresses(this.Look());
			this.timer.Interval = 250;
			this.timer.Tick += new EventHandler(this.timer_Tick);
			this.timer.Start();
		}

		/// <summary>
		/// A window file that appeared raises WindowRegistered, one that went raises WindowRevoked,
		/// and a changed address raises BeforeNavigate2 on that window. The cookie is the HWND.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			Hashtable last = this.addresses;
			ArrayList windows = this.Look();
			this.addresses = this.Addresses(windows);

			foreach (int hwnd in last.Keys)
			{
				if (!this.addresses.ContainsKey(hwnd) && this.WindowRevoked != null)
					this.WindowRevoked(hwnd);
			}
			foreach (InternetExplorer browser in windows)
			{
				if (!last.ContainsKey(browser.HWND))
				{
					if (this.WindowRegistered != null)
						this.WindowRegistered(browser.HWND);
				}
				else if (!last[browser.HWND].Equals(this.addresses[browser.HWND]))
					browser.Navigated((string)this.addresses[browser.HWND]);
			}
		}

		private Hashtable Addresses(ArrayList windows)
		{
			Hashtable addresses = new Hashtable();
			foreach (InternetExplorer browser in windows)
				addresses[browser.HWND] = browser.LocationURL;
			return addresses;
		}

		public IEnumerator GetEnumerator()
		{
			return this.Look().GetEnumerator();
		}

		/// <summary>
		/// Reads the folder afresh: the open windows in HWND order, the same object for the same HWND.
		/// </summary>
		private ArrayList Look()
		{
			ArrayList handles = new ArrayList();
			if (Directory.Exists(this.folder))
			{
				foreach (string file in Directory.GetFiles(this.folder))
				{
					int hwnd;
					if (int.TryParse(Path.GetFileName(file), out hwnd))
						handles.Add(hwnd);
				}
			}
			handles.Sort();

			Hashtable open = new Hashtable();
			ArrayList windows = new ArrayList();
			foreach (int hwnd in handles)
			{
				InternetExplorer browser = (InternetExplorer)this.browsers[hwnd];
				if (browser == null)
					browser = new InternetExplorer(hwnd, Path.Combine(this.folder, hwnd.ToString()));
				open[hwnd] = browser;
				windows.Add(browser);
			}
			this.browsers = open;
			return windows;
		}
	}

	public class InternetExplorer
	{
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

		private int hwnd;
		private string file;

		internal InternetExplorer(int hwnd, string file)
		{
			this.hwnd = hwnd;
			this.file = file;
		}

		public int HWND
		{
			get { return this.hwnd; }
		}

		public string FullName
		{
			get { return this.Line(0); }
		}

		public string LocationName
		{
			get { return this.Line(1); }
		}

		public string LocationURL
		{
			get { return this.Line(2); }
		}

		internal void Navigated(string address)
		{
			object url = address;
			object none = null;
			bool cancel = false;
			if (this.BeforeNavigate2 != null)
				this.BeforeNavigate2(this, ref url, ref none, ref none, ref none, ref none, ref cancel);
		}

		/// <summary>
		/// A line of the window's file, or an empty string once the window is closed.
		/// </summary>
		private string Line(int index)
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines(this.file);
			}
			catch (IOException)
			{
				lines = new string[0];
			}
			return index < lines.Length ? lines[index] : string.Empty;
		}
	}
}
