/*
 * Provides DES and Triple DES encryption of UTF-8 text to Base64 and back, salted and plain MD5
 * text hashes, and an MD5 digest of a file, all as static methods. The DES pair reads the shared
 * static key, while the Triple DES pair takes its key on each call. Text encrypted with DesEncrypt
 * decrypts only while Key still holds the same first eight characters.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;

namespace RecordLibrary
{
    public class EncryptionDecryptionHelper
    {
        /// <summary>
        /// Shared by every caller through the static Key property. Only the first eight characters
        /// are used, and a shorter value makes Substring throw ArgumentOutOfRangeException in both
        /// DES methods.
        /// </summary>
        private static string key = "CHANGEME"; //加密解密密钥,必须为8位
        //密钥,必须为8位
        public static string Key
        {
            get { return key; }
            set { key = value; }
        }

        #region DES 加密/解密

        /// <summary>
        /// DES算法加密
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string DesEncrypt(string encryptString)
        {
            // DES needs an 8-byte key, so these characters must be one byte each in UTF-8, or the
            // key size is rejected. The same bytes serve as the IV, with the provider's default
            // CBC mode and PKCS7 padding.
            byte[] rgbKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            byte[] rgbIV = rgbKey;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block. Padding always adds 1 to 8 bytes, so a
            // 5-byte input becomes 8 bytes (12 Base64 characters) and an 8-byte input becomes 16
            // bytes (24 characters).
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }

        /// <summary>
        /// DES算法解密
        /// </summary>
        /// <param name="decryptString">待解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public static string DesDecrypt(string decryptString)
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(key.Substring(0, 8));
            byte[] rgbIV = rgbKey;
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(mStream.ToArray());
        }
        #endregion

        #region Triple DES Algorithm

        /// <summary>
        /// 3DES encryption algorithm
        /// </summary>
        /// <param name="a_strString">Waiting for the original encrypted string</param>
        /// <param name="a_strKey">The key, 24-bit, KEY=""</param>
        /// <returns>Back to the cryptographic results</returns>
        public static string Encrypt3DES(string a_strString, string a_strKey)
        {
            TripleDESCryptoServiceProvider DES = new
                TripleDESCryptoServiceProvider();
            DES.Key = Encoding.ASCII.GetBytes(a_strKey);
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] Buffer = Encoding.UTF8.GetBytes(a_strString);
            return Convert.ToBase64String(DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
        }
        /// <summary>
        /// 3DES decryption algorithm
        /// </summary>
        /// <param name="a_strString">Waiting for the original DEcryption string</param>
        /// <param name="a_strKey">The key, 24-bit, KEY=""</param>
        /// <returns>after the decryption </returns>
        public static string Decrypt3DES(string a_strString, string a_strKey)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            // The key is assigned outside the try block, so a key that isn't 16 or 24 ASCII bytes
            // still throws. Only Base64 and decryption failures are caught, and those make the
            // method return an empty string.
            DES.Key = Encoding.ASCII.GetBytes(a_strKey);
            DES.Mode = CipherMode.ECB;
            DES.Padding = PaddingMode.PKCS7;
            ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            string result = "";
            try
            {
                byte[] Buffer = Convert.FromBase64String(a_strString);
                result = Encoding.UTF8.GetString(DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
            }
            catch (Exception) { }
            return result;
        }
        #endregion

        #region MD5加密
        public static string MD5Encrypt(string paramstr, string privateKey)
        {
            string pwd = "";
            // The private key is hashed to 32 uppercase hex characters and appended to paramstr,
            // and that string is hashed again. Only the final hash is lowercased, so code that
            // reproduces this must keep the inner hash in uppercase.
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(privateKey, "MD5");//通过私钥化为统一长度再加密
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(paramstr + pwd, "MD5");
            return pwd.ToLower();
        }

        public static string MD5EncryptOnly(string paramstr)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(paramstr, "MD5").ToLower();
        }

        #endregion

        #region 文件MD5码
        /// <summary>
        /// 获取文件的MD5码
        /// </summary> 
        ///<param name="fileName">传入的文件绝对路径</param> 
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();

                // ComputeHash reads the stream to its end, and each of the 16 digest bytes becomes
                // two lowercase hex digits, giving 32 characters.
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder md5str = new StringBuilder();

                for (int i = 0; i < retVal.Length; i++)
                {
                    md5str.Append(retVal[i].ToString("x2"));
                }
                file.Dispose();
                return md5str.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, comes out as a plain Exception holding only
                // the original message, so callers can't catch it by its original type.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }
        #endregion
    }
}
