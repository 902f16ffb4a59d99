/*
 * Static helpers for symmetric and asymmetric encryption and for hashing. The AES wrappers turn a
 * key string into a key and IV through GetHashKeys and pass them to private stream-based routines.
 * Those wrappers catch exceptions and report failure as null or an empty string instead. The
 * Rijndael pair derives its key and IV from a password and a random salt, and the salt travels at
 * the front of the output. The RSA helpers work through a named key container: the container must
 * hold a key before encrypting, and decrypting removes the key afterward.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;

namespace LicenseWebAPI.Local
{
    static class SecureExtension
    {
        /// <summary>
        /// Stored with every bit inverted. SecureKey turns it back into text through
        /// ConvertDecodeKey each time it is read, so the decoded form is never kept in a field.
        /// </summary>
        private static byte[] btSecurityKey =
            {
                  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
             };
        public static string SecureKey
        {
            get { return ConvertDecodeKey(btSecurityKey); }
        }
        /// <summary>
        /// Works on a copy, so the caller's array is left unchanged. The XOR with 0xff flips every
        /// bit, and the flipped bytes are then read as UTF-8. Example: 0x9E becomes 0x61, which
        /// UTF-8 reads as 'a'.
        /// </summary>
        public static string ConvertDecodeKey(byte[] btSource)
        {
            byte[] byteResultKeys = new byte[btSource.Length];
            System.Array.Copy(btSource, byteResultKeys, byteResultKeys.Length);
            for (int i = 0; i < byteResultKeys.Length; i++)
            {
                byteResultKeys[i] = (byte)(byteResultKeys[i] ^ 0xff);
            }
            return System.Text.Encoding.UTF8.GetString(byteResultKeys);
        }

        /// <summary>
        /// Encrypts raw bytes with the key and IV from GetHashKeys. Any exception is caught and
        /// null is returned, including the ArgumentNullException the private routine throws for
        /// null or empty data. GetAesDecryptByteArray with the same key string reverses it.
        /// </summary>
        public static byte[] GetAesEncryptByteArray(string key, byte[] data)
        {
            byte[] encrypted = null;
            byte[][] IVKey = GetHashKeys(key);
            try
            {
                encrypted = EncryptStringToBytes_Aes(data, IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return encrypted;
        }
       

        /// <summary>
        /// Same as the byte overload, but the text goes through a StreamWriter, so the plaintext is
        /// encoded as UTF-8. GetAesDecryptString(string, byte[]) reverses it. Null or empty text
        /// yields null.
        /// </summary>
        public static byte[] GetAesEncryptByteArray(string key, string plainText)
        {
            byte[] encrypted = null;
            byte[][] IVKey = GetHashKeys(key);
            try
            {
                encrypted = EncryptStringToBytes_Aes(plainText, IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return encrypted;
        }

        /// <summary>
        /// Returns the ciphertext as Base64, the form that GetAesDecryptString(string, string)
        /// takes.
        /// </summary>
        public static string GetAesEncryptString(string key, string plainText)
        {
            byte[] encrypted = null;
            byte[][] IVKey = GetHashKeys(key);
            try
            {
                encrypted = EncryptStringToBytes_Aes(plainText, IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return System.Convert.ToBase64String(encrypted);
        }
        /// <summary>
        /// Returns the decrypted bytes, or null if any step throws, for instance on null or empty
        /// data.
        /// </summary>
        public static byte[] GetAesDecryptByteArray(string key, byte[] data)
        {
            byte[] decrypted = null;
            byte[][] IVKey = GetHashKeys(key);

            try
            {
                decrypted = DecryptBytesFromBytes_Aes(data, IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return decrypted;
        }
        /// <summary>
        /// Decrypts to text read back through a StreamReader. When any step throws, it returns an
        /// empty string rather than null.
        /// </summary>
        public static string GetAesDecryptString(string key, byte[] data)
        {
            string decrypted = "";
            byte[][] IVKey = GetHashKeys(key);

            try
            {
                decrypted = DecryptStringFromBytes_Aes(data, IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return decrypted;
        }

        /// <summary>
        /// Base64 decoding sits inside the try, so malformed Base64 (a FormatException) also ends
        /// in an empty string instead of an exception.
        /// </summary>
        public static string GetAesDecryptString(string key, string encText)
        {
            string decrypted = "";
            byte[][] IVKey = GetHashKeys(key);

            try
            {
                decrypted = DecryptStringFromBytes_Aes(System.Convert.FromBase64String(encText), IVKey[0], IVKey[1]);
            }
            catch (System.Exception)
            {
            }
            return decrypted;
        }

        /// <summary>
        /// The SHA-256 digest of the key's UTF-8 bytes gives 32 bytes, used whole as the AES-256
        /// key. A second digest of the same bytes is cut to 16 bytes by Array.Resize to fit the
        /// 128-bit AES block as the IV. The same key string therefore always yields the same key
        /// and IV, which is how the separate encrypt and decrypt wrappers agree. A null key makes
        /// GetBytes throw here, before the callers' try blocks begin.
        /// </summary>
        public static byte[][] GetHashKeys(string key)
        {
            byte[][] result = new byte[2][];
            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            var hash256Provider = new SHA256CryptoServiceProvider();
            var AsKey = enc.GetBytes(key);
            var AsIV = enc.GetBytes(key);

            byte[] keyByte = hash256Provider.ComputeHash(AsKey);
            byte[] IVB = hash256Provider.ComputeHash(AsIV);
            System.Array.Resize(ref IVB, 16);
            result[0] = keyByte;
            result[1] = IVB;

            return result;
        }
        #region AesEncryption

        private static byte[] EncryptStringToBytes_SHA256(byte[] data, byte[] Key, byte[] IV)
        {
            if (data == null || data.Length == 0)
                throw new System.ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            return null;
        }


        /// <summary>
        /// Writes all the bytes through an encrypting CryptoStream into memory. AesManaged defaults
        /// to CBC with PKCS7 padding, so the output is the input rounded up to the next whole
        /// 16-byte block, plus a full extra block when the input is already aligned. For example,
        /// 20 bytes give 32, and 16 bytes also give 32.
        /// </summary>
        private static byte[] EncryptStringToBytes_Aes(byte[] data, byte[] Key, byte[] IV)
        {
            if (data == null || data.Length == 0)
                throw new System.ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            byte[] encrypted;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block. Reading msEncrypt before
                        // this call would return the data without that block.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        /// <summary>
        /// StreamWriter on a stream encodes as UTF-8 without a byte order mark by default, so the
        /// ciphertext covers only the text bytes.
        /// </summary>
        private static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new System.ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            byte[] encrypted;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // ToArray is taken only after the StreamWriter has been disposed.
                        // Disposing it flushes the text and closes the CryptoStream, which writes
                        // the final padded block. ToArray still works on the closed MemoryStream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        private static string DecryptStringFromString_Aes(string cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
                throw new System.ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            // Base64 decoding happens before the cipher is built, so malformed text throws
            // FormatException before any decryption starts.
            byte[] buffer = System.Convert.FromBase64String(cipherText);
            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(buffer))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        /// <summary>
        /// Aes 방식 Decrypt(out String)
        /// </summary>
        /// <param name="cipherText">암호화 byte 배열</param>
        /// <param name="Key">Key</param>
        /// <param name="IV">IV</param>
        /// <returns></returns>
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new System.ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader honours a byte order mark and otherwise reads UTF-8, which
                        // matches what the string overload of EncryptStringToBytes_Aes writes.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        /// <summary>
        /// Aes 방식 Decrypt(out Byte[])
        /// </summary>
        /// <param name="cipherText">암호화 byte 배열</param>
        /// <param name="Key">Key</param>
        /// <param name="IV">IV</param>
        /// <returns></returns>
        private static byte[] DecryptBytesFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new System.ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new System.ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new System.ArgumentNullException("IV");

            byte[] decrypted = null;

            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (MemoryStream msPlain = new MemoryStream())
                        {
                            // CopyTo reads to the end of the stream, which makes the decryptor
                            // check and strip the PKCS7 padding. A bad last block throws
                            // CryptographicException here.
                            csDecrypt.CopyTo(msPlain);
                            decrypted = msPlain.ToArray();
                        }
                    }
                }
            }
            return decrypted;
        }
        #endregion

        #region Rijndael Encryption

        /// <summary>
        /// Derives the key and IV with PBKDF2 (Rfc2898DeriveBytes) from the password and a fresh
        /// random 8-byte salt, so the same input encrypts differently on each call. The result is
        /// the salt followed by the ciphertext, returned as the UTF-16 reading of those bytes.
        /// Decrypt expects exactly that layout.
        /// </summary>
        public static string Encrypt(string data, string password)
        {
            if (string.IsNullOrEmpty(data))
                throw new System.ArgumentException("No data given");
            if (string.IsNullOrEmpty(password))
                throw new System.ArgumentException("No password given");
            // generate a random salt
            var derivedBytes = new Rfc2898DeriveBytes(password, 8);
            // create a new Rijndael cipher
            var rijndael = System.Security.Cryptography.Rijndael.Create();
            // The IV is drawn before the key, and Decrypt must keep this order, since each
            // GetBytes call continues the same derived stream. With Rijndael's default 128-bit
            // block and 256-bit key, this takes 16 bytes and then 32.
            rijndael.IV = derivedBytes.GetBytes(rijndael.BlockSize / 8);
            rijndael.Key = derivedBytes.GetBytes(rijndael.KeySize / 8);
            // encode the input data without BOM
            var byteData = System.Text.Encoding.Unicode.GetBytes(data);
            // crypt...
            using (var memoryStream = new System.IO.MemoryStream())
            {
                // The salt is written to memoryStream directly, before the CryptoStream emits
                // anything, so it sits unencrypted at the front.
                using (var cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // prepend the salt
                    memoryStream.Write(derivedBytes.Salt, 0, derivedBytes.Salt.Length);
                    cryptoStream.Write(byteData, 0, byteData.Length);
                    // Close flushes the final padded block and also closes memoryStream, whose
                    // ToArray still works afterward. Example: "abc" is 6 UTF-16 bytes, padded to
                    // one 16-byte block; with the 8-byte salt that makes 24 bytes, returned as a
                    // 12-character string. The total is always even, so it maps to whole UTF-16
                    // units.
                    cryptoStream.Close();
                    var res = memoryStream.ToArray();
                    return System.Text.Encoding.Unicode.GetString(res);
                }
            }
        }
        /// <summary>
        /// Reverses Encrypt. It turns the string back into its UTF-16 bytes, takes the first 8 as
        /// the salt, rebuilds the same IV and key from the password in the same order, and decrypts
        /// the rest.
        /// </summary>
        public static string Decrypt(string data, string password)
        {
            if (string.IsNullOrEmpty(data))
                throw new System.ArgumentException("No data given");
            if (string.IsNullOrEmpty(password))
                throw new System.ArgumentException("No password given");
            // encode without BOM
            var byteData = System.Text.Encoding.Unicode.GetBytes(data);
            // Fewer than 8 bytes, meaning under 4 characters, cannot hold the salt.
            if (byteData.Length < 8)
                throw new System.ArgumentException("Invalid input data");
            // get the salt
            var salt = new byte[8];
            for (var i = 0; i < salt.Length; i++)
                salt[i] = byteData[i];
            var derivedBytes = new Rfc2898DeriveBytes(password, salt);
            // create rijndael cipher
            var rijndael = System.Security.Cryptography.Rijndael.Create();
            rijndael.IV = derivedBytes.GetBytes(rijndael.BlockSize / 8);
            rijndael.Key = derivedBytes.GetBytes(rijndael.KeySize / 8);
            // crypt...
            using (var memoryStream = new System.IO.MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    // Skips the 8 salt bytes. Close then flushes and strips the padding. A padding
                    // mismatch, such as a wrong password usually produces, throws
                    // CryptographicException at Close.
                    cryptoStream.Write(byteData, 8, byteData.Length - 8);
                    cryptoStream.Close();
                    var res = memoryStream.ToArray();
                    return System.Text.Encoding.Unicode.GetString(res);
                }
            }
        }
        #endregion

        /// <summary>
        /// Makes sure the named container holds a key pair, then encrypts the UTF-16 bytes of the
        /// text with PKCS#1 v1.5 padding, since OAEP is off. Returns null when encryption throws
        /// CryptographicException, for example when the text is too long: a 1024-bit key allows 117
        /// bytes, which is 58 characters.
        /// </summary>
        public static byte[] GetRSAEncrypt(string key, string plainText)
        {
            RSAPersistKeyInCSP(key);
            byte[] data = RSAEncrypt(new System.Text.UnicodeEncoding().GetBytes(plainText), key, false);
            return data;
        }
        /// <summary>
        /// Returns null for a blank container name or for empty data. After decrypting, it deletes
        /// the container's key. A later call with that name therefore starts from a newly generated
        /// key pair, so data encrypted before the deletion no longer decrypts under that name.
        /// </summary>
        public static byte[] GetRSADecrypt(string key, byte[] encryptedData)
        {
            byte[] bResult = null;
            if (string.IsNullOrWhiteSpace(key) || encryptedData == null || encryptedData.Length == 0)
                return bResult;
            RSAPersistKeyInCSP(key);
            bResult = RSADecrypt(encryptedData, key, false);
            RSADeleteKeyInCSP(key);
            return bResult;

        }

        /// <summary>
        /// Opening an RSACryptoServiceProvider on a named container loads the key stored there, or
        /// generates and persists one if none exists. The instance is used for nothing else. Errors
        /// are only written to the console.
        /// </summary>
        public static void RSAPersistKeyInCSP(string ContainerName)
        {
            try
            {
                var cspp = new CspParameters();
                cspp.KeyContainerName = ContainerName;
                var rsa = new RSACryptoServiceProvider(cspp);
                System.Console.WriteLine("The RSA key was persisted in the container, \"{0}\".", ContainerName);
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.Message);
            }
        }
        public static void RSADeleteKeyInCSP(string ContainerName)
        {
            try
            {
                var cspp = new CspParameters();
                cspp.KeyContainerName = ContainerName;
                var rsa = new RSACryptoServiceProvider(cspp);
                // PersistKeyInCsp is turned off before Clear so that Clear removes the key from
                // the container, rather than only releasing this instance.
                rsa.PersistKeyInCsp = false;
                rsa.Clear();
                System.Console.WriteLine("The RSA key was deleted from the container, \"{0}\".", ContainerName);
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        #region MS RSA Provider

        /// <summary>
        /// Each call opens the container again by name. A CryptographicException is written to the
        /// console and turned into a null result.
        /// </summary>
        private static byte[] RSAEncrypt(byte[] DataToEncrypt, string ContainerName, bool DoOAEPPadding)
        {
            try
            {
                var cspp = new CspParameters();
                cspp.KeyContainerName = ContainerName;
                var rsa = new RSACryptoServiceProvider(cspp);

                var encryptedData = rsa.Encrypt(DataToEncrypt, DoOAEPPadding);
                return encryptedData;
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.Message);
                return null;
            }
        }

        //Decrypt bytes into bytes using a container in cryptoServiceProvider.
        private static byte[] RSADecrypt(byte[] DataToDecrypt, string ContainerName, bool DoOAEPPadding)
        {
            try
            {
                var cspp = new CspParameters();
                cspp.KeyContainerName = ContainerName;
                var rsa = new RSACryptoServiceProvider(cspp);
                byte[] decryptedData = rsa.Decrypt(DataToDecrypt, DoOAEPPadding);
                return decryptedData;
            }
            catch (CryptographicException e)
            {
                System.Console.WriteLine(e.ToString());
                return null;
            }
        }
        #endregion

        #region MD5
        /// <summary>
        /// Returns the 16-byte MD5 digest of the text's UTF-8 bytes, or null when any exception
        /// occurs, such as on null input.
        /// </summary>
        public static byte[] MD5Encrypt(string plantext)
        {
            byte[] result = null;
            try
            {
                result = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(plantext));
            }
            catch (System.Exception)
            {
            }
            return result;
        }
        #endregion
    }
}
