/*
 * Starts the editor against the shared server fixture and adds CheckEncryptor while console output
 * goes into a buffer. It then calls PackageEncryptor directly on the same plain text and checks
 * the result against the captured log.
 */
using System;
using System.IO;
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;

namespace Tests
{
    // CheckEncryptor's self-test in the running editor: PackageEncryptor encrypts the "code;guid;date" string to an escaped
    // Base64 text, decrypts it back, and splits it into its three parts (with the placeholder key and salt as shipped).
    [Collection("server")]
    public class PackageEncryptorTests
    {
        readonly ServerFixture server;
        public PackageEncryptorTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void CheckEncryptorRoundTrip()
        {
            CreatorApp.Start(server);
            var log = new StringWriter();
            TextWriter console = System.Console.Out;
            // Output is captured only around the step where CheckEncryptor runs, and finally
            // restores the console even if that step throws.
            System.Console.SetOut(log);
            try
            {
                new GameObject("CheckEncryptor").AddComponent<CheckEncryptor>();
                Engine.Step();
            }
            finally { System.Console.SetOut(console); }

            string plain = CheckEncryptor.stringToEncrypt;
            string[] parts = PackageEncryptor.GetDelimitedStrings(plain);
            Assert.Equal("356457yrhy45rh6hhh45", parts[0]);
            Assert.True(Guid.TryParse(parts[1], out _));
            string encrypted = PackageEncryptor.EncryptString(plain);
            Assert.DoesNotContain(parts[1], Uri.UnescapeDataString(encrypted));
            // After unescaping, the text must be valid Base64, and its bytes must come in whole
            // 16-byte blocks.
            Assert.Equal(Convert.FromBase64String(Uri.UnescapeDataString(encrypted)).Length % 16, 0);
            Assert.Equal(plain, PackageEncryptor.DecryptTargetString(encrypted));
            Assert.Contains("Decrypted String: " + plain, log.ToString());
            Assert.Contains(string.Format("The Delimited Strings: {0}, {1}, {2}", parts[0], parts[1], parts[2]), log.ToString());
            // Input that is not Base64 is answered with a text starting with error rather than an
            // exception.
            Assert.StartsWith("error", PackageEncryptor.DecryptTargetString("not base64!"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
