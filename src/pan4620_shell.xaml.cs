using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Net;
using System.Windows.Threading;

namespace OblaLio
{
    /// <summary>
    /// Interaktionslogik für pan4620_shell.xaml
    /// </summary>
    public partial class PAN4620_Shell : Page
    {
        //Variables
        SerialPort SerPort = new SerialPort();
        /// <summary>
        /// This holds only the latest chunk read in Recieve.
        /// </summary>
        private string recieved_data;
        /// <summary>
        /// This is the color the rgb button sends next, from 0 to 3.
        /// </summary>
        private int rgb = 0;
        /// <summary>
        /// This is a ring of the last 10 commands sent from the input box. Slots hold null until
        /// first written.
        /// </summary>
        private string[] commandsUp = new string[10];
        /// <summary>
        /// This is the next slot of commandsUp to write, from 0 to 9.
        /// </summary>
        private int upDownCount = 0;
        /// <summary>
        /// This is the slot the next Up or Down key shows, from 0 to 9.
        /// </summary>
        private int arrowUpDownCount = 0;

        public PAN4620_Shell()
        {
            try
            {
                InitializeComponent();

                ConnectBtnPAN4620Shell.Content = "Connect";

                //Settings.Default.ComPort is an application setting
                if (Properties.Settings.Default.ComPort != null)
                {
                    // A saved port is restored only when it is present now, and otherwise the box
                    // asks for a selection. Example: with "COM5" saved and only COM3 present, the
                    // box shows "Please Select".
                    var port = SerialPort.GetPortNames();
                    var index = Array.IndexOf(port, Properties.Settings.Default.ComPort);
                    if (index > -1)// the name was found
                    {
                        ComPortComboBoxPAN4620Shell.Text = Properties.Settings.Default.ComPort;
                    }
                    else// the name was not found
                    {
                        ComPortComboBoxPAN4620Shell.Text = "Please Select";
                    }
                }

                // Makes all commands buttons invisible, because no configuration is selected at the beginning.
                ButtonCommandPAN4620_one.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_two.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_three.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_four.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_five.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_six.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_seven.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_eight.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_nine.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_ten.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_eleven.Visibility = Visibility.Hidden;
                ButtonCommandPAN4620_twelve.Visibility = Visibility.Hidden;

                // Adds the tooltips on runtime to the different comboboxes
                TextBlockPAN4620Configuration.ToolTip = "The PAN4620 is able to support different 802.15.4 technologies\n" +
                                                         "like the Thread or ZigBee network. Dependend on the flashed software\n" +
                                                         "on the PAN4620 it is possible to show different example use cases\n" +
                                                         "for both technologies. Select one of the configurations in the drop\n" +
                                                         "down, to get predefined command buttons.\n\n" +
                                                         "Thread - Router Eligable End Device (REED)\n" +
                                                         "ZigBee - Coordinator\n" +
                                                         "ZigBee - Router";
                // The duration is in milliseconds, so 100000 keeps the long tooltip up for 100
                // seconds.
                ToolTipService.SetShowDuration(TextBlockPAN4620Configuration, 100000);
            }
            catch (Exception errorMessage)
            {
                // A failure here is reported but the page is still created. Steps after the
                // failing one are skipped, so the command buttons may stay visible.
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // This button click event leads back to the starting point. The next couple of
        // lines simply changes the current window to "PAN4620.xaml".
        private void PAN4620BackBtnShell(object sender, RoutedEventArgs e)
        {
            try
            {
                // Navigate only starts the navigation, so the next line still runs and closes the
                // port.
                NavigationService.Navigate(new Uri("PAN4620.xaml", UriKind.RelativeOrAbsolute));
                SerPort.Close();
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // In addition to the open button click event, a few other things need to open up
        private void UARTconfigBtnPAN4620Shell(object sender, RoutedEventArgs e)
        {
            try
            {
                flyoutPAN4620Shell.IsOpen = true;

                // The saved port is checked again each time the flyout opens, because ports can
                // appear or vanish while the page is shown.
                if (Properties.Settings.Default.ComPort != null)
                {
                    var port = SerialPort.GetPortNames();
                    var index = Array.IndexOf(port, Properties.Settings.Default.ComPort);
                    if (index > -1)// the name was found
                    {
                        ComPortComboBoxPAN4620Shell.Text = Properties.Settings.Default.ComPort;
                    }
                    else// the name was not found
                    {
                        ComPortComboBoxPAN4620Shell.Text = "Please Select";
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Checks a com port index change
        private void ComPortComboBoxPAN4620Shell_SelectionChanged(object sender, SelectionChangedEventArgs e)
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
                // Changing the port closes any open connection. The caption reset means the next
                // click connects with the new selection.
                ConnectBtnPAN4620Shell.Content = "Connect";
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Checks for available com port when the combo box is opened
        private void ComPortComboboxPAN4620Shell_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // GetPortNames lists only the ports present at this moment, so the list is rebuilt
                // each time the box opens.
                var SerPorts = System.IO.Ports.SerialPort.GetPortNames();
                // Clearing the items drops any selected port. SelectionChanged then has no added
                // item, so an open connection stays.
                ComPortComboBoxPAN4620Shell.Items.Clear();
                foreach (var item in SerPorts)
                {
                    ComPortComboBoxPAN4620Shell.Items.Add(item);
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Checks a baud rate selection changes
        private void BaudrateComboBoxPAN4620Shell_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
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
                // A new baud rate takes effect only when Connect is clicked again, because the
                // port is closed here.
                ConnectBtnPAN4620Shell.Content = "Connect";
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Fill the baud rate combo box with values when it is dropped down
        private void BaudrateComboBoxPAN4620Shell_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Clearing the items drops the selected baud rate. SelectionChanged then has no
                // added item, so an open port stays open.
                BaudrateComboBoxPAN4620Shell.Items.Clear();
                BaudrateComboBoxPAN4620Shell.Items.Add(300);
                BaudrateComboBoxPAN4620Shell.Items.Add(600);
                BaudrateComboBoxPAN4620Shell.Items.Add(1200);
                BaudrateComboBoxPAN4620Shell.Items.Add(2400);
                BaudrateComboBoxPAN4620Shell.Items.Add(4800);
                BaudrateComboBoxPAN4620Shell.Items.Add(9600);
                BaudrateComboBoxPAN4620Shell.Items.Add(14400);
                BaudrateComboBoxPAN4620Shell.Items.Add(19200);
                BaudrateComboBoxPAN4620Shell.Items.Add(28800);
                BaudrateComboBoxPAN4620Shell.Items.Add(38400);
                BaudrateComboBoxPAN4620Shell.Items.Add(56000);
                BaudrateComboBoxPAN4620Shell.Items.Add(57600);
                BaudrateComboBoxPAN4620Shell.Items.Add(115200);
                BaudrateComboBoxPAN4620Shell.Items.Add(128000);
                BaudrateComboBoxPAN4620Shell.Items.Add(230400);
                BaudrateComboBoxPAN4620Shell.Items.Add(256000);
                BaudrateComboBoxPAN4620Shell.Items.Add(460800);
                BaudrateComboBoxPAN4620Shell.Items.Add(500000);
                BaudrateComboBoxPAN4620Shell.Items.Add(921600);
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Gets executed when the connect button is clicked. In case the connection is already
        // established the com port will be closed.
        private void ConnectBtnPAN4620Shell_Click(object sender, RoutedEventArgs e)
        {
            // The button caption is the connection state: "Connect" means closed. Every place that
            // closes the port sets it back to "Connect", so any change of wording must be made in
            // all of them.
            if (ConnectBtnPAN4620Shell.Content.Equals("Connect"))
            {
                try
                {
                    //Get Connection parameters form Combobox
                    SerPort.PortName = ComPortComboBoxPAN4620Shell.Text;
                    // Baud items are ints, and Text is their string form, parsed back here. Any
                    // failure from here through Open, such as an empty baud text or a port name
                    // not present, ends in the bare catch below with one message, and the caption
                    // stays "Connect".
                    SerPort.BaudRate = Convert.ToInt32(BaudrateComboBoxPAN4620Shell.Text);
                    //Default for all other Parameters for PAN4620 is Handshake.none, RtsEnable = false, Parity is none, 8 Bit and 1 Stopbit.
                    SerPort.Handshake = Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = StopBits.One;
                    //Open COM Port for PAN4620
                    SerPort.Open();

                    // The port name is saved only after Open has succeeded, so a port that failed
                    // to open is never remembered.
                    Properties.Settings.Default.ComPort = ComPortComboBoxPAN4620Shell.Text;
                    Properties.Settings.Default.Save();

                    // Removing before adding keeps one subscription across reconnects.
                    SerPort.DataReceived -= Recieve;
                    SerPort.DataReceived += Recieve;

                    ConnectBtnPAN4620Shell.Content = "Disconnect";
                    flyoutPAN4620Shell.IsOpen = false;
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
                    ConnectBtnPAN4620Shell.Content = "Connect";
                }
                catch (Exception errorMessage)
                {
                    MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //Called as soon as Data is coming in
        private void Recieve(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                recieved_data = SerPort.ReadExisting();
                // DataReceived is raised on a secondary thread, so the text is handed to the UI
                // thread. BeginInvoke doesn't wait for WriteData, so a Close on the UI thread,
                // which waits for this thread, can't deadlock.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new UpdateUiTextDelegate(WriteData), recieved_data);
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        //Update UI with incoming Data.
        //can not show Data directly
        private void WriteData(string text)
        {

            try
            {
                // ReadExisting returns whatever has arrived, which can be part of a line. Only
                // "\r" is removed, so the line breaks stay as they came. Example: chunks "> \r\n"
                // and "done\r\n" show as "> " and "done" on their own lines.
                text = text.Replace("\r", "");
                // The console keeps all received text until Clear Console is pressed. Each append
                // rebuilds the whole string.
                ConsoleTextBoxPAN4620Shell.Text += text;
                ConsoleTextBoxPAN4620Shell.ScrollToEnd();
            }
            catch (Exception e)
            {
                MessageBox.Show("A handled exception just occurred: " + e.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }


        //Delegate for reading UI elements
        private delegate void UpdateUiTextDelegate(string text);

        //Send-logic start
        private void SendButtonPAN4620Shell_Click(object sender, RoutedEventArgs e)
        {
            // With the port closed the click does nothing and the typed text stays in the box.
            if (SerPort.IsOpen == true)
            {

                try
                {
                    string command = ConvertRichTextBoxContentsToString(SendRichtextBoxPAN4620Shell);
                    // SerialPort.Write(string) encodes with the port's Encoding, which is ASCII
                    // unless changed, so characters outside ASCII are sent as '?'.
                    SerPort.Write(command);
                    // The input is cleared only after Write returns. If Write throws, the text
                    // stays in the box and is not stored in the history.
                    SendRichtextBoxPAN4620Shell.Document.Blocks.Clear();
                    ConsoleTextBoxPAN4620Shell.ScrollToEnd();

                    // History is a ring of 10 slots. The text goes into slot upDownCount, the
                    // arrow keys start from this slot, and upDownCount moves on, wrapping 9 to 0.
                    // Example: after three sends, slots 0 to 2 are filled, arrowUpDownCount is 2
                    // and upDownCount is 3. The eleventh send overwrites slot 0.
                    commandsUp[upDownCount] = command;
                    arrowUpDownCount = upDownCount;

                    // 9 is the last index of commandsUp. Resizing the array needs this bound
                    // changed here, in the Enter branch of OnKeyDownHandler and in both arrow
                    // branches.
                    if (upDownCount >= 9)
                    {
                        upDownCount = 0;
                    }
                    else
                    {
                        upDownCount++;
                    }

                }
                catch (Exception errorMessage)
                {
                    MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (SerPort.IsOpen == true)
                {

                    try
                    {
                        // These are the same send steps as in SendButtonPAN4620Shell_Click, and
                        // the two must be changed together.
                        string command = ConvertRichTextBoxContentsToString(SendRichtextBoxPAN4620Shell);
                        SerPort.Write(command);
                        SendRichtextBoxPAN4620Shell.Document.Blocks.Clear();
                        ConsoleTextBoxPAN4620Shell.ScrollToEnd();

                        commandsUp[upDownCount] = command;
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
                    catch (Exception errorMessage)
                    {
                        MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // Marking Enter handled in this preview handler keeps the RichTextBox from
                // inserting a new paragraph. This happens even when the port is closed and nothing
                // is sent.
                e.Handled = true;
            }
            else if (e.Key == Key.Up)        // Sets the command from the arrow up key.
            {
                try
                {
                    SendRichtextBoxPAN4620Shell.Document.Blocks.Clear();
                    SendRichtextBoxPAN4620Shell.AppendText(commandsUp[arrowUpDownCount]);

                    // Putting the caret at the document end lets the user keep typing after the
                    // recalled command.
                    SendRichtextBoxPAN4620Shell.CaretPosition = SendRichtextBoxPAN4620Shell.CaretPosition.DocumentEnd;

                    // The index moves only after the slot is shown, wrapping 0 to 9. Example:
                    // after sends into slots 0 to 2, Up shows slot 2, then 1, then 0, then 9,
                    // which stays null until ten commands have been sent.
                    if (arrowUpDownCount <= 0)
                    {
                        arrowUpDownCount = 9;
                    }
                    else
                    {
                        arrowUpDownCount--;
                    }
                    // Marking Up handled stops the RichTextBox from also moving the caret after
                    // the recalled text is placed.
                    e.Handled = true;
                }
                catch (Exception errorMessage)
                {
                    MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            else if (e.Key == Key.Down)    // Sets the command from the arrow down key.
            {
                try
                {
                    SendRichtextBoxPAN4620Shell.Document.Blocks.Clear();
                    SendRichtextBoxPAN4620Shell.AppendText(commandsUp[arrowUpDownCount]);

                    SendRichtextBoxPAN4620Shell.CaretPosition = SendRichtextBoxPAN4620Shell.CaretPosition.DocumentEnd;

                    // Down also shows the current slot before stepping forward, wrapping 9 to 0.
                    // Example: after Up has shown slot 2 the index is 1, so the next Down shows
                    // slot 1 and then steps to 2.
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
                catch (Exception errorMessage)
                {
                    MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //Convert Text
        private string ConvertRichTextBoxContentsToString(RichTextBox rtb)
        {
            // The range spans the whole document, so its text ends with the last paragraph's line
            // break "\r\n". That break ends a typed command on the wire, like the "\r\n" in the
            // preset commands.
            TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            return textRange.Text;
        }
        //Send-logic end

        //On this button click, a fixed URL is called to open a file in the browser.
        //Console Demo Info button
        private void Button_PAN4620ShellDemoInfoClick(object sender, RoutedEventArgs e)
        {

            try
            {
                // A false result means only that the probe request failed with a WebException. It
                // does not test the host the guide is downloaded from.
                if (CheckConnection() == true)
                {
                    // This sets the protocol for the whole process and must come before
                    // DownloadFile. Later HTTPS requests made by the program also use only TLS
                    // 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    string CurrentDirectory = Directory.GetCurrentDirectory();
                    // The file goes to the current working directory, which may differ from the
                    // executable's folder. DownloadFile replaces a file of the same name already
                    // there.
                    string downloadFile = Path.Combine(CurrentDirectory, "WM PAN4620 Integration Guide.pdf");
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadFile("https://docs.example/files/Documents/WM%20Documents/PAN4620/WM%20PAN4620%20Integration%20Guide.pdf", downloadFile);
                    }

                    try
                    {
                        Process p = new Process();
                        // For an absolute path, LocalPath gives the same path back. The file is
                        // opened by the program associated with .pdf files.
                        Uri pathuri = new Uri(downloadFile, UriKind.RelativeOrAbsolute);
                        p.StartInfo.FileName = pathuri.LocalPath;
                        p.Start();
                    }
                    catch (Exception errorMessage)
                    {
                        MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //This method checks the internet connection by requesting www.google.com
        private bool CheckConnection()
        {
            using (var webClient = new WebClient())
            {
                try
                {
                    // Only a WebException counts as offline. Any other exception goes to the
                    // caller's catch.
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

        //Console Start Guide button
        private void Button_PAN4620ShellDemoConfigInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The guide is the configuration tooltip that the constructor sets.
                MessageBox.Show(TextBlockPAN4620Configuration.ToolTip.ToString(), "Start Guide", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // This method checks the content of the combo box. Depending on the selected item different commands
        // are shown.
        //ComboBoxconfig_SelectionChanged
        private void ComboBoxPAN4620ShellConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Items are the strings added in ComboboxPAN4620ShellConfig_DropDownOpened, and
                // these names must match them exactly.
                if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                {
                    // Makes all commands visible which are available in the Thread-REED configuration. The buttons
                    // are partially labeled with commands.
                    ButtonCommandPAN4620_one.Visibility = Visibility.Visible;
                    // Captions are display text only, and the string written for each button is in
                    // its Click handler, so "f-reset" writes "factoryreset". The captions set here
                    // and the branches in the Click handlers must stay in step.
                    ButtonCommandPAN4620_one.Content = "f-reset";

                    ButtonCommandPAN4620_two.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_two.Content = "help";

                    ButtonCommandPAN4620_three.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_three.Content = "thr create";

                    ButtonCommandPAN4620_four.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_four.Content = "thr join";

                    ButtonCommandPAN4620_five.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_five.Content = "mgroup";

                    ButtonCommandPAN4620_six.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_six.Content = "ifconfig";

                    ButtonCommandPAN4620_seven.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_seven.Content = "identify";

                    ButtonCommandPAN4620_eight.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_eight.Content = "nodesip";

                    ButtonCommandPAN4620_nine.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_nine.Content = "on";

                    ButtonCommandPAN4620_ten.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_ten.Content = "off";

                    ButtonCommandPAN4620_eleven.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_eleven.Content = "rgb";

                    ButtonCommandPAN4620_twelve.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_twelve.Content = "flash";

                    // Sets both textblocks above the command visible and renames it to "LED Commands" or "Commands"
                    LEDcommandsTextBlock.Visibility = Visibility.Visible;
                    LEDcommandsTextBlock.Text = "LED Commands";

                    CommandsTextBlock.Visibility = Visibility.Visible;
                    CommandsTextBlock.Text = "Commands";
                }

                else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                {
                    // Makes a few commands visible which are available in the ZigBee-Coordinator configuration. The buttons
                    // are partially labeled with commands.
                    ButtonCommandPAN4620_one.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_one.Content = "f-reset";

                    ButtonCommandPAN4620_two.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_two.Content = "help";

                    ButtonCommandPAN4620_three.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_three.Content = "form";

                    ButtonCommandPAN4620_four.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_four.Content = "steer";

                    ButtonCommandPAN4620_five.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_five.Content = "find";

                    ButtonCommandPAN4620_six.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_six.Content = "print";

                    ButtonCommandPAN4620_seven.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_seven.Content = "panid";

                    ButtonCommandPAN4620_eight.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_eight.Content = "extAddr";

                    ButtonCommandPAN4620_nine.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_nine.Content = "toggle";

                    ButtonCommandPAN4620_ten.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_ten.Content = "";

                    ButtonCommandPAN4620_eleven.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_eleven.Content = "";

                    ButtonCommandPAN4620_twelve.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_twelve.Content = "";

                    // Renames and sets one textblock above the command buttons visible or invisible 
                    LEDcommandsTextBlock.Visibility = Visibility.Visible;
                    LEDcommandsTextBlock.Text = "LED Commands";

                    CommandsTextBlock.Visibility = Visibility.Visible;
                    CommandsTextBlock.Text = "Commands";
                }

                else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                {
                    // Makes a few commands visible which are available in the ZigBee-Router configuration. The buttons
                    // are partially labeled with commands.
                    ButtonCommandPAN4620_one.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_one.Content = "f-reset";

                    ButtonCommandPAN4620_two.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_two.Content = "help";

                    ButtonCommandPAN4620_three.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_three.Content = "join";

                    ButtonCommandPAN4620_four.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_four.Content = "find";

                    ButtonCommandPAN4620_five.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_five.Content = "print";

                    ButtonCommandPAN4620_six.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_six.Content = "panid";

                    ButtonCommandPAN4620_seven.Visibility = Visibility.Visible;
                    ButtonCommandPAN4620_seven.Content = "extAddr";

                    ButtonCommandPAN4620_eight.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_eight.Content = "";

                    ButtonCommandPAN4620_nine.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_nine.Content = "";

                    ButtonCommandPAN4620_ten.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_ten.Content = "";

                    ButtonCommandPAN4620_eleven.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_eleven.Content = "";

                    ButtonCommandPAN4620_twelve.Visibility = Visibility.Hidden;
                    ButtonCommandPAN4620_twelve.Content = "";

                    // Renames and sets one textblock above the command buttons visible or invisible 
                    LEDcommandsTextBlock.Visibility = Visibility.Hidden;
                    LEDcommandsTextBlock.Text = "";

                    CommandsTextBlock.Visibility = Visibility.Visible;
                    CommandsTextBlock.Text = "Commands";
                }

                // If "Other Device" is selected and configurations selected before, all buttons
                // are emptied and hidden, as well as the textblocks above the buttons.
                else
                {
                    ButtonCommandPAN4620_one.Content = "";
                    ButtonCommandPAN4620_one.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_two.Content = "";
                    ButtonCommandPAN4620_two.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_three.Content = "";
                    ButtonCommandPAN4620_three.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_four.Content = "";
                    ButtonCommandPAN4620_four.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_five.Content = "";
                    ButtonCommandPAN4620_five.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_six.Content = "";
                    ButtonCommandPAN4620_six.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_seven.Content = "";
                    ButtonCommandPAN4620_seven.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_eight.Content = "";
                    ButtonCommandPAN4620_eight.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_nine.Content = "";
                    ButtonCommandPAN4620_nine.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_ten.Content = "";
                    ButtonCommandPAN4620_ten.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_eleven.Content = "";
                    ButtonCommandPAN4620_eleven.Visibility = Visibility.Hidden;

                    ButtonCommandPAN4620_twelve.Content = "";
                    ButtonCommandPAN4620_twelve.Visibility = Visibility.Hidden;

                    LEDcommandsTextBlock.Text = "";
                    LEDcommandsTextBlock.Visibility = Visibility.Hidden;

                    CommandsTextBlock.Text = "";
                    CommandsTextBlock.Visibility = Visibility.Hidden;
                }
            }
            catch (NullReferenceException)
            {
                // Nothing is done because we will run into "NullReferenceException" because of the combo box selection
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // After opening the configuration selection, the selections need to be available to switch between.
        // If there are more configurations, one selection needs to be added in this method and the COMBOBOX on the window.
        private void ComboboxPAN4620ShellConfig_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Clearing the list drops the current selection, which raises SelectionChanged
                // with a null SelectedItem. That is the NullReferenceException the selection
                // handler swallows, and the command buttons keep their old captions until a new
                // item is picked.
                ComboBoxPAN4620Configuration.Items.Clear();
                ComboBoxPAN4620Configuration.Items.Add("Thread-REED");
                ComboBoxPAN4620Configuration.Items.Add("ZigBee-Coordinator");
                ComboBoxPAN4620Configuration.Items.Add("ZigBee-Router");
                ComboBoxPAN4620Configuration.Items.Add("Other Device");
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button one is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_one_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With the port open but nothing selected, SelectedItem is null and this check
                // throws. The catch below reports that as a warning.
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("factoryreset\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("factoryreset\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("factoryreset\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button two is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_two_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("help\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("help\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("help\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button three is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_three_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("thr create\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("form\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("join\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button four is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_four_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("thr join\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("steer\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("find\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button five is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_five_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("mcastgroup show\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("find\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("print\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button six is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_six_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("ifconfig\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("print\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("panid\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button seven is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_seven_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("identify\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("panid\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Router"))
                    {
                        SerPort.Write("extendedaddr\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button eight is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_eight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    // There is no Router branch because button eight is hidden in the
                    // ZigBee-Router configuration.
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("getnodesip\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("extendedaddr\r\n");
                    }

                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button nine is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_nine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    // Only Thread-REED and ZigBee-Coordinator show button nine, so for any other
                    // selection nothing is written.
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        // ff02::1 is the IPv6 link-local all-nodes multicast address, so this CoAP
                        // request goes to every node on the link rather than to one device.
                        SerPort.Write("coap CON POST ff02::1 /led on\r\n");
                    }

                    else if (ComboBoxPAN4620Configuration.SelectedItem.Equals("ZigBee-Coordinator"))
                    {
                        SerPort.Write("toggle\r\n");
                    }
                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button ten is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_ten_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    // Buttons ten to twelve are visible only in Thread-REED.
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("coap CON POST ff02::1 /led off\r\n");
                    }

                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // If the command button eleven is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_eleven_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        // rgb cycles red, green, blue, white. 0 sends r255, 1 sends g255, 2 sends
                        // b255, and 3 sends all at 255 and goes back to 0, so the fifth click
                        // sends red again. The counter is kept across configuration changes and
                        // reconnects.
                        switch (rgb)
                        {
                            case 0:
                                SerPort.Write("coap CON POST ff02::1 /led rgb  r255 g0 b0\r\n");
                                rgb++;
                                break;
                            case 1:
                                SerPort.Write("coap CON POST ff02::1 /led rgb  r0 g255 b0\r\n");
                                rgb++;
                                break;
                            case 2:
                                SerPort.Write("coap CON POST ff02::1 /led rgb  r0 g0 b255\r\n");
                                rgb++;
                                break;
                            case 3:
                                SerPort.Write("coap CON POST ff02::1 /led rgb  r255 g255 b255\r\n");
                                rgb = 0;
                                break;
                            // This branch is reached only if rgb leaves 0 to 3. It resets the
                            // counter without sending anything for this click.
                            default:
                                rgb = 0;
                                break;
                        }
                    }

                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        // If the command button twelve is pressed an command is send over UART. The command depends on the selcted configuration.
        private void ButtonCommandPAN4620_twelve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SerPort.IsOpen == true)
                {
                    if (ComboBoxPAN4620Configuration.SelectedItem.Equals("Thread-REED"))
                    {
                        SerPort.Write("coap CON POST ff02::1 /led flash\r\n");
                    }

                }
            }
            catch (Exception errorMessage)
            {
                MessageBox.Show("A handled exception just occurred: " + errorMessage.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        // By press the button the text on the console text area is cleared
        private void ButtonPAN4620_clearConsole_Click(object sender, RoutedEventArgs e)
        {
            ConsoleTextBoxPAN4620Shell.Clear();
        }
    }
}
