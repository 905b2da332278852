/*
 * Reads and writes key/value pairs in a Windows INI file through the kernel32 private-profile
 * functions. Every typed getter fetches the raw string and returns its default when the text is
 * empty or fails TryParse. Setters convert with ToString before writing. One StringBuilder is
 * reused for every read on an instance, so reads on the same object share that buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

public class IniFile
{
    [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string fullPathName);

    [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string section, string key, string value, string fullPathName);

    public IniFile(string fullPathName = "")
    {
        _fullPathName = fullPathName;
        // This capacity of 255 is the size passed to GetPrivateProfileString on every read, so
        // longer values come back truncated.
        _stringBuilder = new StringBuilder(255);
    }

    public string GetValue(string section, string key)
    {
        // Setting Length to zero keeps the capacity that the native call is told about.
        _stringBuilder.Length = 0;
        // A missing key or section yields the empty default, which the typed overloads treat as
        // absent.
        GetPrivateProfileString(section, key, string.Empty, _stringBuilder, _stringBuilder.Capacity, _fullPathName);
        return _stringBuilder.ToString();
    }

    /// <summary>
    /// Boolean.TryParse accepts "True" and "False" in any case, matching what SetValue(bool)
    /// writes.
    /// </summary>
    public bool GetValue(string section, string key, bool defaultValue)
    {
        string value = GetValue(section, key);

        if (string.IsNullOrEmpty(value)) {
            return defaultValue;
        }

        bool returnValue = defaultValue;
        // TryParse sets its out value to false when it fails, so the default has to be restored;
        // the int and float overloads below do the same.
        if (!Boolean.TryParse(value, out returnValue)) {
            returnValue = defaultValue;
        }

        return returnValue;
    }

    public int GetValue(string section, string key, int defaultValue)
    {
        string value = GetValue(section, key);
 
        if (string.IsNullOrEmpty(value)) {
            return defaultValue;
        }
 
        int returnValue = defaultValue;
        if (!int.TryParse(value, out returnValue)) {
            returnValue = defaultValue;
        }

        return returnValue;
    }

    public float GetValue(string section, string key, float defaultValue)
    {
        string value = GetValue(section, key);
 
        if (string.IsNullOrEmpty(value)) {
            return defaultValue;
        }

        float returnValue = defaultValue;
        if (!float.TryParse(value, out returnValue)) {
            returnValue = defaultValue;
        }

        return returnValue;
    }

    /// <summary>
    /// WritePrivateProfileString creates the file or the section when it does not exist yet.
    /// </summary>
    public void SetValue(string section, string key, string value)
    {
        WritePrivateProfileString(section, key, value, _fullPathName);
    }

    public void SetValue(string section, string key, int value)
    {
        SetValue(section, key, value.ToString());
    }

    public void SetValue(string section, string key, float value)
    {
        SetValue(section, key, value.ToString());
    }

    public void SetValue(string section, string key, bool value)
    {
        SetValue(section, key, value.ToString());
    }

    protected string _fullPathName;
    protected StringBuilder _stringBuilder;
}
