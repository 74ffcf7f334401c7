/*
 * Checks that Security.Encryptor output differs from its input and Decryptor restores it, and that
 * decrypting a non-cipher gives an empty string.
 */
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    public class SecurityTests
    {
        [Theory]
        [InlineData("系統管理員")]
        [InlineData("Data Source=127.0.0.1;Password=x+y/z")]
        public void EncryptorRoundTrips(string text)
        {
            string cipher = Security.Encryptor(text);
            // A cipher equal to its input would let the round trip pass with no encryption at all.
            Assert.NotEqual(text, cipher);
            Assert.Equal(text, Security.Decryptor(cipher));
        }

        [Fact]
        public void DecryptorOfNoCipherGivesEmpty()
        {
            Assert.Equal("", Security.Decryptor("not a cipher"));
        }
    }
}
