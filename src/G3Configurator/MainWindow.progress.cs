/*
 * Runs the send-configuration job on a BackgroundWorker and drives the progress window.
 * bw_SendConfig calls SendConfig off the UI thread and then marshals the result to the status
 * label and the Send button. The ProgressWindow_ helpers must run on the UI thread and be called
 * in Start, PerformStep, Close order; Start passes the config key count to the window.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace G3Configurator
{
    partial class MainWindow
    {
        void bw_SendConfig(object sender, DoWorkEventArgs e)
        {
            bool restarted = SendConfig();
            Dispatcher.Invoke(new Action(delegate
            {
                if (restarted)
                {
                    labelStatus.Text = Constants.VERIFYING_DONE;
                    labelStatus.Foreground = Brushes.Green;
                    buttonSend.IsEnabled = _isLogined;
                }
                else
                {
                    labelStatus.Text = Constants.VERIFYING_ERROR;
                    labelStatus.Foreground = Brushes.Red;
                    buttonSend.IsEnabled = false;
                }
            }));
        }

        void ProgressWindow_Start()
        {
            _progressWindow = new ProgressWindow(this, _configFields.Keys.Count);
            _progressWindow.Show();
        }

        void ProgressWindow_PerformStep()
        {
            _progressWindow.progressBar.Value++;
        }

        void ProgressWindow_Close()
        {
            _progressWindow.Close();
        }
    }
}
