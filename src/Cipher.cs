/*
 * Encrypts a string to Base64 with TripleDES, and decrypts Base64 input with Rijndael in CBC mode,
 * both keyed from one static secret string. Encrypt leaves a fresh Base64 IV in the static iv
 * property, so a caller must read it after each call and before the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Cipher
{
    private static bool useHashing;
    static string secretString = "REPLACE_WITH_KEY";
    public static string iv { get; private set; }

    public static string Encrypt(string toEncrypt)
    {
        byte[] keyArray;
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        // With hashing, the 32-byte SHA-256 digest is cut to its first 24 bytes, which is a
        // three-key TripleDES size. Without hashing, the secret's UTF-8 bytes become the key, and
        // a length TripleDES rejects throws.
        if (useHashing)
        {
            SHA256Managed hashsha = new SHA256Managed();
            byte[] hash = hashsha.ComputeHash(UTF8Encoding.UTF8.GetBytes(secretString));
            keyArray = new byte[24];
            Array.Copy(hash, keyArray, 24);
        }
        else
            keyArray = UTF8Encoding.UTF8.GetBytes(secretString);

        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        // The provider generates a random IV. It is published here because the ciphertext does not
        // carry it.
        iv = Convert.ToBase64String(tdes.IV);
        ICryptoTransform cTransform = tdes.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string cipherData, string ivString)
    {
        // The key and the IV are raw UTF-8 bytes. A size Rijndael rejects throws
        // CryptographicException inside the try, while malformed Base64 throws FormatException,
        // which this method does not catch.
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(secretString);
        byte[] ivArray = UTF8Encoding.UTF8.GetBytes(ivString);

        try
        {
            using (RijndaelManaged rDel = new RijndaelManaged())
            {
                rDel.Key = keyArray;
                rDel.IV = ivArray;
                rDel.Mode = CipherMode.CBC;
                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherData)))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, rDel.CreateDecryptor(keyArray, ivArray), CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream 
                            // and place them in a string.
                            string plaintext = srDecrypt.ReadToEnd();
                            return plaintext;
                        }
                    }
                }
            }
        }
        catch (CryptographicException e)
        {
            Debug.Log(e);
            // A failure gives null, so no caller takes it for plaintext.
            return null;
        }
    }
}
