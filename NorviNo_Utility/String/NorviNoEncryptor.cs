/*
 * Encrypts text by putting one random digit after each character, then running the padded text
 * through Rijndael with a key and IV both taken from the MD5 hash of the password, and returns
 * Base64. Decrypt reverses these steps with the same password and then keeps only the characters
 * at even positions, which drops the inserted digits. Decrypt reports failures through its tuple
 * instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JalveRen.String
{
    public class NorviNoEncryptor
    {
        /// <summary>
        /// 加密方法
        /// </summary>
        /// <param name="rawMessage">需要加密的字串</param>
        /// <param name="string_pwd">密碼</param>
        /// <returns></returns>
        public static string Encrypt(string rawMessage, string string_pwd)
        {
            // Null or empty input returns an empty string without touching the cipher.
            if (string.IsNullOrEmpty(rawMessage))
                return string.Empty;

            string enscryptChars = string.Empty;

            foreach (var words in rawMessage)
            {
                System.Random random = new Random();
                // Each character is followed by exactly one digit, so "ab" may become "a3b7";
                // Decrypt depends on this one-to-one interleaving.
                enscryptChars += words.ToString() + random.Next(0, 9);
            }

            byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(enscryptChars);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(string_pwd);

            // Hash the password with MD5
            MD5CryptoServiceProvider MD5Hash = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which serves as a 128-bit key and also matches Rijndael's
            // default 128-bit block size for the IV.
            passwordBytes = MD5Hash.ComputeHash(passwordBytes);

            byte[] bytesEncrypted = new RijndaelManaged().CreateEncryptor(passwordBytes, passwordBytes).TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);

            return Convert.ToBase64String(bytesEncrypted);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encryptedMsg">解密的字串</param>
        /// <param name="string_pwd">密碼</param>
        /// <returns>
        /// true : 解密成功
        /// false : 解密失敗
        /// </returns>
        public static Tuple<bool,string> Decrypt(string encryptedMsg, string string_pwd)
        {
            try 
	        {
                byte[] bytesToBeDecrypted = Convert.FromBase64String(encryptedMsg);
                byte[] passwordBytes = Encoding.UTF8.GetBytes(string_pwd);

                // Hash the password with MD5
                MD5CryptoServiceProvider MD5Hash = new MD5CryptoServiceProvider();
                passwordBytes = MD5Hash.ComputeHash(passwordBytes);

                byte[] bytesDecrypted = new RijndaelManaged().CreateDecryptor(passwordBytes, passwordBytes).TransformFinalBlock(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);

                string decryptedMsg = Encoding.UTF8.GetString(bytesDecrypted);

                string originalMsg = string.Empty;

                // Stepping by two keeps positions 0, 2, 4 and skips the inserted digits, so "a3b7"
                // becomes "ab".
                for (int i = 0; i < decryptedMsg.Length; i += 2)
                {
                    originalMsg += decryptedMsg[i];
                }

                return Tuple.Create(true, originalMsg);
	        }
	        catch (Exception error)
	        {
		        // A failure such as bad Base64 or a wrong password leaves the exception message in
		        // the second item, so callers must check the first item.
		        return Tuple.Create(false, error.Message);
	        }
        }

  
    }
}
