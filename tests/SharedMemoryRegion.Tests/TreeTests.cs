/*
 * Checks that GetRoot turns a loaded database into a Windows Forms tree: a root node, one node per
 * region, ten table nodes per region, then item nodes, each tagged with its model object.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class TreeTests
    {
        [Fact]
        public void GetRootShowsDatabaseRegionsTablesAndItems()
        {
            SharedMemoryRegionDatabase database = TestFiles.Load(TestFiles.TwoRegions);
            SharedMemoryRegionViewModel region = database.First();
            // The edit comes before GetRoot, and both the root and region texts below are expected
            // to start with an asterisk.
            region.Description = "Edited";

            TreeNode root = database.GetRoot();

            Assert.Equal("*regions.xml", root.Text);
            Assert.Equal(0, root.ImageIndex);
            Assert.Same(database, root.Tag);
            Assert.Equal(2, root.Nodes.Count);
            TreeNode regionNode = root.Nodes[0];
            Assert.Same(region, regionNode.Tag);
            Assert.Equal(1, regionNode.ImageIndex);
            Assert.Equal(string.Format("*Region #3 (0x{0:X8}) [10 items, 49 bytes]", region.VersionNumber), regionNode.Text);
            Assert.Equal(new[] { "Boolean[5]", "UInt8[0]", "Int8[0]", "UInt16[4]", "Int16[0]", "UInt32[0]", "Int32[0]", "Float32[0]", "Timer[0]", "String[1]" },
                regionNode.Nodes.Cast<TreeNode>().Select(x => x.Text));
            Assert.All(regionNode.Nodes.Cast<TreeNode>(), x => Assert.Equal(1, x.SelectedImageIndex));
            // Casting 0 to 9 to SharedMemoryRegionTableType ties the order of the table nodes to
            // the numeric order of the enum.
            for (int i = 0; i < 10; i++)
                Assert.Same(region.GetTableItems((SharedMemoryRegionTableType)i), regionNode.Nodes[i].Tag);
            Assert.Empty(regionNode.Nodes[1].Nodes);

            // Node position 1 is expected to read "[2]" and hold the last Boolean item.
            TreeNode itemNode = regionNode.Nodes[0].Nodes[1];
            Assert.Equal("[2]: Boolean_2 (0.2.3)", itemNode.Text);
            Assert.Equal(2, itemNode.ImageIndex);
            Assert.Same(region.BooleanItems.Last(), itemNode.Tag);
            Assert.Same(region.UInt16Items.Single(), regionNode.Nodes[3].Nodes[0].Tag);
        }
    }
}
