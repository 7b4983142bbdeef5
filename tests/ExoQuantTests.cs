/*
 * Tests the quantiser directly. Feed creates a state and feeds it 32-bit pixels. Each test then
 * quantises or sets a palette, reads results back, and frees the state.
 */
using System;
using Xunit;
using static Converter.Module1;

namespace Converter.Tests
{
    public unsafe class ExoQuantTests
    {
        /// <summary>
        /// On a little-endian machine the low byte of each value is the first channel and the top
        /// byte, 0xFF here, is the opaque fourth.
        /// </summary>
        private static _exq_data* Feed(params uint[] pixels)
        {
            _exq_data* pExq = exq_init();
            fixed (uint* data = pixels)
            {
                exq_feed(pExq, (byte*)data, pixels.Length);
            }
            return pExq;
        }

        [Fact]
        public void DistinctColours_QuantisedToTheirCount_ComeBackExactly()
        {
            uint[] colours = { 0xFF0000FFu, 0xFF00FF00u, 0xFFFF0000u, 0xFF808080u, 0xFF102030u };
            // Five distinct colours with repeats: quantising to exactly five leaves nothing to
            // merge, so each colour should come back and the error should be zero.
            _exq_data* pExq = Feed(0xFF0000FFu, 0xFF00FF00u, 0xFF00FF00u, 0xFFFF0000u, 0xFF808080u, 0xFF808080u, 0xFF808080u, 0xFF102030u);
            exq_quantize_hq(pExq, 5);
            uint[] palette = new uint[5];
            fixed (uint* pal = palette)
            {
                exq_get_palette(pExq, (byte*)pal, 5);
            }
            // Both arrays are sorted, so the test does not depend on the order of palette entries.
            Array.Sort(palette);
            Array.Sort(colours);
            Assert.Equal(colours, palette);
            Assert.Equal(0.0, exq_get_mean_error(pExq));
            // With 5 bits kept, white rounds to the highest kept value.
            *(int*)((byte*)pExq + 286724) = 5;
            uint white = 0xFFFFFFFFu;
            exq_set_palette(pExq, (byte*)&white, 1);
            exq_get_palette(pExq, (byte*)&white, 1);
            // 0xFF keeps its top five bits, 11111000, which is 0xF8 in each of the three low
            // channels; the mask drops the fourth byte.
            Assert.Equal(0xF8F8F8u, white & 0xFFFFFFu);
            exq_free(pExq);
        }

        [Fact]
        public void FewerPaletteColours_SplitWhereItHelps_AndMoreNeverRaiseTheError()
        {
            // Three reds and three blues: two colours must take one of each cluster.
            _exq_data* pExq = Feed(0xFF0000F0u, 0xFF0000E0u, 0xFF0010FFu, 0xFFF00000u, 0xFFE01000u, 0xFFFF0000u);
            exq_quantize(pExq, 1);
            double one = exq_get_mean_error(pExq);
            exq_quantize(pExq, 2);
            uint[] palette = new uint[2];
            fixed (uint* pal = palette)
            {
                exq_get_palette(pExq, (byte*)pal, 2);
            }
            double two = exq_get_mean_error(pExq);
            exq_quantize(pExq, 4);
            double four = exq_get_mean_error(pExq);
            // One colour must cover both clusters, so its error is above that of two colours. Four
            // colours still cannot give all six distinct pixels their own entry, so the error
            // stays above zero.
            Assert.True(one > two && two >= four && four > 0.0, one + " " + two + " " + four);
            // One entry has a high first channel and a low third channel, and the next assertion
            // checks the reverse.
            Assert.Contains(palette, p => (p & 0xFF) > 0xC0 && (p >> 16 & 0xFF) < 0x20);
            Assert.Contains(palette, p => (p >> 16 & 0xFF) > 0xC0 && (p & 0xFF) < 0x20);
            exq_free(pExq);
        }

        [Fact]
        public void MidGreyBetweenBlackAndWhite_MapsToA2x2Pattern()
        {
            uint black = 0xFF000000u, white = 0xFFFFFFFFu, grey = 0xFF808080u;
            _exq_data* pExq = Feed(grey, black, white);
            uint[] palette = { black, white };
            fixed (uint* pal = palette)
            {
                exq_set_palette(pExq, (byte*)pal, 2);
            }
            uint[] image = new uint[16];
            for (int n = 0; n < 16; n++)
            {
                // In a 4x4 grid, black sits at row 1, column 2 and white at row 2, column 1; every
                // other pixel is grey.
                image[n] = n == 6 ? black : n == 9 ? white : grey;
            }
            byte* ordered = stackalloc byte[16];
            byte* random = stackalloc byte[16];
            fixed (uint* pixels = image)
            {
                exq_map_image_ordered(pExq, 4, 4, (byte*)pixels, ordered);
                exq_map_image_random(pExq, 16, (byte*)pixels, random);
            }
            // Pixels that match a palette entry exactly map to it whatever the pattern.
            Assert.Equal(0, ordered[6]);
            Assert.Equal(1, ordered[9]);
            Assert.NotEqual(ordered[0], ordered[1]);
            Assert.NotEqual(ordered[0], ordered[4]);
            for (int n = 0; n < 16; n++)
            {
                if (n != 6 && n != 9)
                {
                    // The pattern repeats every two columns and two rows: n % 2 + n / 4 % 2 * 4
                    // picks the matching cell of the top-left 2x2 block. For example, n = 15 gives
                    // 1 + 1 * 4 = 5.
                    Assert.Equal(ordered[n % 2 + n / 4 % 2 * 4], ordered[n]);
                }
                Assert.True(random[n] < 2);
            }
            // The grey's entry keeps the index of each step.
            int* steps = (int*)((byte*)exq_find_histogram(pExq, (byte*)&grey) + 72);
            // The four steps follow the 2x2 cells in the order (0,0), (1,0), (0,1), (1,1).
            Assert.Equal(new int[] { ordered[0], ordered[1], ordered[4], ordered[5] }, new[] { steps[0], steps[1], steps[2], steps[3] });
            exq_free(pExq);
        }
    }
}
