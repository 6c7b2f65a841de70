using System;
using System.Drawing;
using System.Windows.Forms;

namespace EndNote
{
	/// <summary>
	/// One field of the record view: a caption over a text box that grows to show its lines.
	/// Fields stack top to bottom in the order they are added, under the Reference Type box.
	/// Tapping the caption opens the field full screen in the Field form.
	/// </summary>
	public class ExpandingTextField : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtField;
		private ContextMenu m_contextMenu;
		private int m_fieldId;
		private bool m_textChanged;

		public ExpandingTextField(string title, string text, int fieldID)
		{
			InitializeComponent();
			m_fieldId = fieldID;
			lblTitle.Text = title;
			txtField.Text = text;
			m_textChanged = false;
			FitToLines();
		}

		public int FieldId
		{
			get { return m_fieldId; }
		}

		public override string Text
		{
			get { return txtField.Text; }
			set { txtField.Text = value; }
		}

		/// <summary>
		/// Set whenever the text changes; Record clears it after loading a record.
		/// </summary>
		public new bool TextChanged
		{
			get { return m_textChanged; }
			set { m_textChanged = value; }
		}

		public string Title
		{
			set { lblTitle.Text = value; }
		}

		public void SetContextMenu(ref ContextMenu mnuContext)
		{
			m_contextMenu = mnuContext;
			txtField.ContextMenu = mnuContext;
		}

		public TextBox GetActiveTextBox()
		{
			return txtField;
		}

		/// <summary>
		/// Each new field goes innermost of the docked controls, so it lands under the ones before.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent != null)
			{
				Parent.Controls.SetChildIndex(this, 0);
			}
		}

		private void FitToLines()
		{
			int lines = Math.Max(1, txtField.Lines.Length);
			txtField.Height = lines * txtField.Font.Height + 6;
			Height = lblTitle.Height + txtField.Height;
		}

		private void txtField_TextChanged(object sender, EventArgs e)
		{
			m_textChanged = true;
			FitToLines();
		}

		private void txtField_GotFocus(object sender, EventArgs e)
		{
			Record.CurrentFocusedField = this;
		}

		private void lblTitle_Click(object sender, EventArgs e)
		{
			Field field = new Field(lblTitle.Text, txtField.Text);
			if (m_contextMenu != null)
			{
				field.SetContextMenu(ref m_contextMenu);
			}
			field.ShowDialog();
			Text = field.Text;
			field.Dispose();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtField = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.lblTitle.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(240, 16);
			this.lblTitle.Click += new System.EventHandler(this.lblTitle_Click);
			// 
			// txtField
			// 
			this.txtField.Dock = System.Windows.Forms.DockStyle.Top;
			this.txtField.Multiline = true;
			this.txtField.Name = "txtField";
			this.txtField.Size = new System.Drawing.Size(240, 21);
			this.txtField.TabIndex = 0;
			this.txtField.TextChanged += new System.EventHandler(this.txtField_TextChanged);
			this.txtField.GotFocus += new System.EventHandler(this.txtField_GotFocus);
			// 
			// ExpandingTextField
			// 
			this.Controls.Add(this.txtField);
			this.Controls.Add(this.lblTitle);
			this.Dock = System.Windows.Forms.DockStyle.Top;
			this.Name = "ExpandingTextField";
			this.Size = new System.Drawing.Size(240, 37);
			this.ResumeLayout(false);
		}
	}
}
