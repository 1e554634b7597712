/*
 * Reads and writes keys of one INI file through the Win32 profile functions. Delete operations
 * pass null to the write call.
 */
using System.Runtime.InteropServices;
using System.Text;
namespace IniFiles {
class IniFile {
private string iniPath;
[DllImport("kernel32", EntryPoint="WritePrivateProfileString")]
private static extern long WritePrivateProfileString (string section, string key, string value, string filePath);
[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
private static extern int GetPrivateProfileString (string section, string key, string defaultValue, StringBuilder result, int size, string filePath);
public IniFile (string path) {
// Made absolute because the profile API looks for files without a full path in the Windows
// directory.
iniPath = new System.IO.FileInfo(path).FullName;
}
public string ReadValue (string section, string key, string defaultValue) {
// Values longer than 254 characters come back truncated.
StringBuilder result = new StringBuilder(255);
IniFile.GetPrivateProfileString(section, key, defaultValue, result, 255, iniPath);
return result.ToString();
}
public void WriteValue (string section, string key, string value) {
IniFile.WritePrivateProfileString(section, key, value, iniPath);
}
public void DeleteKey (string section, string key) {
// A null value removes the key.
WriteValue(section, key, null);
}
public void DeleteSection (string section) {
// A null key removes the whole section.
WriteValue(section, null, null);
}
}
}
