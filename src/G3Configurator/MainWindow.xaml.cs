/*
 * Main window that configures a device over an HID connection. On first activation a
 * BackgroundWorker runs a reconnect loop; each open connection gets child slots and key-to-control
 * maps, and every config key is read. Requests are synchronous: the sender sets _isWaitingStatus,
 * sends, and polls every 10 ms for about 3 s while OnReceive, fed by the slot 6 connection, clears
 * the flag and records the outcome. Replies reach controls through ConfigUpdate, and SendConfig
 * reads controls through ConfigInfo. The window also validates fields, loads and saves INI files,
 * keeps the language in the registry and applies branding from embedded resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IniFiles;
using Localization;
using VDeviceComm;

namespace G3Configurator
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        internal const string PRODUCT_NAME = "3G-Configurator";
        internal const string REGISTRY_PATH = "SOFTWARE\\ZENVAREX\\3G-Configurator";

        /// <summary>
        /// Backing fields for the properties below. Their first values come from Constants and
        /// VersionInfo, and Window_Loaded may replace three of them from the settings resource.
        /// </summary>
        string m_AppName = Constants.APP_NAME;
        string m_AppVersion = VersionInfo.APP_VERSION;
        string m_DeviceType = Constants.DEVICE_TYPE;
        Brush m_TableHeaderColor = new SolidColorBrush(Color.FromRgb(0x64, 0x95, 0xed));

        /// <summary>
        /// Root connection, replaced on every pass of the reconnect loop and closed by
        /// Window_Closing; the fields below are child slots or consoles that createConnection
        /// builds on it.
        /// </summary>
        Connection m_pConn = null;
        /// <summary>
        /// Slot 6: every query, update, password and command goes out here, and its replies arrive
        /// at OnReceive.
        /// </summary>
        IConnection m_pConnHid = null;
        /// <summary>
        /// Consoles that show slot 3 traffic in _textDebug and slot 4 traffic in the log window's
        /// text box.
        /// </summary>
        VDeviceConsole m_pConsoleCmd = null;
        VDeviceConsole m_pConsoleLog = null;
        /// <summary>
        /// A second child on slot 4, beside the log console; createConnection sends COMMAND_CLOCK
        /// on it, and its data goes to OnReceiveText.
        /// </summary>
        IConnection m_pConnClock = null;
        DetailedLogWindow _logWindow = null;
        PasswordWindow _passwordWindow = null;
        PasswordChangeWindow _passwordChangeWindow = null;
        ProgressWindow _progressWindow = null;

        /// <summary>
        /// Handshake between a waiting sender and OnReceive. The sender sets _isWaitingStatus
        /// before sending, and OnReceive clears it when an OK or error line arrives; _isAccept and
        /// _isStatusLoaded tell which. Because the flags are shared, only one request may be
        /// outstanding at a time.
        /// </summary>
        bool _isWaitingStatus = false;
        bool _isAccept = false;
        bool _isStatusLoaded = false;
        /// <summary>
        /// Set once a password is accepted; it gates the Send and Change password buttons.
        /// </summary>
        bool _isLogined = false;

        /// <summary>
        /// Cleared by Window_Closing. Every wait in the reconnect loop checks it, so the worker
        /// ends within about a second.
        /// </summary>
        bool _running = true;
        /// <summary>
        /// Incomplete text line carried from one OnReceiveText call to the next. It starts null,
        /// which string concatenation treats as empty.
        /// </summary>
        string _responsePart = null;
        /// <summary>
        /// Reply bytes from OnReceive collect here across packets until a line ends with OK or
        /// error; _responseBufferLen counts the bytes held, at most 1024.
        /// </summary>
        byte[] _responseBuffer = new byte[1 << 10];
        int _responseBufferLen = 0;

        /// <summary>
        /// Built in createConnection and null before the first connection: status key to display
        /// TextBlock, status key to labels indexed by the reported number, and config key to
        /// editing control.
        /// </summary>
        Dictionary<string, TextBlock> _statusFields = null;
        Dictionary<string, string[]> _statusEnums = null;
        Dictionary<string, FrameworkElement> _configFields = null;

        /// <summary>
        /// Value sent for each position of the realtime combo boxes. ConfigInfo sends entry
        /// [SelectedIndex], and ConfigUpdate maps back to the first entry not smaller, so entries
        /// must stay ascending and match the combos' item count.
        /// </summary>
        int[] REALTIME_WAIT_INDEX = { 100, 500, 1000, 2000, 5 * 1000, 60 * 1000, 120 * 1000, 10 * 60 * 1000 };
        /// <summary>
        /// Same scheme for the Lcsatt combo boxes, with ten entries starting at 0.
        /// </summary>
        int[] LCSATT_WAIT_INDEX = { 0, 30 * 1000, 60 * 1000, 120 * 1000, 3 * 60 * 1000, 5 * 60 * 1000, 10 * 60 * 1000, 60 * 60 * 1000, 12 * 60 * 60 * 1000, 24 * 60 * 60 * 1000 };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot cause a null dereference.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged with the matching Constants name, so anything bound
        /// to these properties picks up the new value.
        /// </summary>
        public Brush TableHeaderColor
        {
            get { return m_TableHeaderColor; }
            set { m_TableHeaderColor = value; OnPropertyChanged(Constants.PROPERTY_TABLEHEADERCOLOR); }
        }
        public string AppName
        {
            get { return m_AppName; }
            set { m_AppName = value; OnPropertyChanged(Constants.PROPERTY_APPNAME); }
        }
        public string AppVersion
        {
            get { return m_AppVersion; }
            set { m_AppVersion = value; OnPropertyChanged(Constants.PROPERTY_APPVERSION); }
        }
        public string DeviceType
        {
            get { return m_DeviceType; }
            set { m_DeviceType = value; OnPropertyChanged(Constants.PROPERTY_DEVICETYPE); }
        }
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribes itself, so the log window and the reconnect worker are created only on the
        /// first activation, not each time the window regains focus. The log window must exist
        /// before the worker runs, because createConnection attaches a console to its text box.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Activated -= new EventHandler(Window_Activated);

            _logWindow = new DetailedLogWindow();

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Shows the password prompt modally. The check happens in the Closed handler, which calls
        /// LogIn again after a rejected password, so the prompt repeats until the device accepts or
        /// the prompt returns a null password.
        /// </summary>
        private void LogIn()
        {
            _passwordWindow = new PasswordWindow();
            _passwordWindow.Closed += new EventHandler(_passwordWindow_Closed);
            _passwordWindow.Topmost = true;
            _passwordWindow.ShowDialog();
        }
        private void _passwordWindow_Closed(object sender, EventArgs e)
        {
            // The field is cleared before the check, so the reconnect loop's null test can tell
            // that no prompt is open.
            string password = _passwordWindow.Password;
            _passwordWindow = null;
            if (password != null)
            {
                // SendStatus blocks this UI thread for up to about 3 s while it waits for the
                // device's answer.
                if (SendStatus(Fields.PASSWORD, password))
                {
                    _isLogined = true;
                    fSecurityGrid.IsEnabled = true;
                    fDetail.IsEnabled = true;
                    fDetail2.IsEnabled = true;
                    gdMonitorSetting.IsEnabled = true;
                    fMeter.IsEnabled = true;
                    fMandortGrid.IsEnabled = true;
                }
                else
                {
                    LogIn();
                }
            }
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            bw_DoWork();
        }
        /// <summary>
        /// Reconnect loop on the worker thread. Each pass shows the connecting state, stops if
        /// _running is cleared, closes any previous connection and opens a new ConnHIDCOM. When the
        /// connection opens, the loop sets up slots, reads every config key and tries the default
        /// password, then sleeps in 1 s steps until the connection closes. After a failed read it
        /// waits 5 s, and after a failed open 1 s, before the next pass. All control access goes
        /// through Dispatcher.Invoke.
        /// </summary>
        void bw_DoWork()
        {
            while (true)
            {
                Dispatcher.Invoke(new Action(delegate
                {
                    labelStatus.Text = Constants.ON_CONNECTING;
                    labelStatus.Foreground = Brushes.Red;
                    buttonSend.IsEnabled = false;
                    buttonChangePassword.IsEnabled = false;
                }));

                // Checked after the status update, so a closing window stops here before any new
                // connection is opened.
                if (!_running)
                {
                    break;
                }

                // The previous connection is closed and dropped before a new one is built, with a
                // 1 s pause in between; createConnection then attaches fresh slots and handlers to
                // the new one.
                if (m_pConn != null)
                {
                    m_pConn.Close();
                    m_pConn = null;
                    System.Threading.Thread.Sleep(1000);
                }

                {
                    m_pConn = new ConnHIDCOM();
                    m_pConn.Open();

                    if (m_pConn != null && m_pConn.IsOpen)
                    {
                        Dispatcher.Invoke(new Action(delegate
                        {
                            labelStatus.Text = Constants.CONNECTED;
                            labelStatus.Foreground = Brushes.Green;
                        }));

                        // True only if every config key was read back; see LoadStatus.
                        if (createConnection())
                        {
                            // The default password is tried first, from this worker thread; the
                            // user is prompted only if the device rejects it.
                            _isLogined = SendStatus(Fields.PASSWORD, Constants.DEFAULT_PASSWORD);

                            Dispatcher.Invoke(new Action(delegate
                            {
                                labelStatus.Text = Constants.VERIFYING_DONE;
                                if (_isLogined)
                                {
                                    _isLogined = true;
                                    fSecurityGrid.IsEnabled = true;
                                    fDetail.IsEnabled = true;
                                    fDetail2.IsEnabled = true;
                                    gdMonitorSetting.IsEnabled = true;
                                    fMeter.IsEnabled = true;
                                    fMandortGrid.IsEnabled = true;
                                }
                                else if (_passwordWindow == null)
                                {
                                    LogIn();
                                }
                                buttonSend.IsEnabled = _isLogined;
                                buttonChangePassword.IsEnabled = _isLogined;
                            }));

                            // Idles here while the connection reports open. Window_Closing sets
                            // m_pConn to null, which also ends this wait, and a closed connection
                            // sends the loop round to reconnect.
                            while (m_pConn != null && m_pConn.IsOpen)
                            {
                                System.Threading.Thread.Sleep(1000);
                                if (!_running)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Dispatcher.Invoke(new Action(delegate
                            {
                                labelStatus.Text = Constants.VERIFYING_ERROR;
                                labelStatus.Foreground = Brushes.Red;
                                buttonSend.IsEnabled = false;
                                buttonChangePassword.IsEnabled = false;
                            }));

                            // Waits 5 s in 1 s steps, so a closing window is noticed within a
                            // second.
                            for (int index = 0; index < 5; index++)
                            {
                                if (!_running)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every config key from the device in turn. For each key it advances the progress
        /// bar, sends COMMAND_QUERY and polls the handshake flag every 10 ms, giving up after 301
        /// polls (about 3 s). A key counts as loaded only if OnReceive saw an OK reply of the form
        /// key=value. The first failure stops the loop and returns false, and an empty key set also
        /// returns false.
        /// </summary>
        bool LoadStatus()
        {
            bool ret = false;
            Dispatcher.Invoke(new Action(delegate
            {
                ProgressWindow_Start();
            }));
            foreach (var key in _configFields.Keys)
            {
                Dispatcher.Invoke(new Action(delegate
                {
                    ProgressWindow_PerformStep();
                }));
                // Set before Send, so a reply that arrives at once cannot have its clearing of the
                // flag overwritten.
                _isWaitingStatus = true;
                string command = String.Format(Constants.COMMAND_QUERY, key);

                m_pConnHid.Send(command);
                int count = 0;
                while (_isWaitingStatus)
                {
                    System.Threading.Thread.Sleep(10);
                    if (count++ >= 300)
                    {
                        ret = false;
                        break;
                    }
                }
                // After a timeout the flag is still set, so ret keeps the false set in the loop.
                if (!_isWaitingStatus)
                {
                    ret = _isStatusLoaded;
                }

                if (!ret)
                {
                    break;
                }
            }
            Dispatcher.Invoke(new Action(delegate
            {
                ProgressWindow_Close();
            }));
            return ret;
        }
        /// <summary>
        /// Reads a control's value for the device on the UI thread, since this runs on the worker.
        /// Value starts empty, so a key with no registered control yields an empty string.
        /// </summary>
        string QueryStatus(string index)
        {
            ConfigInfo info = new ConfigInfo();
            info.Owner = this;
            info.Index = index;
            info.Value = string.Empty;
            Dispatcher.Invoke(new Action(info.Execute));
            return info.Value;
        }
        /// <summary>
        /// Sends key=value with COMMAND_UPDATE and waits as LoadStatus does, about 3 s at most.
        /// Returns true only when an OK line arrived; an error line or a timeout gives false. Used
        /// for config values and for password checks and changes.
        /// </summary>
        bool SendStatus(string index, string value)
        {
            bool ret = false;
            string command = String.Format(Constants.COMMAND_UPDATE, index, value);

            _isWaitingStatus = true;
            // _isAccept is reset first, so a leftover true from an earlier reply cannot count for
            // this one.
            _isAccept = false;

            m_pConnHid.Send(command);
            int count = 0;
            while (_isWaitingStatus)
            {
                System.Threading.Thread.Sleep(10);
                if (count++ >= 300)
                {
                    ret = false;
                    break;
                }
            }
            if (!_isWaitingStatus)
            {
                ret = _isAccept;
            }
            return ret;
        }
        /// <summary>
        /// Writes every config key to the device from the worker thread. Each control's value is
        /// read through QueryStatus and sent with SendStatus, one request at a time. SERIAL is
        /// never sent and counts as accepted. The first rejected or timed-out key stops the loop,
        /// so later keys are not sent and false is returned.
        /// </summary>
        bool SendConfig()
        {
            bool ret = false;
            Dispatcher.Invoke(new Action(delegate
            {
                ProgressWindow_Start();
            }));
            foreach (var key in _configFields.Keys)
            {
                Dispatcher.Invoke(new Action(delegate
                {
                    ProgressWindow_PerformStep();
                }));
                if (!key.Equals(Fields.SERIAL))
                {
                    string value = QueryStatus(key);
                    ret = SendStatus(key, value);
                }
                else
                {
                    ret = true;
                }

                if (!ret)
                {
                    break;
                }
            }
            Dispatcher.Invoke(new Action(delegate
            {
                ProgressWindow_Close();
            }));
            return ret;
        }

        /// <summary>
        /// Sets up a newly opened connection and returns whether every config key could be read.
        /// Slot 6 carries requests and replies, and slot 3 feeds the debug console. Slot 4 feeds
        /// the log window console and also gets a second child, whose text goes to OnReceiveText
        /// after COMMAND_CLOCK is sent. The key maps are rebuilt on each call, so Add never meets a
        /// key left over from an earlier connection.
        /// </summary>
        bool createConnection()
        {
            m_pConnHid = m_pConn.AddChildSlot(6);
            m_pConnHid.OnReceiveEvent += new EventDefinitions.OnReceive(OnReceive);
            m_pConsoleCmd = new VDeviceConsole(m_pConn.AddChildSlot(3), _textDebug, null);
            m_pConsoleLog = new VDeviceConsole(m_pConn.AddChildSlot(4), _logWindow.textBoxDetail, null);
            m_pConnClock = m_pConn.AddChildSlot(4);
            m_pConnClock.OnReceiveEvent += new EventDefinitions.OnReceive(OnReceiveText);
            m_pConnClock.Send(Constants.COMMAND_CLOCK);

            _statusFields = new Dictionary<string, TextBlock>();

            // Status keys shown read-only; DumpStatus updates only keys listed here.
            _statusFields.Add(Fields.DETAIL10_00, text_mClxRssi);
            _statusFields.Add(Fields.DETAIL11_00, text_mMaxPCnt);
            _statusFields.Add(Fields.DETAIL12_00, text_mExtBaud);
            _statusFields.Add(Fields.DETAIL12_01, text_mExtPCnt);
            _statusFields.Add(Fields.DETAIL13_00, text_mActBaud);
            _statusFields.Add(Fields.DETAIL13_01, text_mActPCnt);
            _statusFields.Add(Fields.DETAIL14_00, text_sExtBaud);
            _statusFields.Add(Fields.DETAIL14_01, text_sExtPCnt);
            _statusFields.Add(Fields.DETAIL15_00, text_sActBaud);
            _statusFields.Add(Fields.DETAIL15_01, text_sActPCnt);
            _statusFields.Add(Fields.DETAIL16_00, text_Ctrl);
            _statusFields.Add(Fields.DETAIL19_00, text_meterDeviceId);

            _statusEnums = new Dictionary<string, string[]>();

            // The reported number indexes the array: for DETAIL16_00, "0" shows Constants.ON and
            // "1" shows Constants.OFF. Keys without an entry show the raw value.
            _statusEnums.Add(Fields.DETAIL12_01, new string[] { Constants.MODEM_EXTRA, Constants.MODEM_NORMAL });
            _statusEnums.Add(Fields.DETAIL13_00, new string[] { Constants.MODEM_EXTRA, Constants.MODEM_NORMAL });
            _statusEnums.Add(Fields.DETAIL13_01, new string[] { Constants.MODEM_NORMAL, Constants.MODEM_EXTRA });
            _statusEnums.Add(Fields.DETAIL14_00, new string[] { Constants.MODEM_NORMAL, Constants.MODEM_EXTRA });
            _statusEnums.Add(Fields.DETAIL15_01, new string[] { Constants.SERVER_MAIN, Constants.SERVER_EXTRA });
            _statusEnums.Add(Fields.DETAIL16_00, new string[] { Constants.ON, Constants.OFF });

            // Each config key must map to a TextBox, TextBlock or ComboBox for ConfigUpdate to
            // fill it, and ConfigInfo reads only TextBox and ComboBox. These are the keys
            // LoadStatus queries and SendConfig sends.
            _configFields = new Dictionary<string, FrameworkElement>();

            _configFields.Add(Fields.CONFIG10_00, text_ServerIpAddr);
            _configFields.Add(Fields.CONFIG10_01, text_Param1);
            _configFields.Add(Fields.CONFIG10_02, text_Param2);
            _configFields.Add(Fields.CONFIG10_03, text_Param3);
            _configFields.Add(Fields.CONFIG10_04, text_Param4);

            _configFields.Add(Fields.CONFIG10_05, combobox_Realtime_current);
            _configFields.Add(Fields.CONFIG10_06, combobox_ReportTime_current);
            _configFields.Add(Fields.CONFIG10_07, text_DeviceId_current);
            _configFields.Add(Fields.CONFIG10_08, comboBox_InitPrint_current);
            _configFields.Add(Fields.CONFIG10_09, combobox_Realtime_previous);
            _configFields.Add(Fields.CONFIG10_10, combobox_ReportTime_previous);
            _configFields.Add(Fields.CONFIG10_11, text_DeviceId_previous);
            _configFields.Add(Fields.CONFIG10_12, comboBox_InitPrint_previous);
            _configFields.Add(Fields.CONFIG10_13, combobox_TimeSlot);

            _configFields.Add(Fields.CONFIG11_00, text_RECVPORT_NO);
            _configFields.Add(Fields.CONFIG11_01, text_SENDPORT_NO);
            _configFields.Add(Fields.CONFIG11_02, comboBox_WirelessProtocol);
            _configFields.Add(Fields.CONFIG11_03, text_GWEUI);
            _configFields.Add(Fields.CONFIG11_04, text_MTU);
            _configFields.Add(Fields.CONFIG11_05, combobox_ReportInterval);
            _configFields.Add(Fields.CONFIG11_06, combobox_Lcsatt);
            _configFields.Add(Fields.CONFIG11_07, text_TaValue);

            _configFields.Add(Fields.CONFIG12_00, text_RECVPORT_NO_BACKUP);
            _configFields.Add(Fields.CONFIG12_01, text_SENDPORT_NO_BACKUP);
            _configFields.Add(Fields.CONFIG12_02, comboBox_WirelessProtocol_BACKUP);
            _configFields.Add(Fields.CONFIG12_03, text_GWEUI_BACKUP);
            _configFields.Add(Fields.CONFIG12_04, text_MTU_BACKUP);
            _configFields.Add(Fields.CONFIG12_05, combobox_ReportInterval_BACKUP);
            _configFields.Add(Fields.CONFIG12_06, combobox_Lcsatt_BACKUP);
            _configFields.Add(Fields.CONFIG12_07, text_TaValue_BACKUP);

            _configFields.Add(Fields.CONFIG13_00, comboBox_Slot1);
            _configFields.Add(Fields.CONFIG13_01, comboBox_Slot2);
            _configFields.Add(Fields.CONFIG13_02, text_Sw1);
            _configFields.Add(Fields.CONFIG13_03, text_Sw2);
            _configFields.Add(Fields.CONFIG13_04, text_Sw3);
            _configFields.Add(Fields.CONFIG13_05, text_Sw4);

            _configFields.Add(Fields.CONFIG11_08, text_MaxTimeOut);
            _configFields.Add(Fields.CONFIG12_08, text_MaxTimeOut_BACKUP);

            // SERIAL is read by LoadStatus but skipped by SendConfig.
            _configFields.Add(Fields.SERIAL, text_Serial);

            return LoadStatus();
        }

        /// <summary>
        /// Shows one status line of the form key=value. A line that does not split into exactly two
        /// parts on Constants.EQUAL, or whose key is not in _statusFields, is ignored. The control
        /// is updated with BeginInvoke, so the receiving thread does not wait for the UI.
        /// </summary>
        void DumpStatus(string text)
        {
            string[] field = text.Split(new string[] { Constants.EQUAL }, StringSplitOptions.None);

            if (field.Length == 2)
            {
                if (_statusFields.ContainsKey(field[0]))
                {
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        if (_statusEnums.ContainsKey(field[0]))
                        {
                            // A value that is not a number, or a number outside the label array,
                            // throws; the catch then shows the raw text, so "7" for DETAIL16_00
                            // shows 7.
                            try
                            {
                                int index = Convert.ToInt32(field[1]);
                                _statusFields[field[0]].Text = _statusEnums[field[0]][index];
                            }
                            catch (Exception)
                            {
                                _statusFields[field[0]].Text = field[1];
                            }
                        }
                        else
                        {
                            _statusFields[field[0]].Text = field[1];
                        }
                    }));
                }
            }
            else
            {
                _responsePart = String.Empty;
            }
        }

        /// <summary>
        /// The 0x0A byte ends a line and is not passed on. Example: a packet "a=1\nb=" shows a=1
        /// and keeps "b=", and a following "2\n" completes "b=2". Each chunk is decoded as UTF-8 on
        /// its own.
        /// </summary>
        void OnReceiveText(byte[] pData, int nCnt)
        {
            // Each line of the packet is a status; the rest waits for the next packet.
            int start = 0;
            int pos = Array.IndexOf(pData, (byte)0x0a, 0, nCnt);
            while (pos >= 0)
            {
                _responsePart += System.Text.Encoding.UTF8.GetString(pData, start, pos - start);
                DumpStatus(_responsePart);

                _responsePart = String.Empty;
                start = pos + 1;
                // When start reaches nCnt the count is 0, so IndexOf returns -1 and the loop ends.
                pos = Array.IndexOf(pData, (byte)0x0a, start, nCnt - start);
            }
            _responsePart += System.Text.Encoding.UTF8.GetString(pData, start, nCnt - start);
        }

        /// <summary>
        /// Invoke waits until the control is set, so by the time OnReceive clears _isWaitingStatus,
        /// the waiting sender can rely on the new value being shown.
        /// </summary>
        void UpdateStatus(string index, string text)
        {
            ConfigUpdate update = new ConfigUpdate();
            update.Owner = this;
            update.Index = index;
            update.Value = text;
            Dispatcher.Invoke(new Action(update.Execute));
        }

        /// <summary>
        /// Collects reply bytes across packets and inspects the buffer at every 0x0A. EndsWith is
        /// applied to text that still holds the 0x0A, so REPLY_OK and REPLY_ERROR match only if
        /// they end with it themselves. Lines that match neither stay in the buffer, so a later OK
        /// line is checked together with them. On OK, the text before REPLY_OK is split on '=';
        /// exactly two parts update that key's control and mark the status loaded. Either reply
        /// ends the wait and empties the buffer.
        /// </summary>
        void OnReceive(byte[] pData, int nCnt)
        {
            // Both results are reset for every packet, so only the packet that ends the wait
            // decides them.
            _isStatusLoaded = false;
            _isAccept = false;
            for (var pos = 0; pos < nCnt; pos++)
            {
                byte received = pData[pos];
                if (_responseBufferLen == _responseBuffer.Length)
                {
                    // No reply is that long: drop what came without one.
                    _responseBufferLen = 0;
                }
                _responseBuffer[_responseBufferLen++] = received;
                if (received == 0x0a)
                {
                    string text = System.Text.Encoding.ASCII.GetString(_responseBuffer, 0, _responseBufferLen);
                    if (text.EndsWith(Constants.REPLY_OK))
                    {
                        text = text.Substring(0, text.Length - Constants.REPLY_OK.Length);
                        string[] args = text.Split(new char[] { '=' });
                        if (args.Length == 2)
                        {
                            UpdateStatus(args[0], args[1]);
                            _isStatusLoaded = true;
                        }
                        _isAccept = true;
                        _isWaitingStatus = false;
                        _responseBufferLen = 0;
                        // Returning here drops any bytes that follow the reply in the same packet.
                        return;
                    }
                    else if (text.EndsWith(Constants.REPLY_ERROR))
                    {
                        _responseBufferLen = 0;
                        _isWaitingStatus = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only text of exactly MaxLength characters that parses as hexadecimal into an
        /// Int32; with MaxLength 8, "1A2B3C4D" passes and "1A2B" fails. A failure shows the red
        /// error border, and success clears both backgrounds back to their styled values.
        /// </summary>
        bool CheckSegmentUInt32(Border error, TextBox text)
        {
            bool accept = false;
            int result;
            if (text.Text.Length == text.MaxLength && Int32.TryParse(text.Text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out result))
            {
                error.ClearValue(Border.BackgroundProperty);
                text.ClearValue(TextBox.BackgroundProperty);
                accept = true;
            }
            else
            {
                error.Background = Brushes.Red;
                text.Background = Brushes.Transparent;
            }
            return accept;
        }
        /// <summary>
        /// Like CheckSegmentUInt32, but also accepts empty text and shorter text that parses as
        /// hex: "" and "1A" pass, "XY" fails.
        /// </summary>
        bool CheckSegmentUInt32Empty(Border error, TextBox text)
        {
            bool accept = false;
            int result;
            if (text.Text.Length == 0 || (text.Text.Length <= text.MaxLength && Int32.TryParse(text.Text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out result)))
            {
                error.ClearValue(Border.BackgroundProperty);
                text.ClearValue(TextBox.BackgroundProperty);
                accept = true;
            }
            else
            {
                error.Background = Brushes.Red;
                text.Background = Brushes.Transparent;
            }
            return accept;
        }
        /// <summary>
        /// Accepts empty text, or hex text of exactly MaxLength characters; shorter non-empty text
        /// fails.
        /// </summary>
        bool CheckSegmentUInt16(Border error, TextBox text)
        {
            bool accept = false;
            int result;
            if (text.Text.Length == 0 || (text.Text.Length == text.MaxLength && Int32.TryParse(text.Text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out result)))
            {
                error.ClearValue(Border.BackgroundProperty);
                text.ClearValue(TextBox.BackgroundProperty);
                accept = true;
            }
            else
            {
                error.Background = Brushes.Red;
                text.Background = Brushes.Transparent;
            }
            return accept;
        }

        /// <summary>
        /// Validates every editable field, marks each invalid one, and enables the buttons only
        /// when all pass. Every check runs even after a failure, so all bad fields are marked at
        /// once. Does nothing until the window is loaded.
        /// </summary>
        void CheckFields()
        {
            if (IsLoaded)
            {
                bool check = true;
                int result;
                // && binds tighter than ||, so the address passes when it is empty, or when it is
                // exactly MaxLength characters and parses as a decimal Int32.
                if (text_ServerIpAddr.Text.Length == 0 || text_ServerIpAddr.Text.Length == text_ServerIpAddr.MaxLength && Int32.TryParse(text_ServerIpAddr.Text, out result))
                {
                    error_ServerIpAddr.ClearValue(Border.BackgroundProperty);
                    text_ServerIpAddr.ClearValue(TextBox.BackgroundProperty);
                }
                else
                {
                    error_ServerIpAddr.Background = Brushes.Red;
                    text_ServerIpAddr.Background = Brushes.Transparent;
                    check = false;
                }

                if (!CheckSegmentUInt16(error_DeviceId_current, text_DeviceId_current))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_DeviceId_previous, text_DeviceId_previous))
                {
                    check = false;
                }

                // Send ports must parse as decimal and lie in 1000–65535; empty text fails.
                if (Int32.TryParse(text_SENDPORT_NO.Text, out result) && result >= 1000 && result < 65536)
                {
                    error_SENDPORT_NO.ClearValue(Border.BackgroundProperty);
                    text_SENDPORT_NO.ClearValue(TextBox.BackgroundProperty);
                }
                else
                {
                    error_SENDPORT_NO.Background = Brushes.Red;
                    text_SENDPORT_NO.Background = Brushes.Transparent;
                    check = false;
                }

                if (Int32.TryParse(text_SENDPORT_NO_BACKUP.Text, out result) && result >= 1000 && result < 65536)
                {
                    error_SENDPORT_NO_BACKUP.ClearValue(Border.BackgroundProperty);
                    text_SENDPORT_NO_BACKUP.ClearValue(TextBox.BackgroundProperty);
                }
                else
                {
                    error_SENDPORT_NO_BACKUP.Background = Brushes.Red;
                    text_SENDPORT_NO_BACKUP.Background = Brushes.Transparent;
                    check = false;
                }

                if (!CheckSegmentUInt32Empty(error_GWEUI, text_GWEUI))
                {
                    check = false;
                }

                if (!CheckSegmentUInt32Empty(error_GWEUI_BACKUP, text_GWEUI_BACKUP))
                {
                    check = false;
                }

                if (!CheckSegmentUInt32(error_MTU, text_MTU))
                {
                    check = false;
                }

                if (!CheckSegmentUInt32(error_MTU_BACKUP, text_MTU_BACKUP))
                {
                    check = false;
                }

                // One leading '+' is removed before the Int64 parse, and empty text passes: "+12"
                // and "-5" pass, "1.5" fails.
                long result2;
                string value = text_TaValue.Text;
                if (value.Length > 0 && value[0] == '+')
                {
                    value = value.Substring(1);
                }
                if (text_TaValue.Text.Length == 0 || Int64.TryParse(value, out result2))
                {
                    errorTaValue.ClearValue(Border.BackgroundProperty);
                    text_TaValue.ClearValue(TextBox.BackgroundProperty);
                }
                else
                {
                    errorTaValue.Background = Brushes.Red;
                    text_TaValue.Background = Brushes.Transparent;
                    check = false;
                }

                value = text_TaValue_BACKUP.Text;
                if (value.Length > 0 && value[0] == '+')
                {
                    value = value.Substring(1);
                }
                if (text_TaValue_BACKUP.Text.Length == 0 || Int64.TryParse(value, out result2))
                {
                    errorTaValue_BACKUP.ClearValue(Border.BackgroundProperty);
                    text_TaValue_BACKUP.ClearValue(TextBox.BackgroundProperty);
                }
                else
                {
                    errorTaValue_BACKUP.Background = Brushes.Red;
                    text_TaValue_BACKUP.Background = Brushes.Transparent;
                    check = false;
                }

                if (!CheckSegmentUInt16(error_Sw1, text_Sw1))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_Sw2, text_Sw2))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_Sw3, text_Sw3))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_Sw4, text_Sw4))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_MaxTimeOut, text_MaxTimeOut))
                {
                    check = false;
                }

                if (!CheckSegmentUInt16(error_MaxTimeOut_BACKUP, text_MaxTimeOut_BACKUP))
                {
                    check = false;
                }

                // Saving needs only valid fields; sending and changing the password also need a
                // login.
                buttonSave.IsEnabled = check;
                buttonSend.IsEnabled = check && _isLogined;
                buttonChangePassword.IsEnabled = check && _isLogined;
            }
        }

        /// <summary>
        /// TextChanged handler: revalidates everything after any edit.
        /// </summary>
        private void Check(object sender, TextChangedEventArgs e)
        {
            CheckFields();
        }

        /// <summary>
        /// Loads an INI file chosen in the file dialog into the controls, using the given defaults
        /// for missing keys, then revalidates. Init-print and time-slot are stored one-based and
        /// clamped to positions 0–2: "1" gives 0, "5" gives 2, and "0" or unparsable text gives 0.
        /// Slot1 and Slot2 are stored zero-based and not clamped. Hex fields are uppercased.
        /// </summary>
        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = Constants.FILE_FILTER;
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                IniFile cfg = new IniFile(dlg.FileName);

                text_ServerIpAddr.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.SERVER_IP_ADDR, Constants.DEFAULT_SERVER_IP_ADDR);
                text_Param1.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.PARAM1, Constants.DEFAULT_VALUE);
                text_Param2.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.PARAM2, Constants.DEFAULT_VALUE);
                text_Param3.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.PARAM3, Constants.DEFAULT_VALUE);
                text_Param4.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.PARAM4, Constants.DEFAULT_VALUE);
                combobox_Realtime_current.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REALTIME_CURRENT, Constants.DEFAULT_REALTIME);
                combobox_ReportTime_current.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REPORT_TIME_CURRENT, Constants.DEFAULT_SELECTION);
                text_DeviceId_current.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.DEVICE_ID_CURRENT, Constants.DEFAULT_DEVICE_ID).ToUpper();
                // index is reused; each TryParse overwrites it, with 0 when parsing fails.
                int index = 0;
                int.TryParse(cfg.ReadValue(Constants.FILE_SECTION, FileKeys.INIT_PRINT_CURRENT, Constants.DEFAULT_SLOT), out index);
                comboBox_InitPrint_current.SelectedIndex = Math.Max(Math.Min(index - 1, 2), 0);
                int.TryParse(cfg.ReadValue(Constants.FILE_SECTION, FileKeys.SLOT1, Constants.DEFAULT_SLOT), out index);
                comboBox_Slot1.SelectedIndex = index;
                int.TryParse(cfg.ReadValue(Constants.FILE_SECTION, FileKeys.SLOT2, Constants.DEFAULT_SLOT), out index);
                comboBox_Slot2.SelectedIndex = index;
                int.TryParse(cfg.ReadValue(Constants.FILE_SECTION, FileKeys.TIME_SLOT, Constants.DEFAULT_SLOT), out index);
                combobox_TimeSlot.SelectedIndex = Math.Max(Math.Min(index - 1, 2), 0);
                combobox_Realtime_previous.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REALTIME_PREVIOUS, Constants.DEFAULT_REALTIME);
                combobox_ReportTime_previous.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REPORT_TIME_PREVIOUS, Constants.DEFAULT_SELECTION);
                text_DeviceId_previous.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.DEVICE_ID_PREVIOUS, Constants.DEFAULT_DEVICE_ID).ToUpper();
                int.TryParse(cfg.ReadValue(Constants.FILE_SECTION, FileKeys.INIT_PRINT_PREVIOUS, Constants.DEFAULT_INIT_PRINT), out index);
                comboBox_InitPrint_previous.SelectedIndex = Math.Max(Math.Min(index - 1, 2), 0);
                text_RECVPORT_NO.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.RECVPORT_NO, Constants.DEFAULT_VALUE);
                text_SENDPORT_NO.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.SENDPORT_NO, Constants.DEFAULT_PORT);
                comboBox_WirelessProtocol.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.WIRELESS_PROTOCOL, Constants.DEFAULT_PROTOCOL);
                text_GWEUI.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.GWEUI, Constants.DEFAULT_VALUE).ToUpper();
                text_MTU.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.MTU, Constants.DEFAULT_VALUE).ToUpper();
                combobox_ReportInterval.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REPORT_INTERVAL, Constants.DEFAULT_SELECTION);
                text_TaValue.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.TA_VALUE, Constants.DEFAULT_VALUE);
                combobox_Lcsatt.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.LCSATT, Constants.DEFAULT_SELECTION);
                // A value that matches no item leaves SelectedIndex at -1. The text is then set
                // again with CONFIG_ERROR appended, so the bad value stays visible.
                if (combobox_Lcsatt.SelectedIndex < 0)
                {
                    combobox_Lcsatt.Text =
                        cfg.ReadValue(Constants.FILE_SECTION, FileKeys.LCSATT, Constants.DEFAULT_SELECTION) + Constants.CONFIG_ERROR;
                }
                text_RECVPORT_NO_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.RECVPORT_NO_BACKUP, Constants.DEFAULT_VALUE);
                text_SENDPORT_NO_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.SENDPORT_NO_BACKUP, Constants.DEFAULT_PORT);
                comboBox_WirelessProtocol_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.WIRELESS_PROTOCOL_BACKUP, Constants.DEFAULT_PROTOCOL);
                text_GWEUI_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.GWEUI_BACKUP, Constants.DEFAULT_VALUE).ToUpper();
                text_MTU_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.MTU_BACKUP, Constants.DEFAULT_VALUE).ToUpper();
                combobox_ReportInterval_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.REPORT_INTERVAL_BACKUP, Constants.DEFAULT_SELECTION);
                text_TaValue_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.TA_VALUE_BACKUP, Constants.DEFAULT_VALUE);
                combobox_Lcsatt_BACKUP.Text = cfg.ReadValue(Constants.FILE_SECTION, FileKeys.LCSATT_BACKUP, Constants.DEFAULT_SELECTION);
                if (combobox_Lcsatt_BACKUP.SelectedIndex < 0)
                {
                    combobox_Lcsatt_BACKUP.Text =
                        cfg.ReadValue(Constants.FILE_SECTION, FileKeys.LCSATT_BACKUP, Constants.DEFAULT_SELECTION) + Constants.CONFIG_ERROR;
                }
                CheckFields();
            }
        }

        /// <summary>
        /// Writes the controls to an INI file under the same keys buttonOpen_Click reads.
        /// Init-print and time-slot are saved one-based (position 0 becomes 1), slots zero-based,
        /// and device IDs, GWEUI and MTU uppercased.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = Constants.FILE_FILTER;
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                IniFile cfg = new IniFile(dlg.FileName);

                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.SERVER_IP_ADDR, text_ServerIpAddr.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.PARAM1, text_Param1.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.PARAM2, text_Param2.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.PARAM3, text_Param3.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.PARAM4, text_Param4.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REALTIME_CURRENT, combobox_Realtime_current.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REPORT_TIME_CURRENT, combobox_ReportTime_current.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.DEVICE_ID_CURRENT, text_DeviceId_current.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.INIT_PRINT_CURRENT, string.Format(Constants.FORMAT_NUMBER, comboBox_InitPrint_current.SelectedIndex + 1));
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REALTIME_PREVIOUS, combobox_Realtime_previous.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REPORT_TIME_PREVIOUS, combobox_ReportTime_previous.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.DEVICE_ID_PREVIOUS, text_DeviceId_previous.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.INIT_PRINT_PREVIOUS, string.Format(Constants.FORMAT_NUMBER, comboBox_InitPrint_previous.SelectedIndex + 1));
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.SLOT1, string.Format(Constants.FORMAT_NUMBER, comboBox_Slot1.SelectedIndex));
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.SLOT2, string.Format(Constants.FORMAT_NUMBER, comboBox_Slot2.SelectedIndex));
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.TIME_SLOT, string.Format(Constants.FORMAT_NUMBER, combobox_TimeSlot.SelectedIndex + 1));

                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.RECVPORT_NO, text_RECVPORT_NO.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.SENDPORT_NO, text_SENDPORT_NO.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.WIRELESS_PROTOCOL, comboBox_WirelessProtocol.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.GWEUI, text_GWEUI.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.MTU, text_MTU.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REPORT_INTERVAL, combobox_ReportInterval.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.TA_VALUE, text_TaValue.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.LCSATT, combobox_Lcsatt.Text);

                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.RECVPORT_NO_BACKUP, text_RECVPORT_NO_BACKUP.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.SENDPORT_NO_BACKUP, text_SENDPORT_NO_BACKUP.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.WIRELESS_PROTOCOL_BACKUP, comboBox_WirelessProtocol_BACKUP.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.GWEUI_BACKUP, text_GWEUI_BACKUP.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.MTU_BACKUP, text_MTU_BACKUP.Text.ToUpper());
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.REPORT_INTERVAL_BACKUP, combobox_ReportInterval_BACKUP.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.TA_VALUE_BACKUP, text_TaValue_BACKUP.Text);
                cfg.WriteValue(Constants.FILE_SECTION, FileKeys.LCSATT_BACKUP, combobox_Lcsatt_BACKUP.Text);
            }
        }

        /// <summary>
        /// Disables Send at once so a second click cannot start another run, then writes the
        /// configuration on a worker; bw_SendConfig sets the final state.
        /// </summary>
        private void buttonSend_Click(object sender, RoutedEventArgs e)
        {
            buttonSend.IsEnabled = false;
            labelStatus.Text = Constants.ON_SENDING;
            labelStatus.Foreground = Brushes.Green;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_SendConfig);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Closes the connection and clears _running so the worker's loops end, then stops and
        /// closes the log window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_pConn != null)
            {
                m_pConn.Close();
                m_pConn = null;
            }
            _running = false;
            _logWindow.isRunning = false;
            _logWindow.Close();
        }

        private void menuItem_Log(object sender, RoutedEventArgs e)
        {
            _logWindow.Show();
        }

        /// <summary>
        /// The old and new passwords go to the device as one PASSWORD value joined by
        /// PASSWORD_SEPARATOR; the result is true only if the device answers OK.
        /// </summary>
        bool ChangePasswordRequest(string oldPassword, string newPassword)
        {
            return SendStatus(Fields.PASSWORD, oldPassword + Constants.PASSWORD_SEPARATOR + newPassword);
        }

        /// <summary>
        /// Runs as the change window closes. A null password sends nothing, and a rejected change
        /// shows a message. The close is never cancelled, and SendStatus blocks the UI for up to
        /// about 3 s.
        /// </summary>
        private void _passwordChangeWindow_Closing(object sender, CancelEventArgs e)
        {
            string oldPassword = _passwordChangeWindow.OldPassword;
            string newPassword = _passwordChangeWindow.NewPassword;
            if (oldPassword != null && newPassword != null)
            {
                if (!ChangePasswordRequest(oldPassword, newPassword))
                {
                    MessageBox.Show(Constants.PASSWORD_CHANGE_FAIL);
                }
            }
        }
        private void menuItem_ChangePassword(object sender, RoutedEventArgs e)
        {
            _passwordChangeWindow = new PasswordChangeWindow();
            _passwordChangeWindow.Closing += new CancelEventHandler(_passwordChangeWindow_Closing);
            _passwordChangeWindow.Topmost = true;
            _passwordChangeWindow.ShowDialog();
        }

        private void menuItem_language_system(object sender, RoutedEventArgs e)
        {
            // Uses the thread culture's two-letter name, uppercased, for example EN.
            SelectLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToUpper());
        }

        // Sets the language whose id equals languageId, or begins with it as a two-letter name
        // (EN: English); with no such id the language stays.
        void SelectLanguage(string languageId)
        {
            foreach (string id in LocalizationManager.GetLanguageIds())
            {
                // Every matching id is applied, so when several match, the last one wins, and each
                // match writes the registry.
                if (languageId.Equals(id) || languageId.Equals(id.Substring(0, 2).ToUpper()))
                {
                    SetLanguage(id);
                }
            }
        }

        /// <summary>
        /// Sends a command on the UI thread and waits, about 3 s at most, for an OK or error line.
        /// The outcome is not checked, and the command panel stays disabled only for that wait.
        /// </summary>
        void SendCommand(string command)
        {
            _isWaitingStatus = true;

            m_pConnHid.Send(command);

            panelCommands.IsEnabled = false;

            int count = 0;
            while (_isWaitingStatus)
            {
                System.Threading.Thread.Sleep(10);
                if (count++ >= 300)
                {
                    break;
                }
            }

            panelCommands.IsEnabled = true;
        }

        private void buttonRestart_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_RESTART);
        }
        private void buttonInit_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_INIT);
        }
        private void buttonCommand3_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_3);
        }
        private void buttonCommand4_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_4);
        }
        private void buttonCommand5_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_5);
        }
        private void buttonCommand6_Click(object sender, RoutedEventArgs e)
        {
            SendCommand(Constants.COMMAND_6);
        }

        /// <summary>
        /// Opens the current user's Constants.REGISTRY_KEY for writing, creating it if it cannot be
        /// opened. Exceptions from either step are swallowed, and if no key results, nothing is
        /// saved. With save false, the key is only opened or created.
        /// </summary>
        void SaveLanguage(bool save)
        {
            Microsoft.Win32.RegistryKey key = null;
            try
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.REGISTRY_KEY, true);
            }
            catch
            {
            }
            if (key == null)
            {
                try
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Constants.REGISTRY_KEY);
                }
                catch
                {
                }
            }
            if (key != null)
            {
                if (save)
                {
                    key.SetValue(Constants.REGISTRY_LANGUAGE, LocalizationManager.LanguageId, Microsoft.Win32.RegistryValueKind.String);
                }
                key.Close();
            }
        }

        /// <summary>
        /// SaveLanguage stores LocalizationManager.LanguageId as read after the change, so the
        /// saved value is whatever the manager then holds.
        /// </summary>
        void SetLanguage(string languageId)
        {
            LocalizationManager.LanguageId = languageId;
            SaveLanguage(true);
        }

        private void menuItem_language_1(object sender, RoutedEventArgs e)
        {
            SetLanguage(Constants.LANGUAGE_1);
            SaveLanguage(true);
        }
        private void menuItem_language_2(object sender, RoutedEventArgs e)
        {
            SetLanguage(Constants.LANGUAGE_2);
        }

        private void menuItem_language_3(object sender, RoutedEventArgs e)
        {
            SetLanguage(Constants.LANGUAGE_3);
        }

        /// <summary>
        /// Applies the saved language, or the thread culture's when none is saved, then loads the
        /// icon, logo and settings from embedded resources. Missing resources are skipped, and
        /// image decoding errors are swallowed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string languageId = null;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.REGISTRY_KEY);
            if (key != null)
            {
                try
                {
                    languageId = key.GetValue(Constants.REGISTRY_LANGUAGE) as string;
                }
                catch
                {
                }
                key.Close();
            }
            // A missing key and a non-string value both leave null and fall back to the culture.
            if (languageId == null)
            {
                languageId = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToUpper();
            }
            SelectLanguage(languageId);

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.RESOURCE_ICON))
            {
                if (stream != null)
                {
                    try
                    {
                        Icon = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.RESOURCE_LOGO))
            {
                if (stream != null)
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                        imageLogo.Source = image;
                        // The window and the debug border grow by the logo height beyond 33: a
                        // logo 60 units high adds 27, and a smaller logo shrinks them.
                        int offset = (int)image.Height - 33;
                        MaxHeight += offset;
                        Height += offset;
                        borderDebug.MaxHeight += offset;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Each line with exactly one '=' sets AppName, TableHeaderColor or DeviceType; other
            // lines and names are ignored. The color goes through ColorConverter, so "#FF0000" or
            // a named color works.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.RESOURCE_SETTINGS))
            {
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] pair = line.Split(new char[] { '=' });
                            if (pair.Length == 2)
                            {
                                if (pair[0].Equals(Constants.SETTING_APPNAME))
                                {
                                    AppName = pair[1];
                                }
                                else if (pair[0].Equals(Constants.SETTING_TABLEHEADERCOLOR))
                                {
                                    TableHeaderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(pair[1]));
                                }
                                else if (pair[0].Equals(Constants.SETTING_DEVICETYPE))
                                {
                                    DeviceType = pair[1];
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
