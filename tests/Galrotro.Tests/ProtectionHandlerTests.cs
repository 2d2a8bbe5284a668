/*
 * Checks that ProtectionHandler stores a secret in a form that differs from it and is recognised
 * as encrypted. It also checks that TryDecrypt returns a value that is not marked as encrypted
 * unchanged.
 */
using Galrotro.Common;
using Xunit;

namespace Galrotro.Tests
{
    public class ProtectionHandlerTests
    {
        [Fact]
        public void StoredSecretIsProtectedAndReadBack()
        {
            string stored = ProtectionHandler.TryEncrypt("1234");
            Assert.NotEqual("1234", stored);
            Assert.True(ProtectionHandler.IsEncrypted(stored));
            Assert.Equal("1234", ProtectionHandler.TryDecrypt(stored));
        }

        [Fact]
        public void PlainValueStoredByOlderVersionsIsReadAsItIs()
        {
            Assert.False(ProtectionHandler.IsEncrypted("1234"));
            Assert.Equal("1234", ProtectionHandler.TryDecrypt("1234"));
        }
    }
}
