/*
 * Receives an image over a serial port and shows it on this WPF page, through three
 * BackgroundWorkers linked by blocking queues. dataCollect reads raw bytes into rawData. dataPack
 * cuts those bytes into packets (a big-endian 16-bit length and Id, the payload, then one trailing
 * byte) and calls resync on a bad header. dataProceed handles control packets (Id 0x4943 with
 * actions START, ABORT and END) and data chunks (Id 0x4944), copying the chunks into displayImage;
 * when END or ABORT ends it, dataProceed_Completed shows or clears the result and starts it again.
 * Connect starts the workers, Back stops them through CancelAsync and workersCancel, and the
 * workers share nettoDataPacketSize, displayImage, Action and the chunk counters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Threading;

namespace OblaLio
{
    /// <summary>
    /// Interaction logic for PAN1762_SendImg.xaml
    /// </summary>
    public partial class PAN1762_SendImg : Page
    {
        #region Declaration PAN1762
        /// <summary>
        /// One port object serves the page's whole lifetime. Connect reconfigures and opens it;
        /// Back, Disconnect and a change in either picker close it, and dataCollect's Reads then
        /// fail until it is opened again.
        /// </summary>
        SerialPort SerPort = new SerialPort();
        BackgroundWorker dataCollect = null;
        BackgroundWorker dataPack = null;
        BackgroundWorker dataProceed = null;
        /// <summary>
        /// Byte queue from dataCollect to dataPack. It is unbounded, so bytes pile up here while
        /// the packer is behind.
        /// </summary>
        BlockingCollection<byte> rawData = new BlockingCollection<byte>();
        /// <summary>
        /// Whole packets from dataPack to dataProceed, taken in arrival order.
        /// </summary>
        BlockingCollection<Packet> rawPackets = new BlockingCollection<Packet>();
        BlockingCollection<Packet> rawPacketsTemp = new BlockingCollection<Packet>();
        /// <summary>
        /// Cancelled by Back, so that dataPack and dataProceed, which wait in Take, end too.
        /// </summary>
        CancellationTokenSource workersCancel = new CancellationTokenSource();
        /// <summary>
        /// Action byte of the last control packet dataProceed handled. dataProceed_Completed reads
        /// it on the UI thread to choose between showing the image (0x03) and resetting after an
        /// abort (0x02).
        /// </summary>
        byte Action = 0;
        /// <summary>
        /// Payload bytes per data chunk, set by START. The start value of 0xFFFFFF puts the header
        /// check's upper bound (this plus 10) above any 16-bit Length, so before a START only
        /// Length &lt; 5 is rejected.
        /// </summary>
        int nettoDataPacketSize = 0xFFFFFF;
        /// <summary>
        /// Image bytes built from the chunks. It stays null until the first valid START, is then
        /// sized numOfChunks * nettoDataPacketSize, and is decoded by LoadImage.
        /// </summary>
        byte[] displayImage;
        DispatcherTimer imgTimeout;
        /// <summary>
        /// Number of distinct chunks received in the current transfer, used for the progress
        /// percentage.
        /// </summary>
        int chunkCount = 0;
        /// <summary>
        /// Chunk numbers already counted, so a repeated chunk rewrites its bytes but is not counted
        /// twice.
        /// </summary>
        List<int> chunkCountList = new List<int>();
        /// <summary>
        /// Incremented each time resync finds a valid header again.
        /// </summary>
        public int numberOfResyncs = 0;
        /// <summary>
        /// What dataProceed_ProgressChanged shows for a ReportProgress call.
        /// </summary>
        enum updateStates { start, abort, finished, progressBar }
        #endregion

        #region Init
        public PAN1762_SendImg()
        {
            InitializeComponent();

            ConnectBtn.Content = "Connect";
            BaudrateComboBox.Text = "921600";
            progressBar.Visibility = Visibility.Hidden;
            ProgressRing.IsActive = false;
            StatusBarSendImg.Text = "Waiting for transmission...";
            //Init timer
            imgTimeout = new DispatcherTimer();
            imgTimeout.Interval = TimeSpan.FromSeconds(30);
            // On expiry the tick handler resets the progress display and asks for a resend; it
            // does not stop dataProceed.
            imgTimeout.Tick += timeoutImg_Tick;

            //Init data collecter and packer
            dataCollect = new BackgroundWorker();
            dataPack = new BackgroundWorker();
            dataProceed = new BackgroundWorker();

            dataCollect.DoWork += new DoWorkEventHandler(dataCollect_DoWork);
            dataCollect.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataCollect_Completed);
            dataCollect.ProgressChanged += new ProgressChangedEventHandler(dataCollect_ProgressChanged);

            dataPack.DoWork += new DoWorkEventHandler(dataPack_DoWork);
            dataPack.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataPack_Completed);
            dataPack.ProgressChanged += new ProgressChangedEventHandler(dataPack_ProgressChanged);

            dataProceed.DoWork += new DoWorkEventHandler(dataProceed_DoWork);
            dataProceed.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dataProceed_Completed);
            dataProceed.ProgressChanged += new ProgressChangedEventHandler(dataProceed_ProgressChanged);

            // Only dataProceed reports progress; dataCollect and dataPack never call
            // ReportProgress and have empty progress handlers.
            dataCollect.WorkerSupportsCancellation = true;
            dataPack.WorkerSupportsCancellation = true;
            dataProceed.WorkerReportsProgress = true;
            dataProceed.WorkerSupportsCancellation = true;

            // The port saved by the last successful Connect is preselected only if it is still
            // among the system's port names.
            if (Properties.Settings.Default.ComPort != null)
            {
                //Check COM port exist?
                String[] ComPortArray = SerialPort.GetPortNames();
                int ComPortFound = Array.IndexOf<string>(ComPortArray, Properties.Settings.Default.ComPort);
                if (ComPortFound > -1)
                {
                    ComPortComboBox.Text = Properties.Settings.Default.ComPort;
                }
                else
                {
                    ComPortComboBox.Text = "Please Select";
                }
            }
            SaveImgButton.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Implementing receive and process data
        private void dataCollect_DoWork(object sender, DoWorkEventArgs e)
        {
            int numBytes = 0;
            int totalBytes = 0;
            // Each Read fills this 1 KiB buffer with 1 to 1024 bytes, which are then queued one at
            // a time.
            byte[] RxBufferTemp = new byte[1024];

            // A read that times out after 1 s lands in the catch, and the loop reads again. Once
            // the Back button has cancelled this worker, the loop ends, so the Reads that throw
            // at once on the closed port don't keep it spinning.
            SerPort.ReadTimeout = 1000;

            while (!dataCollect.CancellationPending)
            {
                try
                {
                    numBytes = SerPort.Read(RxBufferTemp, 0, RxBufferTemp.Length);
                    totalBytes += numBytes;
                }
                catch
                {
                    continue;
                }

                for (int i = 0; i < numBytes; i++)
                {
                    try
                    {
                        // Bytes are queued in read order, and dataPack relies on that order to
                        // rebuild the big-endian fields.
                        rawData.Add(RxBufferTemp[i]);
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show(exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }
        private void dataCollect_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private void dataCollect_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void dataPack_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                Packet temp = new Packet();
                try
                {
                    // Take blocks until the collector has queued a byte or Back cancels, so this
                    // worker waits here whenever the port is idle.
                    int tmpReceive = rawData.Take(workersCancel.Token) << 8;
                    // The first byte is shifted into the high half, so bytes 0x01 then 0x04 give
                    // Length 0x0104 = 260. Id is built the same way from the next two bytes.
                    temp.Length = rawData.Take(workersCancel.Token);
                    temp.Length |= (UInt16)tmpReceive;

                    tmpReceive = rawData.Take(workersCancel.Token) << 8;
                    temp.Id = rawData.Take(workersCancel.Token);
                    temp.Id |= (UInt16)tmpReceive;

                    // Length counts the 4 header bytes, the payload and the trailing byte, so it
                    // must be at least 5. The upper bound is nettoDataPacketSize + 10, for example
                    // 260 once START has set 250. On a bad length these four bytes are dropped and
                    // resync reads new ones.
                    if ((temp.Length < 5) || (temp.Length > nettoDataPacketSize + 2 + 2 + 2 + 1 + 2 + 1))
                    {
                        resync(ref temp.Length, ref temp.Id);
                    }

                    // Only data (0x4944) and control (0x4943) Ids are accepted. After a resync
                    // this check passes, because resync returns only on one of those two Ids.
                    if ((temp.Id != 0x4944) && (temp.Id != 0x4943))
                    {
                        resync(ref temp.Length, ref temp.Id);
                    }


                    // The checks above leave Length >= 5, so the payload size is never negative:
                    // Length 5 gives an empty payload and Length 257 gives 252 bytes.
                    temp.Data = new byte[temp.Length - 5];
                    for (int i = 0; i < (temp.Length - 5); i++)
                    {
                        temp.Data[i] = rawData.Take(workersCancel.Token);
                    }
                    temp.Crc = rawData.Take(workersCancel.Token);


                    // A packet reaches dataProceed only once all its bytes have arrived. A Take
                    // cancelled partway through drops the partial packet.
                    rawPackets.Add(temp);
                    rawPacketsTemp.Add(temp);
                }
                catch (OperationCanceledException)
                {
                    // Back has cancelled the workers, so this one ends.
                    return;
                }
                catch (Exception exp)
                {
                    // After any other exception a message is shown, and the loop starts a new
                    // packet at the next byte.
                    MessageBox.Show(exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void dataPack_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private void dataPack_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        // Find the next valid header (plausible length, Id 0x4944 or 0x4943)
        public void resync(ref UInt16 Length, ref UInt16 Id)
        {
            // A two-byte window slides over the stream. rxbyte_temp is the high byte and each new
            // byte the low byte of a candidate Length, so an implausible Length moves the window
            // on by one byte.
            int rxbyte_temp = rawData.Take(workersCancel.Token);
            while (true)
            {
                int rxbyte = rawData.Take(workersCancel.Token);
                int rxbyte_temp_help = rxbyte_temp << 8;
                Length = (ushort)rxbyte;
                Length = (ushort)(Length | rxbyte_temp_help);
                // nettoDataPacketSize is written by dataProceed on its own thread, so this bound
                // follows the latest START.
                if ((Length < 5) || (Length > nettoDataPacketSize + 2 + 2 + 2 + 1 + 2 + 1))
                {
                    rxbyte_temp = rxbyte;
                    continue;
                }

                // Once the Length is plausible, the next two bytes are read as a big-endian Id. If
                // that Id is not 0x4944 or 0x4943, the second Id byte becomes the new high byte,
                // so the low Length byte and the first Id byte are not tried again as the start of
                // a Length.
                int rxbyteId = rawData.Take(workersCancel.Token);
                int rxbyte_temp2 = rawData.Take(workersCancel.Token);
                rxbyte_temp_help = rxbyteId << 8;
                Id = (ushort)rxbyte_temp2;
                Id = (ushort)(Id | rxbyte_temp_help);
                if ((Id != 0x4944) && (Id != 0x4943))
                {
                    rxbyte_temp = rxbyte_temp2;
                    continue;
                }
                else
                {
                    // Length and Id go back through the ref parameters, and dataPack reads this
                    // header's payload next.
                    numberOfResyncs++;
                    return;
                }
            }           
        }

        private void dataProceed_DoWork(object sender, DoWorkEventArgs e)
        {
            int chunkNumber = 0;
            chunkCount = 0;
            // numOfChunks is local, so each run starts at 0 and skips data chunks until its own
            // START arrives. dataProceed_Completed restarts the worker after END or ABORT.
            int numOfChunks = 0;
            bool work = true;

            while (work)
            {
                // Take blocks until the next packet arrives. Back's cancellation ends it with an
                // OperationCanceledException, which dataProceed_Completed receives as e.Error.
                Packet packet = rawPackets.Take(workersCancel.Token);

                //Cancel the dataProceed_DoWork, if the COM port is closed
                if (dataProceed.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // Data chunk: the first two payload bytes are the big-endian chunk number and the
                // rest is image data.
                if (packet.Id == 0x4944)
                {
                    // Chunks that arrive before a valid START, or that are too short to hold a
                    // chunk number, are skipped.
                    if ((packet.Data.Length < 2) || (numOfChunks <= 0) || (displayImage == null))
                    {
                        continue;
                    }

                    chunkNumber = ((packet.Data[0] << 8) | (packet.Data[1]));

                    // long keeps the offset from overflowing. With 250 bytes per chunk and 16
                    // chunks the image is 4000 bytes: chunk 15 with 250 bytes ends exactly at
                    // 4000, and chunk 16 is rejected.
                    long chunkOffset = (long)chunkNumber * nettoDataPacketSize;
                    if ((chunkNumber >= numOfChunks) || (chunkOffset + (packet.Data.Length - 2) > displayImage.Length))
                    {
                        continue;
                    }

                    if (!(chunkCountList.Contains(chunkNumber)))
                    {
                        chunkCountList.Add(chunkNumber);
                        chunkCount = chunkCount + 1;
                    }
                    // This call carries no UserState, so dataProceed_ProgressChanged does not act
                    // on it; the next call moves the bar. For example, 3 of 16 chunks gives
                    // 3*100/16 = 18 by integer division.
                    dataProceed.ReportProgress(chunkCount * 100 / numOfChunks);

                    try
                    {
                        dataProceed.ReportProgress(chunkCount * 100 / numOfChunks, updateStates.progressBar);
                    }
                    catch
                    {

                    }

                    //Copy the Picturedata in the "displayImage"-Data-Array
                    Array.Copy(packet.Data, 2, displayImage, chunkNumber * nettoDataPacketSize, (packet.Data.Length - 2));
                }
                else if (packet.Id == 0x4943)
                {
                    // Control packet: Data[2] holds the action. START also needs bytes 0-1 (packet
                    // size) and bytes 3-4 (chunk count).
                    if (packet.Data.Length < 3)
                    {
                        continue;
                    }

                    // The action is stored in the field before it is handled, so
                    // dataProceed_Completed sees the action that ended the loop.
                    Action = packet.Data[2];

                    switch (Action)
                    {
                        //START
                        case 0x01:
                            if (packet.Data.Length < 5)
                            {
                                break;
                            }

                            //Calculate the netto packet size, which is used (I count from zero, that's why the "-1")
                            int newPacketSize = ((packet.Data[0] << 8) | (packet.Data[1]));
                            // For example, bytes 0x00 0xFF give 255, and subtracting 1, 2 and 2
                            // leaves 250 payload bytes per chunk. With bytes 3-4 at 0x00 0x10 that
                            // makes 16 chunks and a 4000-byte image.
                            newPacketSize = newPacketSize - 1;
                            newPacketSize = newPacketSize - 2;
                            newPacketSize = newPacketSize - 2;
                            int newNumOfChunks = ((packet.Data[3] << 8) | (packet.Data[4]));

                            // A START with a zero or negative size, or one whose image would
                            // exceed int.MaxValue bytes, is ignored and the previous sizes stay.
                            if ((newPacketSize <= 0) || (newNumOfChunks <= 0) || ((long)newNumOfChunks * newPacketSize > int.MaxValue))
                            {
                                break;
                            }

                            // dataPack's header check also reads this value, so its length bound
                            // changes from the next header on.
                            nettoDataPacketSize = newPacketSize;
                            numOfChunks = newNumOfChunks;

                            //Create a new "displayImage"-Data-Array
                            displayImage = new byte[numOfChunks * nettoDataPacketSize];
                            // The chunk list is cleared here; chunkCount was already reset when
                            // this run began.
                            chunkCountList.Clear();

                            // The 30 s timeout runs from START, and END or ABORT stops it in
                            // dataProceed_Completed.
                            imgTimeout.Start();
                            dataProceed.ReportProgress(0, updateStates.start);
                            break;
                        //ABORT
                        case 0x02:
                            //Create a new "displayImage"-Data-Array
                            displayImage = new byte[numOfChunks * nettoDataPacketSize];
                            dataProceed.ReportProgress(0, updateStates.abort);
                            chunkCount = 0;
                            // Ending the loop hands control to dataProceed_Completed, which
                            // restarts this worker for the next transfer.
                            work = false;
                            break;
                        //END
                        case 0x03:
                            // END reports 100% and leaves showing the image to
                            // dataProceed_Completed.
                            dataProceed.ReportProgress(100, updateStates.finished);
                            chunkCount = 0;
                            work = false;
                            break;
                        default:
                            break;
                    }
                }
            }
            // Both exits from this method are marked cancelled; dataProceed_Completed decides by
            // Action, not by Cancelled.
            e.Cancel = true;
        }

        private void dataProceed_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // After Back the worker is not started again.
            if (workersCancel.IsCancellationRequested)
            {
                return;
            }
            if (Action == 0x03)
            {
                chunkCountList.Clear();
                // RunWorkerAsync is allowed here because the worker is no longer busy when
                // Completed runs. The new run waits for the next START.
                dataProceed.RunWorkerAsync();

                ImgRecvd.Visibility = Visibility.Visible;
                // If the bytes don't decode, LoadImage warns and returns null, which leaves the
                // Image control empty.
                BitmapImage source = LoadImage(displayImage);
                ImgRecvd.Source = source;
                progressBar.Visibility = Visibility.Hidden;
                ProgressRing.IsActive = false;
                imgTimeout.Stop();
                StatusBarSendImg.Text = "Waiting for next transmission...";
                SaveImgButton.Visibility = Visibility.Visible;
            }
            else if (Action == 0x02)
            {
                progressBar.Visibility = Visibility.Hidden;
                ProgressRing.IsActive = false;
                imgTimeout.Stop();
                dataProceed.RunWorkerAsync();
                StatusBarSendImg.Text = "Abort last transmission... Waiting for next one...";
                SaveImgButton.Visibility = Visibility.Hidden;
            }
        }
        private void dataProceed_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports without an updateStates value, such as the plain percentage report, change
            // nothing here.
            Object Parameter = e.UserState;
            if (Parameter is updateStates)
            {
                switch ((updateStates)Parameter)
                {
                    //START State
                    case updateStates.start:
                        StatusBarSendImg.Text = "Receiving Image...";
                        ImgRecvd.Visibility = Visibility.Hidden;
                        SaveImgButton.Visibility = Visibility.Hidden;
                        break;
                    //ABORT State
                    case updateStates.abort:
                        SaveImgButton.Visibility = Visibility.Hidden;
                        ProgressRing.IsActive = false;
                        progressBar.Visibility = Visibility.Hidden;
                        ImgRecvd.Visibility = Visibility.Hidden;
                        break;
                    //END State
                    case updateStates.finished:
                        // finished only sets the bar to 100; dataProceed_Completed hides the bar.
                        progressBar.Value = e.ProgressPercentage;
                        break;
                    //Progress Bar
                    case updateStates.progressBar:
                        // Each counted chunk makes the bar and ring visible again, even after a
                        // timeout has hidden them.
                        ProgressRing.IsActive = true;
                        progressBar.Visibility = Visibility.Visible;
                        progressBar.Value = e.ProgressPercentage;
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion

        #region Load received image
        public static BitmapImage LoadImage(byte[] imgData)
        {
            BitmapImage result = new BitmapImage();
            try
            {
                // Null or empty input returns null without a warning; only a decode failure
                // reaches the warning below.
                if (imgData == null || imgData.Length == 0) return null;
                using (var mem = new MemoryStream(imgData))
                {
                    mem.Position = 0;
                    result.BeginInit();
                    result.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad decodes the whole image during EndInit, so the MemoryStream can be
                    // disposed right afterwards. Freeze then makes the result read-only and usable
                    // from other threads.
                    result.CacheOption = BitmapCacheOption.OnLoad;
                    result.UriSource = null;
                    result.StreamSource = mem;
                    result.EndInit();
                }
                result.Freeze();
                return result;
            }
            catch (Exception e)
            {
                MessageBox.Show("Warning: " + e.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }
        }

        private void SaveReceivedImageClick(object sender, RoutedEventArgs e)
        {
            // The image is decoded again from displayImage rather than taken from the screen, so
            // it reflects the current buffer, which an ABORT or a later START may already have
            // replaced.
            BitmapImage imgToSave = LoadImage(displayImage);
            // LoadImage has already warned when the bytes don't decode, and there is nothing to
            // save.
            if (imgToSave == null)
            {
                return;
            }
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "RecvdImage"; // Default file name
            dlg.Filter = "Image Files(*.jpg; *.jpeg; *.gif; *.bmp)|*.jpg; *.jpeg; *.gif; *.bmp"; // Filter files by extension
            // Show save file dialog box
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // Whatever extension is chosen in the dialog, the file is written as JPEG.
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(imgToSave));
                // OpenFile creates or overwrites the chosen file, and using closes it after
                // saving.
                using (Stream stream = dlg.OpenFile())
                {
                    encoder.Save(stream);
                }
            }
        }
        #endregion

        #region Button Events
        private void Button_PAN1762BackClick(object sender, RoutedEventArgs e)
        {
            // dataCollect ends on CancellationPending; workersCancel ends dataPack and dataProceed
            // in Take.
            NavigationService.Navigate(new Uri("PAN1762.xaml", UriKind.RelativeOrAbsolute));
            //Close Serialport, when returning
            SerPort.Close();
            dataCollect.CancelAsync();
            dataPack.CancelAsync();
            dataProceed.CancelAsync();
            // From here on, dataProceed_Completed sees IsCancellationRequested and does not
            // restart the worker. The token stays cancelled for this page instance.
            workersCancel.Cancel();
        }

        private void Button_UARTconfigClick(object sender, RoutedEventArgs e)
        {
            try
            {
                flyout.IsOpen = true;

                //Check if there is already a list of port names stored in memory
                if (Properties.Settings.Default.ComPort != null)
                {
                    //Check COM port exist
                    String[] ComPortArray = SerialPort.GetPortNames();
                    int ComPortFound = Array.IndexOf<string>(ComPortArray, Properties.Settings.Default.ComPort);
                    if (ComPortFound > -1)
                    {
                        ComPortComboBox.Text = Properties.Settings.Default.ComPort;
                    }
                    else
                    {
                        ComPortComboBox.Text = "Please Select";
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        #region COM Port configuration
        private void ComPortCombobox_DropDownOpened(object sender, EventArgs e)
        {
            try
            {

                // The list is rebuilt from the current system port names each time it opens, so
                // newly attached ports appear.
                String[] ComPortArray = SerialPort.GetPortNames();
                ComPortComboBox.Items.Clear();
                foreach (string PortName in ComPortArray)
                {
                    ComPortComboBox.Items.Add(PortName);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ComPortComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                //If changed, close the connection
                SerPort.Close();
                ConnectBtn.Content = "Connect";
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void BaudrateComboBox_DropDownOpened(object sender, EventArgs e)
        {
            //Put common baudrates in the Combobox
            BaudrateComboBox.Items.Clear();
            BaudrateComboBox.Items.Add(300);
            BaudrateComboBox.Items.Add(600);
            BaudrateComboBox.Items.Add(1200);
            BaudrateComboBox.Items.Add(2400);
            BaudrateComboBox.Items.Add(4800);
            BaudrateComboBox.Items.Add(9600);
            BaudrateComboBox.Items.Add(14400);
            BaudrateComboBox.Items.Add(19200);
            BaudrateComboBox.Items.Add(28800);
            BaudrateComboBox.Items.Add(38400);
            BaudrateComboBox.Items.Add(56000);
            BaudrateComboBox.Items.Add(57600);
            BaudrateComboBox.Items.Add(115200);
            BaudrateComboBox.Items.Add(128000);
            BaudrateComboBox.Items.Add(230400);
            BaudrateComboBox.Items.Add(256000);
            BaudrateComboBox.Items.Add(460800);
            BaudrateComboBox.Items.Add(500000);
            BaudrateComboBox.Items.Add(921600);
        }

        private void BaudrateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection that is only removed, as when the drop-down clears the list, keeps
                // the link.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }
                //If changed, close the connection
                SerPort.Close();
                ConnectBtn.Content = "Connect";
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void ConnectBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's text holds the connection state: "Connect" means the port is closed.
            if (ConnectBtn.Content.Equals("Connect"))
            {
                try
                {
                    //Connect to serial port
                    SerPort.PortName = ComPortComboBox.Text;
                    // Bad input, such as non-numeric baud text or the "Please Select" placeholder
                    // as port name, throws in these steps or in Open. The catch below reports it
                    // and leaves the button at Connect.
                    SerPort.BaudRate = Convert.ToInt32(BaudrateComboBox.Text);
                    SerPort.Handshake = System.IO.Ports.Handshake.None;
                    SerPort.RtsEnable = false;
                    SerPort.Parity = System.IO.Ports.Parity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = System.IO.Ports.StopBits.One;
                    SerPort.Open();

                    // The port name is saved only after Open succeeds, so later preselection
                    // offers a port that has worked.
                    Properties.Settings.Default.ComPort = ComPortComboBox.Text;
                    Properties.Settings.Default.Save();

                    // The IsBusy checks keep a reconnect from restarting workers that have kept
                    // running since the last Disconnect.
                    if (!dataCollect.IsBusy)
                    {
                        dataCollect.RunWorkerAsync();
                    }
                    if (!dataPack.IsBusy)
                    {
                        dataPack.RunWorkerAsync();
                    }
                    if (!dataProceed.IsBusy)
                    {
                        dataProceed.RunWorkerAsync();
                    }

                    ConnectBtn.Content = "Disconnect";
                    flyout.IsOpen = false;
                }
                catch (Exception exp)
                {
                    MessageBox.Show("Not possible, to initialize and open Serial Port!" + exp.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                try
                {
                    // Disconnect only closes the port; the workers keep running, and the abort
                    // report resets the display as an ABORT would.
                    SerPort.Close();
                    ConnectBtn.Content = "Connect";
                    dataProceed.ReportProgress(0, updateStates.abort);
                }
                catch (Exception exp)
                {
                    MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion

        private void timeoutImg_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer fires 30 s after START. It resets only the counter and the display, so
                // dataProceed keeps waiting and a late END still shows the image.
                imgTimeout.Stop();
                chunkCount = 0;
                progressBar.Visibility = Visibility.Hidden;
                ProgressRing.IsActive = false;
                MessageBox.Show("Timeout! Please send file again!");
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #region Load demo and info
        private void Button_PAN1762SendImgDemoInfoClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed connection check gives a plain message instead of a download error.
                if (CheckConnection())
                {
                    // Selects TLS 1.2 for HTTPS requests, process-wide, before the download.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    string currentDirectory = Directory.GetCurrentDirectory();
                    // The PDF is saved in the process's current directory, replacing any file of
                    // that name.
                    string fileNameWM = Path.Combine(currentDirectory, "WM Connected by Lorvolin Industry Application Note.pdf");
                    using (WebClient webclient = new WebClient())
                    {
                        webclient.DownloadFile("https://docs.example/files/Documents/WM%20Documents/General%20WM%20Documents/WM%20Connected%20by%20Lorvolin%20Industry%20Application%20Note.pdf", fileNameWM);
                    }
                    try
                    {
                        Process p = new Process();
                        // The file just downloaded is opened, wherever the working directory is.
                        Uri result = new Uri(fileNameWM, UriKind.RelativeOrAbsolute);
                        p.StartInfo.FileName = result.LocalPath;
                        p.Start();
                    }
                    catch (Exception exp)
                    {
                        MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("There is no Internet connection available. Please check your connection!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("A handled exception just occurred: " + exp.Message, "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Returns true if a request to a public web site can be opened. Only a WebException counts
        /// as offline; other exceptions reach the caller's catch.
        /// </summary>
        private bool CheckConnection()
        {
            using (WebClient webclient = new WebClient())
            {
                try
                {
                    using (webclient.OpenRead("http://www.google.com"))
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
        #endregion
    }
}
