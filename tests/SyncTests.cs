using System.IO;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    [Collection("Library")]
    public class SyncTests
    {
        [Fact]
        public void Phase1WritesTheFirstLibraryName()
        {
            NewLibrary();
            AddReferences("Field Notes", Triple(7, 0, 1999));

            string[] status = Sync("phase1");

            Assert.Equal("0", status[0]);
            Assert.Equal("Field Notes", ReadSyncFile("hhname.txt"));
        }
    }
}
