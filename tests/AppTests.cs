using System.Linq;
using System.Windows.Forms;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    public class AppTests
    {
        [Fact]
        public void MainWindowListsTheLibrariesOfTheLibraryFile()
        {
            NewLibrary();
            WriteSyncFile("adata.txt", "");
            SQLDB db = new SQLDB();
            Assert.True(db.Open());
            db.LibraryName = "Thesis";
            int id = 0;
            Assert.True(db.AddRSXMLRecord("<records><record><ref-type>17</ref-type><titles><title>T</title></titles></record></records>", ref id));
            db.Close();

            using (OpenFile form = new OpenFile())
            {
                ListView list = Find<ListView>(form, "lvLibraries");
                Assert.Equal(new[] { "Thesis" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }
    }
}
