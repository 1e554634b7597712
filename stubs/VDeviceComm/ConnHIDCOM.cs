// Stand-in for the device maker's library VDeviceComm, which can't be had here: the HID link is a
// simulated device.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace VDeviceComm
{
    /// <summary>
    /// The link to a simulated device. There is one device a process: its values, the password
    /// among them, start from device.txt next to the program and outlive every connection.
    /// Slot 6 takes settings and commands, slot 4 the clock and carries the status, slot 3 shows a
    /// line for each command line handled.
    /// </summary>
    public class ConnHIDCOM : Connection
    {
        // The wire, as the program writes it.
        const string LINE_END = "\r\n";
        const string STATUS_END = "\n";
        const string REPLY_OK = "\r\nOK\r\n";
        const string REPLY_ERROR = "\r\nERROR\r\n";
        const string QUERY = "?";
        const char ASSIGN = '=';
        const char PASSWORD_SEPARATOR = ':';
        const string PASSWORD = "PASSWORD";
        const string STATUS_PREFIX = "DETAIL";
        const string CLOCK = "CLOCK";
        const string RESTART = "RESTART";
        const string INIT = "INIT";
        const int SLOT_DEBUG = 3;
        const int SLOT_LOG = 4;
        const int SLOT_SETTINGS = 6;
        // Milliseconds before an answer: it never comes within the sender's own call.
        const int REPLY_DELAY = 20;
        const int CLOCK_PERIOD = 1000;

        static readonly object _device = new object();
        static Dictionary<string, string> _values = LoadSeed();

        readonly List<ChildSlot> _children = new List<ChildSlot>();
        Timer _clock = null;
        bool _isOpen = false;

        public override bool IsOpen
        {
            get { return _isOpen; }
        }

        public override void Open()
        {
            _isOpen = true;
        }

        public override void Close()
        {
            _isOpen = false;
            lock (_children)
            {
                if (_clock != null)
                {
                    _clock.Dispose();
                    _clock = null;
                }
            }
        }

        public override IConnection AddChildSlot(int slot)
        {
            ChildSlot child = new ChildSlot(this, slot);
            lock (_children)
            {
                _children.Add(child);
            }
            return child;
        }

        static Dictionary<string, string> LoadSeed()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string path = Path.Combine(Path.GetDirectoryName(typeof(ConnHIDCOM).Assembly.Location), "device.txt");
            foreach (string line in File.ReadAllLines(path))
            {
                int pos = line.IndexOf(ASSIGN);
                if (pos > 0)
                {
                    values[line.Substring(0, pos)] = line.Substring(pos + 1);
                }
            }
            return values;
        }

        internal void Receive(int slot, string data)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(REPLY_DELAY);
                Handle(slot, data.TrimEnd('\r', '\n'));
            });
        }

        void Handle(int slot, string line)
        {
            string reply = null;
            if (slot == SLOT_SETTINGS)
            {
                reply = Answer(line);
                Deliver(SLOT_SETTINGS, reply);
            }
            else if (slot == SLOT_LOG && line == CLOCK)
            {
                lock (_children)
                {
                    if (_isOpen && _clock == null)
                    {
                        _clock = new Timer(SendStatus, null, CLOCK_PERIOD, CLOCK_PERIOD);
                    }
                }
            }
            else
            {
                return;
            }
            // Values are left out of the debug line, so a password never shows there.
            int pos = line.IndexOf(ASSIGN);
            Deliver(SLOT_DEBUG, (pos > 0 ? line.Substring(0, pos + 1) : line) + (reply == REPLY_ERROR ? " ERROR" : "") + LINE_END);
            if (slot == SLOT_SETTINGS && line == RESTART)
            {
                // The device restarts: the program sees the link drop and connects again.
                Close();
            }
        }

        static string Answer(string line)
        {
            lock (_device)
            {
                string value;
                int pos = line.IndexOf(ASSIGN);
                if (pos < 0 && line.EndsWith(QUERY))
                {
                    string key = line.Substring(0, line.Length - QUERY.Length);
                    return key != PASSWORD && _values.TryGetValue(key, out value) ? key + ASSIGN + value + REPLY_OK : REPLY_ERROR;
                }
                if (pos > 0)
                {
                    string key = line.Substring(0, pos);
                    value = line.Substring(pos + 1);
                    if (key == PASSWORD)
                    {
                        // Either the password to log in, or old and new password to change it.
                        int separator = value.IndexOf(PASSWORD_SEPARATOR);
                        string given = separator < 0 ? value : value.Substring(0, separator);
                        if (given != _values[PASSWORD])
                        {
                            return REPLY_ERROR;
                        }
                        if (separator >= 0)
                        {
                            _values[PASSWORD] = value.Substring(separator + 1);
                        }
                        return REPLY_OK;
                    }
                    _values[key] = value;
                    return REPLY_OK;
                }
                if (line == INIT)
                {
                    _values = LoadSeed();
                }
                return REPLY_OK;
            }
        }

        void SendStatus(object state)
        {
            List<string> lines = new List<string>();
            lock (_device)
            {
                foreach (KeyValuePair<string, string> pair in _values)
                {
                    if (pair.Key.StartsWith(STATUS_PREFIX))
                    {
                        lines.Add(pair.Key + ASSIGN + pair.Value + STATUS_END);
                    }
                }
            }
            foreach (string line in lines)
            {
                Deliver(SLOT_LOG, line);
            }
        }

        void Deliver(int slot, string text)
        {
            if (!_isOpen)
            {
                return;
            }
            byte[] data = Encoding.ASCII.GetBytes(text);
            ChildSlot[] children;
            lock (_children)
            {
                children = _children.ToArray();
            }
            foreach (ChildSlot child in children)
            {
                if (child.Slot == slot)
                {
                    child.Raise(data);
                }
            }
        }

        sealed class ChildSlot : IConnection
        {
            readonly ConnHIDCOM _owner;
            internal readonly int Slot;

            internal ChildSlot(ConnHIDCOM owner, int slot)
            {
                _owner = owner;
                Slot = slot;
            }

            public event EventDefinitions.OnReceive OnReceiveEvent;

            public void Send(string data)
            {
                _owner.Receive(Slot, data);
            }

            internal void Raise(byte[] data)
            {
                EventDefinitions.OnReceive handler = OnReceiveEvent;
                if (handler != null)
                {
                    handler(data, data.Length);
                }
            }
        }
    }
}
