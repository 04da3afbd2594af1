/*
 * Turns the page into a serial terminal for a device. The user picks a COM port and baud rate in a
 * flyout, and Connect opens the port at 8N1 with no handshake and saves the port name. Text typed
 * in the rich text box is sent as UTF-8, prefixed with "ATSSEND=", and echoed to the console with
 * ">>". Incoming data arrives on a serial worker thread and is marshalled through the Dispatcher
 * to the console with "<<". A ten-slot ring of sent texts, shared by the Send button and the Enter
 * key, is recalled with Up and Down.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace OblaLio
{
    public partial class PAN1760A_CabRepl : Page
    {
        /// <summary>
        /// One port instance is shared by every handler on the page. Only the Connect handler
        /// configures and opens it; Back, Disconnect and both combo selection changes close it.
        /// </summary>
        private SerialPort SerPort = new SerialPort();
        /// <summary>
        /// Ring of the last ten sent texts, without the "ATSSEND=" prefix. Slots that were never
        /// written stay null.
        /// </summary>
        private string[] commandsUp = new string[10];
        /// <summary>
        /// Slot the next send writes into. It runs 0 to 9 and wraps to 0 after 9, so the eleventh
        /// send overwrites the first slot.
        /// </summary>
        private int upDownCount = 0;
        /// <summary>
        /// Recall cursor for Up and Down. Each send sets it to the slot just written, so the first
        /// Up after a send shows that latest text.
        /// </summary>
        private int arrowUpDownCount = 0;

        public PAN1760A_CabRepl()
        {
            try
            {
                // InitializeComponent has to run first, because the named controls used below
                // exist only after it.
                InitializeComponent();
                ConnectBtnPAN1760ACabRep.Content = "Connect";

                // Load the last used settings for the ComPort
                if (Properties.Settings.Default.ComPort != null)
                {
                    // The saved port name is restored only when that port is present right now.
                    // For example, if "COM3" was saved but only "COM1" exists, IndexOf returns -1
                    // and the combo shows the prompt instead. The baud rate is not restored.
                    string[] sPorts = SerialPort.GetPortNames();

                    int pos = Array.IndexOf(sPorts, Properties.Settings.Default.ComPort);
                    if (pos > -1)
                    {
                        ComPortComboBoxPAN1760ACabRep.Text = Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBoxPAN1760ACabRep.Text = "Please Select";
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure here is reported in a message box instead of stopping the page from
                // being built.
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        // BACK BUTTON
        // -------------------------------------------------------------------------
        private void PAN1760ABackBtnCabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                // The port is closed so the COM port is released when leaving this page. If
                // Navigate throws, the Close is skipped and the catch reports the error.
                this.NavigationService.Navigate(new Uri("PAN1760A.xaml", UriKind.Relative));
                SerPort.Close();
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        // UART CONFIURATION
        // -------------------------------------------------------------------------
        private void UARTconfigBtnPAN1760ACabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the settings flyout and repeats the constructor's restore step, so the
                // combo again shows the saved port only when it still exists.
                flyoutPAN1760ACabRep.IsOpen = true;

                // Load the last used settings for the ComPort
                if (Properties.Settings.Default.ComPort != null)
                {
                    string[] sPorts = SerialPort.GetPortNames();

                    int pos = Array.IndexOf(sPorts, Properties.Settings.Default.ComPort);
                    if (pos > -1)
                    {
                        ComPortComboBoxPAN1760ACabRep.Text = Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBoxPAN1760ACabRep.Text = "Please Select";
                    }
                }
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void ComPortComboBoxPAN1760A_SelectionChangedCabRep(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                // A real new choice drops the current link and resets the label. The next Connect
                // then reads the new combo text. Without the label reset, the button would still
                // say Disconnect while the port is closed.
                SerPort.Close();
                ConnectBtnPAN1760ACabRep.Content = "Connect";
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void ComPortComboboxPAN1760A_DropDownOpenedCabRep(object sender, EventArgs e)
        {
            try
            {
                // The list is rebuilt each time the drop-down opens, so ports plugged in after the
                // page loaded appear. Clearing the items raises SelectionChanged with nothing
                // added, and that handler's guard ignores it.
                string[] sPorts = SerialPort.GetPortNames();

                ComPortComboBoxPAN1760ACabRep.Items.Clear();
                foreach (string portname in sPorts)
                {
                    ComPortComboBoxPAN1760ACabRep.Items.Add(portname);
                }
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void BaudrateComboBoxPAN1760A_SelectionChangedCabRep(object sender, SelectionChangedEventArgs e)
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
                ConnectBtnPAN1760ACabRep.Content = "Connect";
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void BaudrateComboBoxPAN1760A_DropDownOpenedCabRep(object sender, EventArgs e)
        {
            try
            {
                // The fixed list is added again on every open. Clearing first keeps each rate from
                // appearing twice.
                BaudrateComboBoxPAN1760ACabRep.Items.Clear();
                BaudrateComboBoxPAN1760ACabRep.Items.Add(300);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(600);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(1200);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(2400);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(4800);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(9600);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(14400);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(19200);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(28800);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(38400);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(56000);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(57600);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(115200);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(128000);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(230400);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(256000);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(460800);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(500000);
                BaudrateComboBoxPAN1760ACabRep.Items.Add(921600);
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void ConnectBtnPAN1760A_ClickCabRep(object sender, RoutedEventArgs e)
        {
            // open the COM port
            if (ConnectBtnPAN1760ACabRep.Content.Equals("Connect"))
            {
                // The button label doubles as the connection state: "Connect" means closed,
                // anything else means open.
                try
                {
                    SerPort.PortName = ComPortComboBoxPAN1760ACabRep.Text;
                    // An empty or non-numeric baud text makes Convert.ToInt32 throw. The port is
                    // then left unopened, the label stays "Connect", and the catch below shows its
                    // message.
                    SerPort.BaudRate = Convert.ToInt32(BaudrateComboBoxPAN1760ACabRep.Text);
                    SerPort.Handshake = Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = StopBits.One;
                    // Open comes after all the settings are assigned. If it throws, the steps
                    // below are skipped, so nothing is saved and the flyout stays open for a
                    // correction.
                    SerPort.Open();

                    // save the actual Com-Port-Settings
                    Properties.Settings.Default.ComPort = ComPortComboBoxPAN1760ACabRep.Text;
                    // The name is persisted only after a successful Open, so only a port that
                    // actually opened is remembered.
                    Properties.Settings.Default.Save();

                    // Removing the handler before adding it keeps repeated Connects on the same
                    // SerialPort from registering Recieve twice. A double registration would read
                    // and print each arrival in two handler calls.
                    SerPort.DataReceived -= Recieve;
                    SerPort.DataReceived += Recieve;
                    ConnectBtnPAN1760ACabRep.Content = "Disconnect";
                    // The flyout closes only on success, so a failed attempt leaves the settings
                    // visible.
                    flyoutPAN1760ACabRep.IsOpen = false;
                }
                catch
                {
                    MessageBox.Show("Not possible, to open the Serial Port!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // close the COM port
            else
            {
                try
                {
                    // Disconnect path. The label returns to "Connect" only if Close did not throw.
                    SerPort.Close();
                    ConnectBtnPAN1760ACabRep.Content = "Connect";
                }
                catch(Exception exc)
                {
                    MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // delegate is used to write to a UI control from a non-UI thread
        private delegate void UpdateUiTextDelegate(string text);

        /// <summary>
        /// Holds the latest chunk read on the worker thread. The chunk is also passed as the
        /// BeginInvoke argument, so WriteData receives the value as it was when queued, even if a
        /// later chunk overwrites this field.
        /// </summary>
        string recieved_data;
        /// <summary>
        /// Runs on a SerialPort worker thread, not the UI thread, so the console may only be
        /// touched through the Dispatcher. ReadExisting returns whatever is buffered, so one reply
        /// can arrive split over several calls, each getting its own "&lt;&lt;" prefix.
        /// BeginInvoke doesn't wait for the UI thread, so a Close there, which waits for this
        /// thread, can't deadlock.
        /// </summary>
        private void Recieve(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // collecting the characters received to our 'buffer' (string)
                recieved_data = SerPort.ReadExisting();
                // updating the TextBox (delegate)
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateUiTextDelegate(WriteData), recieved_data);
            }
            catch (Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It adds no line break of its own, so lines in the console come
        /// only from the line endings in the device data.
        /// </summary>
        private void WriteData(string text)
        {
            try
            {
                ConsoleTextBoxPAN1760ACabRep.Text += "<< " + text;
                ConsoleTextBoxPAN1760ACabRep.ScrollToEnd();
            }
            catch (Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // -------------------------------------------------------------------------
        private void SendButtonPAN1760ACabRep_Click(object sender, RoutedEventArgs e)
        {
            // When the port is closed, the click does nothing and the typed text stays in the box.
            if (SerPort.IsOpen)
            {
                try
                {
                    // TextRange text ends each paragraph with a line break, so both the command
                    // sent and its echo end with one. For example, typing AB sends the UTF-8 bytes
                    // of "ATSSEND=AB" followed by that break.
                    string writetext = ConvertRichTextBoxContentsToString(SendRichtextBoxPAN1760ACabRep);
                    string inputCommand = "ATSSEND=" + writetext;
                    byte[] outputMessage = Encoding.UTF8.GetBytes(inputCommand);
                    SerPort.Write(outputMessage, 0, outputMessage.Length);
                    // The input is cleared only after Write returns. If Write throws, the text
                    // stays so it can be sent again.
                    SendRichtextBoxPAN1760ACabRep.Document.Blocks.Clear(); // clears the text
                    ConsoleTextBoxPAN1760ACabRep.Text += ">> " + "ATSSEND=" + writetext;
                    ConsoleTextBoxPAN1760ACabRep.ScrollToEnd();

                    // save the last up to 10 commands for call them back with arrow key
                    // count of the array-COUNT
                    commandsUp[upDownCount] = writetext;
                    arrowUpDownCount = upDownCount;
                    if (upDownCount < 9)
                    {
                        upDownCount++;
                    }
                    else
                    {
                        upDownCount = 0;
                    }
                }
                catch(Exception exc)
                {
                    MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // send with return key
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Enter repeats the Send button's path, including the history update.
            if (e.Key == Key.Enter)
            {
                if (SerPort.IsOpen)
                {
                    try
                    {
                        string writetext = ConvertRichTextBoxContentsToString(SendRichtextBoxPAN1760ACabRep);
                        string inputCommand = "ATSSEND=" + writetext;
                        byte[] outputMessage = Encoding.UTF8.GetBytes(inputCommand);
                        SerPort.Write(outputMessage, 0, outputMessage.Length);
                        SendRichtextBoxPAN1760ACabRep.Document.Blocks.Clear(); // clears the text
                        ConsoleTextBoxPAN1760ACabRep.Text += ">> " + "ATSSEND=" + writetext;
                        ConsoleTextBoxPAN1760ACabRep.ScrollToEnd();

                        // save the last up to 10 commands for call them back with arrow key
                        // count of the array-COUNT
                        commandsUp[upDownCount] = writetext;
                        arrowUpDownCount = upDownCount;
                        if (upDownCount < 9)
                        {
                            upDownCount++;
                        }
                        else
                        {
                            upDownCount = 0;
                        }
                    }
                    catch(Exception exc)
                    {
                        MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // Enter is marked handled even when the port is closed, so it never inserts a new
                // paragraph into the send box.
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                try
                {
                    // Up shows the slot under the cursor, then steps back, wrapping from 0 to 9.
                    // Example: after sends into slots 0, 1 and 2, the cursor is 2, and Up shows 2,
                    // then 1, then 0, then slot 9, which may never have been written.
                    SendRichtextBoxPAN1760ACabRep.Document.Blocks.Clear();
                    SendRichtextBoxPAN1760ACabRep.AppendText(commandsUp[arrowUpDownCount]); // array count!!
                    if (arrowUpDownCount > 0)
                    {
                        arrowUpDownCount--;
                    }
                    else
                    {
                        arrowUpDownCount = 9;
                    }
                    // Marking the key handled keeps the rich text box from also moving its caret.
                    e.Handled = true;
                }
                catch(Exception exc)
                {
                    MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else if (e.Key == Key.Down)
            {
                try
                {
                    // Down shows the slot under the cursor, then steps forward, wrapping from 9 to
                    // 0. Because each key shows the slot before moving, changing direction repeats
                    // nearby entries. For example, after Up has shown slot 2, the cursor is 1, so
                    // the next Down shows slot 1, not 3.
                    SendRichtextBoxPAN1760ACabRep.Document.Blocks.Clear();
                    SendRichtextBoxPAN1760ACabRep.AppendText(commandsUp[arrowUpDownCount]);
                    if (arrowUpDownCount < 9)
                    {
                        arrowUpDownCount++;
                    }
                    else
                    {
                        arrowUpDownCount = 0;
                    }
                    e.Handled = true;
                }
                catch(Exception exc)
                {
                    MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        // Since we don't want to loose the multiline functionality, we need this method to extract the text from the Richtextbox
        private string ConvertRichTextBoxContentsToString(RichTextBox rtb)
        {
            // The range spans from the document's start to its end, so every paragraph is
            // included, each followed by a line break.
            TextRange textRange = new TextRange(
                rtb.Document.ContentStart,
                rtb.Document.ContentEnd);

            return textRange.Text;
        }

        // -------------------------------------------------------------------------
        // DEMO CODE EXAMPLES
        // -------------------------------------------------------------------------
        private void Button_PAN1760ACabRepDemoInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download is attempted only when the connectivity probe succeeds; otherwise
                // only the warning below is shown.
                if (CheckConnection())
                {
                    // use the TLS1.2 Security Protocol instead of the outdated security protocols SSL 3.0 and TLS 1.0!
                    // Process-wide setting; it also applies to every later web request made
                    // anywhere in the application.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // The PDF is saved under a fixed name in the current working directory, and
                    // DownloadFile overwrites any earlier copy. The call is synchronous, so the
                    // page stays unresponsive until the download ends.
                    string path = Directory.GetCurrentDirectory();
                    string DownloadedFile = Path.Combine(path, "WM PAN1760A Product Specification.pdf");
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile("https://docs.example/files/Documents/WM%20Documents/PAN1760A/WM%20PAN1760A%20Product%20Specification.pdf", DownloadedFile);
                    }

                    // Opening the file has its own try, so a missing PDF viewer is reported
                    // separately from a download failure, with the same message format.
                    try
                    {
                        System.Diagnostics.Process theProcess = new System.Diagnostics.Process();
                        // The file just downloaded is opened, wherever the working directory is.
                        Uri filePathUri = new Uri(DownloadedFile, UriKind.RelativeOrAbsolute);
                        // start the external application for read the file as process
                        theProcess.StartInfo.FileName = filePathUri.LocalPath;
                        // On .NET Framework, UseShellExecute defaults to true, so the PDF opens in
                        // the program registered for that file type.
                        theProcess.Start();
                    }
                    catch(Exception exc)
                    {
                        MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch(Exception exc)
            {
                MessageBox.Show("A handled exception just occurred: " + exc.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Function for the internet status
        private bool CheckConnection()
        {
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    using (webClient.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }

                }
                catch (WebException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Empties only the console view. The port, the history ring and the send box are
        /// untouched.
        /// </summary>
        private void ButtonPAN1760A_clearConsole_Click(object sender, RoutedEventArgs e)
        {
            ConsoleTextBoxPAN1760ACabRep.Clear(); // only clear, no new string required
        }
    }
}
