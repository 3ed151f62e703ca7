/*
 * Checks that RGBColor's ToStringWithAlpha and FromStringWithAlpha round-trip a colour, and that
 * the player's Expressions.NoUnityStringToColor parses the same text.
 */
using GalvoVo;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The colour text "r;g;b;a" that the Creator's colour properties write and the player reads.
    public class RGBColorTests
    {
        [Fact]
        public void ColourWrittenByTheCreatorIsTheOneThePlayerReads()
        {
            var color = new RGBColor(0.2f, 0.3f, 0.47f);
            // Built from three parts, the colour gets alpha 1, written last.
            Assert.Equal("0.2;0.3;0.47;1", color.ToStringWithAlpha());

            var read = new RGBColor();
            read.FromStringWithAlpha(new RGBColor(new Color(1f, 0.5f, 0f, 0.25f)).ToStringWithAlpha());
            Assert.Equal(new Color(1f, 0.5f, 0f, 0.25f), read.ToUnityColor());
            Assert.Equal(new Color(0.2f, 0.3f, 0.47f, 1f), Expressions.NoUnityStringToColor(color.ToStringWithAlpha()));
        }
    }
}
