/*
 * A WPF page that opens a serial link to a doorbell board and turns the text it sends into UI
 * state: which of three tunes is selected, shown by check marks and ellipse fills, and whether the
 * bell is ringing, shown by the ring image, the bell storyboard and a 20 s timeout timer. Recieve
 * runs on the serial thread, reads whatever bytes are buffered, decodes them as UTF-8 and posts
 * them to WriteData on the dispatcher thread. The connect button's caption is the page's only
 * record of the link state: "Connect" means closed and "Disconnect" means open. Changing the port
 * or baud rate closes the link and resets that caption. The chosen port is saved to settings after
 * a successful open, and it is restored on load or when the flyout opens if that port is still
 * present. The info button checks for internet access, downloads a PDF next to the executable and
 * opens it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Ports;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net;
using System.Diagnostics;

namespace OblaLio
{
    public partial class PAN1762_DoorBell : Page
    {
        //Variables
        //Communication
        SerialPort SerPort = new SerialPort();
        
        //Rotate
        private Storyboard sb;
        /// <summary>
        /// Last chunk decoded by Recieve; it is written on the serial thread and passed on to
        /// WriteData as an argument.
        /// </summary>
        private string recieved_data;
        MediaPlayer mediaPlayer = new MediaPlayer();

        /// <summary>
        /// Turquoise marks the ellipse of the selected tune and pearl the other two; if a resource
        /// is missing, the as-cast leaves the field null.
        /// </summary>
        private SolidColorBrush elipseBrushTurquise;
        private SolidColorBrush elipseBrushPearl;
        /// <summary>
        /// Started by each "Start Playing" line and stopped by "Playing music stopped" or by its
        /// own tick.
        /// </summary>
        private DispatcherTimer bellTimeout;

        public PAN1762_DoorBell()
        {
            InitializeComponent();

            //Connect button set to initial state
            ConnectBtn_Doorbell.Content = "Connect";
            // No ringing is shown until the board reports that a tune has started.
            ImgDoorBellRing_Ring.Visibility = Visibility.Hidden;

            // No tune is marked until the board reports one.
            checkOne.Visibility = Visibility.Hidden;
            checkTwo.Visibility = Visibility.Hidden;
            checkThree.Visibility = Visibility.Hidden;

            // The default baud rate used when the user never opens the baud list.
            BaudrateComboBox_Doorbell.Text = "921600";

            elipseBrushTurquise = Application.Current.TryFindResource("TURQUISEBrush") as SolidColorBrush;
            elipseBrushPearl = Application.Current.TryFindResource("PEARLBrush") as SolidColorBrush;

            //animate
            sb = (Storyboard)ImgDoorBellRing_Bell.FindResource("MyStoryboard");

            // Begin followed at once by Pause leaves the animation at its start and paused, so a
            // later sb.Resume in WriteData can run it; Resume only acts on a storyboard that has
            // been begun.
            sb.Begin();
            sb.Pause();

            bellTimeout = new DispatcherTimer();
            // This is a fallback for when no "Playing music stopped" line arrives. After 20 s the
            // tick hides the ring, rewinds the bell and stops the timer.
            bellTimeout.Interval = TimeSpan.FromSeconds(20);
            bellTimeout.Tick += timeoutBell_Tick;

            // If no port was ever saved, the combo box text is left untouched.
            if (Properties.Settings.Default.ComPort != null)
            {
                string[] ports = SerialPort.GetPortNames();
                // IndexOf gives -1 when the saved port is no longer attached, for example after an
                // adapter was unplugged.
                int Portid = Array.IndexOf(ports, Properties.Settings.Default.ComPort);

                if (Portid > -1)
                {
                    ComPortComboBox_Doorbell.Text = Properties.Settings.Default.ComPort;
                }
                else
                {
                    ComPortComboBox_Doorbell.Text = "Please Select";
                }
            }
        }

        private void Button_PAN1762BackClick(object sender, RoutedEventArgs e)
        {
            // Navigates away, then closes the link and stops the animation so that no serial data
            // keeps driving this page.
            NavigationService.Navigate(new Uri("PAN1762.xaml", UriKind.RelativeOrAbsolute));
            SerPort.Close();
            sb.Stop();
        }

        /// <summary>
        /// Carries a decoded chunk from the serial thread to WriteData on the dispatcher.
        /// </summary>
        private delegate void UpdateUiTextDelegate(string text);

        /*UARTconfig Windows Flyout*/
        private void Button_UARTconfigClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //Flyout window are open
                flyout_Doorbell.IsOpen = true;

                // Shows the saved port again each time the flyout opens, or "Please Select" if
                // that port has gone.
                if (Properties.Settings.Default.ComPort != null)
                {
                    string[] ports = SerialPort.GetPortNames();
                    int Portid = Array.IndexOf(ports, Properties.Settings.Default.ComPort);

                    if (Portid > -1)
                    {
                        ComPortComboBox_Doorbell.Text = Properties.Settings.Default.ComPort;

                    }
                    else
                    {
                        ComPortComboBox_Doorbell.Text = "Please Select";
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /* Port Combobox */
        private void ComPortCombobox_Doorbell_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Rebuilds the list from the ports present right now, so adapters plugged in after
                // load appear and removed ones disappear.
                string[] ports = SerialPort.GetPortNames();

                // Clear fires SelectionChanged with only removed items; the early return in that
                // handler keeps the link open.
                ComPortComboBox_Doorbell.Items.Clear();
                foreach (string port in ports)
                {
                    ComPortComboBox_Doorbell.Items.Add(port);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ComPortComboBox_Doorbell_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                // A new port means the open link no longer matches the selection, so it is closed
                // and the user must press Connect again.
                SerPort.Close();
                ConnectBtn_Doorbell.Content = "Connect";
            }
            catch (Exception ex)
            {

                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /* Baudrate Combobox */
        private void BaudrateComboBox_Doorbell_DropDownOpened(object sender, EventArgs e)
        {
            // Clearing first keeps the list from growing with duplicates on every open.
            BaudrateComboBox_Doorbell.Items.Clear();
            BaudrateComboBox_Doorbell.Items.Add(300);
            BaudrateComboBox_Doorbell.Items.Add(600);
            BaudrateComboBox_Doorbell.Items.Add(1200);
            BaudrateComboBox_Doorbell.Items.Add(2400);
            BaudrateComboBox_Doorbell.Items.Add(4800);
            BaudrateComboBox_Doorbell.Items.Add(9600);
            BaudrateComboBox_Doorbell.Items.Add(14400);
            BaudrateComboBox_Doorbell.Items.Add(19200);
            BaudrateComboBox_Doorbell.Items.Add(28800);
            BaudrateComboBox_Doorbell.Items.Add(38400);
            BaudrateComboBox_Doorbell.Items.Add(56000);
            BaudrateComboBox_Doorbell.Items.Add(57600);
            BaudrateComboBox_Doorbell.Items.Add(115200);
            BaudrateComboBox_Doorbell.Items.Add(128000);
            BaudrateComboBox_Doorbell.Items.Add(230400);
            BaudrateComboBox_Doorbell.Items.Add(256000);
            BaudrateComboBox_Doorbell.Items.Add(460800);
            BaudrateComboBox_Doorbell.Items.Add(500000);
            BaudrateComboBox_Doorbell.Items.Add(921600);
        }

        /// <summary>
        /// Same rule as the port handler: a real new baud selection closes the link, while removal
        /// alone does not.
        /// </summary>
        private void BaudrateComboBox_Doorbell_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                SerPort.Close();
                ConnectBtn_Doorbell.Content = "Connect";
            }
            catch (Exception ex)
            {

                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /* Serial Port Connect */
        private void ConnectBtn_Doorbell_Click(object sender, RoutedEventArgs e)
        {
            // The caption decides the action, so it must stay in step with whether SerPort is
            // actually open.
            if (ConnectBtn_Doorbell.Content.Equals("Connect"))
            {
                try
                {
                    // An invalid name such as "Please Select" makes Open throw, which lands in the
                    // catch below.
                    SerPort.PortName = ComPortComboBox_Doorbell.Text;
                    // Non-numeric baud text makes Convert.ToInt32 throw, which is handled the same
                    // way as a failed open.
                    SerPort.BaudRate = Convert.ToInt32(BaudrateComboBox_Doorbell.Text);
                    // The link uses 8 data bits, no parity, one stop bit, no handshake and RTS
                    // off; the board must use the same framing.
                    SerPort.Handshake = Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = StopBits.One;

                    SerPort.Open();
                    // The port is saved only after Open succeeds, so a port that fails to open is
                    // never remembered.
                    Properties.Settings.Default.ComPort = ComPortComboBox_Doorbell.Text;
                    Properties.Settings.Default.Save();
                    // Removing before adding keeps exactly one handler after repeated connects;
                    // otherwise each chunk would reach WriteData once per connect.
                    SerPort.DataReceived -= new SerialDataReceivedEventHandler(Recieve);
                    SerPort.DataReceived += new SerialDataReceivedEventHandler(Recieve);
                }
                catch
                {
                    MessageBox.Show("Not possible, to initialize and open Serial Port!", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    // The port is not open, so the button stays "Connect".
                    return;
                }

                try
                {
                    // This is reached only after a successful open, so the caption flips to
                    // "Disconnect" and the flyout closes.
                    ConnectBtn_Doorbell.Content = "Disconnect";
                    flyout_Doorbell.IsOpen = false;

                }
                catch
                {
                    MessageBox.Show("Not possible, to initialize and open Serial Port!", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                try
                {
                    // Closing also flips the caption back, so the next click connects again.
                    SerPort.Close();
                    ConnectBtn_Doorbell.Content = "Connect";
                }
                catch (Exception ex)
                {

                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void Recieve(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads only what is buffered at this moment, so one event can hold part of a line
                // or several lines.
                int bytes = SerPort.BytesToRead;
                byte[] buffer = new byte[bytes];
                SerPort.Read(buffer, 0, bytes);
                recieved_data = System.Text.Encoding.UTF8.GetString(buffer);
                // UI elements may only be touched on the dispatcher thread. BeginInvoke doesn't
                // wait for WriteData, so a Close on the UI thread, which waits for this reader
                // thread, can't deadlock.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateUiTextDelegate(WriteData), recieved_data);
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Acts only when text equals one of the known lines exactly, trailing newline included; a
        /// chunk holding half a line or two lines matches no case and changes nothing.
        /// </summary>
        private void WriteData(string text)
        {
            try
            {
                // A chunk posted just before Close can arrive after the port is shut; in that case
                // a warning is shown instead of a UI update.
                if (SerPort.IsOpen)
                {

                    switch (text)
                    {
                        // This cancels the fallback timer and pauses the bell where it is; unlike
                        // the timeout, it does not rewind it.
                        case "Playing music stopped\n":
                            bellTimeout.Stop();
                            StatusBar_Doorbell.Text = text;
                            ImgDoorBellRing_Ring.Visibility = Visibility.Hidden;
                            sb.Pause();
                            break;
                        // Each tune line shows only that tune's check mark and makes only its
                        // ellipse turquoise, so exactly one tune appears selected.
                        case "Doorbell Tune: Fuer Elise\n":
                            StatusBar_Doorbell.Text = text;
                            checkOne.Visibility = Visibility.Visible;
                            checkTwo.Visibility = Visibility.Hidden;
                            checkThree.Visibility = Visibility.Hidden;
                            elipseOne.Fill = elipseBrushTurquise;
                            elipseTwo.Fill = elipseBrushPearl;
                            elipseThree.Fill = elipseBrushPearl;
                            break;
                        case "Doorbell Tune: Ode an die Freude\n":
                            StatusBar_Doorbell.Text = text;
                            checkTwo.Visibility = Visibility.Visible;
                            checkOne.Visibility = Visibility.Hidden;
                            checkThree.Visibility = Visibility.Hidden;
                            elipseOne.Fill = elipseBrushPearl;
                            elipseTwo.Fill = elipseBrushTurquise;
                            elipseThree.Fill = elipseBrushPearl;
                            break;
                        case "Doorbell Tune: Kleine Nachtmusik\n":
                            StatusBar_Doorbell.Text = text;
                            checkThree.Visibility = Visibility.Visible;
                            checkOne.Visibility = Visibility.Hidden;
                            checkTwo.Visibility = Visibility.Hidden;
                            elipseOne.Fill = elipseBrushPearl;
                            elipseTwo.Fill = elipseBrushPearl;
                            elipseThree.Fill = elipseBrushTurquise;
                            break;
                        // Each start line arms the 20 s fallback, shows the ring and resumes the
                        // bell from where it was paused.
                        case "Start Playing: Kleine Nachtmusik\n":
                            bellTimeout.Start();
                            StatusBar_Doorbell.Text = text;
                            ImgDoorBellRing_Ring.Visibility = Visibility.Visible;
                            sb.Resume();
                            break;
                        case "Start Playing: Fuer Elise\n":
                            bellTimeout.Start();
                            StatusBar_Doorbell.Text = text;
                            ImgDoorBellRing_Ring.Visibility = Visibility.Visible;
                            sb.Resume();
                            break;
                        case "Start Playing: Ode an die Freude\n":
                            bellTimeout.Start();
                            StatusBar_Doorbell.Text = text;
                            ImgDoorBellRing_Ring.Visibility = Visibility.Visible;
                            sb.Resume();
                            break;
                    }
                }
                else
                {
                    MessageBox.Show("Please take care there is an open serial connection", "Warning!", MessageBoxButton.OK,
                  MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void timeoutBell_Tick(object sender, EventArgs e)
        {
            try
            {
                // This is one-shot: the timer stops itself so that it does not fire again every 20
                // s.
                bellTimeout.Stop();
                ImgDoorBellRing_Ring.Visibility = Visibility.Hidden;
                // Stop resets the storyboard; Begin and Pause then restore the paused-at-start
                // state set up in the constructor, ready for the next Resume.
                sb.Stop();
                sb.Begin();
                sb.Pause();
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Button_PAN1762DoorbellDemoInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download is tried only when a test request succeeds; otherwise the user is
                // told there is no connection.
                if (CheckConnection() == true)
                {
                    using (WebClient webClient = new WebClient())
                    {
                        // This sets TLS 1.2 for the whole process before the HTTPS download.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                        // The PDF goes into the application's base directory, and DownloadFile
                        // replaces any copy left there from an earlier click.
                        string filename = Path.Combine(currentPath, "WM Connected by Lorvolin Industry Application Note.pdf");
                        webClient.DownloadFile("https://docs.example/files/WM%20Application%20Note.pdf", filename);
                    }

                    try
                    {
                        Process pdfdoc = new Process();
                        // Rebuilds the same path as above; Uri.LocalPath turns it back into a
                        // local file path for the process start.
                        string filename = AppDomain.CurrentDomain.BaseDirectory + "/WM Connected by Lorvolin Industry Application Note.pdf";
                        Uri pdf = new Uri(filename, UriKind.RelativeOrAbsolute);
                        pdfdoc.StartInfo.FileName = pdf.LocalPath;
                        pdfdoc.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Returns true when a request to a public web site can be opened, and false only on
        /// WebException; any other exception reaches the caller's catch.
        /// </summary>
        private bool CheckConnection()
        {
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    // The response stream is disposed at once because only reachability matters.
                    using (webClient.OpenRead("http://www.google.com"))
                    {
                    }
                    return true;
                }
                catch (WebException)
                {
                    return false;
                }
            }
        }
    }
}
