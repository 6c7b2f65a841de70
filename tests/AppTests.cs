/*
 * Drives the main library window, OpenFile, and the dialogs it opens, against a library file that
 * each test builds afresh through TestSupport. A test shows the window, selects a library row and
 * invokes a menu or list handler by name. The handlers passed to WithDialogs then answer each
 * window that handler opens, in the order they appear. Afterwards the test checks the list, the
 * texts shown or the values kept in PrefStorage.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time; these share the library file and
    /// PrefStorage's static settings with ReferenceTests, so they must not overlap.
    /// </summary>
    [Collection("Library")]
    public class AppTests
    {
        /// <summary>
        /// The row captions of lvLibraries, in the list's current order.
        /// </summary>
        static string[] Libraries(OpenFile form)
        {
            return Find<ListView>(form, "lvLibraries").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static OpenFile Start()
        {
            // Cleared before the window is built and shown, so no About splash opens beside it.
            PrefStorage.ShowSplash = false;
            OpenFile form = new OpenFile();
            form.Show();
            return form;
        }

        static void Select(OpenFile form, string library)
        {
            ListView list = Find<ListView>(form, "lvLibraries");
            // First throws InvalidOperationException when no row has that caption, which fails the
            // test at once.
            list.Items.Cast<ListViewItem>().First(i => i.Text == library).Selected = true;
        }

        static string Texts(Form form)
        {
            // Joins the text of every control with spaces, so a test can look for a substring such
            // as a label's "References: 2".
            return string.Join(" ", AllControls(form).Select(c => c.Text));
        }

        [Fact]
        public void MainWindowListsTheLibrariesOfTheLibraryFile()
        {
            NewLibrary();
            AddReferences("Thesis", Triple(1, 0, 2001));
            AddReferences("Reading", Triple(2, 0, 2002));

            using (OpenFile form = Start())
            {
                // Sorted descending so that the check does not depend on the list's order:
                // "Thesis" sorts after "Reading", giving Thesis, Reading.
                Assert.Equal(new[] { "Thesis", "Reading" }, Libraries(form).OrderByDescending(n => n));
            }
        }

        [Fact]
        public void StartShowsTheSplashOnlyWhileShowSplashIsSet()
        {
            NewLibrary();
            PrefStorage.ShowSplash = true;
            using (OpenFile form = new OpenFile())
            {
                form.Show();
                // The splash is open straight after Show; WaitFor then polls until its two-second
                // timer has closed it.
                Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is About);
                Assert.True(WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f is About)));
            }
            using (OpenFile form = Start())
            {
                // Pumps pending messages so that a splash, had one been shown, would now be in
                // OpenForms.
                Application.DoEvents();
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is About);
            }
        }

        [Fact]
        public void AMissingUserSetLibraryAsksForANewLocationAndMakesItFromTheTemplate()
        {
            NewLibraryLocation();
            // No ends the program at once.
            WithDialogs(() => typeof(OpenFile).Assembly.EntryPoint.Invoke(null, null), Answer(DialogResult.No));
            // Deleted first so that the later File.Exists proves the program created it.
            string chosen = Path.Combine(TempDir, "chosen.sdf");
            File.Delete(chosen);
            string asked = "";
            OpenFile form = null;

            // The answers follow the dialogs in order: Yes to the missing-library question, then
            // the preferences window where the new path is typed, then Yes and OK to the prompts
            // that follow.
            WithDialogs(() => form = new OpenFile(),
                Answer(DialogResult.Yes, text => asked = text),
                prefs =>
                {
                    Find<TextBox>(prefs, "txtLibraryFile").Text = chosen;
                    prefs.Close();
                },
                Answer(DialogResult.Yes),
                Answer(DialogResult.OK));

            Assert.Contains("Unable to find user-set EndNote library file", asked);
            Assert.Equal(chosen, PrefStorage.LibraryLocation);
            Assert.True(File.Exists(chosen));
            form.Dispose();
        }

        [Fact]
        public void OpenShowsTheReferenceListOfTheSelectedLibrary()
        {
            NewLibrary();
            AddReferences("Thesis", Triple(1, 0, 2001), Triple(2, 0, 2002));
            using (OpenFile form = Start())
            {
                Select(form, "Thesis");
                int rows = 0;

                WithDialogs(() => Click(form, "lvLibraries_ItemActivate"), list =>
                {
                    ListView references = Find<ListView>(list, "lvSummary");
                    // The reference list may still be filling when its window opens, so the count
                    // is polled before it is read.
                    WaitFor(() => references.Items.Count == 2);
                    rows = references.Items.Count;
                    list.Close();
                });

                Assert.Equal(2, rows);
            }
        }

        [Fact]
        public void InfoShowsTheLibrarysNameCountAndFile()
        {
            string file = NewLibrary();
            AddReferences("Thesis", Triple(1, 0, 2001), Triple(2, 0, 2002));
            using (OpenFile form = Start())
            {
                Select(form, "Thesis");
                string shown = "";

                WithDialogs(() => Click(form, "mnuInfoLib_Click"), info =>
                {
                    shown = Texts(info);
                    info.Close();
                });

                Assert.Contains("Thesis", shown);
                // Matches Info's "References: " prefix followed by the count that GetRecCount
                // returned.
                Assert.Contains("References: 2", shown);
                // NewLibrary returns the path that became PrefStorage.LibraryLocation, which Info
                // shows after "File: ".
                Assert.Contains(file, shown);
            }
        }

        [Fact]
        public void DeleteLibraryAsksAndOnlyYesRemovesIt()
        {
            NewLibrary();
            AddReferences("Keep", Triple(1, 0, 2001));
            AddReferences("Gone", Triple(2, 0, 2002), Triple(3, 0, 2003));
            using (OpenFile form = Start())
            {
                Select(form, "Gone");
                WithDialogs(() => Click(form, "mnuDeleteLib_Click"), Answer(DialogResult.No));
                Assert.Contains("Gone", Libraries(form));

                Select(form, "Gone");
                WithDialogs(() => Click(form, "mnuDeleteLib_Click"), Answer(DialogResult.Yes));

                Assert.Equal(new[] { "Keep" }, Libraries(form));
            }
        }

        [Fact]
        public void AboutShowsTheProgramsNameAndVersion()
        {
            NewLibrary();
            using (OpenFile form = Start())
            {
                string shown = "";

                WithDialogs(() => Click(form, "mnuAbout_Click"), about =>
                {
                    shown = Texts(about);
                    about.Close();
                });

                Assert.Contains("EndNote", shown);
                Assert.Contains("Version 1.0", shown);
            }
        }

        [Fact]
        public void PreferencesAreSavedOnCloseAndCancelKeepsTheOldOnes()
        {
            string file = NewLibrary();
            PrefStorage.FastSearch = false;
            PrefStorage.DefaultReftype = "Journal Article";
            using (OpenFile form = Start())
            {
                WithDialogs(() => Click(form, "mnuPrefs_Click"), prefs =>
                {
                    Assert.Equal(file, Find<TextBox>(prefs, "txtLibraryFile").Text);
                    Find<CheckBox>(prefs, "chkFastSearch").Checked = true;
                    Find<ComboBox>(prefs, "cmbRefType").SelectedItem = "Book";
                    // Cancel discards the ticked box and the chosen type, so FastSearch stays
                    // false.
                    Click(prefs, "mnuCancel_Click");
                });
                Assert.False(PrefStorage.FastSearch);

                WithDialogs(() => Click(form, "mnuPrefs_Click"), prefs =>
                {
                    Find<CheckBox>(prefs, "chkFastSearch").Checked = true;
                    Find<CheckBox>(prefs, "chkShowSplash").Checked = true;
                    Find<ComboBox>(prefs, "cmbRefType").SelectedItem = "Book";
                    // Closing the window, unlike Cancel, stores all three changes.
                    prefs.Close();
                });

                Assert.True(PrefStorage.FastSearch);
                Assert.True(PrefStorage.ShowSplash);
                Assert.Equal("Book", PrefStorage.DefaultReftype);
            }
        }

        [Fact]
        public void AMissingLibraryFileInPreferencesWarnsAndNoKeepsTheWindowOpen()
        {
            string file = NewLibrary();
            string warning = "";
            using (OpenFile form = Start())
            {
                WithDialogs(() => Click(form, "mnuPrefs_Click"),
                    prefs =>
                    {
                        // A path that doesn't exist makes closing warn; the No answer then leaves
                        // the preferences window open for the next handler.
                        Find<TextBox>(prefs, "txtLibraryFile").Text = "/nowhere/Library.sdf";
                        prefs.Close();
                    },
                    Answer(DialogResult.No, text => warning = text),
                    prefs =>
                    {
                        // btnDefault puts back Utils.DBPath; Cancel then closes without saving, so
                        // LibraryLocation keeps the original file.
                        Click(prefs, "btnDefault_Click");
                        Assert.Equal(Utils.DBPath, Find<TextBox>(prefs, "txtLibraryFile").Text);
                        Click(prefs, "mnuCancel_Click");
                    });
            }

            Assert.Contains("/nowhere/Library.sdf' was not found", warning);
            Assert.Equal(file, PrefStorage.LibraryLocation);
        }

        [Fact]
        public void ExitClosesTheMainWindow()
        {
            NewLibrary();
            OpenFile form = Start();

            Click(form, "doExit");

            // The check accepts a closed window whether it was disposed or only hidden.
            Assert.True(form.IsDisposed || !form.Visible);
        }
    }
}
