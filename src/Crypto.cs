/*
 * Converts strings to and from Base64 text using DES in ECB mode with PKCS7 padding. Both methods
 * build the provider with the same mode, padding and key, so Decrypt reverses Encrypt only while
 * these settings match.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using UnityEngine.SceneManagement;
using TMPro;
using CodeStage.AntiCheat.Storage;

public class Crypto : MonoBehaviour
{
	public static string Decrypt(string encryptedString)
	{
        // A fresh provider is created on every call, and no state is kept between calls.
        DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
        cryptic.Mode = CipherMode.ECB;
        cryptic.Padding = PaddingMode.PKCS7;
        cryptic.Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
		
        // Base64 text is decoded first; malformed input throws FormatException before any
        // decryption happens.
        using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(encryptedString)))
        {
            using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptic.CreateDecryptor(), CryptoStreamMode.Read))
            {
                // The plaintext is read back as ASCII.
                using (StreamReader reader = new StreamReader(cryptoStream, Encoding.ASCII))
                {
                    return reader.ReadToEnd();
                }
            }
        }
	}
	
	public static string Encrypt(string decryptedString)
	{
        DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
        cryptic.Mode = CipherMode.ECB;
        cryptic.Padding = PaddingMode.PKCS7;
        cryptic.Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
		
        using (MemoryStream memStream = new MemoryStream())
        {
            using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptic.CreateEncryptor(), CryptoStreamMode.Write))
            {
                // Encryption takes the string's bytes in Encoding.Default, and the cipher pads
                // them to full 8-byte blocks.
                byte[] clearBytes = System.Text.Encoding.Default.GetBytes(decryptedString);
                cryptoStream.Write(clearBytes, 0, clearBytes.Length);
                // The padded final block is written only by FlushFinalBlock, so it must run before
                // the stream is copied to an array; without it the output would be short by the
                // last block.
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memStream.ToArray());
            }
        }
	}
}
