/*
 * Describes the tiles offered for a module: each has a caption, an image path and the page file
 * that ModuleInfo opens under "Demos/" when the tile is clicked.
 */
namespace OblaLio
{
    using System;

    abstract class DemoTile
    {
        public String Name { get; set; }
        public String ImageLink { get; set; }
        public String DemoFile { get; set; }
    }

    class CableReplaceTile : DemoTile
    {
        public CableReplaceTile()
        {
            this.Name = "CABLE REPL";
            this.ImageLink = "/Resources/icons/icon-cablereplacement-small.png";
            this.DemoFile = "CableReplace.xaml";
        }
    }
}
