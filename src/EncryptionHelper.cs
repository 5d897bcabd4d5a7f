/*
 * Turns a string into Base64 AES ciphertext and back with a password. Both methods derive the same
 * 32-byte key and 16-byte IV from the password and a fixed salt, so Decrypt recovers only text
 * that Encrypt produced with the same password. Text is handled as UTF-16 bytes on both sides.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class EncryptionHelper
{
    //Encryption
    public static string Encrypt(string clearText, string key)
    {
        byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
        
        using (Aes encryptor = Aes.Create())
        {
            // PBKDF2 output is read in sequence: the first 32 bytes become the key and the next 16
            // the IV, so these two GetBytes calls must stay in the same order in Decrypt.
            Rfc2898DeriveBytes keyGen = new Rfc2898DeriveBytes(key, new byte[] { 0x53, 0x41, 0x4c, 0x54, 0x5f, 0x50, 0x4c, 0x41, 0x43, 0x45, 0x48, 0x4f, 0x4c });
            encryptor.Key = keyGen.GetBytes(32);
            encryptor.IV = keyGen.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                }
                // The final padded block reaches ms only when the CryptoStream above is disposed,
                // so ms must be read after that using block closes.
                clearText = Convert.ToBase64String(ms.ToArray());
            }
        }

        return clearText;
    }

    //Decryption
    public static string Decrypt(string cipherText, string key)
    {
        // Base64 never contains spaces, so any space here is taken as a '+' that became a space,
        // as happens when Base64 passes through URL query decoding.
        cipherText = cipherText.Replace(" ", "+");
        byte[] cipherBytes = Convert.FromBase64String(cipherText);

        using (Aes encryptor = Aes.Create())
        {
            Rfc2898DeriveBytes keyGen = new Rfc2898DeriveBytes(key, new byte[] { 0x53, 0x41, 0x4c, 0x54, 0x5f, 0x50, 0x4c, 0x41, 0x43, 0x45, 0x48, 0x4f, 0x4c });
            encryptor.Key = keyGen.GetBytes(32);
            encryptor.IV = keyGen.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                }
                // Decodes as UTF-16 to mirror Encoding.Unicode in Encrypt.
                cipherText = Encoding.Unicode.GetString(ms.ToArray());
            }
        }

        return cipherText;
    }
}
