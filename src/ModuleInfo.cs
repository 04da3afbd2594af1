/*
 * Shows the selected module's info page. The module becomes the data context for the bindings, and
 * its demo tiles are copied into a list that feeds the tile control. Clicking a tile opens that
 * tile's demo page. Other handlers go to the home page or open a link in the default program, and
 * any error is shown in a warning box.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;


namespace OblaLio
{
    /// <summary>
    /// Interaction logic for ModuleInfo.xaml
    /// </summary>
    public partial class ModuleInfo : System.Windows.Controls.Page
    {
        public ModuleInfo()
        {
            // Bindings on the page resolve against the module, such as its titles, text and
            // picture path.
            this.DataContext = GlobalCtx.selectedModule;

            List<DemoTile> itemsList = new List<DemoTile>();

            // DemoTiles must not be null: the loop would throw, and the constructor has no catch.
            foreach (DemoTile tile in GlobalCtx.selectedModule.DemoTiles)
            {
                itemsList.Add(tile);
            }

            InitializeComponent();

            // TilesControl exists only after InitializeComponent, so the list is attached after
            // it.
            TilesControl.ItemsSource = itemsList;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.NavigationService.Navigate(new Uri("Home.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        void Hyperlink_RequestNavigateModuleInfo(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void TileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Tile t = sender as Tile;
                // Each tile's DataContext is its DemoTile from the list; the CableReplaceTile
                // leads to "Demos/CableReplace.xaml". A sender that is not a Tile leaves t null,
                // and the exception that follows is shown in the warning box.
                DemoTile data = t.DataContext as DemoTile;

                this.NavigationService.Navigate(new Uri("Demos/" + data.DemoFile, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
