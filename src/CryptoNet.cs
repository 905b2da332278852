using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Network payload cipher: AES-256-CBC with PKCS7 padding, Base64 text; the key (32 chars) and IV
/// (16 chars) are used as their UTF-8 bytes.
/// </summary>
public static class CryptoNet
{
	public static string encrypt(string data, string key, string iv)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		using (Aes aes = Create(key, iv))
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
	}

	public static string decrypt(string data, string key, string iv)
	{
		byte[] bytes = Convert.FromBase64String(data);
		using (Aes aes = Create(key, iv))
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
	}

	static Aes Create(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}
}
