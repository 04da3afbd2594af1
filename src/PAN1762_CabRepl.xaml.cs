/*
 * Runs a serial terminal page: the user picks a port and baud rate, connects, then sends typed
 * text prefixed with "ATSSEND=" and watches both sent and received text in a console box. Every
 * handler shares the single SerPort instance, and the connect button's Content string ("Connect"
 * or "Disconnect") serves as the connection flag that the port and baud handlers reset. Incoming
 * bytes arrive on a SerialPort worker thread in Recieve and are handed to WriteData on the UI
 * thread through the dispatcher. A ten-slot ring of sent commands feeds Up/Down recall in the send
 * box. A separate button checks internet reachability, downloads a PDF into the working directory
 * and starts it.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace OblaLio
{
    public partial class PAN1762_CabRepl : Page
    {
        /// <summary>
        /// One port object is reused across every connect and disconnect; its line settings are
        /// applied only in ConnectBtn_ClickCabRep just before Open.
        /// </summary>
        SerialPort SerPort = new SerialPort();

        /// <summary>
        /// Ring of the ten most recent sent commands; slots stay null until a send fills them.
        /// </summary>
        private string[] commandsUp = new string[10];
        /// <summary>
        /// Index of the slot the next send writes, wrapping from 9 back to 0.
        /// </summary>
        private int upDownCount = 0;
        /// <summary>
        /// Slot the next Up or Down key shows; every send resets it to the slot just written.
        /// </summary>
        private int arrowUpDownCount = 0;

        public PAN1762_CabRepl()
        {
            try
            {
                InitializeComponent();

                ConnectBtnCabRep.Content = "Connect";

                // The baud combo has no items until its drop-down opens, so this sets only the
                // displayed text that Connect parses.
                BaudrateComboBoxCabRep.Text = "921600";

                // A saved port is restored only if the system still lists it, so a vanished
                // adapter shows the placeholder instead of a name Open would reject; with no saved
                // setting the combo is left as the XAML set it.
                if (Properties.Settings.Default.ComPort != null)
                {
                    String[] ComPortNames = SerialPort.GetPortNames();

                    int index = Array.IndexOf(ComPortNames, Properties.Settings.Default.ComPort);

                    if (index > -1)
                    {
                        ComPortComboBoxCabRep.Text = Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBoxCabRep.Text = "Please Select";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void PAN1762BackBtnCabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                // The port is closed on leaving so it is not left open behind the page that is
                // navigated to.
                NavigationService.Navigate(new System.Uri("PAN1762.xaml", UriKind.RelativeOrAbsolute));
                SerPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Opening the flyout re-applies the saved-port check from the constructor, so an unsaved
        /// choice in the combo is replaced by the saved port each time.
        /// </summary>
        private void UARTconfigBtnCabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                flyoutCabRep.IsOpen = true;

                if (Properties.Settings.Default.ComPort != null)
                {
                    String[] ComPortNames = SerialPort.GetPortNames();

                    int index = Array.IndexOf(ComPortNames, Properties.Settings.Default.ComPort);

                    if (index > -1)
                    {
                        ComPortComboBoxCabRep.Text = Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBoxCabRep.Text = "Please Select";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ComPortComboBox_SelectionChangedCabRep(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                // SerialPort refuses a new PortName while open, so closing here and resetting the
                // button forces a fresh Connect that applies the new choice.
                SerPort.Close();
                ConnectBtnCabRep.Content = "Connect";
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ComPortCombobox_DropDownOpenedCabRep(object sender, EventArgs e)
        {
            try
            {
                String[] ComPortNames = SerialPort.GetPortNames();

                // Clearing before refilling keeps names from doubling on every open and drops
                // adapters that have been unplugged.
                ComPortComboBoxCabRep.Items.Clear();

                foreach (String COMPort in ComPortNames)
                {
                    ComPortComboBoxCabRep.Items.Add(COMPort);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void BaudrateComboBox_SelectionChangedCabRep(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                // Closing makes the next Connect apply the new baud rate, matching the port
                // combo's behaviour.
                SerPort.Close();
                ConnectBtnCabRep.Content = "Connect";
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void BaudrateComboBox_DropDownOpenedCabRep(object sender, EventArgs e)
        {
            try
            {
                // The fixed list is rebuilt on every open; clearing first stops it from growing
                // each time. Items are ints, so Connect reads them back through the combo's Text.
                BaudrateComboBoxCabRep.Items.Clear();
                BaudrateComboBoxCabRep.Items.Add(300);
                BaudrateComboBoxCabRep.Items.Add(600);
                BaudrateComboBoxCabRep.Items.Add(1200);
                BaudrateComboBoxCabRep.Items.Add(2400);
                BaudrateComboBoxCabRep.Items.Add(4800);
                BaudrateComboBoxCabRep.Items.Add(9600);
                BaudrateComboBoxCabRep.Items.Add(14400);
                BaudrateComboBoxCabRep.Items.Add(19200);
                BaudrateComboBoxCabRep.Items.Add(28800);
                BaudrateComboBoxCabRep.Items.Add(38400);
                BaudrateComboBoxCabRep.Items.Add(56000);
                BaudrateComboBoxCabRep.Items.Add(57600);
                BaudrateComboBoxCabRep.Items.Add(115200);
                BaudrateComboBoxCabRep.Items.Add(128000);
                BaudrateComboBoxCabRep.Items.Add(230400);
                BaudrateComboBoxCabRep.Items.Add(256000);
                BaudrateComboBoxCabRep.Items.Add(460800);
                BaudrateComboBoxCabRep.Items.Add(500000);
                BaudrateComboBoxCabRep.Items.Add(921600);
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ConnectBtn_ClickCabRep(object sender, RoutedEventArgs e)
        {
            // The button text is the only connection state; after a failed Open it stays
            // "Connect", so the next click tries again.
            if (ConnectBtnCabRep.Content.Equals("Connect"))
            {
                try
                {
                    SerPort.PortName = ComPortComboBoxCabRep.Text;
                    // Text that is not a number throws here, and a placeholder port name fails no
                    // later than Open; both end in the catch below before anything is saved.
                    SerPort.BaudRate = Convert.ToInt32(BaudrateComboBoxCabRep.Text);
                    // The link runs 8 data bits, no parity, one stop bit, and no hardware or
                    // software flow control.
                    SerPort.Handshake = Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = StopBits.One;
                    SerPort.Open();

                    // The port is saved only after Open succeeds, so a failing port is never
                    // remembered as the default.
                    Properties.Settings.Default.ComPort = ComPortComboBoxCabRep.Text;
                    Properties.Settings.Default.Save();

                    // Removing before adding leaves exactly one Recieve subscription even after
                    // repeated connects on the same SerPort; removing a handler that isn't
                    // subscribed has no effect.
                    SerPort.DataReceived -= new SerialDataReceivedEventHandler(Recieve);
                    SerPort.DataReceived += new SerialDataReceivedEventHandler(Recieve);

                    ConnectBtnCabRep.Content = "Disconnect";
                    // The flyout closes only on success, leaving it open for the user to correct
                    // the settings after a failure.
                    flyoutCabRep.IsOpen = false;
                }
                catch
                {
                    MessageBox.Show("Not possible, to open the Serial Port!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                try
                {
                    SerPort.Close();
                    ConnectBtnCabRep.Content = "Connect";
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // SerialPort Receive Thread
        private void Recieve(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads exactly the bytes buffered when the event fired. Each event becomes its
                // own console entry with a "<< " prefix, so one device reply may appear split
                // across several prefixed pieces.
                int bytes = SerPort.BytesToRead;

                byte[] buffer = new byte[bytes];

                SerPort.Read(buffer, 0, bytes);

                string receivedText = System.Text.Encoding.UTF8.GetString(buffer);

                // DataReceived runs on a worker thread, and UI controls may only be touched on the
                // dispatcher thread. BeginInvoke doesn't wait for WriteData, so a Close on the UI
                // thread, which waits for this thread, can't deadlock.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateUiTextDelegate(WriteData), receivedText);
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Data received from Serial Port "SerPort" will be inserted in Textbox "ConsoleTextBoxCabRep"
        private void WriteData(string text)
        {
            try
            {
                // No line break is added here; breaks in the console come only from the received
                // text itself.
                ConsoleTextBoxCabRep.Text += "<< " + text;
                ConsoleTextBoxCabRep.ScrollToEnd(); // scrolls to the end of the textbox
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // delegate is used to write to a UI control from a non-UI thread
        private delegate void UpdateUiTextDelegate(string text);


        #region Enter - Up/Down command
        // Send command with SendButton
        private void SendButtonCabRep_Click(object sender, RoutedEventArgs e)
        {
            // With the port closed the click does nothing and the send box keeps its text.
            if (SerPort.IsOpen == true)
            {
                try
                {
                    // The range covers the whole document, including the final paragraph break, so
                    // the sent command and its console echo end with a newline.
                    string stringFromRichtextbox = ConvertRichTextBoxContentsToString(SendRichtextBoxCabRep);
                    var sendUnicode = "ATSSEND=" + stringFromRichtextbox;
                    byte[] unicodeString = System.Text.Encoding.UTF8.GetBytes(sendUnicode);
                    SerPort.Write(unicodeString, 0, unicodeString.Length);

                    // Clear Richtextbox
                    SendRichtextBoxCabRep.Document.Blocks.Clear();

                    // Write ATSSEND command into consolebox
                    ConsoleTextBoxCabRep.Text += ">> ATSSEND=" + stringFromRichtextbox;
                    ConsoleTextBoxCabRep.ScrollToEnd(); // scroll to the end of the the textbox

                    // Example: sending A, B, C fills slots 0, 1, 2, leaving upDownCount at 3 and
                    // arrowUpDownCount at 2, so Up shows C first.
                    commandsUp[upDownCount] = stringFromRichtextbox;
                    arrowUpDownCount = upDownCount;

                    // After slot 9 the write index wraps to 0, so the eleventh send overwrites the
                    // oldest command.
                    if (upDownCount >= 9) { upDownCount = 0; } else { upDownCount++; };
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // Send command with Enter and scroll Up/Down through coomanded
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Mirrors SendButtonCabRep_Click; e.Handled is set only after a successful send, so
            // Return with the port closed still reaches the box and inserts a line break.
            if (e.Key == Key.Return)
            {
                if (SerPort.IsOpen == true)
                {
                    try
                    {
                        string stringFromRichtextbox = ConvertRichTextBoxContentsToString(SendRichtextBoxCabRep);
                        var sendUnicode = "ATSSEND=" + stringFromRichtextbox;
                        byte[] unicodeString = System.Text.Encoding.UTF8.GetBytes(sendUnicode);
                        SerPort.Write(unicodeString, 0, unicodeString.Length);

                        // Clear Richtextbox
                        SendRichtextBoxCabRep.Document.Blocks.Clear();

                        // Write ATSSEND command into consolebox
                        ConsoleTextBoxCabRep.Text += ">> ATSSEND=" + stringFromRichtextbox;
                        ConsoleTextBoxCabRep.ScrollToEnd(); // scrolls to the end of the textbox
                        commandsUp[upDownCount] = stringFromRichtextbox;
                        arrowUpDownCount = upDownCount;

                        if (upDownCount >= 9) { upDownCount = 0;} else { upDownCount++; };

                        // dont start a newline in xaml
                        e.Handled = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            else if (e.Key == Key.Up)
            {
                try
                {
                    // Up shows the current slot and then steps back. Continuing the example: Up
                    // shows C (index to 1), B (to 0), A (wraps to 9), then slot 9, which is null
                    // until ten commands have been sent.
                    SendRichtextBoxCabRep.Document.Blocks.Clear();
                    SendRichtextBoxCabRep.AppendText(commandsUp[arrowUpDownCount]);
                    if (arrowUpDownCount <= 0) { arrowUpDownCount = 9; } else { arrowUpDownCount--; }
                    // dont start a newline in xaml
                    e.Handled = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else if (e.Key == Key.Down)
            {
                try
                {
                    // Down shows the current slot and then steps forward, wrapping from 9 to 0; it
                    // never writes to the ring, only reads it.
                    SendRichtextBoxCabRep.Document.Blocks.Clear();
                    SendRichtextBoxCabRep.AppendText(commandsUp[arrowUpDownCount]);
                    if (arrowUpDownCount >= 9) { arrowUpDownCount = 0; } else { arrowUpDownCount++; }
                    // dont start a newline in xaml
                    e.Handled = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // Convert the Richtextbox to string
        private string ConvertRichTextBoxContentsToString(RichTextBox rtb)
        {
            // The range runs from the start of the document to its end, so text in every paragraph
            // is joined into one string.
            TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            return textRange.Text;
        }
        #endregion

        private void Button_PAN1762CabRepDemoInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Connectivity is tested before downloading, so an offline machine gets a plain
                // message rather than a download exception.
                if (CheckConnection() == true)
                {
                    // This sets the protocol for the whole process, so every later
                    // ServicePointManager connection from this app also uses TLS 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; //TLS 1.2

                    string currentDirectory = System.IO.Directory.GetCurrentDirectory();
                    // The file is written to the current working directory, which depends on how
                    // the app was started rather than where it is installed.
                    string pdfPath = System.IO.Path.Combine(currentDirectory, "WM Connected by Lorvolin Industry Application Note.pdf");

                    using (WebClient GetPdf = new WebClient())
                    {
                        // The download is synchronous and runs on the UI thread, so the page does
                        // not respond until it finishes or throws to the outer catch.
                        GetPdf.DownloadFile("https://downloads.example/files/Documents/WM%20Documents/General%20WM%20Documents/WM%20Connected%20by%20Lorvolin%20Industry%20Application%20Note.pdf", pdfPath);
                    }

                    try
                    {
                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                        // Building a Uri from the absolute path and taking LocalPath gives back a
                        // plain file-system path for the process to start.
                        Uri uri = new Uri(pdfPath, UriKind.RelativeOrAbsolute);
                        process.StartInfo.FileName = uri.LocalPath;
                        process.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// Returns true only if a stream to one fixed web address opens; the stream is closed
        /// straight away. Only WebException maps to false, and any other exception reaches the
        /// caller's catch.
        /// </summary>
        private bool CheckConnection()
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    using (wc.OpenRead("http://www.google.com"))
                        return true;
                }
                catch (WebException)
                {
                    return false;
                }
            }
        }

        private void ButtonPAN1762_clearConsole_Click(object sender, RoutedEventArgs e)
        {
            // Only the console text is cleared; the command ring and its indices are kept, so
            // Up/Down recall still works.
            ConsoleTextBoxCabRep.Clear();
        }

    }
}
