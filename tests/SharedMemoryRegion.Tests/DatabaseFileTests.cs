/*
 * Tests reading and writing database XML files. A bad root version, region attributes or item
 * attributes make loading throw XmlException, while a root element of another name gives null. The
 * edge values that are still accepted are tested too, as are the default names and indices that
 * loading gives. Writing a database and reading it back must give the same regions and items.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class DatabaseFileTests
    {
        [Fact]
        public void ReadFromFileLoadsRegionsAndItemsUnchanged()
        {
            SharedMemoryRegionDatabase database = TestFiles.Load(TestFiles.TwoRegions);

            Assert.Equal(new[] { 3, 7 }, database.Select(x => x.RegionNumber));
            SharedMemoryRegionViewModel region = database.First();
            Assert.Equal("Engine", region.Description);
            // The second Boolean item has an empty name, so loading names it Boolean_2. Its index
            // is 2 because ENABLE takes two elements.
            Assert.Equal(new[] { "ENABLE", "Boolean_2" }, region.BooleanItems.Select(x => x.Name));
            Assert.Equal(new[] { 0, 2 }, region.BooleanItems.Select(x => x.Index));
            Assert.Equal("On", region.BooleanItems.First().Description);
            // The counts are in elements, not items: SPEED alone has array size 4.
            Assert.Equal(4, region.UInt16Count);
            Assert.Equal(1, region.StringCount);
            // Region 7 has no Description attribute and loads with an empty string.
            Assert.Equal(string.Empty, database.Last().Description);
            Assert.False(database.HasChangedSinceLastSaved);
            Assert.False(region.HasRegionChangedSinceLastSave);
            Assert.Equal("regions.xml", database.ToString());
        }

        [Theory]
        [InlineData("<ASBSharedMemoryRegionDatabase/>")]
        [InlineData("<ASBSharedMemoryRegionDatabase Version=\"2\"/>")]
        [InlineData("<ASBSharedMemoryRegionDatabase Version=\"x\"/>")]
        [InlineData("<ASBSharedMemoryRegionDatabase Version=\"1\"><SharedMemoryRegion/></ASBSharedMemoryRegionDatabase>")]
        public void ReadFromFileRejectsABadRootOrBareRegion(string xml)
        {
            // Rejected in turn: a missing Version, version 2, a non-numeric version, and a region
            // with none of its attributes.
            Assert.Throws<XmlException>(() => TestFiles.Load(xml));
        }

        [Theory]
        [InlineData("RegionNumber=\"128\" VersionNumber=\"0\"", "")]
        [InlineData("RegionNumber=\"-1\" VersionNumber=\"0\"", "")]
        [InlineData("RegionNumber=\"\" VersionNumber=\"0\"", "")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0x\"", "")]
        [InlineData("RegionNumber=\"1\"", "")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0\"", "<Table><Item ArraySize=\"1\" Name=\"A\"/></Table>")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0\"", "<Table Type=\"Double\"><Item ArraySize=\"1\" Name=\"A\"/></Table>")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0\"", "<Table Type=\"Int8\"><Item Name=\"A\"/></Table>")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0\"", "<Table Type=\"Int8\"><Item ArraySize=\"-1\" Name=\"A\"/></Table>")]
        [InlineData("RegionNumber=\"1\" VersionNumber=\"0\"", "<Table Type=\"Int8\"><Item/></Table>")]
        public void ReadFromFileRejectsABadRegion(string attributes, string tables)
        {
            // Rejected: region numbers 128 and -1, an empty region number, a version number that
            // is not plain hex, a missing version number, a table without Type, an unknown type
            // that holds items, an item without ArraySize, a negative size, and an item with no
            // attributes.
            Assert.Throws<XmlException>(() => TestFiles.Load(TestFiles.Region(attributes, tables)));
        }

        [Fact]
        public void ReadFromFileAcceptsTheEdgesOfEachRule()
        {
            // Accepted edges: region number 127, hex version FF, unknown table types that have no
            // items, and a blank name.
            SharedMemoryRegionDatabase database = TestFiles.Load(TestFiles.Region("RegionNumber=\"127\" VersionNumber=\"FF\"",
                "<Table Type=\"Double\"/>" +
                "<Table Type=\"Double\"></Table>" +
                "<Table Type=\"Int8\"><Item ArraySize=\"1\" Name=\" \"></Item><Item ArraySize=\"2\"/></Table>" +
                "<Table Type=\"Int8\"><Item ArraySize=\"1\"/></Table>"));

            SharedMemoryRegionViewModel region = database.Single();
            Assert.Equal(127, region.RegionNumber);
            // Blank and missing names get the default name Int8_ followed by the item's place
            // within its own table, so the second table starts again at Int8_1.
            Assert.Equal(new[] { "Int8_1", "Int8_2", "Int8_1" }, region.Int8Items.Select(x => x.Name));
            // Indices keep running across tables of the same type: sizes 1 and 2 give 0 and 1, and
            // the next table starts at 1+2=3.
            Assert.Equal(new[] { 0, 1, 3 }, region.Int8Items.Select(x => x.Index));
        }

        [Fact]
        public void ReadFromFileWithoutARootElementGivesNull()
        {
            // A root element of another name gives null rather than an exception, which is what
            // the cache reports as a failed load.
            Assert.Null(TestFiles.Load("<SomethingElse Version=\"1\"/>"));
        }

        [Fact]
        public void WriteToFileLoadsBackTheSame()
        {
            SharedMemoryRegionDatabase database = TestFiles.Load(TestFiles.TwoRegions);
            SharedMemoryRegionViewModel added = new SharedMemoryRegionViewModel(0) { Description = "First" };
            added.Add(new SharedMemoryRegionTimerDataItem(0, 2, "T", "Time"));
            added.Add(new SharedMemoryRegionFloat32DataItem(0, 1, "F"));
            database.Insert(0, added);
            string fileName = System.IO.Path.Combine(TestFiles.NewFolder(), "saved.xml");

            // Writing into a new folder keeps the original test file untouched.
            database.WriteToFile(fileName);
            SharedMemoryRegionDatabase loaded = SharedMemoryRegionDatabase.ReadFromFile(fileName);

            Assert.Equal(new[] { 0, 3, 7 }, loaded.Select(x => x.RegionNumber));
            Assert.Equal(database.Select(x => x.Description), loaded.Select(x => x.Description));
            // Joining type, ToString and description compares each item's table, index, name,
            // placement, size and description in one pass.
            Assert.Equal(database.SelectMany(x => x.AllItems).Select(x => x.TableType + x.ToString() + x.Description),
                loaded.SelectMany(x => x.AllItems).Select(x => x.TableType + x.ToString() + x.Description));
            Assert.Equal(database.Select(x => x.VersionNumber), loaded.Select(x => x.VersionNumber));
        }
    }
}
