/*
 * Shows one bibliographic record in a modal form: a Summary tab with one dynamically created field
 * per field ID, and a Notes tab with a multiline box. ShowWindow disables the controls and starts
 * a timer. The timer's tick runs PostOpen, which builds the fields once per form instance and then
 * either blanks them for a new record or loads the parent list's selected record through
 * ReadRecord. Edits are tracked per field and saved by WriteRecord, which runs before closing,
 * before moving with the arrow buttons and before toggling empty fields. The parent RecList
 * supplies the current row index and device ID and is told of each add, edit or delete so its
 * table stays in step.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.WindowsCE.Forms;

namespace EndNote
{
	/// <summary>
	/// Summary description for Record.
	/// </summary>
	public class Record : System.Windows.Forms.Form
	{
		/// <summary>
		/// Device ID of the shown record, passed to the database and parent list calls; PostOpen
		/// resets it to -1 before a new record.
		/// </summary>
		private int m_curDeviceId;
		private RecList m_parentForm;
		private SQLDB m_sqlDB;
		private bool m_newRecord;
		/// <summary>
		/// Static, so every Record instance shares one value; set through CurrentFocusedField and
		/// cleared in PostOpen, and read by GetActiveTextBox to route menu edits.
		/// </summary>
		private static ExpandingTextField m_currentField;
		/// <summary>
		/// Reference type in the services numbering (the result of XlatENToServices), not the EN
		/// numbering the combo box names map to.
		/// </summary>
		private int m_curRecRefTypeID;
		/// <summary>
		/// Snapshot of m_curRecRefTypeID taken when a record is read or started; WriteRecord counts
		/// a difference between the two as a change.
		/// </summary>
		private int m_lastReadRefTypeID;
		private bool m_bCancelled;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Panel pnlRecHeader;
		private System.Windows.Forms.Label lblLine1;
		private System.Windows.Forms.Label lblSummaryRecHeader;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tpgSummary;
		private System.Windows.Forms.TabPage tpgNotes;
		private System.Windows.Forms.Panel pnlNotesHeader;
		private System.Windows.Forms.Label lblLine;
		private System.Windows.Forms.Label lblNotesRecHeader;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.MenuItem mnuMenu;
		private System.Windows.Forms.MenuItem miUndo;
		private System.Windows.Forms.MenuItem miSep1;
		private System.Windows.Forms.MenuItem miDeleteRef;
		private System.Windows.Forms.MenuItem miSep2;
		private System.Windows.Forms.MenuItem miCut;
		private System.Windows.Forms.MenuItem miCopy;
		private System.Windows.Forms.MenuItem miPaste;
		private System.Windows.Forms.MenuItem miClear;
		private System.Windows.Forms.MenuItem miSelectAll;
		private System.Windows.Forms.Panel pnlScroll;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbRefType;
		private System.Windows.Forms.Label lblRefType;
		private System.Windows.Forms.Label lblWhiteLine;
		/// <summary>
		/// Last combo box choice handled, so a repeated SelectedIndexChanged for the same name does
		/// not relabel the fields again.
		/// </summary>
		private string m_prevRefType = "";
		private System.Windows.Forms.PictureBox btnRight;
		private System.Windows.Forms.PictureBox btnLeft;
		private System.Windows.Forms.Panel pnlBetweenArrows;
		private System.Windows.Forms.TextBox fldNotes;
		private System.Windows.Forms.ContextMenu mnuCx;
		private System.Windows.Forms.MenuItem miCxUndo;
		private System.Windows.Forms.MenuItem miCxCopy;
		private System.Windows.Forms.MenuItem miCxPaste;
		private System.Windows.Forms.MenuItem miCxCut;
		private System.Windows.Forms.MenuItem miCxClear;
		private System.Windows.Forms.MenuItem miCxSelAll;
		private System.Windows.Forms.MenuItem miShowEmpty;
		/// <summary>
		/// Fields are generated only on the first PostOpen of this form instance; later opens reuse
		/// the same controls.
		/// </summary>
		private bool m_bFirstTime = true;
		private System.Windows.Forms.Timer tmrPostOpen;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;

		/// <summary>
		/// Only fills the reference type list here; no record is loaded until ShowWindow's timer
		/// fires PostOpen.
		/// </summary>
		public Record(RecList parent, ref SQLDB sqldb)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Cursor.Current = Cursors.WaitCursor;

			this.m_parentForm = parent;
			this.m_sqlDB = sqldb;
			miShowEmpty.Checked = Utils.ShowEmptyFields;
			foreach (string refType in RefTypeTable.GetRefTypeNames())
			{
				cmbRefType.Items.Add(refType);
			}

			Cursor.Current = Cursors.Default;

		}

		/// <summary>
		/// ShowDialog blocks until the form closes, and the timer only ticks once its message loop
		/// runs, so the form appears with the placeholder header and disabled controls before
		/// PostOpen loads anything.
		/// </summary>
		public void ShowWindow(bool newRecord)
		{
			EnableFields(false);
			m_newRecord = newRecord;
			if (newRecord == true)
			{
				lblSummaryRecHeader.Text = "Generating Fields...";
			}
			else
			{
				lblSummaryRecHeader.Text = "Loading Record...";
			}
			tmrPostOpen.Interval = Utils.gcPostOpenWait;
			tmrPostOpen.Enabled = true;
			base.ShowDialog();
		}

		private void PostOpen()
		{
			Cursor.Current = Cursors.WaitCursor;
			// Called directly so the tab control is sized for the input panel's state at open
			// time, not only when it later changes.
			inputPanel1_EnabledChanged(inputPanel1, null);
			if (m_bFirstTime)
			{
				GenerateFields();
				m_bFirstTime = false;
			}
			m_curDeviceId = -1;
			m_currentField = null;
			m_bCancelled = false;

			if (m_newRecord == true)
			{
				NewRecord();
			}
			else
			{
				// m_curDeviceId is the ID passed to GetRecordByID, UpdateRecordByID and
				// SetRecDeleted. It stays -1 for a new record.
				m_curDeviceId = m_parentForm.SelectedDeviceId;
				ReadRecord(m_curDeviceId);
			}
			tabControl1.SelectedIndex = 0;
			SetArrowsVisible();
			EnableFields(true);
			Cursor.Current = Cursors.Default;
		}

		private void Record_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Two options.
			// 1.) If m_bCancelled saved us from writing records, bail
			// 2.) If someone clicks the "Close" [X] button on the window, intercept this
			// event and write the record if it has changed and the user is OK with that.
			if (!m_bCancelled)
			{
				// WriteRecord also returns Cancel for a failed validation or database error, so
				// those keep the form open too; a No answer lets it close without saving.
				if (DialogResult.Cancel == WriteRecord(m_curDeviceId, true))
				{
					e.Cancel = true;
					return;
				}
			}
			e.Cancel = false;
		}

		private void EnableFields(bool enableFlag)
		{
			cmbRefType.Enabled = enableFlag;
			btnLeft.Enabled = enableFlag;
			btnRight.Enabled = enableFlag;
			mnuCancel.Enabled = enableFlag;
			mnuMenu.Enabled = enableFlag;
			tabControl1.Enabled = enableFlag;
		}

		/// <summary>
		/// Example with 5 rows: at index 0 only the right arrow shows, at index 4 only the left, at
		/// 1 to 3 both. A negative index leaves both arrows as they were.
		/// </summary>
		private void SetArrowsVisible()
		{
			if (m_newRecord)
			{
				// Hide arrows.
				btnLeft.Visible = false;
				btnRight.Visible = false;
				return;
			}
			if (m_parentForm.DataTableIndex < 0)
			{
				return;
			}
			if (m_parentForm.DataTableIndex == 0)
			{
				btnLeft.Visible = false;
			}
			else
			{
				btnLeft.Visible = true;
			}
			if (m_parentForm.DataTableIndex == m_parentForm.DataTableRows - 1)
			{
				btnRight.Visible = false;
			}
			else
			{
				btnRight.Visible = true;
			}
		}

		/// <summary>
		/// Write-only; the only setter call shown here is fldNotes_GotFocus, which passes the
		/// hidden notes field.
		/// </summary>
		public static ExpandingTextField CurrentFocusedField
		{
			set
			{
				m_currentField = value;
			}
		}

		// Returns empty string if no text is in the paste buffer.
		private string GetTextFromClipboard()
		{
			IDataObject data = Clipboard.GetDataObject();
			string clipString = "";

			if (data != null && data.GetDataPresent(DataFormats.Text, true))
			{
				clipString = (string) data.GetData(DataFormats.Text, true);
			}
			return clipString;
		}

		// Do we have valid Text to paste.
		private bool CanPaste
		{
			get
			{
				string clipString = GetTextFromClipboard();
				// Reads the clipboard on every get, so UpdateMenus reads it twice per popup.
				return clipString.Length > 0;
			}
		}

		/// <summary>
		/// Runs when either the main menu or the context menu pops up, enabling the edit items only
		/// while the routed text box has focus; Show Empty Fields is enabled only on the Summary
		/// tab (index 0).
		/// </summary>
		private void UpdateMenus()
		{
			bool hasFocus = false;
			bool canUndo = false;
			TextBox activeField = GetActiveTextBox();
			if (activeField != null)
			{
				if (activeField.Focused)
				{
					hasFocus = true;
				}
				canUndo = activeField.CanUndo;
			}
			if (tabControl1.SelectedIndex == 0)
			{
				miShowEmpty.Enabled = true;
			}
			else
			{
				miShowEmpty.Enabled = false;
			}
			if (hasFocus)
			{
				miUndo.Enabled = canUndo;
				miCxUndo.Enabled = canUndo;
				miCut.Enabled = true;
				miCxCut.Enabled = true;
				miCopy.Enabled = true;
				miCxCopy.Enabled = true;
				miClear.Enabled = true;
				miCxClear.Enabled = true;
				miSelectAll.Enabled = true;
				miCxSelAll.Enabled = true;
				miPaste.Enabled = CanPaste;
				miCxPaste.Enabled = CanPaste;
			}
			else
			{
				miUndo.Enabled = false;
				miCxUndo.Enabled = false;
				miCut.Enabled = false;
				miCxCut.Enabled = false;
				miCopy.Enabled = false;
				miCxCopy.Enabled = false;
				miClear.Enabled = false;
				miCxClear.Enabled = false;
				miSelectAll.Enabled = false;
				miCxSelAll.Enabled = false;
				miPaste.Enabled = false;
				miCxPaste.Enabled = false;
			}
		}
		
		/// <summary>
		/// Returns Yes when nothing changed or the save succeeded, No when the user declined to
		/// save, and Cancel on failed validation, a database error or the user's Cancel. With
		/// promptFirst false and changes present, it saves without asking.
		/// </summary>
		private DialogResult WriteRecord(int deviceId, bool promptFirst)
		{
			string authors = "";
			string year = "";
			string title = "";
			DialogResult result = DialogResult.Yes;
			bool noticeChanged = false;
			Dictionary<int, string> curRecord = new Dictionary<int, string>();

			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					if (((ExpandingTextField)child).FieldId == (int)Utils.FieldIDs.fAUTHOR)
					{
						authors = ((ExpandingTextField)child).Text;
					}
					if (((ExpandingTextField)child).FieldId == (int)Utils.FieldIDs.fYEAR)
					{
						year = ((ExpandingTextField)child).Text;
					}
					if (((ExpandingTextField)child).FieldId == (int)Utils.FieldIDs.fTITLE)
					{
						title = ((ExpandingTextField)child).Text;
					}
					// Only fields whose TextChanged flag is set go into curRecord, so an update
					// sends just the edited fields; editing only the year sends one key. Author,
					// year and title are read whether changed or not, for validation and the
					// parent's row.
					if (((ExpandingTextField)child).TextChanged)
					{
						noticeChanged = true;
						curRecord[((ExpandingTextField)child).FieldId]
							= ((ExpandingTextField)child).Text;
					}
				}
			}
			// A changed reference type is sent in services numbering even when no text field
			// changed.
			if (m_curRecRefTypeID != m_lastReadRefTypeID)
			{
				curRecord[(int)Utils.FieldIDs.fREFERENCE_TYPE] = m_curRecRefTypeID.ToString();
				noticeChanged = true;
			}

			if (noticeChanged)
			{
				// Checks the current text, not just edited fields: a record whose author, year and
				// title are all empty can't be saved, whatever else changed.
				if (authors.Equals("") && year.Equals("") && title.Equals(""))
				{
					MessageBox.Show("Unable to Save.  Record must contain a valid Author, Title, or Year.");
					return DialogResult.Cancel;
				}
				else
				{
					// Code to allow NO prompt.
					if (promptFirst)
					{
						result = MessageBox.Show("The current record has been modified.  Do you wish to save changes?",
							"Record Changed",
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button3);
					}
					if (result == DialogResult.Yes)
					{
						// For a new record the type is always written, recomputed from the combo
						// box with the same EN-to-services translation used for m_curRecRefTypeID.
						if (m_newRecord == true)
						{
							string refTypeName = (string)cmbRefType.SelectedItem;
							int enRefType = RefTypeTable.RefTypeIDFromName(refTypeName);
							string servicesRefType = RefTypeTable.XlatENToServices(enRefType).ToString();
							curRecord[(int)Utils.FieldIDs.fREFERENCE_TYPE] = servicesRefType;
							// AddRecord fills newRecID through the ref parameter; that ID is what
							// the parent list stores for the new row.
							int newRecID = 0;
							if (!m_sqlDB.AddRecord(curRecord, ref newRecID))
							{
								MessageBox.Show("Error Adding Record.");
								return DialogResult.Cancel;
							}
							m_parentForm.AddDataTableRecord(newRecID, authors, year, title);
						}
						else
						{
							if (!m_sqlDB.UpdateRecordByID(deviceId, curRecord))
							{
								MessageBox.Show("Error Updating Record.");
								return DialogResult.Cancel;
							}
							m_parentForm.EditDataTableRecord(deviceId, authors, year, title);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fires for user picks and also when NewRecord or ReadRecord set SelectedItem in code.
		/// </summary>
		private void cmbRefType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string choice = (string)cmbRefType.SelectedItem;
			if (!m_prevRefType.Equals(choice))
			{
				m_prevRefType = choice;
				int refTypeID = RefTypeTable.RefTypeIDFromName(choice);
				m_curRecRefTypeID = RefTypeTable.XlatENToServices(refTypeID);
				SetFieldsToRefType(refTypeID);
				// A second layout sizes the scroll range from where the last shown or hidden field left the others.
				pnlScroll.PerformLayout();
			}
		}

		/// <summary>
		/// refType is in EN numbering; each field is relabelled with that type's name for its ID,
		/// or hidden when the type has no name for it.
		/// </summary>
		private void SetFieldsToRefType(int refType)
		{
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					string fieldName = RefTypeTable.FieldNameFromID(((ExpandingTextField)child).FieldId, refType);
					// NameInvalid marks a field ID that the ref type does not use; such fields are
					// hidden.
					if (fieldName != RefTypeTable.RefType.NameInvalid)
					{
						((ExpandingTextField)child).Title = fieldName;
						((ExpandingTextField)child).Show();
					}
					else
					{
						((ExpandingTextField)child).Hide();
					}
				}
			}         
		}

		/// <summary>
		/// Controls exist only for rec-number, foreign-key and the IDs returned for type 31, all
		/// created hidden; SetFieldsToRefType later shows the ones a type uses, and SetFieldData
		/// ignores any other ID.
		/// </summary>
		private void GenerateFields()
		{
			removeFields();

			// Populate arrays with the field ID values and names for
			// all fields of Ref Type ID 31.

			ArrayList arrFieldIDs = new ArrayList();
			ArrayList arrFieldNames = new ArrayList();
			RefTypeTable.GetFieldIDs(31, ref arrFieldIDs);
			RefTypeTable.GetFieldNames(31, ref arrFieldNames);
			addField("rec-number", "", (int)Utils.FieldIDs.fRECNUM, true);
			addField("foreign-key", "", (int)Utils.FieldIDs.fFOREIGN_KEYS, true);
			for (int i = 0; i < arrFieldIDs.Count; i++)
			{
				if ((int)arrFieldIDs[i] == (int)Utils.FieldIDs.fNOTES)
				{
					// The notes field is still added below as a hidden field; it holds the value
					// that fldNotes edits are copied into.
					fldNotes.Text = "";
					// Notes field on separate TextBox tab
				}
				addField((string)arrFieldNames[i], "", (int)arrFieldIDs[i], true);
			}
		}

		/// <summary>
		/// Setting SelectedItem may run cmbRefType_SelectedIndexChanged, but the type is applied
		/// again here so the fields match even when the name equals m_prevRefType and the handler
		/// does nothing.
		/// </summary>
		private void NewRecord()
		{
			Cursor.Current = Cursors.WaitCursor;

			pnlScroll.SuspendLayout();
			lblSummaryRecHeader.Text = "<New Record>";
			cmbRefType.SelectedItem = PrefStorage.DefaultReftype;
			SetDefaultValues();
			// All fields of the type stay visible for a new record; menuShowEmpty refuses to
			// toggle while m_newRecord is set.
			miShowEmpty.Checked = true;
			int refTypeID = RefTypeTable.RefTypeIDFromName((string)cmbRefType.SelectedItem);
			SetFieldsToRefType(refTypeID);
			m_curRecRefTypeID = RefTypeTable.XlatENToServices(refTypeID);
			// Both IDs match, so the type alone is not a change; a new record still writes its
			// type when saved.
			m_lastReadRefTypeID = m_curRecRefTypeID;
			pnlScroll.ResumeLayout();
			// A second layout sizes the scroll range from where the first one put the fields.
			pnlScroll.PerformLayout();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// If GetRecordByID returns false, the fields and headers keep whatever they held before.
		/// </summary>
		private void ReadRecord(int deviceId)
		{
			Cursor.Current = Cursors.WaitCursor;

			pnlScroll.SuspendLayout();

			bool hidden;
			Dictionary<int, string> curRecord = new Dictionary<int, string>();

			if (m_sqlDB.GetRecordByID(deviceId, ref curRecord))
			{
				try 
				{
					// Throws, and is caught below, when the type key is missing or its text is not
					// a number that fits in 16 bits.
					m_curRecRefTypeID = Convert.ToInt16(curRecord[(int)Utils.FieldIDs.fREFERENCE_TYPE]);
					m_lastReadRefTypeID = m_curRecRefTypeID;
				}
				catch
				{
					MessageBox.Show("Error.  The Current Record does not have a valid saved Reference Type.");
					pnlScroll.ResumeLayout();
					Cursor.Current = Cursors.Default;
					return;
				}
				// The stored services ID is translated back to EN numbering to find the name to
				// select.
				cmbRefType.SelectedItem = RefTypeTable.RefTypeFromID(RefTypeTable.XlatServicesToEN(m_curRecRefTypeID));
				int refTypeID = RefTypeTable.RefTypeIDFromName((string)cmbRefType.SelectedItem);
				SetFieldsToRefType(refTypeID);

				foreach (int fieldID in curRecord.Keys)
				{
					hidden = false;
					// Empty fields are hidden only when Show Empty Fields is off and a real record
					// is shown; with the option off, an empty Pages value is hidden while a filled
					// Title stays visible.
					if ((deviceId != -1) && (!miShowEmpty.Checked) && (curRecord[fieldID].Length <= 0))
					{
						hidden = true;
					}
					if (fieldID == (int)Utils.FieldIDs.fNOTES)
					{
						hidden = true;
						fldNotes.Text = curRecord[fieldID];
					}
					// loadingRecord true clears the dirty flag, so loaded values are not treated
					// as edits by WriteRecord.
					SetFieldData(fieldID, curRecord[fieldID], hidden, true);
				}
				// The author, year and record number must all be present in curRecord, or the
				// indexer throws.
				string summaryStr = formatHeader(curRecord[(int)Utils.FieldIDs.fAUTHOR], curRecord[(int)Utils.FieldIDs.fYEAR],
					curRecord[(int)Utils.FieldIDs.fRECNUM]);
				lblNotesRecHeader.Text = "Notes:" + summaryStr;
				lblSummaryRecHeader.Text = summaryStr;
			}					
			pnlScroll.ResumeLayout();
			// A second layout sizes the scroll range from where the first one put the fields.
			pnlScroll.PerformLayout();
			Cursor.Current = Cursors.Default;
		}

		// We need to truncate the text for the author.  We can't just cut off the first x chars.
		private string formatHeader(string author, string year, string recnum)
		{
			// Find the first author.
			string[] authors = author.Split('\r');
			// Authors are separated by carriage returns; example: author "Smith, J.\rDoe, A.",
			// year "2001", recnum "12" gives "Smith, J., 2001 #12" when the name fits the 130
			// limit.
			string firstAuthor = authors[0];

			// Truncate if necessary.
			firstAuthor = Utils.TruncateString(firstAuthor, 130, lblSummaryRecHeader.Font);

			// Assemble the formatted header.
			if (year.Length > 0)
			{
				firstAuthor = firstAuthor + ", " + year;
			}
			if (recnum.Length > 0)
			{
				firstAuthor = firstAuthor + " #" + recnum;
			}
			return firstAuthor;
		}


		/// <summary>
		/// Removes all fields on the currently visible Record window (does not do
		/// this for the 'Notes' fields which are the ones you can see when you tap
		/// on the 'Notes' tab.
		/// </summary>
		private void removeFields()
		{
			// Only ExpandingTextField children are removed; the designer's combo box and labels in
			// the panel stay.
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					this.pnlScroll.Controls.Remove(child);
				}
			}
		}

		/// <summary>
		/// Sets all fields on our visible Record window back to empty.  Basically this is
		/// reseting the display for a new record.
		/// </summary>
		private void SetDefaultValues()
		{
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					((ExpandingTextField)child).Text = "";
				}
			}
			fldNotes.Text = "";
		}
		

		/// <summary>
		/// Called by GenerateFields() to dynamically add the fields with their titles
		/// such as 'Title', 'Notes', 'Author', that you see on the UI.  One call to this
		/// method is done for each title. (Like a call for author, a call for notes, etc.)
		/// </summary>
		/// <param name="title">The user-understandable title for the field.</param>
		/// <param name="text">The text prepopulated (if any) in the field.</param>
		/// <param name="fieldID">The unique EndNote ID for a single field.</param>
		/// <param name="hidden">Should this field be hidden or displayed?</param>
		private void addField(string title, string text, int fieldID, bool hidden)
		{
			ExpandingTextField newField = new ExpandingTextField(title, text, fieldID);
			newField.SetContextMenu(ref mnuCx);
			// Fields whose mode is "H" are created but never added to the panel, so the lookups by
			// field ID never find them.
			if (RefTypeTable.RefType.XMLMap.GetModeForFieldID(fieldID) != "H")
			{
				pnlScroll.Controls.Add(newField);
				if (hidden)
				{
					newField.Hide();
				}
			}
		}

		private void Record_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Both paint handlers clear the wait cursor, so it ends once the form redraws.
			Cursor.Current = Cursors.Default;
		}

		private void pnlScroll_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		// Gets called when the left arrow is tapped.  Displays the record where the User
		// currently was an index back from the current.
		private void doPrevRecord(object sender, System.EventArgs e)
		{
			if (m_parentForm.DataTableIndex > 0)
			{
				// Saving or dismissing comes first; Cancel leaves the user on the current record.
				if (DialogResult.Cancel == WriteRecord(m_curDeviceId, true))
				{
					return;
				}
				m_parentForm.DataTableIndex --;
				SetArrowsVisible();
				// Read after the index changes, so it names the record at the new position.
				m_curDeviceId = m_parentForm.SelectedDeviceId;
				ReadRecord(m_curDeviceId);
				// After moving back there is always a record after this one, so the right arrow is
				// shown.
				btnRight.Visible = true;
			}
		}

		// Gets called when the right arrow is tapped.  Displays the record where the User
		// currently was an index forward from the current. 
		private void doNextRecord(object sender, System.EventArgs e)
		{
			if (m_parentForm.DataTableIndex < m_parentForm.DataTableRows - 1)
			{
				if (DialogResult.Cancel == WriteRecord(m_curDeviceId, true))
				{
					return;
				}
				m_parentForm.DataTableIndex ++;
				SetArrowsVisible();
				m_curDeviceId = m_parentForm.SelectedDeviceId;
				ReadRecord(m_curDeviceId);
				btnLeft.Visible = true;
			}
		}

		// Gets called by menu item 'Delete Reference'.
		private void doDeleteReference(object sender, System.EventArgs e)
		{
			// A new record has nothing stored yet, so it is only closed.
			if (!m_newRecord)
			{
				m_sqlDB.SetRecDeleted(m_curDeviceId);
				m_parentForm.DeleteDataTableRecord(m_curDeviceId);
			}
			// Set before Close so Record_Closing skips the save prompt.
			m_bCancelled = true;
			Close(); // No need to prompt to save if we're deleting.
		}

		// Gets called by menu item 'Cancel'
		private void doCancel(object sender, System.EventArgs e)
		{
			m_bCancelled = true;
			Close();
		}

		private void mnuCx_Popup(object sender, System.EventArgs e)
		{
			UpdateMenus();
		}

		private void mnuMenu_Popup(object sender, System.EventArgs e)
		{
			UpdateMenus();
		}

		/// <summary>
		/// Copies the selected text from the active window to the System Clipboard.
		/// </summary>
		/// <param name="txtTemp">The textBox to copy selected text from.</param>
		/// <param name="cut">If true, removed the selection from the edited text.</param>
		private void CopyFromTextBox(TextBox txtTemp, bool cut)
		{
			// With no selection the whole text is copied, and for Cut cleared.
			if (txtTemp.SelectionLength > 0)
			{
				Clipboard.SetDataObject(txtTemp.SelectedText);
				if (cut)
				{
					txtTemp.SelectedText = string.Empty;
				}
			}
			else
			{
				Clipboard.SetDataObject(txtTemp.Text);
				if (cut)
				{
					txtTemp.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Pastes the text from the System Clipboard into the TextBox.
		/// </summary>
		/// <param name="txtTemp">The TextBox to paste the text into.</param>
		private void PasteClipboard(TextBox txtTemp)
		{
			// Deletes the selection first, then inserts the clipboard text at the caret.
			txtTemp.SelectedText = string.Empty;
			txtTemp.Text = txtTemp.Text.Insert(txtTemp.SelectionStart, GetTextFromClipboard());
		}

		/// <summary>
		/// Re-directs a general Cut/Copy/Paste/etc that doesn't know where to send the
		/// actual edit operation.
		/// </summary>
		private TextBox GetActiveTextBox()
		{
			// For the notes field, edits go to the fldNotes box on the Notes tab rather than the
			// hidden field's own box.
			if (m_currentField != null)
			{
				if (m_currentField.FieldId == (int)Utils.FieldIDs.fNOTES)
				{
					return fldNotes;
				}
				else
				{
					return m_currentField.GetActiveTextBox();
				}
			}
			return null;
		}

		#region Menu Callbacks
		private void menuCut_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null)
			{
				CopyFromTextBox(txtTemp, true);
			}
		}
		
		private void menuCopy_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null)
			{
				CopyFromTextBox(txtTemp, false);
			}
		}

		private void menuPaste_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null)
			{
				PasteClipboard(txtTemp);
			}
		}

		private void menuClear_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null)
			{
				// Clears the whole text, not only the selection.
				txtTemp.Text = "";
			}
		}

		private void menuSelectAll_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null)
			{
				txtTemp.SelectAll();
			}
		}

		private void menuUndo_Click(object sender, System.EventArgs e)
		{
			TextBox txtTemp = GetActiveTextBox();
			if (txtTemp != null && txtTemp.CanUndo)
			{
				txtTemp.Undo();
			}
		}

		private void menuShowEmpty_Click(object sender, System.EventArgs e)
		{
			if (m_newRecord)
			{
				MessageBox.Show("Unable to hide fields for a new record.  Save the record and try again.");
				return;
			}
			// The record is read again below, so pending changes are saved or dismissed first.
			if (DialogResult.Cancel == WriteRecord(m_curDeviceId, true))
			{
				return;
			}
			miShowEmpty.Checked = !miShowEmpty.Checked;
			// Stored in Utils.ShowEmptyFields, which the constructor reads for the next Record
			// form.
			Utils.ShowEmptyFields = miShowEmpty.Checked;
			ReadRecord(m_curDeviceId);
		}
		#endregion

		// Avoid loops with Text loaded does not cause dirty text flag.
		private void SetFieldData(int fieldId, string text, bool hidden, bool loadingRecord)
		{
			// Updates only the first control with the ID; an ID with no control is ignored.
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					if (((ExpandingTextField)child).FieldId == fieldId)
					{
						((ExpandingTextField)child).Text = text;
						if (hidden)
						{
							((ExpandingTextField)child).Hide();
						}
						else
						{
							((ExpandingTextField)child).Show();
						}
						if (loadingRecord)
						{
							((ExpandingTextField)child).TextChanged = false;
						}
						return;
					}
				}
			}            

		}

		private string GetFieldData(int fieldId)
		{
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					if (((ExpandingTextField)child).FieldId == fieldId)
					{
						return ((ExpandingTextField)child).Text;
					}
				}
			}
			// Also returns "" when no control has the ID, the same as an empty field.
			return "";
		}

		private ExpandingTextField GetNotesField()
		{
			foreach (Control child in this.pnlScroll.Controls)
			{
				if (child is ExpandingTextField)
				{
					if (((ExpandingTextField)child).FieldId == (int)Utils.FieldIDs.fNOTES)
					{
						return ((ExpandingTextField)child);
					}
				}
			}
			// Null when notes was not added; then GetActiveTextBox returns null and the edit menu
			// items stay disabled.
			return null;
		}

		private void fldNotes_LostFocus(object sender, System.EventArgs e)
		{
			// Also wired to fldNotes.TextChanged, so every keystroke copies the notes text into
			// the hidden field, marking it changed for WriteRecord.
			SetFieldData((int)Utils.FieldIDs.fNOTES, fldNotes.Text, true, false);
		}

		private void fldNotes_GotFocus(object sender, System.EventArgs e)
		{
			CurrentFocusedField = GetNotesField();
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 is the Notes tab.
			if (tabControl1.SelectedIndex == 1)
			{
				fldNotes.Focus();
			}
			else
			{
				// Editing notes hides field 23 while Summary is away, so its scroll range is sized again.
				pnlScroll.PerformLayout();
			}
		}

		private void tmrPostOpen_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so PostOpen runs once per ShowWindow.
			tmrPostOpen.Enabled = false;
			PostOpen();
		}

		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Example: a client height of 268 with a visible input panel 80 high leaves the
				// tab control 188 high; any exception here is ignored and the size is left
				// unchanged.
				Size size = this.ClientSize;
				if (inputPanel1.Enabled == true)
				{
					size.Height = size.Height - inputPanel1.Bounds.Height;
				}
				tabControl1.Size = size;
			}
			catch
			{
			}
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Lays out both tabs and menus; the main menu and context menu items share the same click
		/// handlers, and fldNotes routes both TextChanged and LostFocus to fldNotes_LostFocus.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Record));
			this.pnlBetweenArrows = new System.Windows.Forms.Panel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuCancel = new System.Windows.Forms.MenuItem();
			this.mnuMenu = new System.Windows.Forms.MenuItem();
			this.miUndo = new System.Windows.Forms.MenuItem();
			this.miSep1 = new System.Windows.Forms.MenuItem();
			this.miDeleteRef = new System.Windows.Forms.MenuItem();
			this.miSep2 = new System.Windows.Forms.MenuItem();
			this.miCut = new System.Windows.Forms.MenuItem();
			this.miCopy = new System.Windows.Forms.MenuItem();
			this.miPaste = new System.Windows.Forms.MenuItem();
			this.miClear = new System.Windows.Forms.MenuItem();
			this.miSelectAll = new System.Windows.Forms.MenuItem();
			this.miShowEmpty = new System.Windows.Forms.MenuItem();
			this.pnlRecHeader = new System.Windows.Forms.Panel();
			this.btnLeft = new System.Windows.Forms.PictureBox();
			this.btnRight = new System.Windows.Forms.PictureBox();
			this.lblSummaryRecHeader = new System.Windows.Forms.Label();
			this.lblLine1 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpgSummary = new System.Windows.Forms.TabPage();
			this.pnlScroll = new System.Windows.Forms.Panel();
			this.mnuCx = new System.Windows.Forms.ContextMenu();
			this.miCxUndo = new System.Windows.Forms.MenuItem();
			this.miCxCopy = new System.Windows.Forms.MenuItem();
			this.miCxPaste = new System.Windows.Forms.MenuItem();
			this.miCxCut = new System.Windows.Forms.MenuItem();
			this.miCxClear = new System.Windows.Forms.MenuItem();
			this.miCxSelAll = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.lblWhiteLine = new System.Windows.Forms.Label();
			this.cmbRefType = new System.Windows.Forms.ComboBox();
			this.lblRefType = new System.Windows.Forms.Label();
			this.tpgNotes = new System.Windows.Forms.TabPage();
			this.fldNotes = new System.Windows.Forms.TextBox();
			this.pnlNotesHeader = new System.Windows.Forms.Panel();
			this.lblLine = new System.Windows.Forms.Label();
			this.lblNotesRecHeader = new System.Windows.Forms.Label();
			this.tmrPostOpen = new System.Windows.Forms.Timer();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.pnlRecHeader.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tpgSummary.SuspendLayout();
			this.pnlScroll.SuspendLayout();
			this.tpgNotes.SuspendLayout();
			this.pnlNotesHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlBetweenArrows
			// 
			this.pnlBetweenArrows.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlBetweenArrows.Location = new System.Drawing.Point(215, 0);
			this.pnlBetweenArrows.Name = "pnlBetweenArrows";
			this.pnlBetweenArrows.Size = new System.Drawing.Size(9, 19);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuCancel);
			this.mainMenu1.MenuItems.Add(this.mnuMenu);
			// 
			// mnuCancel
			// 
			this.mnuCancel.Text = "Cancel";
			this.mnuCancel.Click += new System.EventHandler(this.doCancel);
			// 
			// mnuMenu
			// 
			this.mnuMenu.MenuItems.Add(this.miUndo);
			this.mnuMenu.MenuItems.Add(this.miSep1);
			this.mnuMenu.MenuItems.Add(this.miDeleteRef);
			this.mnuMenu.MenuItems.Add(this.miSep2);
			this.mnuMenu.MenuItems.Add(this.miCut);
			this.mnuMenu.MenuItems.Add(this.miCopy);
			this.mnuMenu.MenuItems.Add(this.miPaste);
			this.mnuMenu.MenuItems.Add(this.miClear);
			this.mnuMenu.MenuItems.Add(this.miSelectAll);
			this.mnuMenu.MenuItems.Add(this.miShowEmpty);
			this.mnuMenu.Text = "Menu";
			this.mnuMenu.Popup += new System.EventHandler(this.mnuMenu_Popup);
			// 
			// miUndo
			// 
			this.miUndo.Text = "Undo";
			this.miUndo.Click += new System.EventHandler(this.menuUndo_Click);
			// 
			// miSep1
			// 
			this.miSep1.Text = "-";
			// 
			// miDeleteRef
			// 
			this.miDeleteRef.Text = "Delete Reference";
			this.miDeleteRef.Click += new System.EventHandler(this.doDeleteReference);
			// 
			// miSep2
			// 
			this.miSep2.Text = "-";
			// 
			// miCut
			// 
			this.miCut.Text = "Cut";
			this.miCut.Click += new System.EventHandler(this.menuCut_Click);
			// 
			// miCopy
			// 
			this.miCopy.Text = "Copy";
			this.miCopy.Click += new System.EventHandler(this.menuCopy_Click);
			// 
			// miPaste
			// 
			this.miPaste.Text = "Paste";
			this.miPaste.Click += new System.EventHandler(this.menuPaste_Click);
			// 
			// miClear
			// 
			this.miClear.Text = "Clear";
			this.miClear.Click += new System.EventHandler(this.menuClear_Click);
			// 
			// miSelectAll
			// 
			this.miSelectAll.Text = "Select All";
			this.miSelectAll.Click += new System.EventHandler(this.menuSelectAll_Click);
			// 
			// miShowEmpty
			// 
			this.miShowEmpty.Checked = true;
			this.miShowEmpty.Text = "Show Empty Fields";
			this.miShowEmpty.Click += new System.EventHandler(this.menuShowEmpty_Click);
			// 
			// pnlRecHeader
			// 
			this.pnlRecHeader.Controls.Add(this.btnLeft);
			this.pnlRecHeader.Controls.Add(this.pnlBetweenArrows);
			this.pnlRecHeader.Controls.Add(this.btnRight);
			this.pnlRecHeader.Controls.Add(this.lblSummaryRecHeader);
			this.pnlRecHeader.Controls.Add(this.lblLine1);
			this.pnlRecHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlRecHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlRecHeader.Name = "pnlRecHeader";
			this.pnlRecHeader.Size = new System.Drawing.Size(240, 21);
			// 
			// btnLeft
			// 
			this.btnLeft.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnLeft.Image")));
			this.btnLeft.Location = new System.Drawing.Point(199, 0);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.Size = new System.Drawing.Size(16, 19);
			this.btnLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.btnLeft.Click += new System.EventHandler(this.doPrevRecord);
			// 
			// btnRight
			// 
			this.btnRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRight.Image")));
			this.btnRight.Location = new System.Drawing.Point(224, 0);
			this.btnRight.Name = "btnRight";
			this.btnRight.Size = new System.Drawing.Size(16, 19);
			this.btnRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.btnRight.Click += new System.EventHandler(this.doNextRecord);
			// 
			// lblSummaryRecHeader
			// 
			this.lblSummaryRecHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblSummaryRecHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.lblSummaryRecHeader.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblSummaryRecHeader.Location = new System.Drawing.Point(0, 0);
			this.lblSummaryRecHeader.Name = "lblSummaryRecHeader";
			this.lblSummaryRecHeader.Size = new System.Drawing.Size(240, 19);
			this.lblSummaryRecHeader.Text = "summRecHeader";
			// 
			// lblLine1
			// 
			this.lblLine1.BackColor = System.Drawing.SystemColors.Highlight;
			this.lblLine1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblLine1.Location = new System.Drawing.Point(0, 19);
			this.lblLine1.Name = "lblLine1";
			this.lblLine1.Size = new System.Drawing.Size(240, 2);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl1.Controls.Add(this.tpgSummary);
			this.tabControl1.Controls.Add(this.tpgNotes);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.None;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			this.tabControl1.TabIndex = 1;
			this.tabControl1.Tag = "";
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tpgSummary
			// 
			this.tpgSummary.Controls.Add(this.pnlScroll);
			this.tpgSummary.Controls.Add(this.pnlRecHeader);
			this.tpgSummary.Location = new System.Drawing.Point(0, 0);
			this.tpgSummary.Name = "tpgSummary";
			this.tpgSummary.Size = new System.Drawing.Size(240, 245);
			this.tpgSummary.Text = "Summary";
			// 
			// pnlScroll
			// 
			this.pnlScroll.AutoScroll = true;
			this.pnlScroll.ContextMenu = this.mnuCx;
			this.pnlScroll.Controls.Add(this.label1);
			this.pnlScroll.Controls.Add(this.lblWhiteLine);
			this.pnlScroll.Controls.Add(this.cmbRefType);
			this.pnlScroll.Controls.Add(this.lblRefType);
			this.pnlScroll.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlScroll.Location = new System.Drawing.Point(0, 21);
			this.pnlScroll.Name = "pnlScroll";
			this.pnlScroll.Size = new System.Drawing.Size(240, 224);
			this.pnlScroll.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlScroll_Paint);
			// 
			// mnuCx
			// 
			this.mnuCx.MenuItems.Add(this.miCxUndo);
			this.mnuCx.MenuItems.Add(this.miCxCopy);
			this.mnuCx.MenuItems.Add(this.miCxPaste);
			this.mnuCx.MenuItems.Add(this.miCxCut);
			this.mnuCx.MenuItems.Add(this.miCxClear);
			this.mnuCx.MenuItems.Add(this.miCxSelAll);
			this.mnuCx.Popup += new System.EventHandler(this.mnuCx_Popup);
			// 
			// miCxUndo
			// 
			this.miCxUndo.Text = "Undo";
			this.miCxUndo.Click += new System.EventHandler(this.menuUndo_Click);
			// 
			// miCxCopy
			// 
			this.miCxCopy.Text = "Copy";
			this.miCxCopy.Click += new System.EventHandler(this.menuCopy_Click);
			// 
			// miCxPaste
			// 
			this.miCxPaste.Text = "Paste";
			this.miCxPaste.Click += new System.EventHandler(this.menuPaste_Click);
			// 
			// miCxCut
			// 
			this.miCxCut.Text = "Cut";
			this.miCxCut.Click += new System.EventHandler(this.menuCut_Click);
			// 
			// miCxClear
			// 
			this.miCxClear.Text = "Clear";
			this.miCxClear.Click += new System.EventHandler(this.menuClear_Click);
			// 
			// miCxSelAll
			// 
			this.miCxSelAll.Text = "Select All";
			this.miCxSelAll.Click += new System.EventHandler(this.menuSelectAll_Click);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.Highlight;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 2);
			// 
			// lblWhiteLine
			// 
			this.lblWhiteLine.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblWhiteLine.Location = new System.Drawing.Point(0, 39);
			this.lblWhiteLine.Name = "lblWhiteLine";
			this.lblWhiteLine.Size = new System.Drawing.Size(240, 2);
			// 
			// cmbRefType
			// 
			this.cmbRefType.Dock = System.Windows.Forms.DockStyle.Top;
			this.cmbRefType.Location = new System.Drawing.Point(0, 17);
			this.cmbRefType.Name = "cmbRefType";
			this.cmbRefType.Size = new System.Drawing.Size(240, 22);
			this.cmbRefType.TabIndex = 3;
			this.cmbRefType.SelectedIndexChanged += new System.EventHandler(this.cmbRefType_SelectedIndexChanged);
			// 
			// lblRefType
			// 
			this.lblRefType.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblRefType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.lblRefType.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblRefType.Location = new System.Drawing.Point(0, 0);
			this.lblRefType.Name = "lblRefType";
			this.lblRefType.Size = new System.Drawing.Size(240, 17);
			this.lblRefType.Text = "Reference Type";
			// 
			// tpgNotes
			// 
			this.tpgNotes.Controls.Add(this.fldNotes);
			this.tpgNotes.Controls.Add(this.pnlNotesHeader);
			this.tpgNotes.Location = new System.Drawing.Point(0, 0);
			this.tpgNotes.Name = "tpgNotes";
			this.tpgNotes.Size = new System.Drawing.Size(240, 245);
			this.tpgNotes.Text = "Notes";
			// 
			// fldNotes
			// 
			this.fldNotes.ContextMenu = this.mnuCx;
			this.fldNotes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fldNotes.Location = new System.Drawing.Point(0, 21);
			this.fldNotes.Multiline = true;
			this.fldNotes.Name = "fldNotes";
			this.fldNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.fldNotes.Size = new System.Drawing.Size(240, 224);
			this.fldNotes.TabIndex = 1;
			this.fldNotes.Text = "textBox1";
			this.fldNotes.LostFocus += new System.EventHandler(this.fldNotes_LostFocus);
			this.fldNotes.GotFocus += new System.EventHandler(this.fldNotes_GotFocus);
			this.fldNotes.TextChanged += new System.EventHandler(this.fldNotes_LostFocus);
			// 
			// pnlNotesHeader
			// 
			this.pnlNotesHeader.Controls.Add(this.lblLine);
			this.pnlNotesHeader.Controls.Add(this.lblNotesRecHeader);
			this.pnlNotesHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlNotesHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlNotesHeader.Name = "pnlNotesHeader";
			this.pnlNotesHeader.Size = new System.Drawing.Size(240, 21);
			// 
			// lblLine
			// 
			this.lblLine.BackColor = System.Drawing.SystemColors.Highlight;
			this.lblLine.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblLine.Location = new System.Drawing.Point(0, 19);
			this.lblLine.Name = "lblLine";
			this.lblLine.Size = new System.Drawing.Size(240, 2);
			// 
			// lblNotesRecHeader
			// 
			this.lblNotesRecHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.lblNotesRecHeader.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblNotesRecHeader.Location = new System.Drawing.Point(1, 2);
			this.lblNotesRecHeader.Name = "lblNotesRecHeader";
			this.lblNotesRecHeader.Size = new System.Drawing.Size(152, 14);
			this.lblNotesRecHeader.Text = "notesRecHeader";
			// 
			// tmrPostOpen
			// 
			this.tmrPostOpen.Tick += new System.EventHandler(this.tmrPostOpen_Tick);
			// 
			// inputPanel1
			// 
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			// 
			// Record
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Name = "Record";
			this.Text = "EndNote";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Record_Paint);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Record_Closing);
			this.pnlRecHeader.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tpgSummary.ResumeLayout(false);
			this.pnlScroll.ResumeLayout(false);
			this.tpgNotes.ResumeLayout(false);
			this.pnlNotesHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
