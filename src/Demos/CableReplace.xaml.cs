/*
 * Runs a serial terminal for the selected module. The user picks a COM port, connects at the
 * module's baud rate, and types lines that are written to the port and echoed in a console. Bytes
 * arrive on the serial port's event thread and are decoded and buffered. A 100 ms timer, restarted
 * on each chunk, flushes the buffer to the console on the UI thread once the data pauses. Sent
 * lines go into a ten-slot ring that the Up and Down keys step through, and the last port that
 * opened is saved and preselected later.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net;
using System.IO;

namespace OblaLio
{
    /// <summary>
    /// Interaction logic for CableReplace.xaml
    /// </summary>
    public partial class CabRepl : Page
    {
        /// <summary>
        /// Text read from the port since the last flush. Recieve appends to it, and
        /// ReceiveTimeout_Elapsed takes it for the console and resets it to empty, both under
        /// receivedDataLock, so that no chunk is lost between the two threads.
        /// </summary>
        private string received_data;
        private readonly object receivedDataLock = new object();

        /// <summary>
        /// Lets the timer thread hand the flushed text to WriteData through Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdateUiTextDelegate(string text);

        /// <summary>
        /// Debounce timer: Recieve stops and restarts it on each chunk, so it fires 100 ms after
        /// the last one, and the handler stops it so it fires once per burst.
        /// </summary>
        private System.Timers.Timer receiveTimeout = new System.Timers.Timer();

        /// <summary>
        /// One port object for the page's life; Connect configures and opens it, while Back,
        /// Disconnect and a new port choice close it.
        /// </summary>
        private SerialPort SerPort = new System.IO.Ports.SerialPort();

        /// <summary>
        /// Holds the last ten sent lines; a slot that was never written holds null.
        /// </summary>
        private string[] commandsUp = new string[10];

        /// <summary>
        /// Slot the next sent line is stored in, wrapping from 9 back to 0.
        /// </summary>
        private int upDownCount = 0;
        /// <summary>
        /// Slot the Up or Down key shows next; each send points it at the line just sent.
        /// </summary>
        private int arrowUpDownCount = 0;

        public CabRepl()
        {
            try
            {
                InitializeComponent();

                // For the PAN1780 the title reads "PAN1780 - Cable Replacement".
                DemoTitle.Text = GlobalCtx.selectedModule.Name.GetEnumDescription() + " - Cable Replacement";
                BackButtonText.Text = GlobalCtx.selectedModule.Name.GetEnumDescription();
                ConnectBtnCabRep.Content = "Connect";

                // The saved port is preselected only if it is among the ports present now;
                // otherwise the box asks for a choice.
                if (OblaLio.Properties.Settings.Default.ComPort != null)
                {
                    String[] ArrayComPortsNames = SerialPort.GetPortNames();
                    int index = Array.IndexOf(ArrayComPortsNames, OblaLio.Properties.Settings.Default.ComPort);
                    if (index > -1)
                    {
                        ComPortComboBoxCabRep.Text = OblaLio.Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBoxCabRep.Text = "Please Select";
                    }
                }

                // Interval is in milliseconds; the timer is not started here, only by Recieve.
                receiveTimeout.Interval = 100;
                receiveTimeout.Elapsed += ReceiveTimeout_Elapsed;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ReceiveTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread pool thread; stopping first keeps the timer from firing again until
            // Recieve restarts it.
            receiveTimeout.Stop();
            // A chunk that Recieve appends after the text is taken waits for the next flush.
            string text;
            lock (receivedDataLock)
            {
                // received_data starts null, and appending a chunk to null gives just that chunk,
                // so the first chunk needs no set-up.
                text = received_data;
                received_data = "";
            }
            // Invoke blocks this thread until WriteData has run on the UI thread, since WPF
            // controls may only be changed from the thread that owns them.
            Dispatcher.Invoke(DispatcherPriority.Send, new UpdateUiTextDelegate(WriteData), text);
        }

        private void BackBtnCabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                // The port is closed before leaving the page so it is released.
                SerPort.Close();
                this.NavigationService.GoBack();
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void UARTconfigBtnCabRep(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the settings flyout and repeats the constructor's check of the saved port
                // against the ports present now.
                flyoutCabRep.IsOpen = true;

                if (OblaLio.Properties.Settings.Default.ComPort != null)
                {
                    String[] ArrayComPortsNames = SerialPort.GetPortNames();
                    int index = Array.IndexOf(ArrayComPortsNames, OblaLio.Properties.Settings.Default.ComPort);
                    if (index > -1)
                    {
                        ComPortComboBoxCabRep.Text = OblaLio.Properties.Settings.Default.ComPort;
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
                // Any new choice, even the same port again, drops the link, so the next Connect
                // opens the chosen port.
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
                String[] ArrayComPortsNames = SerialPort.GetPortNames();
                // The list is rebuilt each time it opens, so ports added or removed since the last
                // look are shown.
                ComPortComboBoxCabRep.Items.Clear();
                foreach (string ComPortName in ArrayComPortsNames)
                {
                    ComPortComboBoxCabRep.Items.Add(ComPortName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ConnectBtn_ClickCabRep(object sender, RoutedEventArgs e)
        {
            // The button caption is the link state: "Connect" means closed, "Disconnect" means
            // open.
            if (ConnectBtnCabRep.Content.Equals("Connect"))
            {
                try
                {
                    // Framing is fixed at 8 data bits, no parity, one stop bit and no flow
                    // control; only the speed comes from the module, 115200 for the PAN1780.
                    SerPort.PortName = ComPortComboBoxCabRep.Text;
                    SerPort.BaudRate = GlobalCtx.selectedModule.Baudrate;
                    SerPort.Handshake = Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = StopBits.One;
                    // If Open throws, the catch below shows a message and the saved port, handler
                    // and caption stay as they were.
                    SerPort.Open();
                    // The port is saved only after it opened, so the next start preselects a port
                    // that worked.
                    OblaLio.Properties.Settings.Default.ComPort = ComPortComboBoxCabRep.Text;
                    OblaLio.Properties.Settings.Default.Save();
                    //Attach a method to be called when there
                    //is data waiting in the port's buffer. Removing it first keeps one
                    //subscription across reconnects.
                    SerPort.DataReceived -= new SerialDataReceivedEventHandler(Recieve);
                    SerPort.DataReceived += new SerialDataReceivedEventHandler(Recieve);

                    ConnectBtnCabRep.Content = "Disconnect";

                    flyoutCabRep.IsOpen = false;
                }
                catch
                {
                    MessageBox.Show("Not possible, to open the Serial Port!", "Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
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

        /// <summary>
        /// Runs on a serial port thread each time bytes arrive. It reads the bytes counted at that
        /// moment, decodes them as UTF-8, appends them to the shared buffer and restarts the timer.
        /// The console is then updated 100 ms after the last chunk.
        /// </summary>
        private void Recieve(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Show all the incoming data in the port's buffer
                receiveTimeout.Stop();

                int count = SerPort.BytesToRead;
                byte[] buff = new byte[count];
                SerPort.Read(buff, 0, count);
                string data = Encoding.UTF8.GetString(buff);
                lock (receivedDataLock)
                {
                    received_data += data;
                }

                receiveTimeout.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. Each flushed burst gets one "&lt;&lt; "
        /// prefix; no newline is added, so line breaks come only from the received text.
        /// </summary>
        private void WriteData(string text)
        {
            try
            {
                this.ConsoleTextBoxCabRep.Text += "<< " + text;
                this.ConsoleTextBoxCabRep.ScrollToEnd();
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Does nothing while the port is closed; the steps match the Return branch of
        /// OnKeyDownHandler.
        /// </summary>
        private void SendButtonCabRep_Click(object sender, RoutedEventArgs e)
        {
            if (SerPort.IsOpen)
            {
                try
                {
                    // The document text usually ends with its paragraph break, which is sent along
                    // and also ends the echoed console line.
                    String text = ConvertRichTextBoxContentsToString(SendRichtextBoxCabRep);

                    String buffer = "ATSSEND=" + text;

                    byte[] buff;

                    // The PAN1780 gets the raw text; any other module gets it behind the
                    // "ATSSEND=" prefix, and the echo shows the same form.
                    if (GlobalCtx.selectedModule.Name == ModuleTypes.PAN1780)
                    {
                        buff = Encoding.UTF8.GetBytes(text);
                    }
                    else
                    {
                        buff = Encoding.UTF8.GetBytes(buffer);
                    }
                    SerPort.Write(buff, 0, buff.Length);
                    // The box is cleared only after Write returns, so a failed write leaves the
                    // text in place.
                    this.SendRichtextBoxCabRep.Document.Blocks.Clear();

                    if (GlobalCtx.selectedModule.Name == ModuleTypes.PAN1780)
                    {
                        this.ConsoleTextBoxCabRep.Text += ">> " + text;
                    }
                    else
                    {
                        this.ConsoleTextBoxCabRep.Text += ">> ATSSEND=" + text;
                    }
                    this.ConsoleTextBoxCabRep.ScrollToEnd();

                    // Example: the first send stores the line in slot 0, sets arrowUpDownCount to
                    // 0 and upDownCount to 1; the eleventh send overwrites slot 0.
                    commandsUp[upDownCount] = text;
                    arrowUpDownCount = upDownCount;

                    if (upDownCount >= 9)
                    {
                        upDownCount = 0;
                    }
                    else
                    {
                        upDownCount++;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Return sends just as the Send button does and marks the key handled so the box adds no
        /// new line; with the port closed the key is left to the box. Up shows the slot at
        /// arrowUpDownCount and then steps back one, while Down shows the same slot and then steps
        /// forward one.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (SerPort.IsOpen)
                {
                    try
                    {
                        String text = ConvertRichTextBoxContentsToString(SendRichtextBoxCabRep);

                        String buffer = "ATSSEND=" + text;

                        byte[] buff;

                        if (GlobalCtx.selectedModule.Name == ModuleTypes.PAN1780)
                        {
                            buff = Encoding.UTF8.GetBytes(text);
                        }
                        else
                        {
                            buff = Encoding.UTF8.GetBytes(buffer);
                        }
                        SerPort.Write(buff, 0, buff.Length);
                        this.SendRichtextBoxCabRep.Document.Blocks.Clear();

                        if (GlobalCtx.selectedModule.Name == ModuleTypes.PAN1780)
                        {
                            this.ConsoleTextBoxCabRep.Text += ">> " + text;
                        }
                        else
                        {
                            this.ConsoleTextBoxCabRep.Text += ">> ATSSEND=" + text;
                        }
                        this.ConsoleTextBoxCabRep.ScrollToEnd();

                        commandsUp[upDownCount] = text;
                        arrowUpDownCount = upDownCount;

                        if (upDownCount >= 9)
                        {
                            upDownCount = 0;
                        }
                        else
                        {
                            upDownCount++;
                        }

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
                    SendRichtextBoxCabRep.Document.Blocks.Clear();
                    // Example: after sends to slots 0 to 2, Up shows slot 2, then 1, then 0, then
                    // wraps to slot 9, which holds null until ten lines were sent.
                    this.SendRichtextBoxCabRep.AppendText(commandsUp[arrowUpDownCount]);

                    if (arrowUpDownCount <= 0)
                    {
                        arrowUpDownCount = 9;
                    }
                    else
                    {
                        arrowUpDownCount--;
                    }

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
                    SendRichtextBoxCabRep.Document.Blocks.Clear();
                    // Because each key shows the current slot before stepping, switching from Up
                    // to Down shows the slot the last Up moved to.
                    this.SendRichtextBoxCabRep.AppendText(commandsUp[arrowUpDownCount]);

                    if (arrowUpDownCount >= 9)
                    {
                        arrowUpDownCount = 0;
                    }
                    else
                    {
                        arrowUpDownCount++;
                    }

                    e.Handled = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Returns the whole document as plain text, without formatting.
        /// </summary>
        private String ConvertRichTextBoxContentsToString(System.Windows.Controls.RichTextBox rtb)
        {
            TextRange contents = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            return contents.Text;
        }

        private void Button_CabRepDemoInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download is tried only after CheckConnection could reach its test page.
                if (CheckConnection() == true)
                {
                    // This sets the protocol for the whole process, so every later
                    // ServicePointManager connection uses only TLS 1.2.
                    ServicePointManager.SecurityProtocol =
                       SecurityProtocolType.Tls12;
                    String current = Directory.GetCurrentDirectory();
                    // The PDF is saved in the current working directory under a fixed name, so a
                    // later download replaces the earlier copy.
                    String filepath = System.IO.Path.Combine(current, "WM Connected by Lorvolin Industry Application Note.pdf");
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadFile("https://docs.example/files/Documents/application-note.pdf", filepath);
                    }

                    try
                    {
                        Process pdffile = new Process();
                        // The file just downloaded is opened, wherever the working directory is.
                        var uri = new Uri(filepath, UriKind.RelativeOrAbsolute);
                        pdffile.StartInfo.FileName = uri.LocalPath;
                        // The document path is given as the program to start, so the shell opens
                        // it in the viewer associated with the file type.
                        pdffile.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A handled exception just occurred: " + ex.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        /// <summary>
        /// Returns true when a fixed web page can be opened and false on a WebException; any other
        /// exception reaches the caller's catch. The stream is opened and closed without being
        /// read.
        /// </summary>
        private bool CheckConnection()
        {
            using (var client = new System.Net.WebClient())
            {
                try
                {
                    using (client.OpenRead("http://www.google.com"))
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
        private void ButtonCabRep_clearConsole_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the console; the sent-line history and the receive buffer are kept.
            this.ConsoleTextBoxCabRep.Clear();
        }
    }
}
