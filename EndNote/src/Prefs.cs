/*
 * Stores the application's user preferences as named values under one current-user registry key,
 * and shows a dialog for editing them. Each static property of PrefStorage opens that key and
 * reads its value with a built-in default. Most properties also swallow read and write errors, so
 * callers get a usable value even when the registry holds nothing or a value of the wrong type.
 * The Prefs form fills its controls from those properties in its constructor and writes them back
 * from its Closing handler unless the dialog result is Cancel. Before saving, it checks that the
 * chosen library file exists, and it keeps the form open if the user declines to continue.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace EndNote
{
    ///<summary>
    /// Pref storage, uses the registry.
    ///</summary>
    public struct PrefStorage
    {
        /// <summary>
        /// Registry Key for storage.
        /// </summary>
        private const string regKey = "Software\\Minerex\\EndNote\\Prefs";
        /// <summary>
        /// Registry Key for Splash Screen.
        /// </summary>
        private const string splashKey = "Show Splash";
        /// <summary>
        /// Value name for the fast search flag, which FastSearch stores as a DWord of 1 or 0.
        /// </summary>
        private const string fastSearch = "Fast Search";
        /// <summary>
        /// Registry Key for Auto Reftype.
        /// </summary>
        private const string refTypeKey = "DefaultReftype";
        /// <summary>
        /// Registry Key for Sync port number.
        /// </summary>
        private const string syncPortKey = "SyncPort";
        /// <summary>
        /// The Default Reference Type.
        /// </summary>
        private const string defaultRefType = "Journal Article";
        /// <summary>
        /// Registry Key for Sort Column.
        /// </summary>
        private const string sortColumnKey = "SortColumn";
        /// <summary>
        /// Registry Key for Library Name.
        /// </summary>
        private const string libraryNameKey = "Library Name";
        /// <summary>
        /// Registry Key for Library Location.
        /// </summary>
        private const string libLocationKey = "Library Location";
        /// <summary>
        /// The Default Port.
        /// </summary>
        private const int defaultPort = 48080;
        
        /// <summary>
        /// Gets the registry key for EndNote.
        /// </summary>
        /// <returns></returns>
        private static Microsoft.Win32.RegistryKey GetRegKey()
        {
            // CreateSubKey opens the key or creates it when absent, so on first run the getters
            // below find an empty key rather than failing; each property access opens the key
            // afresh.
            return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regKey);
        }
        
        /// <summary>
        /// Gets or Sets the Sort Column Name from the registry.
        /// </summary>
        public static string SortColumn
        {
            get
            {
                // Stays empty when nothing is stored or the read throws, for example when the
                // value was saved as a non-string type and the cast fails.
                string retval = "";
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    retval = (string)Key.GetValue(sortColumnKey, "");
                }
                catch
                {
                }
                return retval;
            }
            set
            {
                // Unlike the other string setters, this one has no try/catch, so a registry
                // exception here reaches the caller.
                Microsoft.Win32.RegistryKey Key = GetRegKey();
                Key.SetValue(sortColumnKey, value, Microsoft.Win32.RegistryValueKind.String);
            }
        }
        
        /// <summary>
        /// Gets or Sets the Show Splash Screen.
        /// </summary>
        public static bool ShowSplash
        {
            get
            {
                int retval;
                Microsoft.Win32.RegistryKey Key = GetRegKey();
                try
                {
                    // A missing value yields 1, so the splash is shown by default; any non-zero
                    // stored number also reads as true.
                    retval = (int)Key.GetValue(splashKey, 1);
                }
                catch
                {
                    // A stored value of another type makes the cast throw, and that case also
                    // falls back to showing the splash.
                    retval = 1;
                }
                if (retval == 0) return false;
                return true;
            }
            set
            {
                Microsoft.Win32.RegistryKey Key = GetRegKey();
                // Written as a DWord of 1 or 0 so that the getter's int cast succeeds on the next
                // read.
                Key.SetValue(splashKey, value?1:0, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
        
        /// <summary>
        /// Fast search flag; works like ShowSplash but defaults to off (0) when the value is
        /// missing or unreadable.
        /// </summary>
        public static bool FastSearch
        {
            get
            {
                int retval;
                Microsoft.Win32.RegistryKey Key = GetRegKey();
                try
                {
                    retval = (int)Key.GetValue(fastSearch, 0);
                }
                catch
                {
                    retval = 0;
                }
                if (retval == 0) return false;
                return true;
            }
            set
            {
                Microsoft.Win32.RegistryKey Key = GetRegKey();
                Key.SetValue(fastSearch, value?1:0, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }
        
        /// <summary>
        /// Gets or Sets the Auto Reftype.
        /// </summary>
        public static string DefaultReftype
        {
            get
            {
                string retval = defaultRefType;
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    // If the stored value isn't a string, the cast throws before the assignment,
                    // which leaves retval at the default reference type.
                    retval = (string)Key.GetValue(refTypeKey, defaultRefType);
                }
                catch
                {
                }
                return retval;
            }
            set
            {
                // SetValue throws on a null value, as when no combo item is selected in SavePrefs;
                // the catch swallows that, and the stored reference type stays as it was.
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    Key.SetValue(refTypeKey, value, Microsoft.Win32.RegistryValueKind.String);
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Gets or Sets the Library Name.
        /// </summary>
        public static string LibraryName
        {
            get
            {
                string retval = "";
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    retval = (string)Key.GetValue(libraryNameKey, "");
                }
                catch
                {
                }
                return retval;
            }
            set
            {
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    Key.SetValue(libraryNameKey, value, Microsoft.Win32.RegistryValueKind.String);
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Gets or Sets the Library Location.
        /// </summary>
        public static string LibraryLocation
        {
            get
            {
                // Falls back to Utils.DBPath when nothing is stored; the Reset Defaults button
                // puts the same path back into the text box.
                string retval = Utils.DBPath;
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    retval = (string)Key.GetValue(libLocationKey, Utils.DBPath);
                }
                catch
                {
                }
                return retval;
            }
            set
            {
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    Key.SetValue(libLocationKey, value, Microsoft.Win32.RegistryValueKind.String);
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Gets or Sets the Sync port number.
        /// </summary>
        public static int SyncPortNum
        {
            get
            {
                int retval = defaultPort;
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    // A non-int stored value makes the cast throw and keeps retval at the default
                    // port.
                    retval = (int)Key.GetValue(syncPortKey, defaultPort);
                }
                catch
                {
                }
                // Out-of-range values are replaced on read: a stored 80 or 70000 reads back as
                // 48080, while 5000 is returned as is. The setter doesn't apply this check, so the
                // range holds only for what the getter returns.
                if (retval < 1024 || retval > 65535) return defaultPort;
                return retval;
            }
            set
            {
                try
                {
                    Microsoft.Win32.RegistryKey Key = GetRegKey();
                    Key.SetValue(syncPortKey, value, Microsoft.Win32.RegistryValueKind.DWord);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Preferences.
    /// </summary>
    public class Prefs : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu menu1;
        private System.Windows.Forms.ComboBox cmbRefType;
        private System.Windows.Forms.CheckBox chkShowSplash;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlPrefsHeader;
        private System.Windows.Forms.Label lblLine;
        private System.Windows.Forms.Label lblPrefsHeading;
        private System.Windows.Forms.TabControl Preferences;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage Advanced;
        private System.Windows.Forms.TextBox txtLibraryFile;
        private System.Windows.Forms.Button btnDefault;
        private System.Windows.Forms.MenuItem mnuCancel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button cmdBrowse;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkFastSearch;
        /// <summary>
        /// Advanced flag passed to the constructor; when it is true, the Advanced tab is selected
        /// on open.
        /// </summary>
        private bool bAdvanced;
        
        /// <summary>
        /// Cleanup after release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container's components only on explicit disposal; the base
            // cleanup runs in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Initialize form UI.
        /// </summary>
        private void InitializeComponent()
        {
            this.menu1 = new System.Windows.Forms.MainMenu();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.cmbRefType = new System.Windows.Forms.ComboBox();
            this.chkShowSplash = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlPrefsHeader = new System.Windows.Forms.Panel();
            this.lblLine = new System.Windows.Forms.Label();
            this.lblPrefsHeading = new System.Windows.Forms.Label();
            this.Preferences = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.Advanced = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.chkFastSearch = new System.Windows.Forms.CheckBox();
            this.cmdBrowse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnDefault = new System.Windows.Forms.Button();
            this.txtLibraryFile = new System.Windows.Forms.TextBox();
            this.pnlPrefsHeader.SuspendLayout();
            this.Preferences.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.Advanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu1
            // 
            this.menu1.MenuItems.Add(this.mnuCancel);
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // cmbRefType
            // 
            this.cmbRefType.Location = new System.Drawing.Point(7, 94);
            this.cmbRefType.Name = "cmbRefType";
            this.cmbRefType.Size = new System.Drawing.Size(204, 22);
            this.cmbRefType.TabIndex = 0;
            // 
            // chkShowSplash
            // 
            this.chkShowSplash.Location = new System.Drawing.Point(7, 7);
            this.chkShowSplash.Name = "chkShowSplash";
            this.chkShowSplash.Size = new System.Drawing.Size(204, 20);
            this.chkShowSplash.TabIndex = 3;
            this.chkShowSplash.Text = "Show Splash Screen at Startup";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(7, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(204, 16);
            this.label1.Text = "Default Reference Type:";
            // 
            // pnlPrefsHeader
            // 
            this.pnlPrefsHeader.Controls.Add(this.lblLine);
            this.pnlPrefsHeader.Controls.Add(this.lblPrefsHeading);
            this.pnlPrefsHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPrefsHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlPrefsHeader.Name = "pnlPrefsHeader";
            this.pnlPrefsHeader.Size = new System.Drawing.Size(240, 21);
            // 
            // lblLine
            // 
            this.lblLine.BackColor = System.Drawing.SystemColors.Highlight;
            this.lblLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblLine.Location = new System.Drawing.Point(0, 19);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(240, 2);
            // 
            // lblPrefsHeading
            // 
            this.lblPrefsHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.lblPrefsHeading.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblPrefsHeading.Location = new System.Drawing.Point(1, 2);
            this.lblPrefsHeading.Name = "lblPrefsHeading";
            this.lblPrefsHeading.Size = new System.Drawing.Size(152, 14);
            this.lblPrefsHeading.Text = " Preferences";
            // 
            // Preferences
            // 
            this.Preferences.Controls.Add(this.tabPage1);
            this.Preferences.Controls.Add(this.Advanced);
            this.Preferences.Location = new System.Drawing.Point(0, 21);
            this.Preferences.Name = "Preferences";
            this.Preferences.SelectedIndex = 0;
            this.Preferences.Size = new System.Drawing.Size(240, 247);
            this.Preferences.TabIndex = 4;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.cmbRefType);
            this.tabPage1.Controls.Add(this.chkShowSplash);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 224);
            this.tabPage1.Text = "Preferences";
            // 
            // Advanced
            // 
            this.Advanced.Controls.Add(this.label4);
            this.Advanced.Controls.Add(this.chkFastSearch);
            this.Advanced.Controls.Add(this.cmdBrowse);
            this.Advanced.Controls.Add(this.label2);
            this.Advanced.Controls.Add(this.label3);
            this.Advanced.Controls.Add(this.btnDefault);
            this.Advanced.Controls.Add(this.txtLibraryFile);
            this.Advanced.Location = new System.Drawing.Point(0, 0);
            this.Advanced.Name = "Advanced";
            this.Advanced.Size = new System.Drawing.Size(240, 224);
            this.Advanced.Text = "Advanced";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.Info;
            this.label4.Location = new System.Drawing.Point(7, 115);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(226, 34);
            this.label4.Text = "The Record List search routine is faster if only the visible columns are used.";
            // 
            // chkFastSearch
            // 
            this.chkFastSearch.Location = new System.Drawing.Point(7, 153);
            this.chkFastSearch.Name = "chkFastSearch";
            this.chkFastSearch.Size = new System.Drawing.Size(204, 20);
            this.chkFastSearch.TabIndex = 8;
            this.chkFastSearch.Text = "Fast Search Option";
            // 
            // cmdBrowse
            // 
            this.cmdBrowse.Location = new System.Drawing.Point(213, 77);
            this.cmdBrowse.Name = "cmdBrowse";
            this.cmdBrowse.Size = new System.Drawing.Size(20, 20);
            this.cmdBrowse.TabIndex = 5;
            this.cmdBrowse.Text = "...";
            this.cmdBrowse.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(204, 16);
            this.label2.Text = "Library File:";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.Info;
            this.label3.Location = new System.Drawing.Point(7, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(226, 49);
            this.label3.Text = "If you have physically changed the location or name of the Library file, select t" +
                "he new file below.";
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new System.Drawing.Point(45, 189);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(134, 21);
            this.btnDefault.TabIndex = 2;
            this.btnDefault.Text = "Reset Defaults";
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            // 
            // txtLibraryFile
            // 
            this.txtLibraryFile.Location = new System.Drawing.Point(7, 77);
            this.txtLibraryFile.Name = "txtLibraryFile";
            this.txtLibraryFile.Size = new System.Drawing.Size(204, 21);
            this.txtLibraryFile.TabIndex = 0;
            // 
            // Prefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.Preferences);
            this.Controls.Add(this.pnlPrefsHeader);
            this.Menu = this.menu1;
            this.Name = "Prefs";
            this.Text = "EndNote";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Prefs_Closing);
            this.pnlPrefsHeader.ResumeLayout(false);
            this.Preferences.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.Advanced.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Preferences Constructor.
        /// </summary><remarks>
        /// Used by main app, so its public.
        /// </remarks>
        public Prefs(bool advanced)
        {
            InitializeComponent();
            
            // The combo items are filled before SelectedItem is set, so the stored reference type
            // can match one of them.
            foreach (string refType in RefTypeTable.GetRefTypeNames())
            {
                cmbRefType.Items.Add(refType);
            }
            
            chkShowSplash.Checked = PrefStorage.ShowSplash;
            cmbRefType.SelectedItem = PrefStorage.DefaultReftype;
            txtLibraryFile.Text = PrefStorage.LibraryLocation;
            chkFastSearch.Checked = PrefStorage.FastSearch;
            
            // Defaults the result to OK, so closing the form any way other than the Cancel menu
            // saves the settings in Prefs_Closing.
            DialogResult = DialogResult.OK;
            bAdvanced = advanced;
            if (bAdvanced)
            {
                Preferences.SelectedTab = Advanced;
            }
        }
        
        /// <summary>
        /// Form closing event.
        /// </summary>
        private void Prefs_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a Cancel result skips saving; when SavePrefs returns false, the close is
            // cancelled and the form stays open so another file can be chosen.
            if (DialogResult != DialogResult.Cancel)
            {
                e.Cancel = !SavePrefs();
            }
        }
        
        /// <summary>
        /// Save the current preferences.
        /// </summary>
        private bool SavePrefs()
        {
            // Validation runs before any write, so declining the prompt leaves every stored
            // preference untouched.
            if (!File.Exists(txtLibraryFile.Text))
            {
                // Cancel (Button3) is the default button; only Yes goes on to save, while No and
                // Cancel both return false.
                DialogResult dr = MessageBox.Show(
                    "The file: '" + txtLibraryFile.Text + 
                    "' was not found.  Do you wish to continue?", "Warning", 
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, 
                    MessageBoxDefaultButton.Button3);
                if (dr == DialogResult.Yes)
                {
                    // Continuing with a missing file clears the stored library name before the new
                    // location is written below.
                    PrefStorage.LibraryName = "";
                }
                else
                {
                    return false;
                }
            }
            
            PrefStorage.ShowSplash = chkShowSplash.Checked;
            PrefStorage.DefaultReftype = (string)cmbRefType.SelectedItem;
            PrefStorage.LibraryLocation = txtLibraryFile.Text;
            PrefStorage.FastSearch = chkFastSearch.Checked;
            
            return true;
        }
        
        /// <summary>
        /// Cancel menu option.
        /// </summary>
        private void mnuCancel_Click(object sender, EventArgs e)
        {
            // Setting Cancel before Close makes Prefs_Closing skip SavePrefs, so the edits are
            // discarded.
            DialogResult = DialogResult.Cancel;
            Close();
        }
        
        /// <summary>
        /// Get a filename using EndNote's OpenFileDialog.
        /// </summary><param name="a_defaultDirectory"></param><param name="a_defaultFile"></param><param name="a_defaultExtension"></param><param name="a_filter"></param><param name="a_startFile"></param>
        /// <returns>Filename, or the start file when cancelled.</returns>
        public string GetOpenFileName(string a_defaultDirectory, string a_defaultFile, string a_defaultExtension, string a_filter, string a_startFile)
        {
            OpenFileDialogEN dialog = new OpenFileDialogEN();
            
            // An empty or whitespace directory falls back to the executable's folder; in both
            // branches GetFullPath adds a trailing separator. A null argument throws on Trim.
            if (a_defaultDirectory.Trim() == "")
            {
                dialog.InitialDirectory = GetFullPath(Utils.ExecPath);
            }
            else
            {
                dialog.InitialDirectory = GetFullPath(a_defaultDirectory);
            }
            
            if (a_defaultFile.Trim() != "")
            {
                dialog.FileName = a_defaultFile;
            }
            
            if (a_filter.Trim() != "")
            {
                dialog.Filter = a_filter;
            }
            
            DialogResult dr = dialog.ShowDialog();
            // OK returns the chosen file, and Cancel returns a_startFile so the caller keeps its
            // old value; any other result gives an empty string.
            if (dr == DialogResult.OK)
            {
                return dialog.FileName;
            }
            else if (dr == DialogResult.Cancel)
            {
                return a_startFile;
            }
            return "";
        }
        
        /// <summary>
        /// Gets a path from a filename.
        /// </summary>
        /// <param name="a_path"></param>
        /// <returns>Just the path.</returns>
        public string GetPath(string a_path)
        {
            if (a_path == null) return "";
            // Searches backwards from the last character for a separator. For \Storage\lib.sdf it
            // finds one at index 8, and the result is \Storage\ with the separator kept; a path
            // with no separator is returned unchanged.
            int location = a_path.LastIndexOf(System.IO.Path.DirectorySeparatorChar, a_path.Length - 1);
            if (location >= 0)
            {
                a_path = a_path.Substring(0, location+1);
            }
            return a_path;
        }
        
        /// <summary>
        /// Get the full path for portability.
        /// </summary>
        public string GetFullPath(string a_path)
        {
            // Adds a separator only when it is missing, so \Temp and \Temp\ both give \Temp\; a
            // null path throws.
            if (a_path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                return a_path;
            }
            else
            {
                return a_path + System.IO.Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Browse for library file event
        /// </summary>
        private void cmdBrowse_Click(object sender, System.EventArgs e)
        {
            // Splits the current text into folder and file name to seed the dialog, and passes the
            // whole text as the start file so a cancelled browse leaves the text box unchanged.
            txtLibraryFile.Text = GetOpenFileName(GetPath(txtLibraryFile.Text), Path.GetFileName(txtLibraryFile.Text), "sdf", "EndNote Library (*.sdf)|*.sdf|All files (*.*)|*.*", txtLibraryFile.Text);
        }

        /// <summary>
        /// Reset to default.
        /// </summary>
        private void btnDefault_Click(object sender, System.EventArgs e)
        {
            // Resets only the library path, and only in the text box; it reaches the registry when
            // the form closes and SavePrefs runs.
            txtLibraryFile.Text = Utils.DBPath;
        }

        /// <summary>
        /// Perform advanced tab change
        /// </summary>
        private void DoSetPage(object sender, System.EventArgs e)
        {
            MessageBox.Show("timer");
            if (bAdvanced)
            {
                tabPage1.Controls[1].Show();
            }
            else
            {
                tabPage1.Controls[0].Show();
            }
        }
    }
}
