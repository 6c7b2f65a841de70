/*
 * Counts a library's references through a short-lived SQLDB connection, fills three labels and
 * shows them modally; the constructor returns only after OK closes the window, and it disposes the
 * form itself.
 */
using System;
using System.Windows.Forms;

namespace EndNote
{
	/// <summary>
	/// Library information: its name, how many references it holds and the library file.
	/// </summary>
	public class Info : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuOK;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label lblFile;

		/// <summary>
		/// Shows the information of the named library, modally.
		/// </summary>
		public Info(string libraryName)
		{
			InitializeComponent();
			int count = 0;
			SQLDB sqlDB = new SQLDB();
			// If the database cannot be opened, the count stays 0 and the window still shows.
			if (sqlDB.Open())
			{
				sqlDB.LibraryName = libraryName;
				sqlDB.GetRecCount(ref count);
				sqlDB.Close();
			}
			lblName.Text = "Library: " + libraryName;
			lblCount.Text = "References: " + count.ToString();
			lblFile.Text = "File: " + PrefStorage.LibraryLocation;
			ShowDialog();
			Dispose();
		}

		private void mnuOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuOK = new System.Windows.Forms.MenuItem();
			this.lblName = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.lblFile = new System.Windows.Forms.Label();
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
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(7, 10);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(226, 20);
			// 
			// lblCount
			// 
			this.lblCount.Location = new System.Drawing.Point(7, 36);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(226, 20);
			// 
			// lblFile
			// 
			this.lblFile.Location = new System.Drawing.Point(7, 62);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(226, 60);
			// 
			// Info
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.lblFile);
			this.Menu = this.mainMenu1;
			this.Name = "Info";
			this.Text = "Library Info";
			this.ResumeLayout(false);
		}
	}
}
