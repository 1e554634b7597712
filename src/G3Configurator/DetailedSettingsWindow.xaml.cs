using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Localization;
using System.Windows.Threading;

namespace G3Configurator
{
    /// <summary>
    /// Interaction logic for DetailedSettingsWindow.xaml
    /// </summary>
    public partial class DetailedSettingsWindow : Window
    {
		// While true, closing the window only hides it.
		public bool isRunning = true;
        public DetailedSettingsWindow()
        {
            InitializeComponent();
        }

		private void AssignConfigField()
		{

		}

		/// <summary>
		/// Hiding and cancelling keeps the instance and its entered values. Set isRunning to false
		/// first to let the window really close.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (isRunning)
			{
				this.Hide();
				e.Cancel = true;
			}
		}
		

		
		// Event handler when user input config field
		void ConfigField_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Runs on every text change in any of the five config text boxes.
			AssignConfigField();
		}
    }
}
