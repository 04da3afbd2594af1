/*
 * Shows the about window for the running program. The constructor puts the assembly's name and
 * version into a text block, and links in the window open in the system's default handler. Each
 * licence is read from the project resources as RTF into its own rich text box, and only when its
 * tab is selected. The tab handler checks the three licence tabs in turn and fills only the first
 * one it finds selected.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using MahApps.Metro.Controls;

namespace OblaLio
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : MetroWindow
    {
        /// <summary>
        /// Both fields start empty and are set once in the constructor; they are only used to build
        /// the heading.
        /// </summary>
        private string version = "";
        private string AppName = "";

        public About()
        {
            // The named controls such as aboutTextBlock exist only after InitializeComponent, so
            // it must run before they are touched.
            InitializeComponent();
            version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            AppName = Assembly.GetExecutingAssembly().GetName().Name;
            aboutTextBlock.Text = AppName + " - Version " + version;
        }

        void Hyperlink_NavigateWirelessModules(object sender, RequestNavigateEventArgs e)
        {
            // The link's absolute URI is handed to the shell to open; marking the event handled
            // keeps it from routing further.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Transitioning_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that leaves none of the three licence tabs selected loads
            // nothing.
            if (this.MahAppsTabItem.IsSelected)
            {
                // The resource is an RTF string. It is turned into bytes because TextRange.Load
                // reads from a stream. It is loaded over the whole document, so selecting the tab
                // again replaces the text instead of adding a copy.
                MemoryStream mahAppsfileData = new MemoryStream(ASCIIEncoding.ASCII.GetBytes(OblaLio.Properties.Resources.MahAppsLicence));
                new TextRange(this.MahAppsRTB.Document.ContentStart, this.MahAppsRTB.Document.ContentEnd).Load(mahAppsfileData, DataFormats.Rtf);
                // Returning to the top shows the licence from its start each time the tab is
                // opened.
                this.MahAppsRTB.ScrollToHome();
            }
            else if (this.MahAppsIconTabItem.IsSelected)
            {
                MemoryStream mahAppsIconfileData = new MemoryStream(ASCIIEncoding.ASCII.GetBytes(OblaLio.Properties.Resources.MahAppsIconPacksLicence));
                new TextRange(this.MahAppsIconRTB.Document.ContentStart, this.MahAppsIconRTB.Document.ContentEnd).Load(mahAppsIconfileData, DataFormats.Rtf);
                this.MahAppsIconRTB.ScrollToHome();
            }
            else if (this.ControlzExTabItem.IsSelected)
            {
                MemoryStream controlzExfileData = new MemoryStream(ASCIIEncoding.ASCII.GetBytes(OblaLio.Properties.Resources.controlzExLicence));
                new TextRange(this.ControlzExRTB.Document.ContentStart, this.ControlzExRTB.Document.ContentEnd).Load(controlzExfileData, DataFormats.Rtf);
                this.ControlzExRTB.ScrollToHome();
            }
        }
    }
}
