/*
 * Checks that a string and a 32 by 32 image load from the embedded resources with the expected
 * text and size.
 */
using Galrotro.Resources;
using Xunit;

namespace Galrotro.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void StringsAndImagesLoadFromTheEmbeddedResources()
        {
            Assert.Equal("Connect", Strings.ButtonConnect);
            Assert.Equal(32, Images.ABC_Off_32x32.Width);
            Assert.Equal(32, Images.ABC_Off_32x32.Height);
        }
    }
}
