/*
 * Checks that five server file-type names map to asset kinds, including lowercase "model", Audio
 * to Sound, and CSV to Text.
 */
using Xunit;

namespace Tests
{
    // The server's file types as the asset library's kinds.
    public class DataAssetTests
    {
        [Theory]
        [InlineData("Audio", AssetType.Sound)]
        [InlineData("CSV", AssetType.Text)]
        [InlineData("Image", AssetType.Image)]
        [InlineData("model", AssetType.Model)]
        [InlineData("Video", AssetType.Video)]
        public void ServerFileTypeGivesTheAssetType(string fileType, AssetType expected)
        {
            Assert.Equal(expected, DataAsset.StringToAssetType(fileType));
        }
    }
}
