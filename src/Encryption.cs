/*
 * Encrypts and decrypts strings with TripleDES, using one provider set up in the static
 * constructor with a fixed key, a fixed IV and zero padding. Encrypt turns UTF-8 text into Base64
 * ciphertext and Decrypt reverses it; both return null on a CryptographicException. Because key
 * and IV never change, equal inputs always give equal ciphertext, and EncryptPlayerPrefs relies on
 * that to find entries by key.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
 
public class Encryption
{
    /// <summary>
    /// Eight bytes, the TripleDES block size, which an IV must match.
    /// </summary>
    private static byte[] _iv = { 11, 28, 37, 198, 101, 201, 88, 76 };
    /// <summary>
    /// TripleDES accepts only a 16- or 24-byte key, so the ASCII length of this string decides
    /// whether the static constructor succeeds.
    /// </summary>
    private static byte[] _key = Encoding.ASCII.GetBytes("REPLACE_WITH_24_BYTE_KEY");
 
    private static TripleDESCryptoServiceProvider _tripleSP = null;
 
    static Encryption()
    {
        _tripleSP = new TripleDESCryptoServiceProvider();
        _tripleSP.Key = _key;
        _tripleSP.IV = _iv;
        // Zero padding fills the plaintext out to a multiple of 8 bytes with zero bytes and stores
        // no length; for example, 5 UTF-8 bytes become one 8-byte block ending in three zeros.
        _tripleSP.Padding = PaddingMode.Zeros;
    }
 
    public static string Encrypt(string source)
    {
        try
        {
            byte[] input = Encoding.UTF8.GetBytes(source);
            byte[] output = null;
 
            using (MemoryStream ms = new MemoryStream())
            using (ICryptoTransform encryptor = _tripleSP.CreateEncryptor(_tripleSP.Key, _tripleSP.IV))
            using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                cs.Write(input, 0, input.Length);
                // FlushFinalBlock pads and writes the last block; reading ms before this call
                // would leave out the final partial block.
                cs.FlushFinalBlock();
                output = ms.ToArray();
            }
 
            return Convert.ToBase64String(output, 0, output.Length);
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
 
    public static string Decrypt(string source)
    {
        try
        {
            byte[] input = Convert.FromBase64String(source);
            string output = string.Empty;
 
            using (MemoryStream ms = new MemoryStream(input, 0, input.Length))
            using (ICryptoTransform decryptor = _tripleSP.CreateDecryptor(_tripleSP.Key, _tripleSP.IV))
            using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
            using (StreamReader sr = new StreamReader(cs))
            {
                // Zero padding fills the last block with '\0', which is trimmed off.
                output = sr.ReadToEnd().TrimEnd('\0');
            }
 
            return output;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
