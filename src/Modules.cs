/*
 * Describes the supported modules. An enum lists the module types, and its Description attributes
 * give their display names, which an extension method reads. An abstract module record is filled
 * by a concrete class with a baud rate, info texts, a picture path and demo tiles. The pages read
 * the module held in GlobalCtx, taking its name for titles and its baud rate for the serial port.
 */
namespace OblaLio
{
    using System;
    using System.Reflection;
    using System.ComponentModel;

    public static class EnumExtensions // Convert the description of module types provided in the Modules enum
    {
        /// <summary>
        /// Finds the enum field named by the value and returns its first Description text, or the
        /// value's name when there is none; ModuleTypes.PAN1780 gives "PAN1780". A value naming no
        /// single member makes GetField return null, and the next line then throws.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }
    }

    enum ModuleTypes
    {
        [Description("PAN1780")] 
        PAN1780,
    }

    abstract class Module
    {
        public ModuleTypes Name { get; set; }

        /// <summary>
        /// Recomputed from Name on each read, for bindings that need a string.
        /// </summary>
        public String NameText { get { return Name.GetEnumDescription(); } } // Convert ModuleType <-> String
        
        /// <summary>
        /// Becomes the serial port's BaudRate when the cable replacement page connects.
        /// </summary>
        public int Baudrate { get; set; }

        public String InfoText { get; set; }

        public String InfoTitle { get; set; }
        public String InfoSubTitle { get; set; }
        public String InfoLinkURL { get; set; }
        public String InfoLinkText { get; set; }
        public String PictureLink { get; set; }

        /// <summary>
        /// Listed as tiles on the module info page; each names the demo page to open.
        /// </summary>
        public DemoTile[] DemoTiles { get; set; }
    }

    class PAN1780: Module
    {
        public PAN1780()
        {
            this.Name = ModuleTypes.PAN1780;
            this.Baudrate = 115200;
            #region TEXT CONSTANTS
            this.InfoTitle = "PAN1780 - Demos";
            this.InfoSubTitle = "PAN1780 - Bluetooth Low Energy Module";
            this.InfoText = "The PAN1780 is a Bluetooth 5 Low Energy (LE) module based on the Nordic nRF52840 single chip controller.\n" +
                                    "The Bluetooth 5 features additionally a higher symbol rate of 2 Mbps using the high speed LE 2M PHY or a significantly longer range using the LE coded PHY at 500 kb / s or 125 kb / s.The new channel selection algorithm(CSA#2) improves the performance in high interference environments.Furthermore, the new LE advertising extensions allow for much larger amounts of data to be broadcasted in connectionless scenarios.";
            this.InfoLinkURL = "https://modules.example/devices/bluetooth-low-energy-modules/pan1780";
            this.InfoLinkText = "More about PAN1780";
            #endregion
            this.PictureLink = "/Resources/images/images_real/PAN1780@3x.png";

            // A single tile, so the info page offers only the cable replacement demo.
            this.DemoTiles = new DemoTile[]
            {
                new CableReplaceTile()
            };
        }
    }
}
