/*
 * Main window that first asks for the disclaimer to be accepted, then shows the Home page in its
 * frame.
 */
namespace OblaLio
{
    using System.Windows;
    using System;
    using MahApps.Metro.Controls;

    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            if (Properties.Settings.Default.DisclaimerAccepted == false)
            {
                Disclaimer_IoTDesktopApp disclaimerWin = new Disclaimer_IoTDesktopApp();
                // ShowDialog returns null when the dialog closes without a choice, so anything
                // other than true is a refusal. The return skips InitializeComponent while the app
                // shuts down.
                if (disclaimerWin.ShowDialog() != true)
                {
                    Application.Current.Shutdown();
                    return;
                }
                else
                {
                    // Saving the setting stops the disclaimer from showing on later launches.
                    Properties.Settings.Default.DisclaimerAccepted = true;
                    Properties.Settings.Default.Save();
                }
            }

            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.MainFrame.Source = new Uri("/Home.xaml", UriKind.Relative);
            MainFrame.ContentRendered += MainFrame_ContentRendered;
        }

        private void MainFrame_ContentRendered(object sender, EventArgs e)
        {
        }

        private void AboutButtonClicked(object sender, RoutedEventArgs e)
        {
            var w = new About();
            w.ShowDialog();
        }
    }
}
