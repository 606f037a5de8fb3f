/*
 * Tests the SnatchIE form end to end by writing window files of three lines (program path, title,
 * address) into a fresh temp folder that SHELLWINDOWS names, then starting the form, pressing its
 * toolbar buttons and reading its private fields by reflection. A dialog that a click opens is
 * answered by a Forms timer whose tick runs inside the dialog's modal loop. The waits pump
 * Application.DoEvents so the shell's 250 ms poll can raise its registered, revoked and navigation
 * events. xUnit makes a new instance for each test, so each test has its own folder and form, and
 * Dispose removes both.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SnatchIETests
{
	/// <summary>
	/// Drives the SnatchIE form as Main creates it, with the stand-in shell windows in a temp folder
	/// and the stand-in browser (stubs/) on PATH. Deleting the folder ends the stand-in browsers.
	/// </summary>
	public class SnatchIETests : IDisposable
	{
		private string folder;
		private SnatchIE.SnatchIE form;
		private string answer;
		private bool aboutShown;
		/// <summary>
		/// Counts the timer ticks that found the About box: the first tick acts on it and any later
		/// tick closes it, so a count of 1 means the first action alone closed the box.
		/// </summary>
		private int aboutClicks;
		private bool clickLink;

		public SnatchIETests()
		{
			this.folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(this.folder);
			// This must be set before Start, because ShellWindows reads SHELLWINDOWS only in its
			// constructor.
			Environment.SetEnvironmentVariable("SHELLWINDOWS", this.folder);
			// Climbs four folders up from the test output directory to reach the stubs folder.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			// The process environment outlives each test, so this check keeps PATH from growing on
			// every run; ':' is the Unix separator.
			if (Environment.GetEnvironmentVariable("PATH").IndexOf(stubs) < 0)
				Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
		}

		public void Dispose()
		{
			if (this.form != null)
				this.form.Dispose();
			Directory.Delete(this.folder, true);
		}

		private void Window(int hwnd, string program, string title, string url)
		{
			File.WriteAllText(Path.Combine(this.folder, hwnd.ToString()), program + "\n" + title + "\n" + url + "\n");
		}

		private void Start()
		{
			this.form = new SnatchIE.SnatchIE();
			this.form.Show();
			Application.DoEvents();
		}

		private object Field(string name)
		{
			return typeof(SnatchIE.SnatchIE).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form);
		}

		private static void Raise(object control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		private void Click(int index)
		{
			ToolBar toolBar = (ToolBar)this.Field("toolBar");
			// The timer starts before the click because OnButtonClick blocks while a dialog is
			// open; its 200 ms tick then answers that dialog.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += new EventHandler(this.Answer);
			timer.Start();
			Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons[index]));
			// Disposing the timer after the click returns stops any further ticks.
			timer.Dispose();
		}

		/// <summary>
		/// Answers the dialog that a toolbar click opened: a file dialog with this.answer (Cancel
		/// where it is null), the About box with a click on it or on its e-mail link.
		/// </summary>
		private void Answer(object sender, EventArgs e)
		{
			foreach (Form dialog in Application.OpenForms)
			{
				if (dialog is SnatchIE.About)
				{
					this.aboutShown = dialog.Visible;
					// The post-increment reads 0 on the first tick and acts; any second tick reads
					// 1 and closes the box, which leaves the count at 2.
					if (this.aboutClicks++ > 0)
						dialog.Close();
					else if (this.clickLink)
					{
						LinkLabel link = (LinkLabel)typeof(SnatchIE.About).GetField("linkLabelEmail", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
						Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
					}
					else
						Raise(dialog, "OnClick", EventArgs.Empty);
					return;
				}
				// Any open form other than About that has an AcceptButton is taken to be the file
				// dialog, so the main form is passed over only if it has none.
				if (dialog.AcceptButton != null)
				{
					(this.answer == null ? dialog.CancelButton : dialog.AcceptButton).PerformClick();
					return;
				}
			}
		}

		private void Dialog(string name, string fileName)
		{
			this.answer = fileName;
			((FileDialog)this.Field(name)).FileName = fileName;
		}

		private string Rows()
		{
			string rows = "";
			foreach (ListViewItem item in ((ListView)this.Field("listViewUrl")).Items)
				rows += item.SubItems[0].Text + " " + item.SubItems[1].Text + ";";
			return rows;
		}

		/// <summary>
		/// Lets the stand-in shell's timer run until the rows are as expected or a time has passed.
		/// </summary>
		private string Rows(string expected)
		{
			// Up to 40 rounds of 50 ms, about 2 s. Passing "never" always uses the full time,
			// which lets the shell tick several times to show that nothing changed.
			for (int wait = 0; wait < 40 && this.Rows() != expected; wait++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return this.Rows();
		}

		/// <summary>
		/// Waits until as many window files as expected have the address url, and returns their count.
		/// </summary>
		private int Browsers(string url, int expected)
		{
			// Starting at -1 makes the loop run at least once. The limit is 100 rounds of 50 ms,
			// about 5 s.
			int count = -1;
			for (int wait = 0; wait < 100 && count != expected; wait++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
				count = 0;
				foreach (string file in Directory.GetFiles(this.folder))
				{
					// Names with a dot, such as list.xml, are skipped, and index 2 is the address
					// line.
					if (Path.GetFileName(file).IndexOf(".") < 0 && File.ReadAllLines(file)[2] == url)
						count++;
				}
			}
			return count;
		}

		[Fact]
		public void StartListsTitledWindows()
		{
			this.Window(7, "/x/iexplore", "Example", "http://example.org/");
			this.Window(9, "/x/iexplore", "", "http://untitled.example/");
			this.Start();
			// Window 9 has an empty title, so it is left out of the list.
			Assert.Equal("Example http://example.org/;", this.Rows());
		}

		[Fact]
		public void RefreshShowsNewWindow()
		{
			this.Start();
			this.Window(7, "/x/iexplore", "Example", "http://example.org/");
			this.Click(0);
			Assert.Equal("Example http://example.org/;", this.Rows());
		}

		[Fact]
		public void SaveWritesRowsLastFirstAndCancelWritesNothing()
		{
			this.Window(7, "/x/iexplore", "A", "http://a.example/");
			this.Window(8, "/x/iexplore", "B", "http://b.example/");
			this.Start();
			string file = Path.Combine(this.folder, "list.xml");
			this.Dialog("saveFileDialog", null);
			// answer is null, so the dialog is cancelled and no file may appear.
			this.Click(3);
			Assert.False(File.Exists(file));

			this.Dialog("saveFileDialog", file);
			this.Click(3);
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			// The rows are saved in reverse order: B before A.
			Assert.Equal("<root><node Name=\"B\" Url=\"http://b.example/\" /><node Name=\"A\" Url=\"http://a.example/\" /></root>", doc.DocumentElement.OuterXml);
		}

		[Fact]
		public void OpenStartsBrowserForEachUrl()
		{
			this.Start();
			string file = Path.Combine(this.folder, "list.xml");
			File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><root><node Name=\"A\" Url=\"http://a.example/\" /><node Name=\"E\" Url=\"\" /></root>");
			this.Dialog("openFileDialog", file);
			this.Click(4);
			Assert.Equal(1, this.Browsers("http://a.example/", 1));
			Thread.Sleep(500);
			// After 500 ms the folder holds only list.xml and A's window, so the node with an
			// empty Url started no browser.
			Assert.Equal(2, Directory.GetFiles(this.folder).Length);
		}

		[Fact]
		public void DoubleClickOpensRowAddress()
		{
			this.Window(7, "/x/iexplore", "A", "http://a.example/");
			this.Start();
			ListView list = (ListView)this.Field("listViewUrl");
			list.Items[0].Selected = true;
			Raise(list, "OnDoubleClick", EventArgs.Empty);
			// Two windows now show this address: the original and the one the double-click
			// started.
			Assert.Equal(2, this.Browsers("http://a.example/", 2));
		}

		[Fact]
		public void AboutClosesOnClickAndLinkStartsMail()
		{
			this.Start();
			this.Click(6);
			Assert.True(this.aboutShown);
			Assert.Equal(1, this.aboutClicks);

			this.aboutClicks = 0;
			this.clickLink = true;
			this.Click(6);
			Assert.Equal(1, this.aboutClicks);
			// The e-mail link starts the browser on PATH with a mailto address that carries a
			// subject.
			Assert.Equal(1, this.Browsers("mailto:jane.doe@mail.example;janedoe@inbox.example;janedoe@webmail.example;jdoe@work.example?subject=SnatchIE", 1));
		}

		[Fact]
		public void AutoSyncFollowsIexploreNavigation()
		{
			this.Window(7, "/x/iexplore", "A", "http://a.example/");
			this.Start();
			this.Window(8, "/x/iexplore.exe", "B", "http://b.example/");
			// Waiting here lets window 8 be registered before its address changes, so the change
			// arrives as a navigation; an .exe path is followed too.
			this.Rows("never");
			this.Window(8, "/x/iexplore.exe", "B", "http://b.example/next");
			Assert.Equal("A http://a.example/;B http://b.example/next;", this.Rows("A http://a.example/;B http://b.example/next;"));
			this.Window(7, "/x/iexplore", "A", "http://a.example/next");
			Assert.Equal("A http://a.example/next;B http://b.example/next;", this.Rows("A http://a.example/next;B http://b.example/next;"));
		}

		[Fact]
		public void NavigationNotFollowedWhenOffOrNotIexplore()
		{
			this.Window(7, "/x/iexplore", "A", "http://a.example/");
			this.Window(8, "/x/firefox", "B", "http://b.example/");
			this.Start();
			this.Window(8, "/x/firefox", "B", "http://b.example/next");
			// A program path other than iexplore is not followed.
			Assert.Equal("A http://a.example/;B http://b.example/;", this.Rows("never"));

			((ToolBar)this.Field("toolBar")).Buttons[1].Pushed = false;
			// With button 1 unpushed before the click, the form keeps its old addresses while
			// window 7 navigates.
			this.Click(1);
			this.Window(7, "/x/iexplore", "A", "http://a.example/next");
			Assert.Equal("A http://a.example/;B http://b.example/;", this.Rows("never"));
		}

		[Fact]
		public void ClosedWindowDroppedFromHandles()
		{
			this.Window(7, "/x/iexplore", "A", "http://a.example/");
			this.Window(8, "/x/iexplore", "B", "http://b.example/");
			this.Start();
			File.Delete(Path.Combine(this.folder, "7"));
			this.Rows("never");
			// IEHandles holds the handles as strings. After file 7 is deleted, the revoke leaves
			// only "8".
			Assert.Equal(new object[] { "8" }, ((ArrayList)this.Field("IEHandles")).ToArray());
		}
	}
}
