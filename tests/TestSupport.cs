using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EndNote;
using Microsoft.Win32;
using ENFileSync;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EndNote.Tests
{
    /// <summary>Every test class is in this collection: the user's preferences come back at its end.</summary>
    [CollectionDefinition("Library")]
    public class LibraryCollection : ICollectionFixture<SavedPreferences>
    {
    }

    public class SavedPreferences : IDisposable
    {
        private readonly RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Minerex\EndNote\Prefs");
        private readonly System.Collections.Generic.Dictionary<string, Tuple<object, RegistryValueKind>> saved;

        public SavedPreferences()
        {
            saved = key.GetValueNames().ToDictionary(n => n, n => Tuple.Create(key.GetValue(n), key.GetValueKind(n)));
        }

        public void Dispose()
        {
            foreach (string name in key.GetValueNames())
                key.DeleteValue(name);
            foreach (var value in saved)
                key.SetValue(value.Key, value.Value.Item1, value.Value.Item2);
            key.Flush();
        }
    }

    /// <summary>
    /// Shared steps: a fresh library file, the sync tool's Main, and answering modal windows.
    /// </summary>
    public static class TestSupport
    {
        public static readonly string TempDir = Path.Combine(Path.GetTempPath(), "endnote-tests");

        /// <summary>
        /// Points the preferences at a library file that does not exist yet, with no sync files
        /// left from before.
        /// </summary>
        public static string NewLibraryLocation()
        {
            foreach (string name in new[] { "adata.txt", "mdata.txt", "ddata.txt", "param.txt" })
                File.Delete(sync.fullPath(name));
            Directory.CreateDirectory(TempDir);
            string path = Path.Combine(TempDir, Guid.NewGuid().ToString("N") + ".sdf");
            PrefStorage.LibraryLocation = path;
            PrefStorage.LibraryName = "";
            return path;
        }

        /// <summary>A new library file made from the template, as the programs make it.</summary>
        public static string NewLibrary()
        {
            string path = NewLibraryLocation();
            File.Copy(Utils.ExecPath + "Resources" + Path.DirectorySeparatorChar + "Library.sdf", path);
            return path;
        }

        public const string RecordXml = "<records><record><rec-number>{0}</rec-number><ref-type name=\"Journal Article\">17</ref-type>" +
            "<contributors><authors><author>{2}</author><author>Second Author</author></authors></contributors>" +
            "<titles><title><style font=\"Tacoma\">Title {0}</style></title></titles><dates><year>{1}</year></dates></record></records>";

        /// <summary>A desktop id, device id and record, as the sync files hold them.</summary>
        public static string Triple(int desktopId, int deviceId, int year, string author = "Sample, A.")
        {
            return desktopId + "\0" + deviceId + "\0" + string.Format(RecordXml, desktopId, year, author) + "\0";
        }

        /// <summary>Adds references to a library as the desktop does, through the sync tool.</summary>
        public static void AddReferences(string library, params string[] triples)
        {
            WriteSyncFile("adata.txt", string.Concat(triples));
            Assert.Equal("0", Sync("phase3", library)[0]);
            Assert.Equal("0", Sync("phase4", library)[0]);
        }

        /// <summary>Runs the sync tool as its command line does; returns status.txt's lines.</summary>
        public static string[] Sync(params string[] args)
        {
            typeof(sync).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return Status();
        }

        /// <summary>status.txt's lines, as the sync tool last wrote them.</summary>
        public static string[] Status()
        {
            return File.ReadAllText(sync.fullPath("status.txt")).Replace("\r", "").Split('\n');
        }

        /// <summary>Writes the preferences out, so that a program started now reads them.</summary>
        public static void FlushPreferences()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Minerex\EndNote\Prefs"))
                key.Flush();
        }

        public static void WriteSyncFile(string name, string data)
        {
            File.WriteAllText(sync.fullPath(name), data);
        }

        public static string ReadSyncFile(string name)
        {
            string path = sync.fullPath(name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Runs a step that opens a modal window, acting on the windows it opens in turn: each
        /// handler gets the newest open form; a window that the handler opens goes to the next one.
        /// </summary>
        public static void WithDialogs(Action opens, params Action<Form>[] handlers)
        {
            int next = 0;
            Exception failure = null;
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            Action<Exception> fail = e =>
            {
                failure = failure ?? e;
                timer.Enabled = false;
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).Reverse().ToArray())
                    form.Dispose();
            };
            timer.Interval = 200;
            Form handled = null;
            timer.Tick += delegate
            {
                Form top = Application.OpenForms.Cast<Form>().Except(before).LastOrDefault(f => f.Visible);
                if (top == null || top == handled || next >= handlers.Length)
                    return;
                handled = top;
                Action<Form> handler = handlers[next++];
                timer.Enabled = next < handlers.Length;
                // Run after the tick, so that the timer ticks on inside a window the handler opens.
                // A failed handler closes the windows this step opened, and the step fails with it.
                top.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        handler(top);
                    }
                    catch (Exception e)
                    {
                        fail(e);
                    }
                }));
            };
            // An error in the program's own event handlers fails the step in the same way.
            ThreadExceptionEventHandler thrown = (sender, e) => fail(e.Exception);
            Application.ThreadException += thrown;
            timer.Enabled = true;
            try
            {
                opens();
            }
            finally
            {
                timer.Dispose();
                Application.ThreadException -= thrown;
            }
            if (failure != null)
                throw new Exception(failure.ToString(), failure);
            Assert.Equal(handlers.Length, next);
        }

        /// <summary>Lets the window's timers and messages run until the condition holds.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(30);
            }
            return condition();
        }

        /// <summary>Answers an open message box with the given button; seen gets its text.</summary>
        public static Action<Form> Answer(DialogResult result, Action<string> seen = null)
        {
            return form =>
            {
                if (seen != null)
                    seen(string.Join(" ", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
                form.DialogResult = result;
            };
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)AllControls(parent).First(c => c.Name == name);
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        /// <summary>Calls a form's private event handler, as its menu item or button would.</summary>
        public static void Click(object form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { null, EventArgs.Empty });
        }
    }
}
