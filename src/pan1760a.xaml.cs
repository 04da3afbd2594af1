/*
 * A WPF page whose handlers either navigate the hosting frame to another XAML page or open a
 * hyperlink's address outside the application. Every handler wraps its work in a try block and
 * reports any exception in a warning message box instead of letting it propagate.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows;

namespace OblaLio
{
    // <summary>
    // Interaction logic for PAN1760A.xaml
    // <summary>
    public partial class PAN1760A : Page
    {
        public PAN1760A()
        {
            // Loads the page's XAML markup and connects the named event handlers, so it must run
            // before the page is shown.
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            /// <summary>
            /// Go to Home Page
            /// <summary>
            try
            {
                // The relative URI resolves against this page's location. Without a navigation
                // host, NavigationService is null and the resulting exception lands in the catch
                // below.
                NavigationService.Navigate(new Uri("Home.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void Hyperlink_RequestNavigatePAN1760A(object sender, RequestNavigateEventArgs e)
        {
            /// <summary>
            /// Open website link in Browser
            /// <summary>
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Marking the event handled keeps the Hyperlink from also navigating the hosting
                // frame. This line is skipped when Process.Start throws.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void TilePAN1760A_DemoCabRep_Click(object sender, RoutedEventArgs e)
        {
            /// <summary>
            /// Demo Replacing Cables of PAN1760A_DemoCabRep
            /// <summary>
            try
            {
                NavigationService.Navigate(new Uri("PAN1760A_CabRepl.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
