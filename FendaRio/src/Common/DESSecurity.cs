/*
 * Encrypts and decrypts strings with DES, turning UTF-8 text into Base64 ciphertext and back. The
 * key is the UTF-8 bytes of a string, and the IV is passed in by the caller. A round trip only
 * returns the original text when both calls get the same key and IV. Null or empty input gives
 * null; on failure encryption gives null, while decryption hands back its input.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FendaRio.Common
{
    public static class DESSecurity
    {
        public static string DESEncrypt( string encryptString, string encryptKey, byte[] vi)
        {
            if (string.IsNullOrEmpty( encryptString ))
            {
                return null;
            }
            else
            {
                // DES needs an 8-byte key, so the string must encode to exactly 8 UTF-8 bytes; 8
                // ASCII characters work, but one Chinese character takes 3. A wrong length throws,
                // which the catch turns into null.
                byte[] key = Encoding.UTF8.GetBytes( encryptKey );
                byte[] iv = vi;
                byte[] byteEncryption = Encoding.UTF8.GetBytes( encryptString );

                DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();

                using (MemoryStream stream = new MemoryStream())
                {
                    try
                    {
                        CryptoStream cryptoStream = new CryptoStream( stream, cryptoProvider.CreateEncryptor( key, iv ), CryptoStreamMode.Write );
                        cryptoStream.Write( byteEncryption, 0, byteEncryption.Length );
                        // The default PKCS7 padding fills to a whole 8-byte block: 3 bytes of text
                        // become 8 bytes, which is 12 Base64 characters; 8 bytes become 16, which
                        // is 24 characters.
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String( stream.ToArray() );
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }


        public static string DESDecrypt( string decryptString, string decryptKey, byte[] iv = null)
        {
            if (string.IsNullOrEmpty( decryptString ))
            {
                return null;
            }
            else
            {
                byte[] key = Encoding.UTF8.GetBytes( decryptKey );
				DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();

				try
				{
					byte[] byteDecryption = Convert.FromBase64String( decryptString );
					using (MemoryStream stream = new MemoryStream())
					{
						CryptoStream cryptoStream = new CryptoStream( stream, cryptoProvider.CreateDecryptor( key, iv ), CryptoStreamMode.Write );
						cryptoStream.Write( byteDecryption, 0, byteDecryption.Length );
						cryptoStream.FlushFinalBlock();
						return Encoding.UTF8.GetString( stream.ToArray() );
					}
                        
				}
				catch 
				{
                    return decryptString;                      //加密字段在线上环境逻辑为是明文，直接返回
				}
				
            }
        }
    }
}
