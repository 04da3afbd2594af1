/*
 * Handles the buttons and links of a WPF page. Two handlers move the hosting frame, one back to
 * Home.xaml and one on to PAN4620_Shell.xaml, and the third opens a clicked link's address in a
 * separate process. Each handler catches any exception and shows its message in a warning box.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace OblaLio
{
    /// <summary>
    /// PAN4620.xaml
    /// </summary>
    public partial class PAN4620 : Page
    {
        #region Constructor
        public PAN4620()
        {
            InitializeComponent();
        }
        #endregion

        #region Navigation
        private void Button_Pan4620BackClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Page.NavigationService is null when the page is not hosted by a navigator, so
                // that failure also lands in the catch below.
                NavigationService.Navigate(new Uri("Home.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Hyperlink_RequestNavigatePAN4620(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Marking the event handled stops the hyperlink from also navigating this frame.
                // It is reached only after the launch succeeded.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void TilePAN4620_DemoShell_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("PAN4620_Shell.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion
    }
}
