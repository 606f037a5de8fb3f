// Stand-in for the Windows shell's SHDocVw interop (ShellWindows, InternetExplorer), which these
// machines lack. The open browser windows are files in a folder, named by the environment variable
// SHELLWINDOWS, else ShellWindows in the temp folder: one file a window, named by its HWND, with
// three lines: program path, title, address. stubs/iexplore writes and removes them.
using System;
using System.Collections;
using System.IO;

namespace SHDocVw
{
	public class ShellWindows : IEnumerable
	{
		private Hashtable browsers = new Hashtable();

		public IEnumerator GetEnumerator()
		{
			return this.Look().GetEnumerator();
		}

		/// <summary>
		/// Reads the folder afresh: the open windows in HWND order, the same object for the same HWND.
		/// </summary>
		private ArrayList Look()
		{
			string folder = Environment.GetEnvironmentVariable("SHELLWINDOWS");
			if (folder == null || folder == string.Empty)
				folder = Path.Combine(Path.GetTempPath(), "ShellWindows");

			ArrayList handles = new ArrayList();
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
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
					browser = new InternetExplorer(hwnd, Path.Combine(folder, hwnd.ToString()));
				open[hwnd] = browser;
				windows.Add(browser);
			}
			this.browsers = open;
			return windows;
		}
	}

	public class InternetExplorer
	{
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
