/*
 * Round-trips text through the helper's ciphers (non-ASCII text through DES with no key argument,
 * ASCII text through 3DES with a caller key), pins the MD5 output to lower-case hex, and shows
 * that 3DES input which is not base64 comes back as an empty string instead of an exception.
 */
using RecordLibrary;
using Xunit;

namespace FendaRio.Tests
{
    public class EncryptionDecryptionHelperTests
    {
        [Fact]
        public void DesRoundTrip()
        {
            string secret = EncryptionDecryptionHelper.DesEncrypt("课堂 notes 123");
            Assert.NotEqual("课堂 notes 123", secret);
            Assert.Equal("课堂 notes 123", EncryptionDecryptionHelper.DesDecrypt(secret));
        }

        [Fact]
        public void TripleDesRoundTrip()
        {
            // Twenty-four ASCII characters give the 24-byte key 3DES takes.
            const string key = "0123456789abcdefghijklmn";
            string secret = EncryptionDecryptionHelper.Encrypt3DES("pen pad 42", key);
            Assert.Equal("pen pad 42", EncryptionDecryptionHelper.Decrypt3DES(secret, key));
        }

        [Fact]
        public void Md5IsTheKnownLowerCaseDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptionDecryptionHelper.MD5EncryptOnly("abc"));
        }

        [Fact]
        public void Decrypt3DesOfTextThatIsNotBase64GivesEmpty()
        {
            Assert.Equal("", EncryptionDecryptionHelper.Decrypt3DES("not base64!", "0123456789abcdefghijklmn"));
        }
    }
}
