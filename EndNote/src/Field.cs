/*
 * Full-screen editor for one field's text: the constructor puts a heading over a multiline text
 * box and fills it, and the caller reads the edited text back from the public txtField.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EndNote {
	public class Field : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		public System.Windows.Forms.TextBox txtField;
		private System.Windows.Forms.Panel pnlFieldHeader;
		private System.Windows.Forms.Label lblFieldHeading;
		private System.Windows.Forms.Label lblLine;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Field(string header, string data)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// set header and data
			this.lblFieldHeading.Text = header;
			// Runs after InitializeComponent, so it overwrites both the designer's placeholder and
			// the caption text that Text redirected into the box.
			this.txtField.Text = data;
		}

		/// <summary>
		/// Text is redirected to txtField, so the designer's this.Text = "EndNote" fills the text
		/// box, not the caption. The constructor's data then replaces it. Mono's Form constructor
		/// reads Text before txtField exists.
		/// </summary>
		public override string Text
		{
			get
			{
				return txtField == null ? "" : txtField.Text;
			}
			set
			{
				// Unlike the getter, setting Text before InitializeComponent would throw
				// NullReferenceException, because txtField is still null then.
				txtField.Text = value;
			}
		}

		public int SelectionStart
		{
			get
			{
				return txtField.SelectionStart;
			}
			set
			{
				txtField.SelectionStart = value;
			}
		}

		/// <summary>
		/// The menu is attached to txtField only, not to the form.
		/// </summary>
		public void SetContextMenu(ref ContextMenu mnuContext)
		{
			txtField.ContextMenu = mnuContext;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.pnlFieldHeader = new System.Windows.Forms.Panel();
			this.lblLine = new System.Windows.Forms.Label();
			this.lblFieldHeading = new System.Windows.Forms.Label();
			this.txtField = new System.Windows.Forms.TextBox();
			this.pnlFieldHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlFieldHeader
			// 
			this.pnlFieldHeader.Controls.Add(this.lblLine);
			this.pnlFieldHeader.Controls.Add(this.lblFieldHeading);
			this.pnlFieldHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlFieldHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlFieldHeader.Name = "pnlFieldHeader";
			this.pnlFieldHeader.Size = new System.Drawing.Size(240, 21);
			// 
			// lblLine
			// 
			this.lblLine.BackColor = System.Drawing.SystemColors.Highlight;
			this.lblLine.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblLine.Location = new System.Drawing.Point(0, 19);
			this.lblLine.Name = "lblLine";
			this.lblLine.Size = new System.Drawing.Size(240, 2);
			// 
			// lblFieldHeading
			// 
			this.lblFieldHeading.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblFieldHeading.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblFieldHeading.Location = new System.Drawing.Point(1, 2);
			this.lblFieldHeading.Name = "lblFieldHeading";
			this.lblFieldHeading.Size = new System.Drawing.Size(152, 14);
			this.lblFieldHeading.Text = "field";
			// 
			// txtField
			// 
			this.txtField.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtField.Location = new System.Drawing.Point(0, 21);
			this.txtField.Multiline = true;
			this.txtField.Name = "txtField";
			this.txtField.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtField.Size = new System.Drawing.Size(240, 247);
			this.txtField.TabIndex = 1;
			this.txtField.Text = "textBox1";
			// 
			// Field
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.txtField);
			this.Controls.Add(this.pnlFieldHeader);
			this.Menu = this.mainMenu1;
			this.Name = "Field";
			this.Text = "EndNote";
			this.pnlFieldHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
