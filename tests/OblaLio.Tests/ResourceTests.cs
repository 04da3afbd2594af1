using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace OblaLio.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// The disclaimer window and About load each resource that they name as an RTF document,
        /// which throws at the first start for anything else.
        /// </summary>
        [Fact]
        public void EveryResourceThatTheCodeLoadsIsAnRtfDocument()
        {
            var values = XDocument.Load(SourceTree.PathOf("Properties/Resources.resx")).Root.Elements("data")
                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
            var used = SourceTree.Files("*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Properties\.Resources\.(\w+)"))
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToList();

            Assert.Equal(4, used.Count);
            Assert.All(used, name => Assert.StartsWith(@"{\rtf", values[name]));
        }

        enum Sample
        {
            [Description("Described value")]
            Described,
            Undescribed,
        }

        /// <summary>
        /// The console titles show the selected module through GetEnumDescription.
        /// </summary>
        [Fact]
        public void GetEnumDescriptionGivesTheDescriptionElseTheName()
        {
            Assert.Equal("Described value", Sample.Described.GetEnumDescription());
            Assert.Equal("Undescribed", Sample.Undescribed.GetEnumDescription());
            Assert.Equal("PAN1780", GlobalCtx.selectedModule.Name.GetEnumDescription());
        }
    }
}
