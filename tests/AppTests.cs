using System.Linq;
using System.Windows.Forms;
using EndNote;
using Xunit;
using static EndNote.Tests.TestSupport;

namespace EndNote.Tests
{
    [Collection("Library")]
    public class AppTests
    {
        [Fact]
        public void MainWindowListsTheLibrariesOfTheLibraryFile()
        {
            NewLibrary();
            AddReferences("Thesis", Triple(1, 0, 2001));

            using (OpenFile form = new OpenFile())
            {
                ListView list = Find<ListView>(form, "lvLibraries");
                Assert.Equal(new[] { "Thesis" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }
    }
}
