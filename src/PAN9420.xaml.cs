/*
 * Code-behind of a WPF page with a back button that returns its navigator to Home.xaml and a
 * hyperlink whose Uri is handed to Process.Start to open outside the app. Each handler catches any
 * exception and reports its message in a warning box instead of letting it escape.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace OblaLio
{
    /// <summary>
    /// PAN9420.xaml
    /// </summary>
    public partial class PAN9420 : Page
    {
        #region Constructor
        public PAN9420()
        {
            InitializeComponent();
        }
        #endregion

        #region Navigation
        private void Button_Pan9420BackClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The relative Uri is resolved against this page's location, and a page with no
                // hosting frame has a null NavigationService, which ends in the catch.
                NavigationService.Navigate(new Uri("Home.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Hyperlink_RequestNavigatePAN9420(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the product page in the default web browser, and handled keeps the
                // hosting frame from navigating to it as well.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // This is reached only when Process.Start did not throw, so a failed start leaves
                // Handled false.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion
    }
}
