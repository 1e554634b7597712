using System.Windows;

namespace G3Configurator
{
    /// <summary>
    /// Asks for the old and the new device password.
    /// </summary>
    public partial class PasswordChangeWindow : Window
    {
        public PasswordChangeWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set on OK; both stay null after Cancel or closing the window.
        /// </summary>
        public string OldPassword { get; private set; }
        public string NewPassword { get; private set; }

        void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            OldPassword = oldPasswordBox.Password;
            NewPassword = newPasswordBox.Password;
            Close();
        }
    }
}
