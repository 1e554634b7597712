using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Localization;
using System.Windows.Threading;

namespace G3Configurator
{
    /// <summary>
    /// Interaction logic for DetailedLogWindow.xaml
    /// </summary>
    public partial class DetailedLogWindow : Window
    {

		// While true, closing the window only hides it.
		public bool isRunning = true;
        public DetailedLogWindow()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Hiding and cancelling keeps the instance reusable. Set isRunning to false first to let
		/// the window really close.
		/// </summary>
		void OnClosing(object sender, CancelEventArgs e)
		{
			if (isRunning)
			{
				this.Hide();
				e.Cancel = true;
			}
		}
    }
}
