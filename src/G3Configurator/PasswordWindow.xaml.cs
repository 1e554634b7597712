using System.Windows;

namespace G3Configurator
{
    /// <summary>
    /// Asks for the device password.
    /// </summary>
    public partial class PasswordWindow : Window
    {
        public PasswordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entered password after OK; null after Cancel or closing the window.
        /// </summary>
        public string Password { get; private set; }

        void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            Password = passwordBox.Password;
            Close();
        }
    }
}
