/*
 * Lists the libraries that the database engine reports and lets the user open, inspect or delete
 * one, or fill a test library with generated records. The constructor runs LoadListFromLibrary,
 * which checks that the library file set in PrefStorage exists. When it is missing, that method
 * offers the Prefs dialog or a copy of the bundled template, and closes the form if the user
 * declines or the copy fails. It then calls BuildList to fill lvLibraries. Selection changes, menu
 * popups and most actions call UpdateMenus, which turns the library commands on only while
 * something is selected. Open passes the selected item's text to RecList, and Info passes it to
 * Info.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace EndNote
{
    public class OpenFile : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MainMenu openMenu;
        private MenuItem mnuOptions;
        private MenuItem mnuAbout;
        private MenuItem mnuPrefs;
        private MenuItem mnuMenu;
        private Panel pnlOpenHeader;
        private Label lblLine;
        private Label lblOpenHeading;
        private MenuItem mnuGen100Recs;
        private MenuItem mnuGen1Rec;
        private MenuItem mnuGen3Recs;
        private Timer timer1;
        private Button btnOpen;
        private ListView lvLibraries;
        private MenuItem mnuGenSep;
        private MenuItem mnuOpenLib;
        private ColumnHeader columnHeader1;
        private ContextMenu mnuCx;
        private MenuItem mnuCxOpen;
        private MenuItem mnuCxDelete;
        private MenuItem mnuInfoLib;
        private MenuItem mnuCxInfo;
        private MenuItem menuItem1;
        private MenuItem mnuExit;
        /// <summary>
        /// Set at the end of LoadListFromLibrary to the reference type name returned for ID 0.
        /// </summary>
        string name;


        public OpenFile()
        {
            InitializeComponent();
            MinimizeBox = false;
            // Runs after InitializeComponent, so lvLibraries and the menu items that UpdateMenus
            // touches already exist; its dialogs, and any Close call, can happen before the form
            // is first shown.
            LoadListFromLibrary();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ListViewItem listViewItem1 = new ListViewItem();
            this.openMenu = new MainMenu();
            this.mnuOptions = new MenuItem();
            this.mnuAbout = new MenuItem();
            this.mnuPrefs = new MenuItem();
            this.mnuMenu = new MenuItem();
            this.mnuGen1Rec = new MenuItem();
            this.mnuGen3Recs = new MenuItem();
            this.mnuGen100Recs = new MenuItem();
            this.mnuGenSep = new MenuItem();
            this.mnuInfoLib = new MenuItem();
            this.mnuOpenLib = new MenuItem();
            this.menuItem1 = new MenuItem();
            this.mnuExit = new MenuItem();
            this.pnlOpenHeader = new Panel();
            this.lblLine = new Label();
            this.lblOpenHeading = new Label();
            this.timer1 = new Timer();
            this.btnOpen = new Button();
            this.lvLibraries = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.mnuCx = new ContextMenu();
            this.mnuCxDelete = new MenuItem();
            this.mnuCxInfo = new MenuItem();
            this.mnuCxOpen = new MenuItem();
            this.pnlOpenHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // openMenu
            // 
            this.openMenu.MenuItems.Add(this.mnuOptions);
            this.openMenu.MenuItems.Add(this.mnuMenu);
            // 
            // mnuOptions
            // 
            this.mnuOptions.MenuItems.Add(this.mnuAbout);
            this.mnuOptions.MenuItems.Add(this.mnuPrefs);
            this.mnuOptions.Text = "Options";
            // 
            // mnuAbout
            // 
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // mnuPrefs
            // 
            this.mnuPrefs.Text = "Preferences";
            this.mnuPrefs.Click += new EventHandler(this.mnuPrefs_Click);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuGen1Rec);
            this.mnuMenu.MenuItems.Add(this.mnuGen3Recs);
            this.mnuMenu.MenuItems.Add(this.mnuGen100Recs);
            this.mnuMenu.MenuItems.Add(this.mnuGenSep);
            this.mnuMenu.MenuItems.Add(this.mnuInfoLib);
            this.mnuMenu.MenuItems.Add(this.mnuOpenLib);
            this.mnuMenu.MenuItems.Add(this.menuItem1);
            this.mnuMenu.MenuItems.Add(this.mnuExit);
            this.mnuMenu.Text = "Menu";
            this.mnuMenu.Popup += new EventHandler(this.mnuMenu_Popup);
            // 
            // mnuGen1Rec
            // 
            this.mnuGen1Rec.Text = "Generate 1 Record";
            this.mnuGen1Rec.Click += new EventHandler(this.Gen1Rec_Click);
            // 
            // mnuGen3Recs
            // 
            this.mnuGen3Recs.Text = "Generate 3 Records";
            this.mnuGen3Recs.Click += new EventHandler(this.Gen3Recs_Click);
            // 
            // mnuGen100Recs
            // 
            this.mnuGen100Recs.Text = "Generate 100 Records";
            this.mnuGen100Recs.Click += new EventHandler(this.Gen100Recs_Click);
            // 
            // mnuGenSep
            // 
            this.mnuGenSep.Text = "-";
            // 
            // mnuInfoLib
            // 
            this.mnuInfoLib.Text = "Info";
            this.mnuInfoLib.Click += new EventHandler(this.mnuInfoLib_Click);
            // 
            // mnuOpenLib
            // 
            this.mnuOpenLib.Text = "Open";
            this.mnuOpenLib.Click += new EventHandler(this.lvLibraries_ItemActivate);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // mnuExit
            // 
            this.mnuExit.Text = "Exit";
            this.mnuExit.Click += new EventHandler(this.doExit);
            // 
            // pnlOpenHeader
            // 
            this.pnlOpenHeader.Controls.Add(this.lblLine);
            this.pnlOpenHeader.Controls.Add(this.lblOpenHeading);
            this.pnlOpenHeader.Dock = DockStyle.Top;
            this.pnlOpenHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlOpenHeader.Name = "pnlOpenHeader";
            this.pnlOpenHeader.Size = new System.Drawing.Size(240, 21);
            // 
            // lblLine
            // 
            this.lblLine.BackColor = System.Drawing.SystemColors.Highlight;
            this.lblLine.Dock = DockStyle.Bottom;
            this.lblLine.Location = new System.Drawing.Point(0, 19);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(240, 2);
            // 
            // lblOpenHeading
            // 
            this.lblOpenHeading.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblOpenHeading.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblOpenHeading.Location = new System.Drawing.Point(1, 2);
            this.lblOpenHeading.Name = "lblOpenHeading";
            this.lblOpenHeading.Size = new System.Drawing.Size(152, 14);
            this.lblOpenHeading.Text = " Open EndNote Library";
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // btnOpen
            // 
            this.btnOpen.Dock = DockStyle.Bottom;
            this.btnOpen.Location = new System.Drawing.Point(0, 243);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(240, 25);
            this.btnOpen.TabIndex = 5;
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new EventHandler(this.lvLibraries_ItemActivate);
            // 
            // lvLibraries
            // 
            this.lvLibraries.Activation = ItemActivation.TwoClick;
            this.lvLibraries.Columns.Add(this.columnHeader1);
            this.lvLibraries.ContextMenu = this.mnuCx;
            this.lvLibraries.Dock = DockStyle.Fill;
            this.lvLibraries.FullRowSelect = true;
            this.lvLibraries.HeaderStyle = ColumnHeaderStyle.None;
            listViewItem1.Text = "test";
            listViewItem1.SubItems.Add("bla");
            this.lvLibraries.Items.Add(listViewItem1);
            this.lvLibraries.Location = new System.Drawing.Point(0, 21);
            this.lvLibraries.Name = "lvLibraries";
            this.lvLibraries.Size = new System.Drawing.Size(240, 222);
            this.lvLibraries.TabIndex = 11;
            this.lvLibraries.View = View.Details;
            this.lvLibraries.ItemActivate += new EventHandler(this.lvLibraries_ItemActivate);
            this.lvLibraries.SelectedIndexChanged += new EventHandler(this.lvLibraries_SelectedIndexChanged);
            this.lvLibraries.GotFocus += new EventHandler(this.lvLibraries_GotFocus);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ColumnHeader";
            this.columnHeader1.Width = 242;
            // 
            // mnuCx
            // 
            this.mnuCx.MenuItems.Add(this.mnuCxDelete);
            this.mnuCx.MenuItems.Add(this.mnuCxInfo);
            this.mnuCx.MenuItems.Add(this.mnuCxOpen);
            this.mnuCx.Popup += new EventHandler(this.mnuCx_Popup);
            // 
            // mnuCxDelete
            // 
            this.mnuCxDelete.Text = "Delete";
            this.mnuCxDelete.Click += new EventHandler(this.mnuDeleteLib_Click);
            // 
            // mnuCxInfo
            // 
            this.mnuCxInfo.Text = "Info";
            this.mnuCxInfo.Click += new EventHandler(this.mnuInfoLib_Click);
            // 
            // mnuCxOpen
            // 
            this.mnuCxOpen.Text = "Open";
            this.mnuCxOpen.Click += new EventHandler(this.lvLibraries_ItemActivate);
            // 
            // OpenFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lvLibraries);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.pnlOpenHeader);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.Menu = this.openMenu;
            this.Name = "OpenFile";
            this.Text = "EndNote";
            this.Load += new EventHandler(this.OpenFile_Load);
            this.Paint += new PaintEventHandler(this.OpenFile_Paint);
            this.Activated += new EventHandler(this.OpenFile_Activated);
            this.pnlOpenHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        void LoadListFromLibrary()
        {
            string savePath = PrefStorage.LibraryLocation;
            UpdateMenus();
            // Utils.DBPath is exempt from this prompt, so a missing file at that path goes
            // straight to the create step below without asking.
            if ((!System.IO.File.Exists(savePath)) && (savePath != Utils.DBPath))
            {
                DialogResult res;
                res = MessageBox.Show("Unable to find user-set EndNote library file.  " +
                    "Would you like to set a new location in preferences?  " +
                    "Answering 'No' will exit EndNote.", "EndNote",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (res == DialogResult.Yes)
                {
                    Form newPrefs = new Prefs(true);
                    newPrefs.ShowDialog();
                    newPrefs.Dispose();
                    // Only an unchanged location closes the form; a new location goes on to the
                    // check below, even if that file is also missing, and may be created there.
                    if (savePath == PrefStorage.LibraryLocation)
                    {
                        // the user didn't change it.
                        this.Close();
                        return;
                    }
                }
                else
                {
                    // the user decided they don't want to goof with it.  Exit.
                    this.Close();
                    return;
                }
            }
            // Reads PrefStorage.LibraryLocation again rather than savePath, because the Prefs
            // dialog above may have changed it.
            if (!System.IO.File.Exists(PrefStorage.LibraryLocation))
            {
                // The default path gets its template copy silently; any other path asks first, and
                // Cancel closes the form.
                if (PrefStorage.LibraryLocation != Utils.DBPath)
                {
                    DialogResult result;
                    result = MessageBox.Show("There is no Library database file in the user-set " +
                    "library location.  Should I create an empty one?", "EndNote",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result != DialogResult.OK)
                    {
                        this.Close();
                        return;
                    }
                }
                // make a copy, set it readable.
                try
                {
                    // The new library is a copy of the template shipped in the "Resources" folder.
                    // Any copy or attribute failure closes the form.
                    System.IO.File.Copy(Utils.ExecPath + "Resources\\Library.sdf", PrefStorage.LibraryLocation);
                    System.IO.FileInfo info = new System.IO.FileInfo(PrefStorage.LibraryLocation);
                    // The read-only attribute is cleared so the new library file can be written
                    // to.
                    if ((info.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                    {
                        info.Attributes = info.Attributes & ~System.IO.FileAttributes.ReadOnly;
                    }
                }
                catch (Exception)
                {
                    this.Close();
                    return;
                }
            }
            BuildList();

            name = RefTypeTable.RefTypeFromID(0);
        }

        /// <summary>
        /// Opens the library at the path carried by the document list event in a RecList, then
        /// refreshes the menu state.
        /// </summary>
        private void fileSelector_DocumentActivated(object sender, Microsoft.WindowsCE.Forms.DocumentListEventArgs e)
        {
            string path = e.Path;
            Cursor.Current = Cursors.WaitCursor;
            new RecList(path);
            UpdateMenus();
        }

        /// <summary>
        /// Open libraries algo:
        ///  1) Get a list of available databases from the database engine
        ///  2) List it in the view.
        ///  3) put the preference open database as an option, if need be
        /// </summary>
        public void BuildList()
        { 
            System.Collections.ArrayList dbNames = new System.Collections.ArrayList();
            SQLDB sqlDB = new SQLDB();

            // If the database cannot be opened, a message is shown and lvLibraries keeps whatever
            // it already held.
            if (!sqlDB.Open())
            {
                MessageBox.Show("Cannot Build Library List.  Unable to Open Database.  Please verify that SQL CE is installed on device.");
                return;
            }

            dbNames.Clear();
            sqlDB.GetListOfDatabaseNames(dbNames);
            // When the engine reports no databases, the library name stored in preferences is
            // listed instead, if it is not empty, so the user still has one entry to open.
            if ((dbNames.Count == 0) && (PrefStorage.LibraryName.Length > 0))
            {
                dbNames.Add(PrefStorage.LibraryName);
            }
            // Cleared before filling, so the repeated calls after Preferences, record generation
            // and deletion do not duplicate entries.
            lvLibraries.Items.Clear();
            foreach (string dbName in dbNames)
            {
                lvLibraries.Items.Add(new ListViewItem(dbName));
            }
            sqlDB.Close();
        }

        /// <summary>
        /// Updates the menus to be appropriate for the items selected in listLibraries
        /// </summary>
        void UpdateMenus()
        {
            // Mono throws on removing an item that is no longer there, so they go only once.
            if (mnuMenu.MenuItems.Contains(mnuGenSep))
            {
                // The first call, made from LoadListFromLibrary during construction, removes the
                // Generate items and their separator from Menu. Later calls find no separator and
                // skip this block.
                mnuMenu.MenuItems.Remove(mnuGen1Rec);
                mnuMenu.MenuItems.Remove(mnuGen3Recs);
                mnuMenu.MenuItems.Remove(mnuGen100Recs);
                mnuMenu.MenuItems.Remove(mnuGenSep);
            }
            // Any selection turns the commands on, but the open, info and delete handlers act only
            // when exactly one item is selected.
            if (lvLibraries.SelectedIndices.Count > 0)
            {
                mnuOpenLib.Enabled = true;
                mnuInfoLib.Enabled = true;
                btnOpen.Enabled = true;
                mnuCxDelete.Enabled = true;
                mnuCxOpen.Enabled = true;
            }
            else
            {
                mnuOpenLib.Enabled = false;
                mnuInfoLib.Enabled = false;
                btnOpen.Enabled = false;
                mnuCxDelete.Enabled = false;
                mnuCxOpen.Enabled = false;
            }
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            new About(false);
        }

        private void mnuPrefs_Click(object sender, EventArgs e)
        {
            Prefs newPrefs = new Prefs(false);
            DialogResult res = newPrefs.ShowDialog();
            newPrefs.Dispose();
            // The list is reloaded only when the dialog returns OK; that reload may close the form
            // if the new location is missing and the user declines.
            if (res == DialogResult.OK)
            {
                LoadListFromLibrary();
            }
        }

        /// <summary>
        /// Writes num records built from one RSXML template into the library named "NewTestData".
        /// It then reads and updates records by fixed IDs, shows each result in a message box, and
        /// rebuilds the library list.
        /// </summary>
        private void generateRecords(uint num)
        {
            Cursor.Current = Cursors.Default;
            string recStr = "<records><record>";
            recStr += "<rec-number>{0:d}</rec-number>";
            recStr += "<ref-type name=\"Journal Article\">17</ref-type>";
            recStr += "<contributors><authors><author>Sample, \"A\".B.C.[{0:d}]</author>";
            recStr += "<author>Second Author</author><author>Third Author</author></authors></contributors>";
            recStr += "<titles><title><style font=\"Tacoma\">Modern-period ({0:d}) muddy sediments in the severn estuary";
            recStr += " (Southwestern UK) - A pollutant-based model for dating and correlation</style></title>";
            recStr += "<secondary-title>Sedimentary Geology</secondary-title></titles>";
            recStr += "<periodical><full-title>Sedimentary Geology</full-title></periodical><pages>1</pages>";
            recStr += "<volume>58</volume><number>1</number><dates><year>{1:d}</year></dates><urls>";
            recStr += "</urls></record></records>";

            SQLDB sqlDB = new SQLDB();

            sqlDB.Open();
            sqlDB.LibraryName = "NewTestData";

            int count = 0, id = 0;
            string savedRec = "";

            // The record count query gates the whole run. If it fails, nothing is written and
            // "Count failed" is shown.
            if (sqlDB.GetRecCount(ref count))
            {
                for (int x = 0; x < num; x++)
                {
                    // Placeholder {0} gets the record number x + 1 and {1} gets the year 2000 - x;
                    // for x = 2 the record is number 3 with year 1998.
                    savedRec = String.Format(recStr, x + 1, 2000 - x);
                    if (sqlDB.AddRSXMLRecord(savedRec, ref id))
                    {
                        // Status rotates with x: x = 0 is marked added, 1 modified, 2 deleted, and
                        // 3 starts over with added.
                        if ((x % 3) == 0)
                        {
                            sqlDB.SetRecAdded(id);
                        }
                        else if ((x % 3) == 1)
                        {
                            sqlDB.SetRecModified(id);
                        }
                        else if ((x % 3) == 2)
                        {
                            sqlDB.SetRecDeleted(id);
                        }
                    }
                    else
                    {
                        MessageBox.Show("write failed");
                    }
                }
                MessageBox.Show("created " + num.ToString() + " records.");
                string resA = "";
                if (sqlDB.GetSingleFieldByName(551, "DeskTopId", ref resA))
                    MessageBox.Show(resA);

                if (sqlDB.GetSingleFieldByName(551, "LibraryName", ref resA))
                    MessageBox.Show(resA);

                sqlDB.UpdateSingleFieldByName(551, "title", "This is a lot of fun.");

                if (sqlDB.GetSingleFieldByName(551, "Deleted", ref resA))
                    MessageBox.Show(resA);

                if (sqlDB.GetSingleFieldByName(551, "author", ref resA))
                    MessageBox.Show(resA);

                // Keys are field IDs from Utils.FieldIDs. The same dictionary is written to record
                // 552 and then passed by ref to receive record 551.
                Dictionary<int, string> moreVals = new Dictionary<int, string>();
                moreVals[(int)Utils.FieldIDs.fAUTHOR] = "field2";
                moreVals[(int)Utils.FieldIDs.fYEAR] = "field3";
                moreVals[(int)Utils.FieldIDs.fTITLE] = "field4";

                if (!sqlDB.UpdateRecordByID(552, moreVals))
                {
                    MessageBox.Show("Update failed");
                }

                if (!sqlDB.GetRecordByID(551, ref moreVals))
                {
                    MessageBox.Show("GetRecordByID failed");
                }

                string recOut = "";
                if (sqlDB.GetRSXMLRecord(553, ref recOut))
                    MessageBox.Show(recOut);

            }
            else
            {
                MessageBox.Show("Count failed");
            }
            sqlDB.Close();
            // Rebuilt so the list reflects the library just written.
            this.BuildList();
        }

        private void Gen100Recs_Click(object sender, EventArgs e)
        {
            generateRecords(100);
        }
        private void OpenFile_Paint(object sender, PaintEventArgs e)
        {
            // Each repaint returns the cursor to default, which ends the wait cursor set before a
            // library is opened or records are generated.
            Cursor.Current = Cursors.Default;
        }

        private void Gen1Rec_Click(object sender, EventArgs e)
        {
            generateRecords(1);
        }

        private void Gen3Recs_Click(object sender, EventArgs e)
        {
            generateRecords(3);
        }

        private void OpenFile_Activated(object sender, EventArgs e)
        {
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        private void OpenFile_Load(object sender, EventArgs e)
        {
            if (PrefStorage.ShowSplash)
            {
                // Shows About as a splash when the preference asks for it; the About menu item
                // uses About(false) instead.
                new About(true);
            }
        }

        void lvLibraries_ItemActivate(object sender, EventArgs e)
        {
            // Opens only on a single selection. With none or several selected, the handler just
            // refreshes the menus. The Open button and both Open menu items share this handler.
            if (lvLibraries.SelectedIndices.Count == 1)
            {
                Cursor.Current = Cursors.WaitCursor;
                new RecList(lvLibraries.Items[lvLibraries.SelectedIndices[0]].Text);
            }
            UpdateMenus();
        }

        private void mnuMenu_Popup(object sender, EventArgs e)
        {
            UpdateMenus();
        }

        private void lvLibraries_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMenus();
        }

        private void lvLibraries_GotFocus(object sender, EventArgs e)
        {
            // Keeps the single headerless column as wide as the list minus 2 pixels; a 240-wide
            // list gives a 238-wide column.
            lvLibraries.Columns[0].Width = (lvLibraries.Width - 2);
        }

        /// <summary>
        /// On Yes, every reference of the selected library is marked deleted and removed, and the
        /// list is built again without it.
        /// </summary>
        private void mnuDeleteLib_Click(object sender, EventArgs e)
        {
            // The && short-circuits, so the confirmation appears only when exactly one library is
            // selected.
            if (lvLibraries.SelectedIndices.Count == 1 &&
                MessageBox.Show("Library cannot be recovered once deleted.", "Delete Library?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                SQLDB sqlDB = new SQLDB();
                if (sqlDB.Open())
                {
                    sqlDB.LibraryName = lvLibraries.Items[lvLibraries.SelectedIndices[0]].Text;
                    System.Data.DataTable references = null;
                    if (sqlDB.GetAllRecListDataTable(ref references))
                    {
                        foreach (System.Data.DataRow row in references.Rows)
                        {
                            // Each record is marked by its DeviceId, and DeleteMarkedRecords then
                            // removes all marked records in one step.
                            sqlDB.MarkForDeletion(Convert.ToInt32(row["DeviceId"]));
                        }
                        sqlDB.DeleteMarkedRecords();
                    }
                    sqlDB.Close();
                }
                // Cleared whether or not the database opened, so BuildList will not put the
                // deleted name back as the fallback entry when the engine reports no databases.
                PrefStorage.LibraryName = "";
                BuildList();
            }
            UpdateMenus();
        }

        private void mnuCx_Popup(object sender, EventArgs e)
        {
            UpdateMenus();
        }

        private void mnuInfoLib_Click(object sender, EventArgs e)
        {
            if (lvLibraries.SelectedIndices.Count == 1)
            {
                // Info receives the library name, the text of the single selected item.
                new Info(lvLibraries.Items[lvLibraries.SelectedIndices[0]].Text);
            }
        }

        private void doExit(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
