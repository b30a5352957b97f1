/*
 * Tests of text conversion. Pasted rows are parsed into names, sizes and descriptions. Items and
 * tables are copied out as tab or comma text. A region is exported as a MATLAB function that maps
 * item names to their indices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class TextTests
    {
        [Fact]
        public void TryParseTableFromStringReadsTabbedRows()
        {
            IEnumerable<string> names;
            IEnumerable<int> arraySizes;
            IEnumerable<string> descriptions;

            // Going row by row: SPEED keeps its comma inside the description because the row has
            // tabs, and the blank line is skipped. HEADER is dropped for its non-numeric size,
            // ZERO for size 0 and the blank name for being blank. FLAG has no description and gets
            // "". MANY has more than three fields and gets an empty description.
            bool parsed = SharedMemoryRegionExtensions.TryParseTableFromString(
                "SPEED\t4\tEngine, speed\r\n\r\nHEADER\tsize\nZERO\t0\n \t2\nFLAG\t1\nMANY\t2\ta\tb\n",
                out names, out arraySizes, out descriptions);

            Assert.True(parsed);
            Assert.Equal(new[] { "SPEED", "FLAG", "MANY" }, names);
            Assert.Equal(new[] { 4, 1, 2 }, arraySizes);
            Assert.Equal(new[] { "Engine, speed", "", "" }, descriptions);
        }

        [Fact]
        public void TryParseTableFromStringSplitsOnCommasWithoutTabs()
        {
            IEnumerable<string> names;
            IEnumerable<int> arraySizes;
            IEnumerable<string> descriptions;

            // With no tabs, commas split the fields and the empty field in the first row is
            // skipped, leaving A, 3, First. The second row has four fields, so like MANY above it
            // gets no description.
            Assert.True(SharedMemoryRegionExtensions.TryParseTableFromString("A,,3,First\nB,2,Second,part", out names, out arraySizes, out descriptions));
            Assert.Equal(new[] { "A", "B" }, names);
            Assert.Equal(new[] { 3, 2 }, arraySizes);
            Assert.Equal(new[] { "First", "" }, descriptions);
        }

        [Theory]
        [InlineData(null)]
        [InlineData(" \r\n")]
        [InlineData("NAME\tSIZE\nA\t-1\nB")]
        public void TryParseTableFromStringFailsOnNothingUsable(string value)
        {
            IEnumerable<string> names;
            IEnumerable<int> arraySizes;
            IEnumerable<string> descriptions;

            // Null, whitespace only, and text with no usable row (a header, a negative size, a row
            // without a size) all give false with all three outputs null.
            Assert.False(SharedMemoryRegionExtensions.TryParseTableFromString(value, out names, out arraySizes, out descriptions));
            Assert.Null(names);
            Assert.Null(arraySizes);
            Assert.Null(descriptions);
        }

        [Fact]
        public void ItemsAndTablesCopyOutAsText()
        {
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem> table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem>();
            // An empty table copies out as the text <Empty>.
            Assert.Equal("<Empty>", table.GetTabDelimitedString());

            table.Add(new SharedMemoryRegionInt32DataItem(0, 3, "GAIN", "Loop gain"));
            table.Add(new SharedMemoryRegionInt32DataItem(0, 1, "OFFSET"));

            Assert.Equal("GAIN,3,Loop gain", table[0].GetCsvString());
            Assert.Equal("GAIN\t3\tLoop gain", table[0].GetTabDelimitedString());
            // Every row ends with a newline, the last one too, and an item without a description
            // leaves a trailing tab.
            Assert.Equal("GAIN\t3\tLoop gain" + Environment.NewLine + "OFFSET\t1\t" + Environment.NewLine, table.GetTabDelimitedString());
        }

        [Fact]
        public void ExportToMatDatabaseWritesALookupFunction()
        {
            SharedMemoryRegionViewModel region = TestFiles.Load(TestFiles.TwoRegions).First();
            string fileName = Path.Combine(TestFiles.NewFolder(), "Region3.m");
            // The apostrophes in this name and description check quoting in the MATLAB text.
            region.Add(new SharedMemoryRegionStringDataItem(0, 1, "IT'S", "Don't"));

            region.ExportToMatDatabase(fileName);

            string[] lines = File.ReadAllLines(fileName);
            Assert.Equal("function result = Region3( name, index )", lines[0]);
            Assert.Contains("% Region #: 3", lines);
            // The version is written as 0x followed by eight uppercase hex digits.
            Assert.Contains(string.Format("% Version #: 0x{0:X8}", region.VersionNumber), lines);
            Assert.Contains("% Boolean Items: 2", lines);
            Assert.Contains("%% SPEED UInt16[1x4]", lines);
            // Boolean_2 starts at index 2 with array size 3, so its indices run 2:4; a one-element
            // item such as PATH at index 0 gets a single number.
            Assert.Contains("\t\tindices = 2:4;", lines);
            Assert.Contains("\t\tindices = 0;", lines);
            Assert.Contains("% On", lines);
            Assert.Contains("\tresult = struct('Name', 'ENABLE', 'Indices', indices, 'Table', 'Boolean', 'Description', 'On');", lines);
            // Single quotes inside MATLAB strings are doubled.
            Assert.Contains("if ( strcmp(name, 'IT''S') )", lines);
            Assert.Contains("\tresult = struct('Name', 'IT''S', 'Indices', indices, 'Table', 'String', 'Description', 'Don''t');", lines);
            // There is one return per item: ENABLE, Boolean_2, SPEED, PATH and IT'S.
            Assert.Equal(5, lines.Count(x => x == "\treturn;"));
            // A name that matches no item falls through to the error call, and the file ends with
            // end.
            Assert.Equal(new[] { "error('Unrecognized name %s in database', name);", "end" }, lines.Skip(lines.Length - 2));
        }
    }
}
