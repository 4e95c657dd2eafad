/*
 * Checks three library pieces without loading a scene. Cipher's output is decrypted here with the
 * platform's TripleDES under the shared key and Cipher.iv. A text encrypted here with AES under a
 * UTF-8 IV must come back from Cipher.Decrypt. EventManager must deliver an event only to
 * listeners on that name, and only while they are registered.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// The key is 16 UTF-8 bytes, a length that both TripleDES and AES-128 accept, so one key
    /// serves both tests.
    /// </summary>
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_KEY");

    [Fact]
    public void EncryptGivesTripleDesTextWithItsIv()
    {
        string sent = Cipher.Encrypt("CODE-1234");
        using (TripleDES des = TripleDES.Create())
        {
            byte[] data = Convert.FromBase64String(sent);
            // Cipher.iv is Base64 and is decoded before use, while Decrypt takes its IV as plain
            // text whose UTF-8 bytes form the IV.
            byte[] plain = des.CreateDecryptor(Key, Convert.FromBase64String(Cipher.iv)).TransformFinalBlock(data, 0, data.Length);
            Assert.Equal("CODE-1234", Encoding.UTF8.GetString(plain));
        }
    }

    [Fact]
    public void DecryptReadsAesWithATextIvAndGivesNullOnAnError()
    {
        string iv = "0123456789abcdef";
        using (Aes aes = Aes.Create())
        {
            byte[] plain = Encoding.UTF8.GetBytes("{\"status\":\"OK\"}");
            string data = Convert.ToBase64String(aes.CreateEncryptor(Key, Encoding.UTF8.GetBytes(iv)).TransformFinalBlock(plain, 0, plain.Length));
            Assert.Equal("{\"status\":\"OK\"}", Cipher.Decrypt(data, iv));
            // A block of zero bytes is not this key's encryption of any text, and Decrypt must
            // answer null for it rather than throw.
            Assert.Null(Cipher.Decrypt(Convert.ToBase64String(new byte[16]), iv));
        }
    }

    [Fact]
    public void EventsReachTheirListenersUntilTheyStop()
    {
        // Starts from an empty scene so the EventManager made next is the one the static calls
        // reach.
        EngineHost.Reset();
        new GameObject("EventManager").AddComponent<EventManager>();
        List<string> heard = new List<string>();
        UnityEngine.Events.UnityAction<string, int> listener = (label, value) => heard.Add(label + value);
        EventManager.StartListening("area", listener);
        EventManager.TriggerEvent("area", "switch-inside", 1);
        // A name with no listeners, triggered with one argument, must be dropped without error.
        EventManager.TriggerEvent("hint", "ignored");
        EventManager.StopListening("area", listener);
        // Once the same delegate is removed it hears nothing, so only the first trigger is
        // recorded, as label then value.
        EventManager.TriggerEvent("area", "switch-outside", 0);
        Assert.Equal(new[] { "switch-inside1" }, heard);
    }
}
