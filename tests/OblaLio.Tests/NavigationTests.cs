using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace OblaLio.Tests
{
    /// <summary>
    /// WPF finds a page's Uri without regard to case, and so do these tests.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// Follows Home's Tile_Click for every tile: PAN1780 through its module's demo tiles and
        /// picture, the others as the module's own page.
        /// </summary>
        [Fact]
        public void EveryHomeTileOpensAPageOfTheProject()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            XNamespace mah = "http://metro.mahapps.com/winfx/xaml/controls";
            var pages = SourceTree.Pages();
            var tiles = XDocument.Load(SourceTree.PathOf("Home.xaml")).Descendants(mah + "Tile").Select(t => (string)t.Attribute(x + "Name")).ToList();

            Assert.NotEmpty(tiles);
            foreach (string tileName in tiles)
            {
                string moduleName = tileName.Substring(4, tileName.IndexOf('_') - 4);
                if (moduleName == "PAN1780")
                {
                    var module = (Module)Activator.CreateInstance(Type.GetType("OblaLio." + moduleName));
                    Assert.True(File.Exists(SourceTree.PathOf(module.PictureLink)), module.PictureLink);
                    Assert.NotEmpty(module.DemoTiles);
                    foreach (DemoTile tile in module.DemoTiles)
                    {
                        Assert.Contains("Demos/" + tile.DemoFile, pages, StringComparer.OrdinalIgnoreCase);
                        Assert.True(File.Exists(SourceTree.PathOf(tile.ImageLink)), tile.ImageLink);
                    }
                }
                else
                {
                    Assert.Contains(moduleName + ".xaml", pages, StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// A relative Uri is resolved against the folder of the page that navigates, a Uri that
        /// starts with "/" against the program's root.
        /// </summary>
        [Fact]
        public void EveryPageThatTheCodeNavigatesToIsAPageOfTheProject()
        {
            var pages = SourceTree.Pages();
            var targets = SourceTree.Files("*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Uri\\(\"([^\"]+\\.xaml)\"")
                    .Select(m => m.Groups[1].Value.StartsWith("/")
                        ? m.Groups[1].Value.Substring(1)
                        : Path.Combine(Path.GetDirectoryName(SourceTree.Relative(f)), m.Groups[1].Value).Replace('\\', '/')))
                .ToList();

            Assert.NotEmpty(targets);
            Assert.All(targets, target => Assert.Contains(target, pages, StringComparer.OrdinalIgnoreCase));
        }
    }
}
