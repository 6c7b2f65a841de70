/*
 * Exercises the reference list, RecList, and its record view against a library named Lib that the
 * Library helper builds. Each test opens the list with InList, which waits until loading has
 * enabled lvSummary. The test then selects rows and calls handlers by name, and through InRecord
 * it answers the record view and any prompts that follow, in order. Checks read the list's rows,
 * the record view's controls, or the stored record fetched afterwards over a separate SQLDB
 * connection. The last test runs the whole program in a child process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    [Collection("Library")]
    public class ReferenceTests
    {
        /// <summary>
        /// PrefStorage is static and shared by all tests, so the sort column, search mode and
        /// default type are reset before each library is filled.
        /// </summary>
        static void Library(params string[] triples)
        {
            NewLibrary();
            PrefStorage.SortColumn = "";
            PrefStorage.FastSearch = false;
            PrefStorage.DefaultReftype = "Journal Article";
            AddReferences("Lib", triples);
        }

        static string[][] Rows(RecList list)
        {
            // Each row as first author, year and title, taken from the item and its first two
            // subitems.
            return list.lvSummary.Items.Cast<ListViewItem>()
                .Select(i => new[] { i.Text, i.SubItems[1].Text, i.SubItems[2].Text }).ToArray();
        }

        /// <summary>Opens the library's reference list, as Open does, and works in it.</summary>
        static void InList(Action<RecList> work)
        {
            // Constructing RecList opens its window, so it is handled as one of WithDialogs'
            // windows; the test's work starts only once lvSummary is enabled.
            WithDialogs(() => new RecList("Lib"), form =>
            {
                RecList list = (RecList)form;
                Assert.True(WaitFor(() => list.lvSummary.Enabled));
                work(list);
                list.Close();
            });
        }

        /// <summary>Opens the record view of the list's selection, as Edit does.</summary>
        static void InRecord(RecList list, string handler, Action<Form> work, params Action<Form>[] more)
        {
            // The record view's handler comes first, and the extra handlers answer the windows
            // that appear after it, such as save prompts.
            WithDialogs(() => Click(list, handler), new Action<Form>[] { form =>
            {
                Label header = Find<Label>(form, "lblSummaryRecHeader");
                // The header shows these placeholders while the record loads and its fields are
                // built; work starts once real text replaces them.
                Assert.True(WaitFor(() => header.Text != "Loading Record..." && header.Text != "Generating Fields..."));
                work(form);
            } }.Concat(more).ToArray());
        }

        static ExpandingTextField Field(Form record, int id)
        {
            // First throws when no field of the record view has that id.
            return AllControls(record).OfType<ExpandingTextField>().First(f => f.FieldId == id);
        }

        /// <summary>Opens the record view's Menu, as a tap on it does; its items by caption.</summary>
        static Dictionary<string, MenuItem> OpenMenu(Form record)
        {
            MenuItem menu = record.Menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Menu");
            // OnPopup is protected, so reflection raises the Popup event that a tap would raise,
            // letting the view set each item's Enabled state before it is read.
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(menu, new object[] { EventArgs.Empty });
            // Separators, captioned "-", are left out; ToDictionary would throw on two items with
            // the same caption.
            return menu.MenuItems.Cast<MenuItem>().Where(m => m.Text != "-").ToDictionary(m => m.Text);
        }

        static void AssertTheScrollRangeReachesTheLastField(Form record)
        {
            Panel fields = Find<Panel>(record, "pnlScroll");
            Assert.True(fields.VerticalScroll.Visible);
            // The scrollable area must extend at least to the bottom edge of the lowest visible
            // field.
            Assert.True(fields.DisplayRectangle.Bottom >= fields.Controls.OfType<ExpandingTextField>().Where(f => f.Visible).Max(f => f.Bottom));
        }

        /// <summary>
        /// Reads a record straight from the database, keyed by field id, so a test can see what was
        /// saved rather than what is shown.
        /// </summary>
        static Dictionary<int, string> Stored(int deviceId)
        {
            SQLDB db = new SQLDB();
            db.Open();
            db.LibraryName = "Lib";
            Dictionary<int, string> record = new Dictionary<int, string>();
            db.GetRecordByID(deviceId, ref record);
            db.Close();
            return record;
        }

        [Fact]
        public void TheListShowsFirstAuthorYearAndTitleAndScrolls()
        {
            // Thirty references: number i has the author "Author " plus i in two digits and the
            // year 1950 + i, so the first is Author 01, 1951.
            Library(Enumerable.Range(1, 30).Select(i => Triple(i, 0, 1950 + i, "Author " + i.ToString("00"))).ToArray());

            InList(list =>
            {
                Assert.Equal(new[] { "Author 01", "1951", "Title 1" }, Rows(list)[0]);
                VScrollBar bar = Find<VScrollBar>(list, "vscSummary");
                // Thirty rows give top positions 0 to 29.
                Assert.Equal(29, bar.Maximum);
                Assert.True(list.ClientRectangle.Contains(Find<Panel>(list, "lvPanel").Bounds));

                bar.Value = 10;

                // Scrolling to 10 puts the eleventh reference, Author 11, in the top row.
                Assert.Equal("Author 11", Rows(list)[0][0]);
            });
        }

        [Fact]
        public void SortingByAColumnAgainReversesAndIsKept()
        {
            Library(Triple(1, 0, 2001, "Baker"), Triple(2, 0, 1999, "Adams"), Triple(3, 0, 2005, "Cole"));

            InList(list =>
            {
                // The first sort on a column is ascending.
                list.SortListView(0);
                Assert.Equal(new[] { "Adams", "Baker", "Cole" }, Rows(list).Select(r => r[0]));
                list.SortListView(0);
                Assert.Equal(new[] { "Cole", "Baker", "Adams" }, Rows(list).Select(r => r[0]));
                // A different column sorts ascending by its own values.
                list.SortListView(1);
                Assert.Equal(new[] { "1999", "2001", "2005" }, Rows(list).Select(r => r[1]));
            });

            // The year column was sorted last, and PrefStorage keeps it under the name "year".
            Assert.Equal("year", PrefStorage.SortColumn);
        }

        [Theory]
        [InlineData(true, "o'neil", 1)]
        [InlineData(false, "o'neil", 1)]
        [InlineData(true, "2002", 1)]
        [InlineData(false, "Sedimentary", 0)]
        public void FindNarrowsTheListAsYouTypeAndCancelBringsAllBack(bool fast, string text, int found)
        {
            // Only the first author has an apostrophe and only the second is from 2002;
            // "Sedimentary" matches nothing.
            Library(Triple(1, 0, 2001, "O'Neil, K."), Triple(2, 0, 2002, "Smith, J."), Triple(3, 0, 2003, "Jones"));
            PrefStorage.FastSearch = fast;

            InList(list =>
            {
                Click(list, "doFind");
                TextBox find = Find<TextBox>(list, "fldFind");
                find.Text = text;
                // DoFindUpdate is private, so it is called by reflection with a key event, as if
                // the user had just typed a letter.
                list.GetType().GetMethod("DoFindUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(list, new object[] { find, new KeyEventArgs(Keys.L) });
                Assert.True(WaitFor(() => list.DataTableRows == found));

                Click(list, "doFind");

                Assert.Equal(3, list.DataTableRows);
            });
        }

        [Fact]
        public void TypingLettersJumpsToTheFirstRowTheTextReaches()
        {
            Library(Triple(1, 0, 2001, "Adams"), Triple(2, 0, 2002, "Smith"), Triple(3, 0, 2003, "Stone"), Triple(4, 0, 2004, "Young"));

            InList(list =>
            {
                list.SortListView(0);
                list.lvSummary.Items[0].Selected = true;
                // Binds the private key handler so that letters can be sent as the list itself
                // would receive them.
                KeyEventHandler type = (KeyEventHandler)Delegate.CreateDelegate(typeof(KeyEventHandler), list, "lvSummary_KeyDown");

                type(list.lvSummary, new KeyEventArgs(Keys.S));
                type(list.lvSummary, new KeyEventArgs(Keys.T));

                // Sorted by author, the rows are Adams, Smith, Stone, Young; S reaches Smith, and
                // S then T reaches Stone, whose device id is 3.
                Assert.Equal(3, list.SelectedDeviceId);
            });
        }

        [Fact]
        public void TheRecordViewShowsTheTypeFieldsHeaderAndNotes()
        {
            Library(Triple(1, 0, 2001, "Smith, J."));

            InList(list =>
            {
                list.lvSummary.Items[0].Selected = true;
                // The list keeps one record view: a second open lays out like the first.
                for (int open = 0; open < 2; open++)
                    InRecord(list, "doEditItem", record =>
                    {
                        // First author, year, and "#" with the device id.
                        Assert.Equal("Smith, J., 2001 #1", Find<Label>(record, "lblSummaryRecHeader").Text);
                        Assert.Equal("Journal Article", Find<ComboBox>(record, "cmbRefType").SelectedItem);
                        ExpandingTextField author = Field(record, 2);
                        Assert.True(author.Visible);
                        // The author field holds one author per line.
                        Assert.Equal("Smith, J.\r\nSecond Author", author.Text);
                        Assert.Contains(AllControls(author), c => c.Text == "Author");
                        // Title, field 4, is laid out below author, field 2.
                        Assert.True(Field(record, 4).Top > Field(record, 2).Top);

                        // The tabs fit the window, and the fields' scroll bar reaches the last field.
                        Assert.True(record.ClientRectangle.Contains(Find<TabControl>(record, "tabControl1").Bounds));
                        AssertTheScrollRangeReachesTheLastField(record);
                        Click(record, "doCancel");
                    });
            });
        }

        [Fact]
        public void AnEditIsSavedAfterAskingAndTheListRowFollows()
        {
            Library(Triple(1, 0, 2001, "Smith, J."));
            string[] row = null;

            InList(list =>
            {
                list.lvSummary.Items[0].Selected = true;
                InRecord(list, "doEditItem", record =>
                {
                    Field(record, 4).Text = "A New Title";
                    // Show Empty Fields reloads the record, so it asks first, as leaving does.
                    Click(record, "menuShowEmpty_Click");
                    Assert.Equal("A New Title", Field(record, 4).Text);
                    Click(record, "menuShowEmpty_Click");
                    Field(record, 3).Text = "1999";
                    record.Close();
                }, Answer(DialogResult.Yes), Answer(DialogResult.Yes));
                // Read after the record view has closed, so the row shows the saved year and
                // title.
                row = Rows(list)[0];
            });

            Assert.Equal(new[] { "1999", "A New Title" }, new[] { row[1], row[2] });
            Assert.Equal("A New Title", Stored(1)[(int)Utils.FieldIDs.fTITLE]);
            Assert.Equal("1999", Stored(1)[(int)Utils.FieldIDs.fYEAR]);
        }

        [Fact]
        public void TheFullScreenFieldBringsItsTextBack()
        {
            Library(Triple(1, 0, 2001, "Smith, J."));

            InList(list =>
            {
                list.lvSummary.Items[0].Selected = true;
                InRecord(list, "doEditItem", record =>
                {
                    ExpandingTextField title = Field(record, 4);
                    // Clicking the field's label opens the Field editor, answered by the second
                    // handler, and the text it returns replaces the field's text.
                    Click(title, "lblTitle_Click");
                    Assert.Equal("Full Screen", title.Text);
                    // Here TextChanged is a bool that the field exposes, set because the editor
                    // returned new text.
                    Assert.True(title.TextChanged);
                    record.Close();
                }, field =>
                {
                    Assert.Equal("Title 1", ((Field)field).txtField.Text);
                    ((Field)field).txtField.Text = "Full Screen";
                    // Setting DialogResult closes the editor with OK, so its text is taken back.
                    field.DialogResult = DialogResult.OK;
                }, Answer(DialogResult.No));
            });

            // The No answer to the save prompt leaves the stored title unchanged.
            Assert.Equal("Title 1", Stored(1)[(int)Utils.FieldIDs.fTITLE]);
        }

        [Fact]
        public void ANewReferenceWithoutAuthorYearOrTitleIsNotSaved()
        {
            Library(Triple(1, 0, 2001));
            string message = "";

            InList(list =>
            {
                InRecord(list, "doNewReference", record =>
                {
                    // A page number alone is not enough: the first close fails with the "Unable to
                    // Save" message, and the view stays open for the next handler.
                    Field(record, 5).Text = "12";
                    record.Close();
                }, Answer(DialogResult.OK, text => message = text), record =>
                {
                    // Scrolled to the bottom, a visit to the Notes tab leaves the fields reachable.
                    Panel fields = Find<Panel>(record, "pnlScroll");
                    // Setting the scroll position to the full display height scrolls as far down
                    // as it goes.
                    fields.AutoScrollPosition = new System.Drawing.Point(0, fields.DisplayRectangle.Height);
                    TabControl tabs = Find<TabControl>(record, "tabControl1");
                    tabs.SelectedIndex = 1;
                    Find<TextBox>(record, "fldNotes").Text = "Read twice";
                    tabs.SelectedIndex = 0;
                    AssertTheScrollRangeReachesTheLastField(record);
                    Field(record, 2).Text = "New, N.";
                    record.Close();
                }, Answer(DialogResult.Yes));
                // Saved with an author, the new reference is now the list's second row.
                Assert.Equal(2, list.DataTableRows);
            });

            Assert.Contains("Unable to Save", message);
            // The new reference was stored under device id 2.
            Assert.Equal("New, N.", Stored(2)[(int)Utils.FieldIDs.fAUTHOR]);
            Assert.Equal("17", Stored(2)[(int)Utils.FieldIDs.fREFERENCE_TYPE]);
        }

        [Fact]
        public void ChangingTheTypeShowsItsFieldsAndIsSaved()
        {
            Library(Triple(1, 0, 2001));

            InList(list =>
            {
                list.lvSummary.Items[0].Selected = true;
                InRecord(list, "doEditItem", record =>
                {
                    // From a type with fewer fields, so that Book adds some.
                    Find<ComboBox>(record, "cmbRefType").SelectedItem = "Thesis";
                    // Book adds fields such as City, field 11, and shows field 12.
                    Find<ComboBox>(record, "cmbRefType").SelectedItem = "Book";
                    Assert.Contains(AllControls(Field(record, 11)), c => c.Text == "City");
                    Assert.True(Field(record, 12).Visible);
                    AssertTheScrollRangeReachesTheLastField(record);
                    record.Close();
                }, Answer(DialogResult.Yes));
            });

            Assert.Equal("6", Stored(1)[(int)Utils.FieldIDs.fREFERENCE_TYPE]);
        }

        [Fact]
        public void TheArrowsStepThroughTheListInItsSortOrder()
        {
            Library(Triple(1, 0, 2001, "Cole"), Triple(2, 0, 2002, "Adams"), Triple(3, 0, 2003, "Baker"));

            InList(list =>
            {
                list.SortListView(0);
                list.lvSummary.Items[0].Selected = true;
                InRecord(list, "doEditItem", record =>
                {
                    Label header = Find<Label>(record, "lblSummaryRecHeader");
                    // Next follows the list's author sort, not device order: Adams, id 2, is
                    // followed by Baker, id 3.
                    Click(record, "doNextRecord");
                    Assert.StartsWith("Baker", header.Text);
                    Click(record, "doNextRecord");
                    Assert.StartsWith("Cole", header.Text);
                    // Cole is the last row in the sort, so the right arrow is hidden.
                    Assert.False(Find<PictureBox>(record, "btnRight").Visible);
                    Click(record, "doPrevRecord");
                    Assert.StartsWith("Baker", header.Text);
                    Click(record, "doCancel");
                });
            });
        }

        [Fact]
        public void TheEditMenusActOnTheFocusedField()
        {
            Library(Triple(1, 0, 2001, "Smith, J."));

            InList(list =>
            {
                list.lvSummary.Items[0].Selected = true;
                InRecord(list, "doEditItem", record =>
                {
                    // GetActiveTextBox gives the text box inside each field, which is what takes
                    // focus.
                    TextBox title = Field(record, 4).GetActiveTextBox();
                    TextBox pages = Field(record, 5).GetActiveTextBox();
                    // With the clipboard empty, Paste starts disabled.
                    Clipboard.Clear();
                    title.Focus();
                    Assert.True(WaitFor(() => title.Focused));
                    var menu = OpenMenu(record);
                    Assert.False(menu["Paste"].Enabled);
                    menu["Select All"].PerformClick();
                    menu["Copy"].PerformClick();
                    pages.Focus();
                    Assert.True(WaitFor(() => pages.Focused));
                    menu = OpenMenu(record);
                    Assert.True(menu["Paste"].Enabled);
                    // Clear empties the pages field, so after Paste it holds exactly the copied
                    // title.
                    menu["Clear"].PerformClick();
                    menu["Paste"].PerformClick();
                    Assert.Equal("Title 1", pages.Text);
                    Click(record, "doCancel");
                });
            });
        }

        [Fact]
        public void DeleteReferenceTakesItOutOfTheListAndTheNextSyncListsIt()
        {
            Library(Triple(11, 0, 2001, "Adams"), Triple(12, 0, 2002, "Baker"), Triple(13, 0, 2003, "Cole"));

            InList(list =>
            {
                list.SortListView(0);
                list.lvSummary.Items[0].Selected = true;
                // The selected row scrolled out of view is still the one deleted.
                VScrollBar bar = Find<VScrollBar>(list, "vscSummary");
                bar.Value = 1;
                Click(list, "doDeleteReference");
                bar.Value = 0;
                Assert.Equal(new[] { "Baker", "Cole" }, Rows(list).Select(r => r[0]));
                list.lvSummary.Items[0].Selected = true;
                // Deleting from the record view removes Baker, the reference it shows.
                InRecord(list, "doEditItem", record => Click(record, "doDeleteReference"));
                Assert.Equal(new[] { "Cole" }, Rows(list).Select(r => r[0]));
                list.lvSummary.Items[0].Selected = true;
                Click(list, "doDeleteReference");
                Assert.Empty(Rows(list));
            });

            // After all three deletions, the sync's second phase returns "0" as its first value.
            Assert.Equal("0", Sync("phase2", "Lib", "sync")[0]);
            // The sync file lists the ids 11, 12 and 13, each followed by a second value, and
            // every value ends with a NUL character.
            Assert.Equal("11\0" + "1\0" + "12\0" + "2\0" + "13\0" + "3\0", ReadSyncFile("hhddata.txt"));
        }

        /// <summary>
        /// A test can't tap through EndNote.exe without a screen tool, so this small program runs
        /// EndNote's Main in a process of its own and takes the taps' paths: Open on the first
        /// library, then the reference list's Menu > Exit.
        /// </summary>
        const string ExitDriver = @"
using System; using System.Linq; using System.Reflection; using System.Windows.Forms; using EndNote;
static class Driver
{
    [STAThread]
    static void Main()
    {
        bool opened = false;
        Timer timer = new Timer { Interval = 300, Enabled = true };
        timer.Tick += delegate
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            string handler = null;
            if (top is OpenFile && !opened)
            {
                opened = true;
                ((ListView)top.Controls.Find(""lvLibraries"", true)[0]).Items[0].Selected = true;
                handler = ""lvLibraries_ItemActivate"";
            }
            else if (top is RecList && ((RecList)top).lvSummary.Enabled)
                handler = ""doExit"";
            if (handler == null)
                return;
            // After the tick, so that the timer ticks on in the window that Open shows.
            top.BeginInvoke(new Action(() => top.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(top, new object[] { null, EventArgs.Empty })));
        };
        typeof(OpenFile).Assembly.EntryPoint.Invoke(null, null);
    }
}";

        [Fact]
        public void ExitInTheListEndsTheProgram()
        {
            Library(Triple(1, 0, 2001));
            // The child process reads the preferences from storage, so the splash setting is
            // flushed there before it starts.
            PrefStorage.ShowSplash = false;
            FlushPreferences();
            string driver = Utils.ExecPath + "ExitDriver.exe";
            // Compiles ExitDriver into an executable beside EndNote.exe and references
            // EndNote.exe, so that the driver can call its entry point.
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters(
                new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll", Utils.ExecPath + "EndNote.exe" }, driver) { GenerateExecutable = true }, ExitDriver);
            Assert.Empty(compiled.Errors);

            using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", driver) { UseShellExecute = false }))
            {
                // Gives the program 20 seconds to end; a process still running is killed so that
                // it can't outlive the test, and the test fails.
                bool ended = program.WaitForExit(20000);
                if (!ended)
                    program.Kill();
                Assert.True(ended);
                // Exit code 0 means the program ended normally after Exit in the list.
                Assert.Equal(0, program.ExitCode);
            }
        }
    }
}
