/*
 * Checks that EncryptString and DecryptString invert each other, non-ASCII text included, and that
 * DecryptString returns an empty string instead of throwing on input it cannot decrypt.
 */
using MSLib.Utility;
using Xunit;

namespace MSLib.Tests
{
    public class EncryptTests
    {
        [Fact]
        public void StringsSurviveARoundTrip()
        {
            foreach (string text in new[] { "admin", "Passwörd with spaces and 日本語" })
            {
                string cipher = Encrypt.EncryptString(text);
                Assert.NotEqual(text, cipher);
                Assert.Equal(text, Encrypt.DecryptString(cipher));
            }
        }

        [Fact]
        public void BadInputDecryptsToEmpty()
        {
            Assert.Equal("", Encrypt.DecryptString("not base64!"));
            Assert.Equal("", Encrypt.DecryptString("AAAAAAAAAAAAAAAAAAAAAA=="));
        }
    }
}
