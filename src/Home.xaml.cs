/*
 * Home page that turns a click on a module tile into navigation. The constructor restores the main
 * window and shows the tiles. Tile_Click takes a module name from the tile's name, records it in
 * GlobalCtx and opens that module's page. Errors in either step are shown in a warning box instead
 * of being thrown.
 */
namespace OblaLio
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using MahApps.Metro.Controls;
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : Page
    {
        public Home()
        {
            this.InitializeComponent();

            try
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;

                TilePAN1762_BT.Visibility = Visibility.Visible;

                TilePAN4620_802.Visibility = Visibility.Visible;

                TilePAN9026_Wifi.Visibility = Visibility.Visible;

                TilePAN9026_BT.Visibility = Visibility.Visible;

                TilePAN9420_Wifi.Visibility = Visibility.Visible;

                TilePAN1780_BT.Visibility = Visibility.Visible;

                TilePAN1760A_BT.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        void Tile_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                var b = sender as Tile;
                // The tile's name must be "Tile", then the module name, then an underscore. For
                // "TilePAN1762_BT", IndexOf('_') is 11, so this is Substring(4, 7), which gives
                // "PAN1762". A name with no underscore gives a negative length and ends in the
                // catch.
                string moduleName = b.Name.Substring(4, b.Name.IndexOf('_') - 4);
                ModuleTypes selectedModule;
                Enum.TryParse<ModuleTypes>(moduleName, out selectedModule);
                GlobalCtx.selectedModule.Name = selectedModule;
                // Only PAN1780 gets a new Module made by reflection from the class of that name,
                // and it opens the shared ModuleInfo page. Every other module opens a page named
                // after it.
                if (moduleName == "PAN1780")
                {
                    GlobalCtx.selectedModule = (Module)Activator.CreateInstance(Type.GetType("OblaLio." + moduleName));
                    NavigationService.Navigate(new Uri("ModuleInfo.xaml", UriKind.RelativeOrAbsolute));
                }
                else
                    NavigationService.Navigate(new Uri(moduleName + ".xaml", UriKind.RelativeOrAbsolute));               
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
