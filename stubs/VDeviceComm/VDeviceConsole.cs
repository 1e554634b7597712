// Stand-in for the device maker's library VDeviceComm, which can't be had here: only the members
// that the program calls.
using System;
using System.Text;
using System.Windows.Controls;

namespace VDeviceComm
{
    /// <summary>
    /// Shows what the device sends on a slot in a text box.
    /// </summary>
    public class VDeviceConsole
    {
        readonly TextBox _textBox;

        /// <summary>
        /// The third argument is not used here; the program passes null.
        /// </summary>
        public VDeviceConsole(IConnection connection, TextBox textBox, object options)
        {
            _textBox = textBox;
            connection.OnReceiveEvent += OnReceive;
        }

        void OnReceive(byte[] pData, int nCnt)
        {
            // Events come on the device's thread; the box is changed on its own.
            string text = Encoding.ASCII.GetString(pData, 0, nCnt);
            _textBox.Dispatcher.BeginInvoke(new Action(delegate
            {
                _textBox.AppendText(text);
                _textBox.ScrollToEnd();
            }));
        }
    }
}
