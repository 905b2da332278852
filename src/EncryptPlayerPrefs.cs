/*
 * Stores values in Unity PlayerPrefs with both the key and the value passed through
 * Encryption.Encrypt, so each entry is Base64 ciphertext stored under a Base64 ciphertext name.
 * Every setter turns its value into a string with ToString, or into comma-joined text for arrays,
 * and then calls SetData<T>. Every getter goes through GetData(string), which encrypts the plain
 * key again to find the entry, decrypts it, and parses the text back. Because Encrypt uses a fixed
 * key and IV, the same plain key always maps to the same stored name. A missing entry, an empty
 * stored string, or text that fails to parse gives the caller's default.
 */
using System;
using UnityEngine;

public class EncryptPlayerPrefs
{
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
 
    /// <summary>
    /// Both the key and the value must encrypt to a non-null result, and the key to a non-empty
    /// one; otherwise nothing is written and any earlier entry under that key stays as it was.
    /// </summary>
    public static void SetData<T>(string key, T value)
    {
        string encryptKey = Encryption.Encrypt(key);

        if (encryptKey == null || encryptKey.Length <= 0)
        {
            return;
        }

        // A bool is stored as "True" or "False", which bool.Parse in GetBool accepts; an enum is
        // stored as its member name, which GetData<T> parses back.
        string encryptValue = Encryption.Encrypt(value.ToString());

        if (encryptValue == null)
        {
            return;
        }

        PlayerPrefs.SetString(encryptKey, encryptValue);
    }
 
    public static void SetData(string key, float value)
    {
        SetData<float>(key, value);
    }
 
    public static void SetData(string key, int value)
    {
        SetData<int>(key, value);
    }
 
    public static void SetData(string key, long value)
    {
        SetData<long>(key, value);
    }
 
    public static void SetData(string key, bool value)
    {
        SetData<bool>(key, value);
    }
 
    public static void SetData(string key, string value)
    {
        SetData<string>(key, value);
    }
 
    /// <summary>
    /// A null or empty array removes the key instead of storing empty text, so GetIntArray later
    /// finds no entry; for example, {1,2,3} is stored as the encrypted form of its comma-joined
    /// text from Util.FromArrayToString.
    /// </summary>
    public static void SetData(string key, int[] values)
    {
        if (values == null || values.Length <= 0)
        {
            DeleteKey(key);
            return;
        }
 
        SetData<string>(key, Util.FromArrayToString<int>(values, ","));
    }
 
    /// <summary>
    /// The key is encrypted exactly as SetData does it; any difference would miss the stored name.
    /// </summary>
    public static void DeleteKey(string key)
    {
        string encryptKey = Encryption.Encrypt(key);

        if (encryptKey == null || encryptKey.Length <= 0)
        {
            return;
        }

        PlayerPrefs.DeleteKey(encryptKey);
    }
 
    /// <summary>
    /// Returns null when the key cannot be encrypted, when the entry is absent (GetString hands
    /// back the null default), or when the stored text is empty; Decrypt can also return null on a
    /// CryptographicException.
    /// </summary>
    public static string GetData(string key)
    {
        string encryptKey = Encryption.Encrypt(key);

        if (encryptKey == null || encryptKey.Length <= 0)
        {
            return null;
        }

        string encryptValue = PlayerPrefs.GetString(encryptKey, null);

        if (encryptValue == null || encryptValue.Length <= 0)
        {
            return null;
        }

        return Encryption.Decrypt(encryptValue);
    }
 
    /// <summary>
    /// The numeric and bool getters all follow this pattern: null from GetData, or any exception
    /// from Parse, returns defaultValue instead of propagating.
    /// </summary>
    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        string encryptValue = GetData(key);
 
        if (encryptValue == null)
        {
            return defaultValue;
        }
 
        float returnValue;
 
        try
        {
            returnValue = float.Parse(encryptValue);
        }
        catch (Exception e)
        {
            return defaultValue;
        }
 
        return returnValue;
    }
 
    public static int GetInt(string key, int defaultValue = 0)
    {
        string encryptValue = GetData(key);
 
        if (encryptValue == null)
        {
            return defaultValue;
        }
 
        int returnValue;
 
        try
        {
            returnValue = int.Parse(encryptValue);
        }
        catch (Exception e)
        {
            return defaultValue;
        }
 
        return returnValue;
    }
 
    public static long GetInt64(string key, long defaultValue = 0)
    {
        string encryptValue = GetData(key);
 
        if (encryptValue == null)
        {
            return defaultValue;
        }
 
        long returnValue;
 
        try
        {
            returnValue = long.Parse(encryptValue);
        }
        catch (Exception e)
        {
            return defaultValue;
        }
 
        return returnValue;
    }

    /// <summary>
    /// A value outside 0 to 255, such as a stored "300", fails byte.Parse and gives defaultValue.
    /// </summary>
    public static byte GetByte(string key, byte defaultValue = 0)
    {
        string encryptValue = GetData(key);

        if (encryptValue == null)
        {
            return defaultValue;
        }

        byte returnValue;

        try
        {
            returnValue = byte.Parse(encryptValue);
        }
        catch (Exception e)
        {
            return defaultValue;
        }

        return returnValue;
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        string encryptValue = GetData(key);
 
        if (encryptValue == null)
        {
            return defaultValue;
        }
 
        bool returnValue;
 
        try
        {
            returnValue = bool.Parse(encryptValue);
        }
        catch (Exception e)
        {
            return defaultValue;
        }
 
        return returnValue;
    }
 
    /// <summary>
    /// Nothing is parsed here, so any non-null decrypted text comes back as it is, including text
    /// that a numeric setter wrote.
    /// </summary>
    public static string GetString(string key, string defaultValue = "")
    {
        string encryptValue = GetData(key);

        if (encryptValue == null)
        {
            return defaultValue;
        } else
        {
            return encryptValue;
        }
    }

    /// <summary>
    /// No null check happens here; for a missing key, null goes straight to Util.GetIntArray.
    /// </summary>
    public static int[] GetIntArray(string key)
    {
        string encryptValue = GetData(key);
        int[] values = Util.GetIntArray(encryptValue, ',');

        return values;
    }

    /// <summary>
    /// The tab default differs from the comma that SetData(int[]) uses, so the stored text must
    /// already be joined with whichever delimiter is passed here.
    /// </summary>
    public static string[] GetStringArray(string key, char delimiter = '\t')
    {
        string encryptValue = GetData(key);
        string[] values = Util.GetStringArray(encryptValue, delimiter);

        return values;
    }

    /// <summary>
    /// Parses the stored text as a member name of T, ignoring case; for example, "idle" matches a
    /// member named Idle. Any failure, including T not being an enum, leaves defaultValue in place.
    /// </summary>
    public static T GetData<T>(string key, T defaultValue)
    {
        // The empty default lets a missing entry and an empty entry fall into the single check
        // below.
        string encryptValue = GetString(key, string.Empty);
        T returnValue = defaultValue;
 
        if (string.IsNullOrEmpty(encryptValue)) {
            return returnValue;
        }
 
        try {
            returnValue = (T)Enum.Parse(typeof(T), encryptValue, true);
        }
        catch (Exception) {
        }
 
        return returnValue;
    }
}
