/*
 * Checks Utils through a Run helper that gives every call a new Utils, so an encrypt and its
 * decrypt share no instance state. Run catches CryptographicException and returns Output as it
 * stands, which lets the wrong-key asserts compare that output to the plain text. The other tests
 * call Utils directly for the round-trip, empty-payload and encoding checks.
 */
using System;
using System.Security.Cryptography;
using CyleBex;
using Xunit;

namespace CyleBex.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Mixes accented Latin, Cyrillic, CJK and an emoji, which is a UTF-16 surrogate pair, so
        /// round-trips cover multi-byte UTF-8.
        /// </summary>
        private const string _text = "Grüße, мир, 世界 🔐";

        private static string Run(string payload, byte[] key, bool encrypt)
        {
            Utils utils = new Utils();
            // A null key leaves pskey null for this run.
            utils.pskey = key;
            utils.Payload = payload;
            try
            {
                if (encrypt)
                {
                    utils.Encrypt();
                }
                else
                {
                    utils.Decrypt();
                }
            }
            catch (CryptographicException)
            {
                // a wrong key usually fails on the padding
            }
            return utils.Output;
        }

        [Fact]
        public void MasterKeyRoundTripsThroughAnotherUtilsWithAFreshIV()
        {
            string cipher = Run(_text, null, true);

            // Two encryptions of the same text must differ, and a separate Utils must still
            // decrypt the first one.
            Assert.NotEqual(cipher, Run(_text, null, true));
            Assert.Equal(_text, Run(cipher, null, false));
        }

        [Fact]
        public void PreSharedKeyRoundTripsAndNoOtherKeyReadsIt()
        {
            Utils utils = new Utils();
            byte[] key = utils.GeneratePSKey();
            string cipher = Run(_text, key, true);

            Assert.Equal(32, key.Length);
            Assert.Equal(_text, Run(cipher, key, false));
            // A fresh random key and no key must both fail to return the text, either by throwing
            // or by yielding other output.
            Assert.NotEqual(_text, Run(cipher, utils.GeneratePSKey(), false));
            Assert.NotEqual(_text, Run(cipher, null, false));
        }

        [Fact]
        public void EmptyOrNullPayloadLeavesOutputNull()
        {
            Assert.Null(Run("", null, true));
            Assert.Null(Run("", null, false));
            Assert.Null(Run(null, null, true));
            Assert.Null(Run(null, null, false));

            // an empty payload after a call that worked leaves no stale Output
            Utils utils = new Utils();
            // One instance is reused, so a working Encrypt sets Output before the empty payload
            // must clear it.
            utils.Payload = _text;
            utils.Encrypt();
            utils.Payload = "";
            utils.Encrypt();
            Assert.Null(utils.Output);
            utils.Payload = _text;
            utils.Encrypt();
            utils.Payload = "";
            utils.Decrypt();
            Assert.Null(utils.Output);
        }

        [Fact]
        public void Base64EncodesUtf8AndDecodesBack()
        {
            Utils utils = new Utils();

            // "hé" is UTF-8 bytes 68 C3 A9, and those three bytes give four Base64 characters with
            // no padding.
            Assert.Equal("aMOp", utils.Base64Encode("hé"));
            Assert.Equal(_text, utils.Base64Decode(utils.Base64Encode(_text)));
        }

        [Fact]
        public void BytesAreThreeDigitsEachAndBack()
        {
            Utils utils = new Utils();

            // Each byte is padded to three digits: 7 → "007", 42 → "042", 255 → "255".
            Assert.Equal("007042255", utils.ByteArrayToString(new byte[] { 7, 42, 255 }));
            Assert.Equal(new byte[] { 7, 42, 255 }, utils.StringToByteArray("007042255"));
            // xUnit's Assert.Throws matches the exact type, so a subclass of Exception would fail
            // this check.
            Assert.Throws<Exception>(() => utils.StringToByteArray(""));
        }
    }
}
