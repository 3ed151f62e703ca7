using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace GalvoVo
{
	/// <summary>
	/// a class which can encrypt and decrypt a string using AES
	/// </summary>
	public class PackageEncryptor
	{
		/// <summary>
		/// the salt used to derive the key and IV of the symmetric encryption
		/// </summary>
		public static string PASS = "REPLACE_WITH_SALT";

		/// <summary>
		/// the passphrase used to derive the key and IV of the symmetric encryption
		/// </summary>
		public static string inputKey = "REPLACE_WITH_KEY";

		/// <summary>
		/// this is the Encryption method
		/// this method will get the string input and produce a URI escaped base64 string
		/// EncryptString("hdwju5;dywn;udywnds") return = ".....${Base64String}"
		/// </summary>
		public static string EncryptString(string source)
		{
			// Null or empty input gives this message string rather than an exception, so the
			// caller always receives a string.
			if (string.IsNullOrEmpty(source)) {
				return "error: string is null or empty";
			}
			// Key and IV are derived from PASS and inputKey on every call, so decryption only
			// works while both hold the same values they had during encryption.
			var rijndaelProvider = GetRijndaelManagedProvider();

			// Create a encrytor to perform the stream transform.
			var encryptor = rijndaelProvider.CreateEncryptor(rijndaelProvider.Key, rijndaelProvider.IV);

			// Create the streams used for encryption.
			using (var msEncrypt = new MemoryStream())
			{
				// This inner block must close before ToArray so the CryptoStream writes its final
				// padded block into msEncrypt.
				using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				using (var swEncrypt = new StreamWriter(csEncrypt))
				{
					//Write all data to the stream.
					swEncrypt.Write(source);
				}

				string encrypted = Convert.ToBase64String (msEncrypt.ToArray ());
				// Escaping turns '+', '/' and '=' into %2B, %2F and %3D so the text can sit in a
				// URI; DecryptTargetString unescapes it first.
				return Uri.EscapeDataString(encrypted);
			}
		}

		/// <summary>
		/// this is the Decryption method
		/// this method will get the URI escaped base64 string
		/// DecryptTargetString("...xxx...655") 
		/// return = ";545ghdvyjdsjdgdfhdss;5sjdusjdsdl;sjdsels"
		/// </summary>
		public static string DecryptTargetString(string source)
		{
			if (string.IsNullOrEmpty(source)) {
				return "error: source string is null or empty";
			}

			// Unescaping has to come before the Base64 check, because escaped text contains '%',
			// which the pattern rejects.
			source = Uri.UnescapeDataString(source);

			// Input that passes this check but is not ciphertext for this key can still throw
			// while the stream is being read.
			if (!IsBase64String (source)) {
				return "error: source string is not Base64 encoded";
			}

			// Declare the string used to hold the decrypted text.
			string plaintext = string.Empty;
			var rijndaelProvider = GetRijndaelManagedProvider();

			// Create a decrytor to perform the stream transform.
			var decryptor = rijndaelProvider.CreateDecryptor(rijndaelProvider.Key, rijndaelProvider.IV);
			
			// Create the streams used for decryption.
			byte[] source_dec = Convert.FromBase64String (source);
			using (var msDecrypt = new MemoryStream(source_dec))
			{
				using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
				using (var srDecrypt = new StreamReader(csDecrypt))
				{
					// Read the decrypted bytes from the decrypting stream and place them in a string.
					plaintext = srDecrypt.ReadToEnd();
				}
			}
			return plaintext;
		}

		/// <summary>
		/// Gets the delimited strings.
		/// pass the delimited string from the decrypt, to parse out the delimited information
		/// </summary>
		/// <returns>The delimited strings.</returns>
		/// <param name="source">Source.</param>
		public static string[] GetDelimitedStrings(string source)
		{
			// Split keeps empty fields, so ";a;b" gives three elements, the first of them empty.
			return source.Split (';');
		}

		/// <summary>
		/// Gets the rijndael managed provider (AES.NET)
		/// </summary>
		/// <returns>The rijndael managed provider.</returns>
		private static RijndaelManaged GetRijndaelManagedProvider()
		{
			if (PASS == null)
			{
				throw new ArgumentNullException("pass");
			}
			// Rfc2898DeriveBytes throws if this salt is shorter than 8 bytes, and ASCII encoding
			// turns any non-ASCII character into '?'.
			byte[] bytesPass = Encoding.ASCII.GetBytes(PASS);

			var rijndaelProvider = new RijndaelManaged();

			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(inputKey, bytesPass);
			// The key is taken before the IV from the same derived stream. With the default
			// 256-bit key and 128-bit block, bytes 0–31 form the key and 32–47 the IV, so swapping
			// the two lines changes both.
			rijndaelProvider.Key = key.GetBytes (rijndaelProvider.KeySize / 8); 
			rijndaelProvider.IV = key.GetBytes (rijndaelProvider.BlockSize / 8);
			return rijndaelProvider;
		}

		/// <summary>
		/// Determines whether the string is a Base64 string
		/// </summary>
		/// <returns><c>true</c> if is Base64 string the specified base64String; otherwise, <c>false</c>.</returns>
		/// <param name="base64String">Base64 string.</param>
		private static bool IsBase64String(string base64String)
		{
			base64String = base64String.Trim();
			// Length must be a multiple of 4, so "QUJD" passes and "QUJ" fails. The pattern allows
			// only the Base64 alphabet followed by up to three '='.
			return (base64String.Length % 4 == 0) && Regex.IsMatch(base64String, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None); 
		}
	}
}
