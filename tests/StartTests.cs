/*
 * Runs Main end to end on bitmaps saved as temporary PNG files, with no mode and with each named
 * mode. It checks that bad arguments fail, that flat images come back exactly, and that a gradient
 * stays close to its input with at most 30 colours and visible dithering.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Converter.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Any mode strings follow the two paths. The result is copied before the loaded bitmap is
        /// disposed.
        /// </summary>
        private static Bitmap Convert(Bitmap input, params string[] mode)
        {
            string inPath = Path.GetTempFileName() + ".png", outPath = Path.GetTempFileName() + ".png";
            input.Save(inPath, ImageFormat.Png);
            var args = new List<string> { inPath, outPath };
            args.AddRange(mode);
            Assert.Equal(0, Module1.Main(args.ToArray()));
            using (var output = new Bitmap(outPath))
            {
                File.Delete(inPath);
                File.Delete(outPath);
                return new Bitmap(output);
            }
        }

        /// <summary>
        /// A horizontal ramp from green to red, 128 levels.
        /// </summary>
        private static Bitmap Gradient()
        {
            var image = new Bitmap(128, 8);
            for (int x = 0; x < 128; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    // Red rises from 0 to 254 in steps of 2, green falls from 255 to 1, and blue
                    // stays at 128.
                    image.SetPixel(x, y, Color.FromArgb(2 * x, 255 - 2 * x, 128));
                }
            }
            return image;
        }

        [Fact]
        public void MissingArgumentOrUnknownMode_PrintsUsage_AndFails()
        {
            Assert.Equal(1, Module1.Main(new[] { "in.png" }));
            // An unknown third argument fails like a missing one.
            Assert.Equal(1, Module1.Main(new[] { "in.png", "out.png", "zigzag" }));
        }

        [Theory]
        [InlineData]
        [InlineData("ordered")]
        [InlineData("random")]
        public void FlatColours_ComeBackUnchanged(params string[] mode)
        {
            var image = new Bitmap(6, 4);
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    // Three flat colours, two columns each: fewer than the palette holds, so each
                    // should be kept exactly and no error is left to dither.
                    image.SetPixel(x, y, x < 2 ? Color.FromArgb(200, 30, 30) : x < 4 ? Color.FromArgb(0, 0, 0) : Color.FromArgb(30, 90, 250));
                }
            }
            Bitmap output = Convert(image, mode);
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    Assert.Equal(image.GetPixel(x, y), output.GetPixel(x, y));
                }
            }
        }

        [Theory]
        [InlineData]
        [InlineData("ordered")]
        [InlineData("random")]
        public void Gradient_ComesOutNearInAtMost30Colours_Dithered(params string[] mode)
        {
            Bitmap input = Gradient();
            Bitmap output = Convert(input, mode);
            var colours = new HashSet<Color>();
            int steps = 0;
            for (int x = 0; x < 128; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    Color a = input.GetPixel(x, y), b = output.GetPixel(x, y);
                    colours.Add(b);
                    // The summed channel difference stays under 60 for every pixel.
                    Assert.True(System.Math.Abs(a.R - b.R) + System.Math.Abs(a.G - b.G) + System.Math.Abs(a.B - b.B) < 60);
                    // Each column is flat in the input, so every change between vertical
                    // neighbours comes from dithering.
                    if (y > 0 && b != output.GetPixel(x, y - 1))
                    {
                        steps = steps + 1;
                    }
                }
            }
            // At most 30 colours, the value the initializers give NUMOFCOLOURS.
            Assert.True(colours.Count <= 30);
            // Along a column the input is flat, so only dithering changes the colour there.
            Assert.True(steps > 20, steps.ToString());
        }
    }
}
