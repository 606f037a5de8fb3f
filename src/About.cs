using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace SnatchIE
{
	public class About : Form
	{
		private PictureBox pictureBox;
		private LinkLabel linkLabelEmail;
		private Label labelSnatchIE;
		private Label labelCopyright;
		private Panel panelAbout;
		private Panel panel;

		private System.ComponentModel.Container components = null;

		public About()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(About) );

			this.pictureBox = new PictureBox();
			this.labelSnatchIE = new Label();
			this.labelCopyright = new Label();
			this.linkLabelEmail = new LinkLabel();
			this.panelAbout = new Panel();
			this.panel = new Panel();
			this.panelAbout.SuspendLayout();
			this.panel.SuspendLayout();
			this.SuspendLayout();

			this.pictureBox.Image = ((Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new Size(35, 35);
			this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.pictureBox.Click += new EventHandler(this.pictureBox_Click);

			this.labelSnatchIE.Font = new Font( "Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.labelSnatchIE.Location = new Point(8, 6);
			this.labelSnatchIE.Name = "labelSnatchIE";
			this.labelSnatchIE.Size = new Size(152, 16);
			this.labelSnatchIE.TabIndex = 2;
			this.labelSnatchIE.Text = "SnatchIE 1.0.0";
			this.labelSnatchIE.Click += new EventHandler(this.labelSnatchIE_Click);

			this.labelCopyright.Font = new Font( "Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.labelCopyright.Location = new Point(8, 22);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new Size(152, 16);
			this.labelCopyright.TabIndex = 3;
			this.labelCopyright.Text = "Copyright © Jane Doe 2005.";
			this.labelCopyright.Click += new EventHandler(this.labelCopyright_Click);

			this.linkLabelEmail.Font = new Font( "Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.linkLabelEmail.Location = new Point(8, 38);
			this.linkLabelEmail.Name = "linkLabelEmail";
			this.linkLabelEmail.Size = new Size(152, 16);
			this.linkLabelEmail.TabIndex = 11;
			this.linkLabelEmail.TabStop = true;
			this.linkLabelEmail.Text = "jane.doe@mail.example";
			this.linkLabelEmail.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelEmail_LinkClicked);

			this.panelAbout.BorderStyle = BorderStyle.FixedSingle;
			this.panelAbout.Controls.Add(this.labelCopyright);
			this.panelAbout.Controls.Add(this.linkLabelEmail);
			this.panelAbout.Controls.Add(this.labelSnatchIE);
			this.panelAbout.Location = new Point(37, 3);
			this.panelAbout.Name = "panelAbout";
			this.panelAbout.Size = new Size(160, 64);
			this.panelAbout.TabIndex = 12;
			this.panelAbout.Click += new EventHandler(this.panelAbout_Click);

			this.panel.BorderStyle = BorderStyle.FixedSingle;
			this.panel.Controls.Add(this.pictureBox);
			this.panel.Controls.Add(this.panelAbout);
			this.panel.Location = new Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new Size(203, 72);
			this.panel.TabIndex = 13;
			this.panel.Click += new EventHandler(this.panel_Click);

			this.AutoScaleBaseSize = new Size(5, 14);
			this.BackColor = Color.White;
			this.ClientSize = new Size(203, 72);
			this.Controls.Add(this.panel);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.FormBorderStyle = FormBorderStyle.None;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "SnatchIE";
			this.TopMost = true;
			this.Click += new EventHandler(this.About_Click);
			this.panelAbout.ResumeLayout(false);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void linkLabelEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process process = new Process();

			process.StartInfo.FileName = "iexplore";
			// The mailto: argument lists several recipients separated by semicolons and adds a
			// subject. UseShellExecute set to true lets the shell resolve the bare program name
			// without a path.
			process.StartInfo.Arguments = @"mailto:jane.doe@mail.example;janedoe@inbox.example;janedoe@webmail.example;jdoe@work.example?subject=SnatchIE";
			process.StartInfo.RedirectStandardOutput = false;
			process.StartInfo.UseShellExecute = true;
			process.Start();

			// Closes the box after the launch, the same way every other click on it does.
			this.Close();
		}

		private void About_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void pictureBox_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void panel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void panelAbout_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void labelSnatchIE_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void labelCopyright_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
