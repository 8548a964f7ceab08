using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AD_Users
{
	/// <summary>
	/// Encrypts the credentials that are kept in the registry. The key is derived from the given
	/// password; the result is base64 text holding a random IV followed by the AES cipher text.
	/// </summary>
	public class EncDec
	{
		private static readonly byte[] salt = Encoding.ASCII.GetBytes("AD_Users.EncDec");

		private static SymmetricAlgorithm createAlgorithm(string password)
		{
			SymmetricAlgorithm aes = Rijndael.Create();
			aes.Key = new Rfc2898DeriveBytes(password, salt, 1000).GetBytes(32);
			return aes;
		}

		public static string Encrypt(string clear, string password)
		{
			using (SymmetricAlgorithm aes = createAlgorithm(password))
			{
				aes.GenerateIV();
				MemoryStream memoryStream = new MemoryStream();
				memoryStream.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(clear);
					cryptoStream.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(memoryStream.ToArray());
			}
		}

		public static string Decrypt(string cipher, string password)
		{
			byte[] data = Convert.FromBase64String(cipher);
			using (SymmetricAlgorithm aes = createAlgorithm(password))
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				using (CryptoStream cryptoStream = new CryptoStream(new MemoryStream(data, iv.Length, data.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read))
				using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
