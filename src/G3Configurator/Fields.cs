/*
 * Names the device's values by the exact text that goes into the query and update lines, so the
 * key CONFIG10_00 put into Constants.COMMAND_QUERY gives "CONFIG10_00?\r\n". Each constant's value
 * spells its own identifier, so changing a value changes what is sent on the wire while code still
 * refers to it by the old identifier. The class is only constants: it keeps no state and needs no
 * order of calls.
 */
namespace G3Configurator
{
    /// <summary>
    /// Keys of the device's values, as they go over the wire.
    /// </summary>
    static class Fields
    {
        /// <summary>
        /// PASSWORD and SERIAL stand apart from the numbered groups below and carry no group
        /// digits.
        /// </summary>
        public const string PASSWORD = "PASSWORD";
        public const string SERIAL = "SERIAL";

        /// <summary>
        /// Keys are grouped by the two digits after CONFIG and numbered from 00 without gaps: 14
        /// keys in group 10, 9 each in groups 11 and 12, and 6 in group 13.
        /// </summary>
        public const string CONFIG10_00 = "CONFIG10_00";
        public const string CONFIG10_01 = "CONFIG10_01";
        public const string CONFIG10_02 = "CONFIG10_02";
        public const string CONFIG10_03 = "CONFIG10_03";
        public const string CONFIG10_04 = "CONFIG10_04";
        public const string CONFIG10_05 = "CONFIG10_05";
        public const string CONFIG10_06 = "CONFIG10_06";
        public const string CONFIG10_07 = "CONFIG10_07";
        public const string CONFIG10_08 = "CONFIG10_08";
        public const string CONFIG10_09 = "CONFIG10_09";
        public const string CONFIG10_10 = "CONFIG10_10";
        public const string CONFIG10_11 = "CONFIG10_11";
        public const string CONFIG10_12 = "CONFIG10_12";
        public const string CONFIG10_13 = "CONFIG10_13";
        public const string CONFIG11_00 = "CONFIG11_00";
        public const string CONFIG11_01 = "CONFIG11_01";
        public const string CONFIG11_02 = "CONFIG11_02";
        public const string CONFIG11_03 = "CONFIG11_03";
        public const string CONFIG11_04 = "CONFIG11_04";
        public const string CONFIG11_05 = "CONFIG11_05";
        public const string CONFIG11_06 = "CONFIG11_06";
        public const string CONFIG11_07 = "CONFIG11_07";
        public const string CONFIG11_08 = "CONFIG11_08";
        public const string CONFIG12_00 = "CONFIG12_00";
        public const string CONFIG12_01 = "CONFIG12_01";
        public const string CONFIG12_02 = "CONFIG12_02";
        public const string CONFIG12_03 = "CONFIG12_03";
        public const string CONFIG12_04 = "CONFIG12_04";
        public const string CONFIG12_05 = "CONFIG12_05";
        public const string CONFIG12_06 = "CONFIG12_06";
        public const string CONFIG12_07 = "CONFIG12_07";
        public const string CONFIG12_08 = "CONFIG12_08";
        public const string CONFIG13_00 = "CONFIG13_00";
        public const string CONFIG13_01 = "CONFIG13_01";
        public const string CONFIG13_02 = "CONFIG13_02";
        public const string CONFIG13_03 = "CONFIG13_03";
        public const string CONFIG13_04 = "CONFIG13_04";
        public const string CONFIG13_05 = "CONFIG13_05";

        /// <summary>
        /// The DETAIL groups skip 17 and 18, and only groups 12 to 15 have a second key, 01.
        /// </summary>
        public const string DETAIL10_00 = "DETAIL10_00";
        public const string DETAIL11_00 = "DETAIL11_00";
        public const string DETAIL12_00 = "DETAIL12_00";
        public const string DETAIL12_01 = "DETAIL12_01";
        public const string DETAIL13_00 = "DETAIL13_00";
        public const string DETAIL13_01 = "DETAIL13_01";
        public const string DETAIL14_00 = "DETAIL14_00";
        public const string DETAIL14_01 = "DETAIL14_01";
        public const string DETAIL15_00 = "DETAIL15_00";
        public const string DETAIL15_01 = "DETAIL15_01";
        public const string DETAIL16_00 = "DETAIL16_00";
        public const string DETAIL19_00 = "DETAIL19_00";
    }
}
