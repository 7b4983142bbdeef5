/*
 * Reads an image, reduces it to NUMOFCOLOURS colours and writes the result as a PNG. The pixels
 * are widened to four bytes with full alpha and fed to the quantiser, whose high-quality pass
 * builds the palette. Each pixel then gets a palette index, either from the quantiser's ordered or
 * random mapping or from a local Floyd-Steinberg loop over an int copy of the image. The output
 * bitmap is rebuilt from the indices and the palette, the mean error is printed, and the native
 * blocks are freed. Returns 1 on bad arguments and 0 otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace Converter
{
    partial class Module1
    {
        /// <summary>
        /// Converter input output.png [ordered|random]: quantises the image to NUMOFCOLOURS colours
        /// and writes it as PNG, dithered by the named mode, or else by Floyd-Steinberg error
        /// diffusion.
        /// </summary>
        internal static unsafe int Main(string[] args)
        {
            if (args.Length < 2 || (args.Length > 2 && args[2] != "ordered" && args[2] != "random"))
            {
                Console.Error.WriteLine("usage: Converter <input image> <output png> [ordered|random]");
                return 1;
            }
            Bitmap image = new Bitmap(args[0]);
            int width = image.Width;
            int height = image.Height;
            int count = width * height;
            // Three bytes per pixel, as the loop below indexes it.
            byte* rgb = getCharImageBuffer(image);
            // The quantiser is fed four bytes per pixel, so each pixel gets an opaque fourth byte
            // of 255.
            byte* pixels = (byte*)new_array((uint)(count * 4));
            for (int n = 0; n < count; n++)
            {
                pixels[n * 4] = rgb[n * 3];
                pixels[n * 4 + 1] = rgb[n * 3 + 1];
                pixels[n * 4 + 2] = rgb[n * 3 + 2];
                pixels[n * 4 + 3] = 255;
            }
            // The quantiser must be fed before it quantises, and it must quantise before its
            // palette is read or an image is mapped.
            _exq_data* pExq = exq_init();
            exq_no_transparency(pExq);
            exq_feed(pExq, pixels, count);
            exq_quantize_hq(pExq, NUMOFCOLOURS);
            byte* palette = stackalloc byte[NUMOFCOLOURS * 4];
            exq_get_palette(pExq, palette, NUMOFCOLOURS);
            // Indices are one byte each, so NUMOFCOLOURS must not exceed 256.
            byte* indices = (byte*)new_array((uint)count);
            if (args.Length == 2)
            {
                // An int copy with three ints per pixel, read as colour records, so spread error
                // can push a channel below 0 or above 255 without wrapping.
                int* buffer = getImageBuffer(image);
                colour* colours = stackalloc colour[NUMOFCOLOURS];
                for (int k = 0; k < NUMOFCOLOURS; k++)
                {
                    colour(colours + k, palette[k * 4], palette[k * 4 + 1], palette[k * 4 + 2]);
                }
                // Shares of the error for the pixels right, below left, below and below right.
                int* dx = stackalloc int[4] { 1, -1, 0, 1 };
                // The shares sum to 16/16, so all of a pixel's error moves on except shares that
                // would fall outside the image.
                int* dy = stackalloc int[4] { 0, 1, 1, 1 };
                float* share = stackalloc float[4] { 7f / 16f, 3f / 16f, 5f / 16f, 1f / 16f };
                for (int n = 0; n < count; n++)
                {
                    // The scan runs left to right and top to bottom and only pushes error forward,
                    // so this pixel already carries error from its earlier neighbours.
                    colour* pixel = (colour*)(buffer + n * 3);
                    int nearest = 0;
                    int best = squaredDistanceRGB(pixel, colours);
                    for (int k = 1; k < NUMOFCOLOURS; k++)
                    {
                        int distance = squaredDistanceRGB(pixel, colours + k);
                        // The comparison is strict, so on a tie the lower palette index wins.
                        if (distance < best)
                        {
                            best = distance;
                            nearest = k;
                        }
                    }
                    indices[n] = (byte)nearest;
                    colour error;
                    colour part;
                    differenceRGB(&error, pixel, colours + nearest);
                    for (int s = 0; s < 4; s++)
                    {
                        int x = n % width + dx[s];
                        int y = n / width + dy[s];
                        // Every dy is at least 0, so only the sides and the bottom edge are
                        // checked. For example, in the last column x becomes width and the 7/16
                        // share is dropped.
                        if (x >= 0 && x < width && y < height)
                        {
                            colAdd((colour*)(buffer + (y * width + x) * 3), (colour*)(buffer + (y * width + x) * 3), colMulti(&part, &error, share[s]));
                        }
                    }
                }
                // Only this branch allocates the int copy, so only this branch frees it.
                delete_array(buffer);
            }
            else if (args[2] == "ordered")
            {
                exq_map_image_ordered(pExq, width, height, pixels, indices);
            }
            else
            {
                exq_map_image_random(pExq, count, pixels, indices);
            }
            Bitmap output = new Bitmap(width, height);
            for (int n = 0; n < count; n++)
            {
                // Four bytes per palette entry; the fourth is ignored, and the three-argument
                // FromArgb makes the pixel opaque.
                byte* entry = palette + indices[n] * 4;
                output.SetPixel(n % width, n / width, Color.FromArgb(entry[0], entry[1], entry[2]));
            }
            output.Save(args[1], ImageFormat.Png);
            // The mean error is read before exq_free releases the state.
            Console.WriteLine("{0} colours, mean error {1}", NUMOFCOLOURS, exq_get_mean_error(pExq));
            exq_free(pExq);
            delete_array(rgb);
            delete_array(pixels);
            delete_array(indices);
            return 0;
        }
    }
}
