/*
 * Hub page for the module: the tiles navigate to three demo pages through relative XAML URIs, and
 * Back returns to Home. Each handler catches its own failure and reports it in a message box,
 * leaving the page where it is.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace OblaLio
{
    public partial class PAN1762 : Page
    {
        private SerialPort SerPort = new SerialPort();

        public PAN1762()
        {
            InitializeComponent();
        }

        // -------------------------------------------------------------------------
        // BACK BUTTON
        // -------------------------------------------------------------------------
        private void Button_PAN1762BackClick(object sender, RoutedEventArgs e)
        {
            // disable the IO-Port connection
            try
            {
                // Navigates to Home, then closes this page's port. If Navigate throws, the Close
                // is skipped and the error is shown.
                this.NavigationService.Navigate(new Uri("Home.xaml", UriKind.Relative));
                SerPort.Close();
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        // NAVIGATION TILES
        // --> Clicking on the respective tile will lead to the respective demo page
        // -------------------------------------------------------------------------
        private void TilePAN1762_DemoCabRep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only navigates. If the target page fails to load, the message box reports it and
                // this page remains.
                this.NavigationService.Navigate(new Uri("PAN1762_CabRepl.xaml", UriKind.Relative));
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // --> Clicking on the respective tile will lead to the respective demo page
        private void TilePAN1762_DemoDoorBell_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.NavigationService.Navigate(new Uri("PAN1762_DoorBell.xaml", UriKind.Relative));
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // --> Clicking on the respective tile will lead to the respective demo page
        private void TilePAN1762_DemoSendImg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.NavigationService.Navigate(new Uri("PAN1762_SendImg.xaml", UriKind.Relative));
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // --> Clicking on the respective hyperlink will lead to the website that contains further descriptions of the demo-applications
        private void Hyperlink_RequestNavigatePAN1762(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The link's absolute URI is handed to the shell, which opens it in the program
                // registered for it. Handled is set only after the start succeeds, so when Start
                // throws, the event stays unhandled.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
