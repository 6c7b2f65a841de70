/*
 * Shows a library's references in a ListView that holds only the rows currently in view, while a
 * separate scroll bar picks which slice of a DataTable's sorted DefaultView is drawn. The
 * constructor shows the form modally, and a one-shot timer then opens the SQL database. After
 * that, PopulateDataTable loads either every record or the search matches, and PopulateListView
 * copies the visible window into the list. The selection is kept as an index into the sorted view,
 * so scrolling, sorting, searching and the public Add/Edit/DeleteDataTableRecord methods all reset
 * or reuse that index and repopulate. Two 300 ms timers delay the find box and the type-ahead
 * search in the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Data.SqlServerCe;

namespace EndNote
{
	/// <summary>
	/// Lists the references of a library.
	/// </summary>
	public class RecList : System.Windows.Forms.Form
	{
		/// <summary>
		/// Number of 300 ms timer ticks with no typing before a search runs or the type-ahead text
		/// is cleared.
		/// </summary>
		const int SEARCH_COUNTDOWN=4;
		const int GRID_FIND_COUNTDOWN=4;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label infoHeading;
		public System.Windows.Forms.ListView lvSummary;
		private System.Windows.Forms.ColumnHeader chAuthor;
		private System.Windows.Forms.ColumnHeader chYear;
		private System.Windows.Forms.ColumnHeader chTitle;
		private System.Windows.Forms.MenuItem mnuOptions;
		private System.Windows.Forms.MenuItem mnuMenu;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem miNewReference;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem miFind;
		private System.Windows.Forms.PictureBox btnFind;
		private System.Windows.Forms.TextBox fldFind;
		private System.Windows.Forms.MenuItem miDBInfo;
		private System.Windows.Forms.MenuItem miDeleteReference;
		private System.Windows.Forms.MenuItem miEdit;
		private System.Windows.Forms.ContextMenu mnuCx;
		private System.Windows.Forms.MenuItem miCxEdit;
		private System.Windows.Forms.MenuItem miCxDelete;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem miCxFind;
		private System.Windows.Forms.Timer tmrPostOpen;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuExit;
		private bool					bFinding=false;
		private SQLDB					m_sqlDB;
		private Record					m_recordView;
		private System.Windows.Forms.VScrollBar vscSummary;
		private System.Windows.Forms.Timer tmrSearch;
		private System.Windows.Forms.Panel lvPanel;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.Timer tmrGridFind;

		private string					m_dbName;

		/// The data-row currently selected in the ListView.
		private DataTable				m_listViewData=null;
		/// <summary>
		/// Index into the sorted DefaultView, not into Rows, of the selected record; -1 means
		/// nothing is selected.
		/// </summary>
		private int						m_selectedDataTableIndex=-1;
		/// <summary>
		/// True while the table holds the full unfiltered record set, so leaving or clearing a
		/// search can reuse it instead of querying again.
		/// </summary>
		private bool					m_allRecordsInDataTable=false;		
		/// <summary>
		/// Stays 0 if measuring fails, and doResize then skips its work.
		/// </summary>
		private float m_listViewRowHeight = 0;
		/// <summary>
		/// The list shows rows Value through Value+m_visibleGridRows inclusive, so it holds one
		/// more item than this count.
		/// </summary>
		private int m_visibleGridRows = 1;
		private enum SelectMode {SelectFirst,SelectLast,SelectCurrentRec};
		/// <summary>
		/// Tells PopulateListView which visible item to select. Key handlers set it only for the
		/// length of one scroll step.
		/// </summary>
		private SelectMode				m_selectionMode=SelectMode.SelectCurrentRec;
		private int m_searchCountDown=0;
		/// <summary>
		/// A DataView sort string such as "author" or "author DESC", saved to preferences on each
		/// change.
		/// </summary>
		private string m_listViewSortColumn = "";
		private int m_gridFindCountDown=0;
		/// <summary>
		/// Letters typed into the grid for type-ahead search. tmrGridFind clears them after a
		/// pause.
		/// </summary>
		private string m_gridFindText="";

		public RecList(string name)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// First, create an empty ListView.
			lvSummary.Items.Clear();

			m_dbName = name;
			infoHeading.Text = m_dbName;
			m_listViewRowHeight = GetListViewRowHeight(lvSummary);

			// The saved sort is applied only once PopulateDataTable has loaded a table.
			m_listViewSortColumn = PrefStorage.SortColumn;
			tmrPostOpen.Interval = Utils.gcPostOpenWait;
			// Opening the database is deferred to the timer so that it starts after ShowDialog has
			// shown the form.
			tmrPostOpen.Enabled = true;
			EnableFields(false);

			// ShowDialog blocks here until the form closes, so the lines after it run at teardown.
			ShowDialog();
			if (m_recordView!=null)
				m_recordView.Dispose();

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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuOptions = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.miDBInfo = new System.Windows.Forms.MenuItem();
			this.mnuMenu = new System.Windows.Forms.MenuItem();
			this.miNewReference = new System.Windows.Forms.MenuItem();
			this.miDeleteReference = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miFind = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.fldFind = new System.Windows.Forms.TextBox();
			this.btnFind = new System.Windows.Forms.PictureBox();
			this.infoHeading = new System.Windows.Forms.Label();
			this.lvSummary = new System.Windows.Forms.ListView();
			this.chAuthor = new System.Windows.Forms.ColumnHeader();
			this.chYear = new System.Windows.Forms.ColumnHeader();
			this.chTitle = new System.Windows.Forms.ColumnHeader();
			this.mnuCx = new System.Windows.Forms.ContextMenu();
			this.miCxEdit = new System.Windows.Forms.MenuItem();
			this.miCxDelete = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miCxFind = new System.Windows.Forms.MenuItem();
			this.tmrPostOpen = new System.Windows.Forms.Timer();
			this.vscSummary = new System.Windows.Forms.VScrollBar();
			this.tmrSearch = new System.Windows.Forms.Timer();
			this.lvPanel = new System.Windows.Forms.Panel();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.tmrGridFind = new System.Windows.Forms.Timer();
			this.panel1.SuspendLayout();
			this.lvPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuOptions);
			this.mainMenu1.MenuItems.Add(this.mnuMenu);
			// 
			// mnuOptions
			// 
			this.mnuOptions.MenuItems.Add(this.miAbout);
			this.mnuOptions.MenuItems.Add(this.miDBInfo);
			this.mnuOptions.Text = "Options";
			// 
			// miAbout
			// 
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.About_Click);
			// 
			// miDBInfo
			// 
			this.miDBInfo.Text = "Database Info";
			this.miDBInfo.Click += new System.EventHandler(this.doInfo);
			// 
			// mnuMenu
			// 
			this.mnuMenu.MenuItems.Add(this.miNewReference);
			this.mnuMenu.MenuItems.Add(this.miDeleteReference);
			this.mnuMenu.MenuItems.Add(this.menuItem8);
			this.mnuMenu.MenuItems.Add(this.miFind);
			this.mnuMenu.MenuItems.Add(this.miEdit);
			this.mnuMenu.MenuItems.Add(this.menuItem1);
			this.mnuMenu.MenuItems.Add(this.mnuExit);
			this.mnuMenu.Text = "Menu";
			this.mnuMenu.Popup += new System.EventHandler(this.mnuMenu_Popup);
			// 
			// miNewReference
			// 
			this.miNewReference.Text = "New Reference";
			this.miNewReference.Click += new System.EventHandler(this.doNewReference);
			// 
			// miDeleteReference
			// 
			this.miDeleteReference.Text = "Delete Reference";
			this.miDeleteReference.Click += new System.EventHandler(this.doDeleteReference);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// miFind
			// 
			this.miFind.Text = "Find";
			this.miFind.Click += new System.EventHandler(this.doFind);
			// 
			// miEdit
			// 
			this.miEdit.Text = "Edit";
			this.miEdit.Click += new System.EventHandler(this.doEditItem);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.doExit);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.fldFind);
			this.panel1.Controls.Add(this.btnFind);
			this.panel1.Controls.Add(this.infoHeading);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 18);
			// 
			// fldFind
			// 
			this.fldFind.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fldFind.Location = new System.Drawing.Point(0, 0);
			this.fldFind.Name = "fldFind";
			this.fldFind.Size = new System.Drawing.Size(224, 21);
			this.fldFind.TabIndex = 3;
			this.fldFind.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DoFindUpdate);
			// 
			// btnFind
			// 
			this.btnFind.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnFind.Location = new System.Drawing.Point(224, 0);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(16, 18);
			this.btnFind.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.btnFind.Click += new System.EventHandler(this.doFind);
			// 
			// infoHeading
			// 
			this.infoHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			this.infoHeading.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.infoHeading.Location = new System.Drawing.Point(0, 0);
			this.infoHeading.Name = "infoHeading";
			this.infoHeading.Size = new System.Drawing.Size(213, 16);
			this.infoHeading.Text = "dbName";
			// 
			// lvSummary
			// 
			this.lvSummary.Activation = System.Windows.Forms.ItemActivation.TwoClick;
			this.lvSummary.Columns.Add(this.chAuthor);
			this.lvSummary.Columns.Add(this.chYear);
			this.lvSummary.Columns.Add(this.chTitle);
			this.lvSummary.ContextMenu = this.mnuCx;
			this.lvSummary.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSummary.FullRowSelect = true;
			listViewItem1.Text = "1";
			listViewItem1.SubItems.Add("two");
			listViewItem1.SubItems.Add("three");
			listViewItem2.Text = "2";
			listViewItem2.SubItems.Add("22");
			listViewItem2.SubItems.Add("23");
			listViewItem3.Text = "3";
			listViewItem3.SubItems.Add("32");
			listViewItem3.SubItems.Add("33");
			this.lvSummary.Items.Add(listViewItem1);
			this.lvSummary.Items.Add(listViewItem2);
			this.lvSummary.Items.Add(listViewItem3);
			this.lvSummary.Location = new System.Drawing.Point(0, 0);
			this.lvSummary.Name = "lvSummary";
			this.lvSummary.Size = new System.Drawing.Size(227, 250);
			this.lvSummary.TabIndex = 1;
			this.lvSummary.View = System.Windows.Forms.View.Details;
			this.lvSummary.ItemActivate += new System.EventHandler(this.doEditItem);
			this.lvSummary.SelectedIndexChanged += new System.EventHandler(this.lvSummary_SelectedIndexChanged);
			this.lvSummary.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvSummary_KeyDown);
			this.lvSummary.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvSummary_ColumnClick);
			this.lvSummary.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lvSummary_KeyPress);
			// 
			// chAuthor
			// 
			this.chAuthor.Text = "Author";
			this.chAuthor.Width = 70;
			// 
			// chYear
			// 
			this.chYear.Text = "Year";
			this.chYear.Width = 46;
			// 
			// chTitle
			// 
			this.chTitle.Text = "Title";
			this.chTitle.Width = 107;
			// 
			// mnuCx
			// 
			this.mnuCx.MenuItems.Add(this.miCxEdit);
			this.mnuCx.MenuItems.Add(this.miCxDelete);
			this.mnuCx.MenuItems.Add(this.menuItem3);
			this.mnuCx.MenuItems.Add(this.miCxFind);
			this.mnuCx.Popup += new System.EventHandler(this.mnuCx_Popup);
			// 
			// miCxEdit
			// 
			this.miCxEdit.Text = "Edit";
			this.miCxEdit.Click += new System.EventHandler(this.doEditItem);
			// 
			// miCxDelete
			// 
			this.miCxDelete.Text = "Delete Reference";
			this.miCxDelete.Click += new System.EventHandler(this.doDeleteReference);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// miCxFind
			// 
			this.miCxFind.Text = "Find";
			this.miCxFind.Click += new System.EventHandler(this.doFind);
			// 
			// tmrPostOpen
			// 
			this.tmrPostOpen.Tick += new System.EventHandler(this.tmrPostOpen_Tick);
			// 
			// vscSummary
			// 
			this.vscSummary.Dock = System.Windows.Forms.DockStyle.Right;
			this.vscSummary.Location = new System.Drawing.Point(227, 0);
			this.vscSummary.Name = "vscSummary";
			this.vscSummary.Size = new System.Drawing.Size(13, 250);
			this.vscSummary.TabIndex = 3;
			this.vscSummary.ValueChanged += new System.EventHandler(this.vscSummary_ValueChanged);
			// 
			// tmrSearch
			// 
			this.tmrSearch.Interval = 300;
			this.tmrSearch.Tick += new System.EventHandler(this.tmrSearch_Tick);
			// 
			// lvPanel
			// 
			this.lvPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvPanel.Controls.Add(this.lvSummary);
			this.lvPanel.Controls.Add(this.vscSummary);
			this.lvPanel.Location = new System.Drawing.Point(0, 18);
			this.lvPanel.Name = "lvPanel";
			this.lvPanel.Size = new System.Drawing.Size(240, 250);
			// 
			// inputPanel1
			// 
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			// 
			// tmrGridFind
			// 
			this.tmrGridFind.Enabled = true;
			this.tmrGridFind.Interval = 300;
			this.tmrGridFind.Tick += new System.EventHandler(this.tmrGridFind_Tick);
			// 
			// RecList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.lvPanel);
			this.Controls.Add(this.panel1);
			this.Menu = this.mainMenu1;
			this.Name = "RecList";
			this.Text = "EndNote";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.RecList_Paint);
			this.Closed += new System.EventHandler(this.doCloseWindow);
			this.Resize += new System.EventHandler(this.doResize);
			this.panel1.ResumeLayout(false);
			this.lvPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs once from tmrPostOpen. The fields stay disabled unless the database opens; in that
		/// case setFindMode(false) also loads all records.
		/// </summary>
		private void PostOpen()
		{
			// To initialise InputPanel
			inputPanel1_EnabledChanged(inputPanel1, null);

			m_sqlDB = new SQLDB();

			if (m_sqlDB.Open())
			{
				m_sqlDB.LibraryName = m_dbName;

				UpdateMenus();
				setFindMode(false);
				EnableFields(true);
			}

			else
				MessageBox.Show("Could not open Library");
		}

		void EnableFields(bool enableFlag)
		{
			btnFind.Enabled=enableFlag;
			fldFind.Enabled=enableFlag;
			lvSummary.Enabled=enableFlag;
			mnuOptions.Enabled=enableFlag;
			mnuMenu.Enabled=enableFlag;
		}

		/// <summary>
		/// After sorting, selects the first visible item so that the list scrolls back to its top.
		/// </summary>
		private void lvSummary_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			SortListView(e.Column);
			if (lvSummary.Items.Count > 0)
			{
				lvSummary.Items[0].Selected = true; // To force it to scroll back up to the top of the list
				lvSummary.Items[0].Focused = true;
			}
		}

		// Sorts the list by the given column, toggling descending order on a repeated click.
		public void SortListView (int col)
		{
			// Nothing is loaded before PostOpen has succeeded.
			if (m_listViewData==null)
				return;

			Cursor.Current = Cursors.WaitCursor;

			// Clicking a column sorts it ascending, and clicking it again sorts it descending. A
			// third click sees "author DESC" not equal to "author", so the order flips back to
			// ascending.
			switch(col)
			{
				case 0: // Sort authors.
					if (m_listViewSortColumn == "author") 
						m_listViewSortColumn += " DESC";
					else
						m_listViewSortColumn = "author";
					break;
				case 1: // Sort year.
					if (m_listViewSortColumn == "year") 
						m_listViewSortColumn += " DESC";
					else
						m_listViewSortColumn = "year";
					break;
				case 2: // Sort title.
					if (m_listViewSortColumn == "title") 
						m_listViewSortColumn += " DESC";
					else
						m_listViewSortColumn = "title";
					break;
				default:
					m_listViewSortColumn = "";
					break;
			}

			// Row positions change under a new sort, so the old view index would point at a
			// different record.
			m_selectedDataTableIndex = -1;
			PrefStorage.SortColumn=m_listViewSortColumn;
			m_listViewData.DefaultView.Sort = m_listViewSortColumn;
			m_selectionMode=SelectMode.SelectCurrentRec;
			PopulateListView();
			Cursor.Current = Cursors.Default;

		}

		// Update the menus based on whether or not records are available
		public void	UpdateMenus()
		{
			// Edit and Delete are enabled only while a row is selected.
			if (SelectedDeviceId >= 0)
			{
				miDeleteReference.Enabled=miCxDelete.Enabled=true;
				miEdit.Enabled=miCxEdit.Enabled=true;
			}
			else
			{
				miDeleteReference.Enabled=miCxDelete.Enabled=false;
				miEdit.Enabled=miCxEdit.Enabled=false;
			}
		}

		private void PopulateDataTable()
		{
			m_searchCountDown = 0;
			Cursor.Current = Cursors.WaitCursor;
			lvSummary.Items.Clear();

			// An empty find box behaves like no search at all.
			if (!bFinding ||
				(bFinding && fldFind.Text.Length == 0))
			{
				if (!m_allRecordsInDataTable)
				{
					if (m_listViewData!=null)
						m_listViewData.Dispose();
					// The current table is disposed and replaced through the ref parameter.
					m_sqlDB.GetAllRecListDataTable(ref m_listViewData);
					m_allRecordsInDataTable=true;
				}
			}
			else // Get a data table with rows that match the user's search criteria.
			{
				if (m_listViewData!=null)
					m_listViewData.Dispose();
				// The search text is lowercased. The preference chooses between the fast and the
				// full search query.
				String searchStr = fldFind.Text.ToLower();
				if (PrefStorage.FastSearch)
					m_sqlDB.GetFastSearchRecListDataTable(searchStr, ref m_listViewData);
				else
					m_sqlDB.GetSearchRecListDataTable(searchStr, ref m_listViewData);
				m_allRecordsInDataTable=false;
			}

			if (m_listViewData!=null)
			{
				m_listViewData.CaseSensitive=false;
				// DeviceId is made the primary key so that Rows.Find in EditDataTableRecord and
				// DeleteDataTableRecord can look records up.
				DataColumn[] primaryKey = new DataColumn[] { m_listViewData.Columns["DeviceId"] };
				m_listViewData.PrimaryKey=primaryKey;
				if (m_listViewSortColumn.Length>0)
					m_listViewData.DefaultView.Sort = m_listViewSortColumn;
			}
			m_selectedDataTableIndex=-1;	// Invalidate the current selection
			// The view restarts at the top, and the scroll range matches the row count: 120 rows
			// give Maximum 119.
			vscSummary.Value = vscSummary.Minimum;
			if (m_listViewData==null)
				vscSummary.Maximum=vscSummary.Minimum;
			else
				vscSummary.Maximum=Math.Max(m_listViewData.Rows.Count - 1, 0);	// An empty list keeps the range at 0
			m_selectionMode=SelectMode.SelectCurrentRec;
			PopulateListView();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Rebuilds the list from the DefaultView slice that starts at the scroll bar value. With
		/// Value 40 and m_visibleGridRows 15, it shows view rows 40 to 55, or fewer near the end.
		/// </summary>
		private void PopulateListView()
		{
			lvSummary.BeginUpdate();
			lvSummary.Items.Clear();
			if (m_listViewData != null)
			{
				int count = m_listViewData.Rows.Count - 1;
				int lastRowInView = vscSummary.Value + m_visibleGridRows;
				for (int i = vscSummary.Value; i <= count && i <= lastRowInView; i++)
				{
					ListViewItem lvi = new ListViewItem(m_listViewData.DefaultView[i]["author"].ToString());
					lvi.SubItems.Add(m_listViewData.DefaultView[i]["year"].ToString());
					lvi.SubItems.Add(m_listViewData.DefaultView[i]["title"].ToString());
					// DeviceId goes in a fourth subitem that has no column of its own.
					lvi.SubItems.Add(m_listViewData.DefaultView[i]["DeviceId"].ToString());
					lvi.Selected = false;
					lvSummary.Items.Add(lvi);
					
					switch (m_selectionMode)
					{
						case SelectMode.SelectCurrentRec:
							// Items.Count-1 is this item's position in the list, so the right-hand
							// side equals i, the view row.
							if (m_selectedDataTableIndex == vscSummary.Value + lvSummary.Items.Count - 1)
							{
								lvi.Selected = true;
								lvi.Focused = true;
							}
							break;

						case SelectMode.SelectFirst:
							if (i == vscSummary.Value)
							{
								lvi.Selected = true;
								lvi.Focused = true;								
							}
							break;

						case SelectMode.SelectLast:
							// Selects the final item shown, which is either the end of the data or
							// the bottom of the window.
							if (i == count || i==lastRowInView)
							{
								lvi.Selected = true;
								lvi.Focused = true;
							}
							break;
					}
				}
			}
			lvSummary.EndUpdate();
		}
		private void About_Click(object sender, System.EventArgs e)
		{
			new About(false);
		}

		private void Find_Click(object sender, System.EventArgs e)
		{

		}

		private void doFind(object sender, System.EventArgs e)
		{
			if (bFinding)
				setFindMode(false);
			else
				setFindMode(true);
		}

		/// <summary>
		/// Switches the heading between the database name and the find box, swaps the button icon
		/// and menu text, and starts or stops the search timer. It always reloads the table to
		/// match the new mode.
		/// </summary>
		private void setFindMode(bool bMode)
		{
			m_searchCountDown=0;

			bFinding = bMode;

			if (bFinding)
			{
				infoHeading.Visible = false;
				fldFind.Visible = true;
				miFind.Text = miCxFind.Text = "Cancel Find";
				btnFind.Image = global::EndNote.Properties.Resources.CancelSearch;
				fldFind.Focus();
				tmrSearch.Enabled=true;
			}
			else
			{
				infoHeading.Visible = true;
				fldFind.Visible = false;
				miFind.Text = miCxFind.Text = "Find";
				btnFind.Image = global::EndNote.Properties.Resources.Search;
				tmrSearch.Enabled=false;
			}
			PopulateDataTable();
		}

		// Close the database when the window closes.
		private void doCloseWindow(object sender, EventArgs e)
		{
			m_sqlDB.Close();
		}

		// Reset mouse cursor when changing view.
		private void RecList_Paint(object sender, PaintEventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		private void doInfo(object sender, EventArgs e)
		{
			new Info(m_dbName);
		}




		private void doResize(object sender, System.EventArgs e)
		{
			if (m_listViewRowHeight<=0)
				return;

			// Two rows of height are kept back for the header and the margin. A 250-pixel client
			// at 14.3 pixels per row gives (250-28.6)/14.3 = 15.48, truncated to 15.
			float listViewHeight = lvSummary.ClientSize.Height - (m_listViewRowHeight*2.0f);
			m_visibleGridRows = (int)(listViewHeight / m_listViewRowHeight);

			PopulateListView();
		}

		private void doEditItem(object sender, System.EventArgs e)
		{
			// Call Record window to display selected reference
			if (SelectedDeviceId >= 0)
			{
				// Repaints before the record form opens over this one.
				this.Refresh();
				DisplayRecordView(false);
			}
		}
		/// <summary>
		/// The Record form is created on first use and reused afterwards. The constructor disposes
		/// it when the dialog ends.
		/// </summary>
		private void DisplayRecordView(bool newRecord)
		{
			// Lazy open of record form.
			if (m_recordView==null)
				m_recordView = new Record(this, ref m_sqlDB);

			m_recordView.ShowWindow(newRecord);
		}

		// Invoke the Add/Edit form to create a new reference.
		private void doNewReference(object sender, EventArgs e)
		{
			this.Refresh();
			DisplayRecordView(true);
		}

		// Delete currently selected reference
		private void doDeleteReference(object sender, System.EventArgs e)
		{
			if (SelectedDeviceId >= 0)
			{
				int deviceId = SelectedDeviceId;
				// Mark it as deleted in the database...
				m_sqlDB.SetRecDeleted(deviceId);
 				// Now remove DataTable row so we can refresh without going back to phone...
				// A selection scrolled out of view has no item to remove.
				if (lvSummary.SelectedIndices.Count > 0)
					lvSummary.Items.RemoveAt(lvSummary.SelectedIndices[0]);
				DeleteDataTableRecord(deviceId);
			}
		}

		private void doBeamReference(object sender, System.EventArgs e)
		{
			
		}

		private void mnuMenu_Popup(object sender, System.EventArgs e)
		{
			UpdateMenus();
		}

		private void mnuCx_Popup(object sender, System.EventArgs e)
		{
			UpdateMenus();
		}



		/// <summary>
		/// Each key press restarts the countdown, so the search runs only after typing pauses for
		/// about four ticks.
		/// </summary>
		private void DoFindUpdate(object sender, KeyEventArgs e)
		{
			// Do the actual find after a sec to allow user to type
			m_searchCountDown=SEARCH_COUNTDOWN;
		}

		private void tmrPostOpen_Tick(object sender, EventArgs e)
		{
			tmrPostOpen.Enabled = false;
			PostOpen();
		}

		private void doExit(object sender, System.EventArgs e)
		{
			Application.Exit();
			// Application.Exit is followed by Environment.Exit(0), which ends the process.
			Environment.Exit(0);
		}

		/// <summary>
		/// Each change of the scroll bar value redraws the visible slice.
		/// </summary>
		private void vscSummary_ValueChanged(object sender, System.EventArgs e)
		{
			PopulateListView();
		}

		private void tmrSearch_Tick(object sender, System.EventArgs e)
		{
			if (m_searchCountDown > 0)
			{
				m_searchCountDown--;
				// The search fires on the tick that brings the countdown to zero, and only in find
				// mode.
				if (bFinding && m_searchCountDown == 0)
					PopulateDataTable();
			}
		}

		public void AddDataTableRecord(object deviceId, object author, object year, object title)
		{
			DataRow row = m_listViewData.NewRow();
			row["DeviceId"] = deviceId;
			row["author"] = author;
			row["year"] = year;
			row["title"] = title;
			m_listViewData.Rows.Add(row);
			// AcceptChanges commits the new row. The scroll range is widened to include it.
			m_listViewData.AcceptChanges();
			vscSummary.Maximum = m_listViewData.Rows.Count - 1;
			m_selectionMode=SelectMode.SelectCurrentRec;
			PopulateListView();
		}
		
		public void EditDataTableRecord(int deviceId, object author, object year, object title)
		{
			// The deviceId is looked up through the primary key set in PopulateDataTable. An
			// unknown id changes nothing.
			DataRow row = m_listViewData.Rows.Find(deviceId);
			if (row != null)
			{
				row["author"] = author;
				row["year"] = year;
				row["title"] = title;
				m_selectionMode=SelectMode.SelectCurrentRec;
				PopulateListView();
			}
		}

		public void DeleteDataTableRecord(int deviceId)
		{
			DataRow row = m_listViewData.Rows.Find(deviceId);
			if (row != null)
			{
				// Delete followed by AcceptChanges removes the row from the table, which shrinks
				// Rows.Count.
				m_listViewData.Rows[m_listViewData.Rows.IndexOf(row)].Delete();
				m_listViewData.AcceptChanges();
				m_selectedDataTableIndex = -1;
				// The range is kept at 0 or above, so deleting the last row cannot give a negative
				// Maximum.
				vscSummary.Maximum = Math.Max(m_listViewData.Rows.Count - 1, 0);
				m_selectionMode=SelectMode.SelectCurrentRec;
				PopulateListView();
			}
		}

		public int SelectedDeviceId
		{
			get
			{
				// The DeviceId is read from the sorted view at the stored index, so it follows the
				// order the user sees.
				if (m_selectedDataTableIndex >= 0)
					return Convert.ToInt32(m_listViewData.DefaultView[m_selectedDataTableIndex]["DeviceId"]);
				else
					return -1;
			}
		}
				

		/// <summary>
		/// Setting this moves the selection and redraws the visible rows at once.
		/// </summary>
		public int DataTableIndex { get { return m_selectedDataTableIndex; } set { m_selectedDataTableIndex = value; PopulateListView(); } }

		public int DataTableRows
		{
			get
			{
				if (m_listViewData!=null)
					return m_listViewData.Rows.Count;
				else
					return -1;
			}
		}

		private void lvSummary_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvSummary.SelectedIndices.Count == 1)
			{
				// The list position is turned into a view index by adding the scroll offset: the
				// third item (index 2) at Value 40 becomes 42.
				m_selectedDataTableIndex = vscSummary.Value + lvSummary.SelectedIndices[0];
			}
		}

		private void lvSummary_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (lvSummary.SelectedIndices.Count <= 0)
				return;

			// Scroll listview up if up cursor pressed and currently displayed item is the top row displayed in list view.
			if (e.KeyCode == Keys.Up && 
				lvSummary.SelectedIndices[0] == 0 &&
				vscSummary.Value > 0)
			{
				e.Handled = true;
				// Setting Value raises ValueChanged, which repopulates under SelectFirst so the
				// new top row is selected. The mode is then restored.
				m_selectionMode=SelectMode.SelectFirst;
				vscSummary.Value -= 1;
				m_selectionMode = SelectMode.SelectCurrentRec;
			}

			// Scroll listview down if down cursor pressed and currently displayed item is the bottom row displayed in list view.
			if (e.KeyCode == Keys.Down && 
				lvSummary.SelectedIndices[0] == m_visibleGridRows &&
				vscSummary.Value < vscSummary.Maximum)
			{
				e.Handled = true;
				m_selectionMode=SelectMode.SelectLast;
				vscSummary.Value += 1;
				m_selectionMode=SelectMode.SelectCurrentRec;
			}


			// Capture alphanumeric keystrokes as emulation of 'MS Contacts' app alphabetical progressive search.
			if ((e.KeyValue >= (int)Keys.A   && e.KeyValue <= (int)Keys.Z) ||
				(e.KeyValue >= (int)Keys.A+32 && e.KeyValue <= (int)Keys.Z+32)||
				(e.KeyValue >= (int)Keys.D0  && e.KeyValue <= (int)Keys.D9))
			{
				m_gridFindCountDown = GRID_FIND_COUNTDOWN;
				m_gridFindText += Convert.ToChar(e.KeyValue).ToString().ToLower();
				// The trailing space means the split always yields at least two parts: "author
				// DESC" gives "author" and "DESC", "author" gives "author" and "", and an empty
				// sort gives "" for both.
				string[] sortParts = (m_listViewSortColumn + " ").Split(' ');
				GridFindText(m_gridFindText, sortParts[0], sortParts[1]);
				e.Handled = true;
			}

			if (e.KeyCode==Keys.Back && m_gridFindText.Length>0)
			{
				m_gridFindCountDown = GRID_FIND_COUNTDOWN;
				m_gridFindText = m_gridFindText.Substring(0, m_gridFindText.Length-1);
				string[] sortParts = (m_listViewSortColumn + " ").Split(' ');
				GridFindText(m_gridFindText, sortParts[0], sortParts[1]);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Jumps to the first row whose sort column matches the typed text. If no row matches, it
		/// selects the last row.
		/// </summary>
		private void GridFindText(string findText, string columnName, string sortOrder)
		{
			if (m_listViewData == null)
				return;

			if (findText.Length == 0)
			{
				vscSummary.Value = vscSummary.Minimum;
				return;
			}

			if (columnName.Length == 0)
				columnName = "author";

			int findTextLength = findText.Length;
			bool ascending = true;
			if (sortOrder == "DESC")
				ascending = false;

			for (int c=m_listViewData.Rows.Count - 1, i = 0; i <= c; i++)
			{
				if (ascending)
				{
					// In ascending order this picks the first value that is not less than the
					// text, ignoring case. "sm" passes "Jones" and stops at "Smith".
					if (string.Compare(findText, m_listViewData.DefaultView[i][columnName].ToString(), true) <= 0)
					{
						DataTableIndex = i;
						vscSummary.Value = i;
						return;
					}
				}
				else
				{
					String tmp = m_listViewData.DefaultView[i][columnName].ToString();
					// In descending order the value is cut to the length of the typed text, so
					// "Smith" becomes "sm" for the input "sm". The first row whose prefix is less
					// than or equal to the text is chosen.
					if (tmp.Length > findTextLength)
						tmp = tmp.Substring(0, findTextLength);
					if (string.Compare(findText, tmp, true) >= 0)
					{
						DataTableIndex = i;
						vscSummary.Value = i;
						return;
					}
				}
			}

			DataTableIndex = m_listViewData.Rows.Count - 1;
			vscSummary.Value = vscSummary.Maximum;
		}

		/// <summary>
		/// Measures a string with tall and descending letters in the list's font through a
		/// throwaway control's Graphics. Adding 10% turns a height of 13 into 14.3.
		/// </summary>
		public float GetListViewRowHeight(ListView lv)
		{
			Control ctl = new Control();
			SizeF measureStringSize = new SizeF();
			Graphics g = ctl.CreateGraphics();

			measureStringSize = g.MeasureString("yYWp", lv.Font);
			g.Dispose();
			ctl.Dispose();
			return (float)(measureStringSize.Height + (measureStringSize.Height * 0.1));	// Add 10% for the gap between rows
		}


		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			Size s;
			try
			{
				s = this.ClientSize;
			}
			catch
			{
				// Sometimes .NET CF will trigger the .Enabled state changed event 
				// handler BEFORE it actually gets around to initialising the .Size 
				// property!  In this case reading .Size throws.
				//
				// So we just return here (essentially ignoring an early firing 
				// of the event, and wait for the one that occurs when we're 
				// actually on our feet...  ;)

				return;
			}

			// The list panel fills the space below the heading, less the soft input panel when it
			// is shown.
			s.Height -= panel1.Height;

			if (inputPanel1.Enabled)
				s.Height -= inputPanel1.Bounds.Height;

			// doResize then recomputes the visible row count for the new height and refills the
			// list.
			lvSummary.Items.Clear();
			lvPanel.Size = s;
			doResize(this, null);
		}

		private void tmrGridFind_Tick(object sender, System.EventArgs e)
		{
			// Each tick uses up one unit of countdown. The type-ahead buffer is cleared only on a
			// tick that finds it already at zero.
			if (m_gridFindCountDown > 0)
			{
				m_gridFindCountDown--;
				return;
			}

			m_gridFindText = "";

		}

		private void lvSummary_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Marks every key press as handled so the ListView does no further processing of typed
			// characters; letter search happens in lvSummary_KeyDown instead.
			e.Handled = true;
		}


	}
}
