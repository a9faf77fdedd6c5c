using System;
using PRIRORA.CmdInterp.OutputFormatting;
using Xunit;

namespace NetworkIO.Tests
{
    public class TabulatorTests
    {
        private sealed class Row
        {
            public string Name;
            public int Count;
            public Row Parent;
        }

        private static readonly Tabulator<Row> Table = new Tabulator<Row>(
            new[]
            {
                new ColumnDefinition<Row>("name", r => r.Name),
                new ColumnDefinition<Row>("count", r => r.Count)
            },
            new[]
            {
                ColumnDefinition<Row>.Build("parent", r => r.Parent, p => p.Name, "-")
            });

        private static readonly Row[] Rows =
        {
            new Row { Name = "a", Count = 12345 },
            new Row { Name = "longer name", Count = 7, Parent = new Row { Name = "p" } }
        };

        [Fact]
        public void Tabulate_AlignsColumnsToTheWidestCell()
        {
            Assert.Equal(new[]
            {
                "name         count",
                "-----------  -----",
                "a            12345",
                "longer name  7"
            }, Table.Tabulate(Rows, false).Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void Tabulate_Verbose_AddsTheVerboseColumns()
        {
            Assert.Equal(new[]
            {
                "name         count  parent",
                "-----------  -----  ------",
                "a            12345  -",
                "longer name  7      p"
            }, Table.Tabulate(Rows, true).Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }
    }
}
