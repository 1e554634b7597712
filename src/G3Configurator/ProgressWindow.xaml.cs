using System.Windows;

namespace G3Configurator
{
    /// <summary>
    /// Shows the steps while settings are loaded from or sent to the device, one step a key.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(MainWindow owner, int count)
        {
            InitializeComponent();
            Owner = owner;
            progressBar.Maximum = count;
        }
    }
}
