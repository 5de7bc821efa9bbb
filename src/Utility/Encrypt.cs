/*
 * Encrypts and decrypts strings with AES, using a key and IV built from fixed constant strings.
 * EncryptString returns the ciphertext as Base64. DecryptString reverses it and returns an empty
 * string on any failure. The private helpers do the stream-based transform with AesManaged's
 * default CBC mode and PKCS7 padding. Text from EncryptString therefore decrypts only with the
 * same constants.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace MSLib.Utility
{
    public static class Encrypt
    {
       /// <summary>
       /// Key and IV are the UTF-8 bytes of these constants. They must encode to a valid AES key
       /// size (16, 24 or 32 bytes) and a 16-byte IV, or assigning them throws.
       /// </summary>
       private const string strKey = "AES_KEY_PLACEHOLDER_0123456789AB";
        private const string strIV = "AES_IV_PLACEHOLD";

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="InputText"></param>
        /// <returns></returns>
        public static string EncryptString(string InputText)
        {
            using (AesManaged myAes = new AesManaged())
            {
                myAes.Key = Encoding.UTF8.GetBytes(strKey);
                myAes.IV = Encoding.UTF8.GetBytes(strIV);
                // Null or empty input becomes an empty byte array, which Base64-encodes to an
                // empty string.
                return System.Convert.ToBase64String(EncryptStringToBytes_Aes(InputText, myAes.Key, myAes.IV));
            }
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="InputText"></param>
        /// <returns></returns>
        public static string DecryptString(string InputText)
        {
            using (AesManaged myAes = new AesManaged())
            {
                try
                {
                    myAes.Key = Encoding.UTF8.GetBytes(strKey);
                    myAes.IV = Encoding.UTF8.GetBytes(strIV);
                    // Malformed Base64, a wrong key or corrupt data all end as an empty string, so
                    // a caller cannot tell a failure from an empty plaintext.
                    byte[] toBytes = System.Convert.FromBase64String(InputText);
                    return DecryptStringFromBytes_Aes(toBytes, myAes.Key, myAes.IV);
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// EncryptStringToBytes_Aes
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                return new byte[0];
            if (Key == null || Key.Length <= 0)
                return new byte[0];
            if (IV == null || IV.Length <= 0)
                return new byte[0];
            byte[] encrypted;
            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged rijAlg = new AesManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter encodes the text as UTF-8 before it reaches the
                        // CryptoStream.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // ToArray runs after the writer is disposed, which also disposes the
                        // CryptoStream and flushes the final padded block. Read any earlier, the
                        // last block would be missing. MemoryStream.ToArray still works on a
                        // closed stream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;

        }


        /// <summary>
        /// DecryptStringFromBytes_Aes
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        /// 
        static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
                return string.Empty;

            if (Key == null || Key.Length <= 0)
                return string.Empty;

            if (IV == null || IV.Length <= 0)
                return string.Empty;

            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged rijAlg = new AesManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                // Padding or data errors raised while reading return an empty string instead of
                // throwing.
                try
                {
                    // Create the streams used for decryption.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // StreamReader honours a byte-order mark if present and otherwise
                            // reads UTF-8, matching the encryption side.
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {

                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }

            // NUL characters are removed from the decrypted text before it is returned.
            if (plaintext != null)
                return plaintext.Replace("\0", "");

            return plaintext;

        }

    }
}
