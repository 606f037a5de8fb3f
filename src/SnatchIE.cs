/*
 * Lists open browser windows in a ListView, saves that list to XML, and reopens the URLs stored in
 * such a file. ShellWindows enumerates the shell's windows. Each iexplore window not yet in
 * IEHandles gets a BeforeNavigate2 handler, so with AutoSync on every navigation rebuilds the
 * list. WindowRevoked trims IEHandles when windows close. The constructor must create shellWindows
 * and IEHandles before the first manual registration pass. Toolbar clicks are dispatched by button
 * index to one handler per button.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SHDocVw;
using System.Xml;

namespace SnatchIE
{
	public class SnatchIE : Form
	{
		private ToolBar toolBar;
		private ToolBarButton toolBarButtonRefresh;
		private ToolBarButton toolBarButtonAutoSync;
		private ToolBarButton toolBarButtonSeparator0;
		private ToolBarButton toolBarButtonSave;
		private ToolBarButton toolBarButtonOpen;
		private ToolBarButton toolBarButtonSeparator1;
		private ToolBarButton toolBarButtonAbout;

		private ImageList imageList;
		private ListView listViewUrl;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderURL;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;

		private IContainer components;
		private ShellWindows shellWindows;
		private InternetExplorer browser;
		/// <summary>
		/// Holds each hooked window's HWND as a string, and marks which windows already have a
		/// navigation handler attached.
		/// </summary>
		private ArrayList IEHandles;

		private bool isAutoSync;
		public bool IsAutoSync
		{
			set
			{
				this.isAutoSync = value;
			}
			get
			{
				return this.isAutoSync;
			}
		}

		public SnatchIE()
		{
			this.InitializeComponent();
			this.shellWindows = new ShellWindows();
			this.IEHandles = new ArrayList();
			// The toggle button is pushed in the designer, so AutoSync starts on.
			this.IsAutoSync = this.toolBarButtonAutoSync.Pushed;
			// A direct call with an unused cookie hooks windows that were already open before the
			// event subscriptions below.
			this.shellWindows_WindowRegistered(0);
			this.shellWindows.WindowRegistered += new DShellWindowsEvents_WindowRegisteredEventHandler(this.shellWindows_WindowRegistered);
			this.shellWindows.WindowRevoked += new DShellWindowsEvents_WindowRevokedEventHandler(this.shellWindows_WindowRevoked);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SnatchIE));
			this.listViewUrl = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderURL = new System.Windows.Forms.ColumnHeader();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonRefresh = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAutoSync = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator0 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAbout = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();

			this.listViewUrl.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.listViewUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listViewUrl.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.columnHeaderName, this.columnHeaderURL});
			this.listViewUrl.FullRowSelect = true;
			this.listViewUrl.GridLines = true;
			this.listViewUrl.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewUrl.Location = new System.Drawing.Point(0, 28);
			this.listViewUrl.MultiSelect = false;
			this.listViewUrl.Name = "listViewUrl";
			this.listViewUrl.Size = new System.Drawing.Size(292, 145);
			this.listViewUrl.TabIndex = 1;
			this.listViewUrl.View = System.Windows.Forms.View.Details;
			this.listViewUrl.DoubleClick += new System.EventHandler(this.listViewUrl_DoubleClick);
			this.columnHeaderName.Text = "Name";
			this.columnHeaderName.Width = 39;
			this.columnHeaderURL.Text = "URL";
			this.columnHeaderURL.Width = 253;
			this.openFileDialog.DefaultExt = "xml";
			this.openFileDialog.Filter = "XML Files|*xml";
			this.saveFileDialog.DefaultExt = "xml";
			this.saveFileDialog.Filter = "XML Files|*xml";

			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new ToolBarButton[] {this.toolBarButtonRefresh, this.toolBarButtonAutoSync, this.toolBarButtonSeparator0, this.toolBarButtonSave, this.toolBarButtonOpen, this.toolBarButtonSeparator1, this.toolBarButtonAbout});
			this.toolBar.Cursor = System.Windows.Forms.Cursors.Hand;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(292, 28);
			this.toolBar.TabIndex = 2;
			this.toolBar.Wrappable = false;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.toolBarButtonRefresh.ImageIndex = 0;
			this.toolBarButtonRefresh.ToolTipText = "Refresh";
			this.toolBarButtonAutoSync.ImageIndex = 1;
			this.toolBarButtonAutoSync.Pushed = true;
			this.toolBarButtonAutoSync.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonAutoSync.ToolTipText = "AutoSync";
			this.toolBarButtonSeparator0.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonSave.ImageIndex = 2;
			this.toolBarButtonSave.ToolTipText = "Save";
			this.toolBarButtonOpen.ImageIndex = 3;
			this.toolBarButtonOpen.ToolTipText = "Open";
			this.toolBarButtonSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButtonAbout.ImageIndex = 4;
			this.toolBarButtonAbout.ToolTipText = "About";
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			
			this.AutoScaleBaseSize = new Size(5, 14);
			this.ClientSize = new Size(292, 173);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.listViewUrl);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SnatchIE";
			this.Text = "SnatchIE";
			this.Load += new System.EventHandler(this.SnatchIE_Load);
			this.ResumeLayout(false);
		}

		public static void Main()
		{
			Application.Run(new SnatchIE());
		}

		private void IE_Start(string url)
		{
			Process ieprocess = new Process();

			ieprocess.StartInfo.FileName = "iexplore.exe";
			ieprocess.StartInfo.Arguments = url;
			// Starts a separate iexplore.exe minimized, with the URL passed unchecked as its
			// argument.
			ieprocess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
			ieprocess.Start();
		}
    
		private void listViewUrl_Load()
		{
			try
			{
				listViewUrl.Items.Clear();
			}
			catch (Exception ex) { ex.ToString(); }

			foreach (InternetExplorer browser in shellWindows)
			{
				// Windows with an empty LocationName get no row. Name holds LocationName and URL
				// holds LocationURL. A width of -2 sizes each column to fit.
				if (browser.LocationName != string.Empty)
				{
					ListViewItem item = new ListViewItem (browser.LocationName);
					item.SubItems.Add(browser.LocationURL);

					listViewUrl.Items.Add(item);
					foreach (ColumnHeader column in listViewUrl.Columns)
						column.Width = -2;
				}
			}
		}

		private void browser_BeforeNavigate2(object sender, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
		{
			if (IsAutoSync)
			{
				this.listViewUrl_Load();
				this.listViewUrl_Load();
			}
		}

		/// <summary>
		/// Follows the navigation of each iexplore window not followed yet, and stores its HWND.
		/// </summary>
		private void shellWindows_WindowRegistered(int cookie)
		{
			foreach (InternetExplorer window in shellWindows)
			{
				// FullName is the host executable's path, so "C:\Dir\IEXPLORE.EXE" becomes
				// "iexplore" and other shell windows are skipped.
				string nameString = Path.GetFileNameWithoutExtension(window.FullName).ToLower();
				if (nameString.Equals("iexplore") && !this.IEHandles.Contains(window.HWND.ToString()))
				{
					// After the loop, the browser field refers to the last window hooked.
					this.browser = window;
					this.browser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.browser_BeforeNavigate2);
					this.IEHandles.Add(this.browser.HWND.ToString());
				}
			}
		}

		private void shellWindows_WindowRevoked(int cookie)
		{
			string nameString;
			ArrayList currentIEHandles = new ArrayList();

			// Collects the HWNDs of the iexplore windows still open. Handles are compared as Int32
			// after conversion from their stored strings. At most one stored handle is removed per
			// call.
			foreach (InternetExplorer browser in shellWindows)
			{
				nameString = Path.GetFileNameWithoutExtension(browser.FullName).ToLower();
				if (nameString.Equals("iexplore"))
				{
					currentIEHandles.Add(browser.HWND.ToString());
				}
			}
			
			for (int i = 0; i < this.IEHandles.Count; i++)
			{
				bool bIsIEExist = false;
				for (int j = 0; j < currentIEHandles.Count; j++)
				{
					if (Convert.ToInt32(this.IEHandles[i]) == Convert.ToInt32(currentIEHandles[j]))
					{
						bIsIEExist = true;
					}
				}

				if (!bIsIEExist)
				{
					this.IEHandles.RemoveAt(i);
					break;
				}
			}
		}

		private void SnatchIE_Load(object sender, EventArgs e)
		{
			this.listViewUrl_Load();
		}

		private void toolBarButtonRefresh_Click()
		{
			listViewUrl_Load();
		}

		private void toolBarButtonAutoSync_Click()
		{
			this.IsAutoSync = this.toolBarButtonAutoSync.Pushed;
		}

		private void toolBarButtonSave_Click()
		{
			XmlDocument doc = new XmlDocument();
			XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
			// The file gets a <root> element holding one <node Name=".." Url=".."> per row.
			// PrependChild reverses the order, so rows A, B, C are saved as C, B, A. The document
			// is built before the dialog opens, and Cancel discards it.
			XmlElement root = doc.CreateElement("root");
			doc.InsertBefore(dec, doc.DocumentElement);
			doc.AppendChild(root);

			foreach (ListViewItem item in this.listViewUrl.Items)
			{
				XmlElement node = doc.CreateElement("node");
				node.SetAttribute("Name", item.SubItems[0].Text);
				node.SetAttribute("Url", item.SubItems[1].Text);
				doc.DocumentElement.PrependChild(node);
			}

			if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
				doc.Save(this.saveFileDialog.FileName);
		}

		private void toolBarButtonOpen_Click()
		{
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				XmlTextReader reader = new XmlTextReader(openFileDialog.FileName);
				// A null resolver stops external resources from being fetched, and whitespace
				// nodes are skipped.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				try
				{
					reader.MoveToContent();
					ListViewItem item = null;
					while (reader.Read())
					{
						// Reads the first attribute as the name and the next as the URL. Each
						// non-empty URL opens a new minimized window through IE_Start.
						reader.MoveToFirstAttribute();
						item = new ListViewItem(reader.Value);
						reader.MoveToNextAttribute();
						item.SubItems.Add(reader.Value);
						if (reader.Value.Length > 0)
							this.IE_Start(reader.Value);
					}
				}
				finally
				{
					reader.Close();
				}

				foreach (ColumnHeader column in this.listViewUrl.Columns)
					column.Width = -2;
			}
		}

		private void toolBarButtonAbout_Click()
		{
			About about = new About();
			// Modal, so this call blocks until the About box closes itself.
			about.ShowDialog();
		}

		private void listViewUrl_DoubleClick(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so the double-clicked row is the only selected item. Its URL
			// column opens in a new window.
			ListViewItem selectedItem = this.listViewUrl.SelectedItems[0];
			this.IE_Start(selectedItem.SubItems[1].Text);
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// The indexes follow the AddRange order in InitializeComponent. Indexes 2 and 5 are
			// separators and match no case. Reordering the buttons requires updating these cases.
			switch (this.toolBar.Buttons.IndexOf(e.Button))
			{
				case 0: this.toolBarButtonRefresh_Click(); break;
				case 1: this.toolBarButtonAutoSync_Click(); break;
				case 3: this.toolBarButtonSave_Click(); break;
				case 4: this.toolBarButtonOpen_Click(); break;
				case 6: this.toolBarButtonAbout_Click(); break;
			}
		}
	}
}
