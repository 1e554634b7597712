/*
 * Names the entries of a saved settings file, which use names of their own rather than the
 * device's keys in Fields. Each value spells its own identifier, and a changed value no longer
 * finds the entries that files saved earlier wrote under the old name. The class is only constants
 * and holds no state.
 */
namespace G3Configurator
{
    /// <summary>
    /// Key names in the settings file's section.
    /// </summary>
    static class FileKeys
    {
        public const string SERVER_IP_ADDR = "SERVER_IP_ADDR";
        public const string PARAM1 = "PARAM1";
        public const string PARAM2 = "PARAM2";
        public const string PARAM3 = "PARAM3";
        public const string PARAM4 = "PARAM4";
        /// <summary>
        /// REALTIME, REPORT_TIME, DEVICE_ID and INIT_PRINT each come as a CURRENT entry and a
        /// PREVIOUS entry.
        /// </summary>
        public const string REALTIME_CURRENT = "REALTIME_CURRENT";
        public const string REPORT_TIME_CURRENT = "REPORT_TIME_CURRENT";
        public const string DEVICE_ID_CURRENT = "DEVICE_ID_CURRENT";
        public const string INIT_PRINT_CURRENT = "INIT_PRINT_CURRENT";
        public const string REALTIME_PREVIOUS = "REALTIME_PREVIOUS";
        public const string REPORT_TIME_PREVIOUS = "REPORT_TIME_PREVIOUS";
        public const string DEVICE_ID_PREVIOUS = "DEVICE_ID_PREVIOUS";
        public const string INIT_PRINT_PREVIOUS = "INIT_PRINT_PREVIOUS";
        public const string SLOT1 = "SLOT1";
        public const string SLOT2 = "SLOT2";
        public const string TIME_SLOT = "TIME_SLOT";
        public const string RECVPORT_NO = "RECVPORT_NO";
        public const string SENDPORT_NO = "SENDPORT_NO";
        public const string WIRELESS_PROTOCOL = "WIRELESS_PROTOCOL";
        public const string GWEUI = "GWEUI";
        public const string MTU = "MTU";
        public const string REPORT_INTERVAL = "REPORT_INTERVAL";
        public const string TA_VALUE = "TA_VALUE";
        public const string LCSATT = "LCSATT";
        /// <summary>
        /// Each of the eight keys from RECVPORT_NO to LCSATT has a twin with the suffix _BACKUP,
        /// listed in the same order.
        /// </summary>
        public const string RECVPORT_NO_BACKUP = "RECVPORT_NO_BACKUP";
        public const string SENDPORT_NO_BACKUP = "SENDPORT_NO_BACKUP";
        public const string WIRELESS_PROTOCOL_BACKUP = "WIRELESS_PROTOCOL_BACKUP";
        public const string GWEUI_BACKUP = "GWEUI_BACKUP";
        public const string MTU_BACKUP = "MTU_BACKUP";
        public const string REPORT_INTERVAL_BACKUP = "REPORT_INTERVAL_BACKUP";
        public const string TA_VALUE_BACKUP = "TA_VALUE_BACKUP";
        public const string LCSATT_BACKUP = "LCSATT_BACKUP";
    }
}
