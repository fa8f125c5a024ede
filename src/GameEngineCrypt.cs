/*
 * Encrypts UTF-8 text to bytes and back with Rijndael in ECB mode and PKCS7 padding, using the
 * UTF-8 bytes of the key string as the key, so decrypt only recovers text encrypted with the same
 * key. The Base64 helpers work on ASCII text and are independent of the cipher.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Text;


[PrefabAttribute]
public class GameEngineCrypt : GameEngineSingleton<GameEngineCrypt>
{
	public byte[] encrypt(string toEncrypt, string key)
	{
		try
		{
			byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
			byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

			RijndaelManaged rDel = new RijndaelManaged();
			// The key's UTF-8 byte length must be a valid Rijndael key size, such as 16, 24 or 32.
			// Any other length throws here, and the catch makes the method return null.
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;
			ICryptoTransform cTransform = rDel.CreateEncryptor();

			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			return resultArray;
		}
		catch
		{
		}
		return null;
	}

	public string decrypt(byte[] toEncryptArray, string key)
	{
		try
		{
			byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);

			RijndaelManaged rDel = new RijndaelManaged();
			rDel.Key = keyArray;

			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = rDel.CreateDecryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
			return UTF8Encoding.UTF8.GetString(resultArray);
		}
		catch
		{
		}
		return null;
	}

	public string ToBase64(String asciiText) {
		// ASCII encoding replaces characters outside 0-127 with '?', so non-ASCII text does not
		// round-trip.
		byte[] buffer = System.Text.Encoding.ASCII.GetBytes(asciiText);
		return System.Convert.ToBase64String (buffer);
	}

	public string FromBase64(String base64Text) {
		byte[] resultArray = System.Convert.FromBase64String(base64Text);
		return System.Text.Encoding.ASCII.GetString(resultArray);
	}

}
