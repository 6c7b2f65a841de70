/*
 * Shows a small window with the program's icon and assembly version. It works either as a modal
 * box that blocks its caller until OK and then disposes itself, or as a modeless splash that a
 * two-second timer closes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace EndNote
{
	/// <summary>
	/// About box: the program's name, version and icon. As the start-up splash it closes by itself.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuOK;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Timer tmrSplash;

		/// <summary>
		/// Shows the form: modal as the about box, modeless for two seconds as the splash.
		/// </summary>
		public About(bool splash)
		{
			InitializeComponent();
			picIcon.Image = global::EndNote.Properties.Resources.Icon;
			lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			if (splash)
			{
				// The 2000 ms interval is set in InitializeComponent; the tick turns the timer off
				// before closing so that it fires only once.
				tmrSplash.Enabled = true;
				Show();
			}
			else
			{
				ShowDialog();
				Dispose();
			}
		}

		private void tmrSplash_Tick(object sender, EventArgs e)
		{
			tmrSplash.Enabled = false;
			Close();
		}

		private void mnuOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuOK = new System.Windows.Forms.MenuItem();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.tmrSplash = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuOK);
			// 
			// mnuOK
			// 
			this.mnuOK.Text = "OK";
			this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
			// 
			// picIcon
			// 
			this.picIcon.Location = new System.Drawing.Point(104, 40);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(7, 90);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(226, 24);
			this.lblName.Text = "EndNote";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(7, 120);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(226, 20);
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// tmrSplash
			// 
			this.tmrSplash.Interval = 2000;
			this.tmrSplash.Tick += new System.EventHandler(this.tmrSplash_Tick);
			// 
			// About
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblVersion);
			this.Menu = this.mainMenu1;
			this.Name = "About";
			this.Text = "About EndNote";
			this.ResumeLayout(false);
		}
	}
}
