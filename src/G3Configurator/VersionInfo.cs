/*
 * Holds the program's version text as one compile-time constant.
 */
namespace G3Configurator
{
    static class VersionInfo
    {
        public const string APP_VERSION = "1.0.0";
    }
}
