/*
 * Gathers the program's fixed strings: its name and registry location, names of MainWindow's bound
 * properties, embedded resource names, the lines sent to the device and the endings of its
 * replies, settings-file names with fallback values, and status texts. Every member is a const
 * string, so each value is built into the code that uses it and nothing here holds state.
 */
namespace G3Configurator
{
    /// <summary>
    /// Fixed texts of the program: names, wire strings, defaults for opened files and status texts.
    /// </summary>
    static class Constants
    {
        /// <summary>
        /// A const can only copy another constant, so MainWindow.PRODUCT_NAME and
        /// MainWindow.REGISTRY_PATH must stay const for these two lines to compile.
        /// </summary>
        public const string APP_NAME = MainWindow.PRODUCT_NAME;
        public const string REGISTRY_KEY = MainWindow.REGISTRY_PATH;
        public const string REGISTRY_LANGUAGE = "Language";
        public const string DEVICE_TYPE = "G3";

        // Names of MainWindow's bound properties, raised when they change.
        public const string PROPERTY_APPNAME = nameof(MainWindow.AppName);
        /// <summary>
        /// nameof yields the bare member name, such as "AppVersion", and follows a rename of the
        /// property, so the names raised on change keep matching the bindings.
        /// </summary>
        public const string PROPERTY_APPVERSION = nameof(MainWindow.AppVersion);
        public const string PROPERTY_DEVICETYPE = nameof(MainWindow.DeviceType);
        public const string PROPERTY_TABLEHEADERCOLOR = nameof(MainWindow.TableHeaderColor);

        // Embedded branding resources and the keys of the settings resource.
        public const string RESOURCE_ICON = "G3Configurator.Resources.icon.png";
        /// <summary>
        /// A manifest resource name is the default namespace, then the folders, then the file name,
        /// joined by dots, so moving or renaming any of these three files changes the name that
        /// must be looked up.
        /// </summary>
        public const string RESOURCE_LOGO = "G3Configurator.Resources.logo.png";
        public const string RESOURCE_SETTINGS = "G3Configurator.Resources.settings.txt";
        public const string SETTING_APPNAME = "AppName";
        public const string SETTING_TABLEHEADERCOLOR = "TableHeaderColor";
        public const string SETTING_DEVICETYPE = "DeviceType";

        public const string LANGUAGE_1 = "Deutsch";
        public const string LANGUAGE_2 = "English";
        public const string LANGUAGE_3 = "Francais";

        public const string FORMAT_NUMBER = "{0}";
        public const string EQUAL = "=";

        // Lines sent to the device and the endings of its replies.
        public const string COMMAND_QUERY = "{0}?\r\n";
        /// <summary>
        /// With composite formatting, the key "CONFIG10_00" and the value "5" give
        /// "CONFIG10_00=5\r\n", and the query form with the key "SERIAL" gives "SERIAL?\r\n".
        /// </summary>
        public const string COMMAND_UPDATE = "{0}={1}\r\n";
        public const string COMMAND_CLOCK = "CLOCK\r\n";
        public const string COMMAND_RESTART = "RESTART\r\n";
        public const string COMMAND_INIT = "INIT\r\n";
        public const string COMMAND_3 = "COMMAND3\r\n";
        public const string COMMAND_4 = "COMMAND4\r\n";
        public const string COMMAND_5 = "COMMAND5\r\n";
        public const string COMMAND_6 = "COMMAND6\r\n";
        /// <summary>
        /// Both begin with CR LF, so they match OK or ERROR only when it stands on a line of its
        /// own after whatever came before.
        /// </summary>
        public const string REPLY_OK = "\r\nOK\r\n";
        public const string REPLY_ERROR = "\r\nERROR\r\n";
        public const string PASSWORD_SEPARATOR = ":";
        public const string DEFAULT_PASSWORD = "0000";

        // Settings files, and the values Open puts in a field that the file lacks.
        public const string FILE_SECTION = "Settings";
        public const string FILE_FILTER = "Settings (*.ini)|*.ini";
        public const string DEFAULT_VALUE = "00000000";
        public const string DEFAULT_SERVER_IP_ADDR = "000000000";
        public const string DEFAULT_DEVICE_ID = "00000000";
        public const string DEFAULT_PORT = "5000";
        public const string DEFAULT_PROTOCOL = "UDP";
        public const string DEFAULT_SELECTION = "0";
        public const string DEFAULT_REALTIME = "1 s";
        public const string DEFAULT_SLOT = "1";
        public const string DEFAULT_INIT_PRINT = "1";
        public const string CONFIG_ERROR = " ?";

        public const string ON_CONNECTING = "Connecting...";
        public const string CONNECTED = "Connected";
        public const string VERIFYING_DONE = "Verified";
        public const string VERIFYING_ERROR = "Verification failed";
        public const string ON_SENDING = "Sending...";
        public const string PASSWORD_CHANGE_FAIL = "The password was not changed.";
        public const string MODEM_NORMAL = "Normal";
        public const string MODEM_EXTRA = "Extra";
        public const string SERVER_MAIN = "Main";
        public const string SERVER_EXTRA = "Backup";
        public const string ON = "On";
        public const string OFF = "Off";
    }
}
