using System.IO;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    public class SyncTests
    {
        const string Record = "<records><record><rec-number>{0}</rec-number><ref-type name=\"Journal Article\">17</ref-type>" +
            "<contributors><authors><author>Sample, A.</author><author>Second Author</author></authors></contributors>" +
            "<titles><title><style font=\"Tacoma\">Title {0}</style></title></titles><dates><year>{1}</year></dates></record></records>";

        static string Triple(int desktopId, int deviceId, int year)
        {
            return desktopId + "\0" + deviceId + "\0" + string.Format(Record, desktopId, year) + "\0";
        }

        [Fact]
        public void Phase1WritesTheFirstLibraryName()
        {
            NewLibrary();
            WriteSyncFile("adata.txt", Triple(7, 0, 1999));
            Assert.Equal("0", Sync("phase3", "Field Notes")[0]);

            string[] status = Sync("phase1");

            Assert.Equal("0", status[0]);
            Assert.Equal("Field Notes", ReadSyncFile("hhname.txt"));
        }
    }
}
