using UnityEngine;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Extension methods built on Rijndael with its default CBC mode and PKCS7 padding. All four
/// methods share the same key and IV, so the decrypt methods read what basicEncrypt writes.
/// </summary>
public static class Crypt
{
	// 256 bit key
	private static byte[] key = new byte[32];

	/// <summary>
	/// The decrypt methods must use the same IV as the encrypt method, so changing it makes
	/// existing encrypted data unreadable.
	/// </summary>
	private static byte[] iv ={ 0x0D, 0x3F, 0x4D, 0x96, 0x6E, 0x5A, 0xA6, 0xE3, 0x22, 0xE6, 0x12, 0x28, 0x2A, 0x2A, 0x67, 0x4E };

	public static byte[] basicEncrypt(this byte[] input)
	{
		RijndaelManaged myRijndael = new RijndaelManaged();       
		myRijndael.Key = key;
		myRijndael.IV = iv;
		
		// Create an encryptor to perform the stream transform.
		ICryptoTransform encryptor = myRijndael.CreateEncryptor(myRijndael.Key, myRijndael.IV);
		
		// Create the streams used for encryption.
		using (MemoryStream msEncrypt = new MemoryStream ())
		{
			using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
			{
				//Write all data to the stream.
				csEncrypt.Write(input, 0, input.Length);
				// Close writes the final padded block, so reading msEncrypt before it would lose
				// the tail. ToArray still works after the MemoryStream is closed.
				csEncrypt.Flush();
				csEncrypt.Close();
				return msEncrypt.ToArray();
			}
		}
	}
	
	public static byte[] basicDecrypt(this  byte[] input)
	{
		RijndaelManaged myRijndael = new RijndaelManaged();       
		myRijndael.Key = key;
		myRijndael.IV = iv;

		// Create a decrytor to perform the stream transform.
		ICryptoTransform decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV);

		// Create the streams used for decryption.
		using (MemoryStream msDecrypt = new MemoryStream (input))
		{
			using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
			{
				// Read the decrypted bytes from the decrypting stream
			 	byte[] buf = new byte[2048];
				MemoryStream ms = new MemoryStream();
				while(true)
				{
					// Loop until Read returns 0, because a short read does not mean the end of
					// data. Wrong or corrupt input throws CryptographicException when the padding
					// is checked.
					int read = csDecrypt.Read(buf, 0, 2048);
					if(read == 0)
					{
						break;
					}
					ms.Write(buf, 0, read);
				}
			 
				return ms.ToArray();	
			}
		}
		
	}

	/// <summary>
	/// Decrypts from the stream's current position to its end. Disposing the CryptoStream also
	/// closes the source stream.
	/// </summary>
	public static byte[] decryptToEnd(this Stream msDecrypt)
	{
		RijndaelManaged myRijndael = new RijndaelManaged();       
		myRijndael.Key = key;
		myRijndael.IV = iv;
		
		// Create a decrytor to perform the stream transform.
		ICryptoTransform decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV);
		
		// Create the streams used for decryption.
		
		using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
		{
			// Read the decrypted bytes from the decrypting stream
			byte[] buf = new byte[2048];
			MemoryStream ms = new MemoryStream();
			while(true)
			{
				int read = csDecrypt.Read(buf, 0, 2048);
				if(read == 0)
				{
					break;
				}
				ms.Write(buf, 0, read);
			}

			return ms.ToArray();			
		}
	}

	/// <summary>
	/// The caller owns the returned stream and must dispose it, which also closes the source
	/// stream.
	/// </summary>
	public static CryptoStream toDecryptionStream(this Stream msDecrypt)
	{
		RijndaelManaged myRijndael = new RijndaelManaged();       
		myRijndael.Key = key;
		myRijndael.IV = iv;
		
		// Create a decrytor to perform the stream transform.
		ICryptoTransform decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV);
		CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read);
		return csDecrypt;
	}
}
