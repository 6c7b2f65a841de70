/*
 * Drives the sync tool phase by phase through the files it reads and writes. phase1 reports the
 * library name. phase3 applies the added, modified and deleted files. phase2 lists the device's
 * own changes, and phase4 drops deleted references and clears change flags. Each test starts from
 * a new library, runs the tool through Sync, then checks the first status line ("0" on success,
 * "1" for a bad command or failed step, "2" while the app runs) and the output files. Between runs
 * some tests open the library through SQLDB to make changes as the device would, closing it before
 * the next run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EndNote;
using ENFileSync;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these never touch the library
    /// together with another test of that collection.
    /// </summary>
    [Collection("Library")]
    public class SyncTests
    {
        /// <summary>
        /// The open's error text is the assertion message, so a failed open shows its cause; the
        /// library is picked only after the open.
        /// </summary>
        static SQLDB OpenLibrary(string name)
        {
            SQLDB db = new SQLDB();
            Assert.True(db.Open(), db.GetErrorMsg());
            db.LibraryName = name;
            return db;
        }

        [Fact]
        public void Phase1WritesTheFirstLibraryName()
        {
            NewLibrary();
            AddReferences("Field Notes", Triple(7, 0, 1999));

            string[] status = Sync("phase1");

            Assert.Equal("0", status[0]);
            Assert.Equal("Field Notes", ReadSyncFile("hhname.txt"));
        }

        [Fact]
        public void Phase3AddsTheRecordsAndMapsEachDesktopIdToItsNewDeviceId()
        {
            NewLibrary();
            // The second record holds an empty element ahead of its title.
            WriteSyncFile("adata.txt", Triple(11, 0, 2001, "Lee &lt;Li&gt; &amp; Co") +
                "12\0" + "0\0" + "<records><record><rec-number>12</rec-number><notes/><titles><title>Title 12</title></titles></record></records>\0");

            Assert.Equal("0", Sync("phase3", "Lib")[0]);

            // Pairs of desktop id then new device id, each ended by a NUL: 11 maps to 1 and 12 to
            // 2, numbered from 1 in the new library.
            Assert.Equal("11\0" + "1\0" + "12\0" + "2\0", ReadSyncFile("hhmap.txt"));
            Assert.Equal("0", Sync("phase2", "Lib", "sync")[0]);
            // Fields come in threes (desktop id, device id, record XML), so added[2] is the first
            // record's XML and added[5] the second's.
            string[] added = ReadSyncFile("hhadata.txt").Split('\0');
            Assert.Equal(new[] { "11", "1" }, new[] { added[0], added[1] });
            // The escaped author comes back still escaped, neither decoded nor escaped twice.
            Assert.Contains("<author>Lee &lt;Li&gt; &amp; Co</author><author>Second Author</author>", added[2]);
            Assert.Contains("<title>Title 11</title>", added[2]);
            Assert.Contains("<year>2001</year>", added[2]);
            Assert.Contains("<title>Title 12</title>", added[5]);
            // Records added by phase3 are not reported back as device modifications.
            Assert.Null(ReadSyncFile("hhmdata.txt"));
        }

        [Fact]
        public void Phase3AppliesModifiedAndDeletedFilesAndPhase2ListsTheDevicesChanges()
        {
            NewLibrary();
            AddReferences("Lib", Triple(21, 0, 2001), Triple(22, 0, 2002), Triple(23, 0, 2003));
            WriteSyncFile("adata.txt", "");
            // Modifies desktop 21 (device 1) to year 1990 and a new author; the delete file names
            // device id 2, that is desktop 22.
            WriteSyncFile("mdata.txt", "21\0" + "1\0" + string.Format(RecordXml, 21, 1990, "Changed, C.") + "\0");
            WriteSyncFile("ddata.txt", "2\0");
            Assert.Equal("0", Sync("phase3", "Lib")[0]);
            SQLDB db = OpenLibrary("Lib");
            int newId = 0;
            Assert.True(db.AddRecord(new Dictionary<int, string> { { 1, "17" }, { 2, "Device, D." }, { 4, "Typed on the device" } }, ref newId));
            // Flags device record 3 (desktop 23) as deleted on the device, leaving it for phase2
            // to report.
            Assert.True(db.SetRecDeleted(3));
            db.Close();

            Assert.Equal("0", Sync("phase2", "Lib", "sync")[0]);

            string[] modified = ReadSyncFile("hhmdata.txt").Split('\0');
            // One record and its trailing NUL split into 3 fields plus an empty last entry, so
            // exactly one record was modified.
            Assert.Equal(4, modified.Length);
            Assert.Equal(new[] { "21", "1" }, new[] { modified[0], modified[1] });
            Assert.Contains("<author>Changed, C.</author>", modified[2]);
            Assert.Contains("<year>1990</year>", modified[2]);
            // A reference added on the device has no desktop id yet: 0 in the added file.
            Assert.StartsWith("0\0" + newId + "\0", ReadSyncFile("hhadata.txt"));
            Assert.Contains("<title>Typed on the device</title>", ReadSyncFile("hhadata.txt"));
            Assert.Equal("23\0" + "3\0", ReadSyncFile("hhddata.txt"));
            db = OpenLibrary("Lib");
            int count = 0;
            db.GetRecCount(ref count);
            db.Close();
            // Three added, one removed by the delete file, one added on the device and one
            // flagged: the count of 2 leaves the flagged record out.
            Assert.Equal(2, count);
        }

        [Fact]
        public void Phase4RemovesDeletedReferencesAndClearsTheFlags()
        {
            NewLibrary();
            WriteSyncFile("adata.txt", Triple(31, 0, 2001) + Triple(32, 0, 2002));
            Assert.Equal("0", Sync("phase3", "Lib")[0]);
            SQLDB db = OpenLibrary("Lib");
            // Phase4 has to remove record 2 and clear record 1's modified flag.
            db.SetRecDeleted(2);
            db.SetRecModified(1);
            db.Close();

            Assert.Equal("0", Sync("phase4", "Lib")[0]);

            Assert.Equal("0", Sync("phase2", "Lib", "sync")[0]);
            // With both flags gone, phase2 writes no change file at all, read here as null.
            Assert.Null(ReadSyncFile("hhadata.txt"));
            Assert.Null(ReadSyncFile("hhmdata.txt"));
            Assert.Null(ReadSyncFile("hhddata.txt"));
            db = OpenLibrary("Lib");
            string title = "";
            // Record 2 is gone after phase4 while record 1 is kept.
            Assert.False(db.GetSingleFieldByName(2, "title", ref title));
            Assert.True(db.GetSingleFieldByName(1, "title", ref title));
            db.Close();
        }

        [Fact]
        public void Phase2ClearEmptiesTheLibraryFile()
        {
            NewLibrary();
            AddReferences("One", Triple(1, 0, 2001));
            AddReferences("Two", Triple(2, 0, 2002));

            Assert.Equal("0", Sync("phase2", "One", "clear")[0]);

            Sync("phase1");
            // After clearing, phase1 finds no library name, though "Two" had been added too.
            Assert.Equal("", ReadSyncFile("hhname.txt"));
        }

        [Fact]
        public void WithoutArgumentsTheCommandsComeFromParamTxtOneALine()
        {
            NewLibrary();
            AddReferences("Lib", Triple(41, 0, 2001));
            // The CRLF line ending must not become part of the command.
            WriteSyncFile("param.txt", "phase1\r\n");
            Assert.Equal("0", Sync()[0]);
            Assert.Equal("Lib", ReadSyncFile("hhname.txt"));
        }

        [Fact]
        public void NothingIsDoneWhileTheAppRuns()
        {
            NewLibrary();
            AddReferences("Lib", Triple(51, 0, 2001));
            Process app = Process.Start(new ProcessStartInfo("mono", "EndNote.exe")
            {
                WorkingDirectory = Utils.ExecPath,
                UseShellExecute = false
            });
            try
            {
                // Polls up to 100 times at 100 ms, about 10 seconds, until sync.IsRunning sees the
                // app.
                for (int i = 0; i < 100 && !sync.IsRunning("EndNote.exe"); i++)
                    Thread.Sleep(100);

                string[] status = Sync("phase1");

                Assert.Equal(new[] { "2", "EndNote is currently running on the device." }, new[] { status[0], status[1] });
            }
            finally
            {
                // Killing in finally stops the app even when an assertion fails, and waiting lets
                // the final phase1 run after it is gone.
                app.Kill();
                app.WaitForExit();
            }
            Assert.Equal("0", Sync("phase1")[0]);
        }

        [Theory]
        [InlineData(new[] { "phase9" }, "Invalid Parameters")]
        [InlineData(new[] { "phase2", "Lib", "merge" }, "Invalid sync subcommand")]
        public void AWrongCommandGivesStatus1AndItsMessage(string[] args, string message)
        {
            NewLibrary();

            string[] status = Sync(args);

            Assert.Equal(new[] { "1", message }, new[] { status[0], status[1] });
        }

        [Fact]
        public void AFailingStepPutsItsMessageInStatusTxt()
        {
            NewLibrary();
            // The title element is never closed, so converting the record fails.
            WriteSyncFile("mdata.txt", "5\0" + "1\0" + "<records><record><title>unclosed</record>\0");

            string[] status = Sync("phase3", "Lib");

            Assert.Equal(new[] { "1", "Conversion failed: 1" }, new[] { status[0], status[1] });

            // Files that can't be written, here past a file size limit as on a full store.
            WriteSyncFile("mdata.txt", "");
            // A 4000-character author makes the written files larger than the limit set below.
            WriteSyncFile("adata.txt", Triple(8, 0, 2001, new string('A', 4000)));
            Assert.Equal("0", Sync("phase3", "Lib")[0]);
            FlushPreferences();
            foreach (string[] step in new[] { new[] { "phase2 Lib sync", "Failed to write file: hhadata.txt" }, new[] { "phase4 Lib", "Failed to reset database flags" } })
            {
                // In bash, ulimit -f 2 caps written files at 2 blocks of 1024 bytes. The XFSZ trap
                // keeps the tool alive so the write fails with an error. exec runs the tool in
                // place of the shell.
                using (Process tool = Process.Start(new ProcessStartInfo("bash", "-c \"trap '' XFSZ; ulimit -f 2; exec mono ENFileSync.exe " + step[0] + "\"")
                {
                    WorkingDirectory = Utils.ExecPath,
                    UseShellExecute = false
                }))
                    tool.WaitForExit();
                // The tool ran outside Sync, so the status file is read directly.
                status = Status();
                Assert.Equal(new[] { "1", step[1] }, new[] { status[0], status[1] });
            }
        }

        [Fact]
        public void AnEmptyElementIsWrittenUnderItsOwnNameAndATrailingTagStartIsUnknown()
        {
            myXMLWriter writer = new myXMLWriter();
            writer.StartElement("records");
            writer.StartElement("record");
            // EndAllElements closes every open element, innermost first, even when nothing was
            // written inside it.
            writer.EndAllElements();

            Assert.EndsWith("<records><record></record></records>", writer.GetOutput());
            // Data ending in an unfinished tag start has no known format.
            Assert.Equal(Enumerations.FileFormat.RT_UNKNOWN_FORMAT, Utils.GetRecFormatFromData("text <".ToCharArray()));
        }

        [Fact]
        public void AMissingLibraryFileIsMadeFromTheTemplate()
        {
            string path = NewLibraryLocation();

            Assert.Equal("0", Sync("phase1")[0]);

            // phase1 makes the missing library file, and the new library has no name to report.
            Assert.True(File.Exists(path));
            Assert.Equal("", ReadSyncFile("hhname.txt"));
        }
    }
}
