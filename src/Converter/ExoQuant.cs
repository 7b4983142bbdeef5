/*
 * Builds a palette of up to 256 colours from RGBA pixels and maps images onto it. exq_feed counts
 * each distinct colour in hash buckets inside the block from exq_init, and stores each colour as
 * four weighted doubles. exq_quantize_ex gathers every counted colour into one node, then
 * repeatedly splits whichever node's split removes the most error; exq_sum_node recomputes each
 * node's count, mean, error and best split. exq_optimize_palette reassigns colours to the nearest
 * node mean and recomputes the means. exq_get_palette runs four such passes first, unless the
 * palette was already optimized or loaded with exq_set_palette. Feeding must come before
 * quantizing, and a palette must exist before mapping.
 */
using System;

namespace Converter;
internal partial class Module1
{
    /// <summary>
    /// Adds nPixels 4-byte pixels, read as red, green, blue and alpha, to the histogram. A repeated
    /// colour only raises its count, so feeding several images adds to the same table.
    /// </summary>
    internal static unsafe void exq_feed(_exq_data* pExq, byte* pData, int nPixels)
    {
        byte* data = (byte*)pExq;
        // Keeps the top bits given by the int at +286724. 65280 >> 8 is 0xFF, which keeps all
        // bits; 65280 >> 5 is 0x7F8, whose low byte 0xF8 keeps the top five.
        byte mask = (byte)(65280 >> *(int*)(data + 286724));
        for (int n = nPixels; n > 0; n--)
        {
            byte red = *pData;
            byte green = *(pData + 1);
            byte blue = *(pData + 2);
            byte alpha = *(pData + 3);
            pData = pData + 4;
            // Packs the pixel with red in the low byte and alpha in the high byte;
            // exq_find_histogram finds this entry only if its own hash of the same packing lands
            // in this bucket.
            uint hashKey = exq_make_hash((uint)((alpha << 8 | blue) << 8 | green) << 8 | red);
            byte** bucket = (byte**)pExq + hashKey;
            byte* histogram = *bucket;
            // Entries match on the exact bytes, not the masked values, so two pixels that differ
            // only in dropped bits get separate entries with equal weighted colours.
            while (histogram != null && !(histogram[32] == red && histogram[33] == green && histogram[34] == blue && histogram[35] == alpha))
            {
                histogram = *(byte**)(histogram + 96);
            }
            if (histogram != null)
            {
                *(int*)(histogram + 88) = *(int*)(histogram + 88) + 1;
                continue;
            }
            // A new entry of 104 bytes goes at the head of its bucket chain, which is linked
            // through +96.
            histogram = (byte*)malloc(104);
            *(byte**)(histogram + 96) = *bucket;
            *bucket = histogram;
            histogram[32] = red;
            histogram[33] = green;
            histogram[34] = blue;
            histogram[35] = alpha;
            // Channels are scaled to 0 to 1, with green weighted by 1.2 and blue by 0.8; alpha is
            // never masked. Example: red 205 with mask 0xF8 becomes 200, then 200/255 ≈ 0.784.
            double r = (byte)(red & mask) / 255.0;
            *(double*)histogram = r;
            double g = (byte)(green & mask) / 255.0 * 1.2000000476837158;
            *(double*)(histogram + 8) = g;
            double b = (byte)(blue & mask) / 255.0 * 0.800000011920929;
            *(double*)(histogram + 16) = b;
            double a = alpha / 255.0;
            *(double*)(histogram + 24) = a;
            // When the flag at +286732 is set, colour channels are multiplied by alpha, so every
            // fully transparent pixel lands on 0,0,0,0. After this the count starts at 1, and the
            // fields from +36 on get -1, which exq_map_image_dither reads at +72 as no dither
            // indices yet.
            if (*(int*)(data + 286732) != 0)
            {
                *(double*)histogram = a * r;
                *(double*)(histogram + 8) = a * g;
                *(double*)(histogram + 16) = a * b;
            }
            *(int*)(histogram + 88) = 1;
            *(int*)(histogram + 36) = -1;
            *(double*)(histogram + 64) = -1.0;
            *(double*)(histogram + 56) = -1.0;
            *(double*)(histogram + 48) = -1.0;
            *(double*)(histogram + 40) = -1.0;
            *(int*)(histogram + 84) = -1;
            *(int*)(histogram + 80) = -1;
            *(int*)(histogram + 76) = -1;
            *(int*)(histogram + 72) = -1;
        }
    }

    /// <summary>
    /// Splits up to nColors with no refinement between splits.
    /// </summary>
    internal static unsafe void exq_quantize(_exq_data* pExq, int nColors)
    {
        exq_quantize_ex(pExq, nColors, 0);
    }

    /// <summary>
    /// Runs one exq_optimize_palette pass after each split, which means a full pass over the
    /// histogram every time.
    /// </summary>
    internal static unsafe void exq_quantize_hq(_exq_data* pExq, int nColors)
    {
        exq_quantize_ex(pExq, nColors, 1);
    }

    /// <summary>
    /// Splits the colours into nColors nodes whose means form the palette, then clears the flag at
    /// +286728 so that exq_get_palette still runs its refining passes.
    /// </summary>
    internal static unsafe void exq_quantize_ex(_exq_data* pExq, int nColors, int hq)
    {
        // Nodes fill 96-byte slots from +262144; 256 of them reach +286720, where the colour count
        // is kept.
        if (nColors > 256)
        {
            nColors = 256;
        }
        byte* data = (byte*)pExq;
        byte** hists = (byte**)pExq;
        // Runs only while there are no colours: every histogram entry is linked through +92 onto
        // node 0's list at +262228, which is +84 of the node at +262144.
        if (*(int*)(data + 286720) == 0)
        {
            byte** rootHists = (byte**)(data + 262228);
            *rootHists = null;
            for (int bucket = 0; bucket < 65536; bucket++)
            {
                for (byte* histogram = hists[bucket]; histogram != null; histogram = *(byte**)(histogram + 96))
                {
                    *(byte**)(histogram + 92) = *rootHists;
                    *rootHists = histogram;
                }
            }
            exq_sum_node((_exq_node*)(data + 262144));
            *(int*)(data + 286720) = 1;
        }
        // Starting from the current count lets a later call with a larger nColors add splits to an
        // earlier result; a smaller nColors splits nothing.
        for (int n = *(int*)(data + 286720); n < nColors; n++)
        {
            byte** pNext = (byte**)(data + n * 96 + 262228);
            double bestGain = 0.0;
            int best = 0;
            // Picks the node with the largest gain at +64. Because the test is >=, ties go to the
            // later index, and if every gain is 0 the last node is chosen.
            for (int k = 0; k < n; k++)
            {
                double value = *(double*)(data + k * 96 + 262208);
                if (value >= bestGain)
                {
                    bestGain = value;
                    best = k;
                }
            }
            byte* node = data + best * 96;
            byte* histogram = *(byte**)(node + 262228);
            // split points into the node's sorted list at the first entry of the upper part.
            byte* split = *(byte**)(node + 262232);
            *(byte**)(node + 262228) = null;
            *pNext = null;
            // Entries before split move to the new node n. When the gain is 0, split is the head,
            // so the new node gets an empty list.
            while (histogram != null && histogram != split)
            {
                byte* next = *(byte**)(histogram + 92);
                *(byte**)(histogram + 92) = *pNext;
                *pNext = histogram;
                histogram = next;
            }
            // The rest go back onto the old node. Both lists come out reversed, which exq_sum_node
            // undoes by sorting.
            while (histogram != null)
            {
                byte* next = *(byte**)(histogram + 92);
                *(byte**)(histogram + 92) = *(byte**)(node + 262228);
                *(byte**)(node + 262228) = histogram;
                histogram = next;
            }
            exq_sum_node((_exq_node*)(node + 262144));
            // pNext is +84 of node n, so subtracting 84 gives the start of that node.
            exq_sum_node((_exq_node*)((byte*)pNext - 84));
            *(int*)(data + 286720) = n + 1;
            // The count is stored before this pass, so the optimize step already treats both
            // halves as palette entries.
            if (hq != 0)
            {
                exq_optimize_palette(pExq, 1);
            }
        }
        *(int*)(data + 286728) = 0;
    }

    internal static unsafe double exq_get_mean_error(_exq_data* pExq)
    {
        byte* data = (byte*)pExq;
        int numColors = *(int*)(data + 286720);
        double err = 0.0;
        int count = 0;
        for (int k = 0; k < numColors; k++)
        {
            byte* node = data + 262144 + k * 96;
            err = err + *(double*)(node + 72);
            count = count + *(int*)(node + 80);
        }
        // A node's error is a count-weighted sum of squared deviations, so err / count is the mean
        // squared distance per pixel in the weighted 0-to-1 space; taking the root and multiplying
        // by 256 puts it on a byte scale.
        return Math.Sqrt(err / count) * 256.0;
    }

    internal static unsafe void exq_get_palette(_exq_data* pExq, byte* pPal, int nColors)
    {
        byte* data = (byte*)pExq;
        byte mask = (byte)(65280 >> *(int*)(data + 286724));
        int numColors = *(int*)(data + 286720);
        if (nColors > numColors)
        {
            nColors = numColors;
        }
        // Unless the palette was already optimized or set directly, four refining passes run
        // first, and these change the stored means.
        if (*(int*)(data + 286728) == 0)
        {
            exq_optimize_palette(pExq, 4);
        }
        byte* entry = pPal;
        byte* mean = data + 262176;
        for (int k = 0; k < nColors; k++)
        {
            double r = *(double*)mean;
            double g = *(double*)(mean + 8);
            double b = *(double*)(mean + 16);
            double a = *(double*)(mean + 24);
            // Premultiplied means are divided by alpha again. A mean with alpha 0 keeps its
            // values, which are 0 because each of its members was fully transparent.
            if (*(int*)(data + 286732) == 1 && a != 0.0)
            {
                r = r / a;
                g = g / a;
                b = b / a;
            }
            // Multiplying by 255.9 instead of 256 keeps 1.0 at 255: 255.9 truncates to 255, while
            // 256 & 255 would be 0. A mean of 0.5 gives 127, and green and blue are divided by
            // their weights first.
            entry[0] = (byte)((uint)(r * 255.89999389648438) & 255u);
            entry[1] = (byte)((uint)(g / 1.2000000476837158 * 255.89999389648438) & 255u);
            entry[2] = (byte)((uint)(b / 0.800000011920929 * 255.89999389648438) & 255u);
            entry[3] = (byte)((uint)(a * 255.89999389648438) & 255u);
            // half is half a bucket width, so adding it before masking rounds to the nearest kept
            // value: with 5 bits kept, half is 4 and 13 becomes 16. The sum is capped at 255, so
            // 252 becomes 248, the highest kept value, not 0. The fourth byte is not rounded.
            int half = (1 << (8 - *(int*)(data + 286724))) / 2;
            entry[0] = (byte)(Math.Min(half + entry[0], 255) & mask);
            entry[1] = (byte)(Math.Min(half + entry[1], 255) & mask);
            entry[2] = (byte)(Math.Min(half + entry[2], 255) & mask);
            entry = entry + 4;
            mean = mean + 96;
        }
    }

    /// <summary>
    /// Loads nColors 4-byte entries as the palette, scaled the way exq_get_palette reads them back.
    /// It sets the optimized flag, so exq_get_palette returns these entries unrefined; node lists
    /// and counts are not touched.
    /// </summary>
    internal static unsafe void exq_set_palette(_exq_data* pExq, byte* pPal, int nColors)
    {
        byte* data = (byte*)pExq;
        *(int*)(data + 286720) = nColors;
        byte* mean = data + 262176;
        for (int n = nColors; n > 0; n--)
        {
            *(double*)mean = *pPal / 255.89999389648438;
            *(double*)(mean + 8) = *(pPal + 1) * 1.2000000476837158 / 255.89999389648438;
            *(double*)(mean + 16) = *(pPal + 2) * 0.800000011920929 / 255.89999389648438;
            *(double*)(mean + 24) = *(pPal + 3) / 255.89999389648438;
            pPal = pPal + 4;
            mean = mean + 96;
        }
        *(int*)(data + 286728) = 1;
    }

    /// <summary>
    /// Each pass reassigns every fed colour to its nearest palette mean and then recomputes each
    /// mean from its new members.
    /// </summary>
    internal static unsafe void exq_optimize_palette(_exq_data* pExq, int iter)
    {
        byte* data = (byte*)pExq;
        byte** hists = (byte**)pExq;
        *(int*)(data + 286728) = 1;
        for (int pass = iter; pass > 0; pass--)
        {
            // Lists are emptied first because every entry is relinked through +92 below.
            for (int k = 0; k < *(int*)(data + 286720); k++)
            {
                *(byte**)(data + k * 96 + 262228) = null;
            }
            for (int bucket = 0; bucket < 65536; bucket++)
            {
                for (byte* histogram = hists[bucket]; histogram != null; histogram = *(byte**)(histogram + 96))
                {
                    int nearest = exq_find_nearest_color(pExq, (_exq_color*)histogram);
                    byte** head = (byte**)(data + nearest * 96 + 262228);
                    *(byte**)(histogram + 92) = *head;
                    *head = histogram;
                }
            }
            // A node that gets no colours keeps its old mean, since exq_sum_node writes means only
            // when the count is nonzero; its count, error and gain become 0.
            for (int k = 0; k < *(int*)(data + 286720); k++)
            {
                exq_sum_node((_exq_node*)(data + k * 96 + 262144));
            }
        }
    }

    /// <summary>
    /// Maps a width by height image, taking the 2x2 pattern step from each pixel's position.
    /// </summary>
    internal static unsafe void exq_map_image_ordered(_exq_data* pExq, int width, int height, byte* pIn, byte* pOut)
    {
        exq_map_image_dither(pExq, width, height, pIn, pOut, 1);
    }

    /// <summary>
    /// Treats the image as one row of nPixels and picks each pixel's step at random.
    /// </summary>
    internal static unsafe void exq_map_image_random(_exq_data* pExq, int nPixels, byte* pIn, byte* pOut)
    {
        exq_map_image_dither(pExq, nPixels, 1, pIn, pOut, 0);
    }

    /// <summary>
    /// Returns the entry exq_feed made for this RGBA value, or null if that value was never fed.
    /// </summary>
    internal static unsafe _exq_histogram* exq_find_histogram(_exq_data* pExq, byte* pCol)
    {
        int red = *pCol;
        int green = *(pCol + 1);
        int blue = *(pCol + 2);
        int alpha = *(pCol + 3);

        uint dw = (uint)(((alpha << 8 | blue) << 8 | green) << 8 | red);
        uint dw2 = dw - (dw << 19 | dw >> 13);
        uint dw3 = dw2 - (dw2 << 19 | dw2 >> 13);
        uint dw4 = dw3 - (dw3 << 19 | dw3 >> 13);
        uint dw5 = dw4 - (dw4 << 19 | dw4 >> 13);

        // The hash is five rounds of x minus x rotated left by 19; the low 16 bits pick one of
        // 65536 buckets.
        byte* histogram = ((byte**)pExq)[(dw5 - (dw5 >> 13 | dw5 << 19)) & 65535u];
        while (histogram != null && (histogram[32] != red || histogram[33] != green || histogram[34] != blue || histogram[35] != alpha))
        {
            histogram = *(byte**)(histogram + 96);
        }
        return (_exq_histogram*)histogram;
    }

    /// <summary>
    /// Key functions for exq_sum_node's sort; each returns one weighted channel of an entry.
    /// </summary>
    internal static unsafe double exq_sort_by_r(_exq_histogram* pHist)
    {
        return *(double*)pHist;
    }

    internal static unsafe double exq_sort_by_g(_exq_histogram* pHist)
    {
        return *(double*)((byte*)pHist + 8);
    }

    internal static unsafe double exq_sort_by_b(_exq_histogram* pHist)
    {
        return *(double*)((byte*)pHist + 16);
    }

    internal static unsafe double exq_sort_by_a(_exq_histogram* pHist)
    {
        return *(double*)((byte*)pHist + 24);
    }

    /// <summary>
    /// Allocates the block that every exq_* call takes, zeroed: empty buckets and no colours, with
    /// 8 bits kept per channel and transparency on.
    /// </summary>
    internal static unsafe _exq_data* exq_init()
    {
        // The block is 286736 bytes: nodes start at +262144, 256 nodes of 96 bytes end at +286720,
        // and four ints follow for colour count, bits kept, optimized flag and transparency flag.
        byte* data = (byte*)malloc(286736);
        for (int n = 0; n < 286736; n = n + 4)
        {
            *(int*)(data + n) = 0;
        }
        *(int*)(data + 286724) = 8;
        *(int*)(data + 286732) = 1;
        return (_exq_data*)data;
    }

    /// <summary>
    /// Recomputes a node from the colours in its list: pixel count, mean colour, the spread of each
    /// channel at +0 and their sum, the error, at +72. The list is ordered along the widest spread,
    /// and the split point goes where cutting the list removes the most error, that gain at +64. A
    /// node of one colour, or none, keeps gain 0 and splits at its head, so nothing moves.
    /// </summary>
    internal static unsafe void exq_sum_node(_exq_node* pNode)
    {
        byte* node = (byte*)pNode;
        byte* first = *(byte**)(node + 84);
        // Sums are taken relative to the first colour, so one colour comes out exact, with error 0.
        double* sum = stackalloc double[4] { 0.0, 0.0, 0.0, 0.0 };
        double* sum2 = stackalloc double[4] { 0.0, 0.0, 0.0, 0.0 };
        int entries = 0;
        int count = 0;
        for (byte* histogram = first; histogram != null; histogram = *(byte**)(histogram + 92))
        {
            int num = *(int*)(histogram + 88);
            for (int c = 0; c < 4; c++)
            {
                double d = *(double*)(histogram + c * 8) - *(double*)(first + c * 8);
                sum[c] = sum[c] + d * num;
                sum2[c] = sum2[c] + d * d * num;
            }
            entries = entries + 1;
            count = count + num;
        }
        *(int*)(node + 80) = count;
        double err = 0.0;
        double whole = 0.0;
        int widest = 0;
        for (int c = 0; c < 4 && count != 0; c++)
        {
            // Example in one channel: single pixels at 0, 0 and 3 give sum 3 and sum2 9. The
            // spread is 9 − 9/3 = 6 and the mean is 0 + 3/3 = 1, matching deviations −1, −1 and 2.
            double spread = sum2[c] - sum[c] * sum[c] / count;
            *(double*)(node + c * 8) = spread;
            *(double*)(node + 32 + c * 8) = *(double*)(first + c * 8) + sum[c] / count;
            err = err + spread;
            whole = whole + sum[c] * sum[c] / count;
            // Compares against the spread already stored for the current widest channel, so ties
            // keep the earlier channel.
            if (spread > *(double*)(node + widest * 8))
            {
                widest = c;
            }
        }
        *(double*)(node + 72) = err;
        *(double*)(node + 64) = 0.0;
        *(byte**)(node + 88) = first;
        // Lists of fewer than two colours are not sorted.
        if (entries < 2)
        {
            return;
        }
        delegate*<_exq_histogram*, double> key = widest == 0 ? &exq_sort_by_r : widest == 1 ? &exq_sort_by_g : widest == 2 ? &exq_sort_by_b : &exq_sort_by_a;
        nint[] items = new nint[entries];
        double[] keys = new double[entries];
        int k = 0;
        for (byte* histogram = first; histogram != null; histogram = *(byte**)(histogram + 92))
        {
            items[k] = (nint)histogram;
            keys[k] = key((_exq_histogram*)histogram);
            k = k + 1;
        }
        // Sorts by key in ascending order, then relinks from the back, so the list runs from
        // smallest to largest and split marks where the upper part begins.
        Array.Sort(keys, items);
        byte* head = null;
        for (k = entries - 1; k >= 0; k--)
        {
            *(byte**)((byte*)items[k] + 92) = head;
            head = (byte*)items[k];
        }
        *(byte**)(node + 84) = head;
        *(byte**)(node + 88) = head;
        // Cutting after entry k removes |S1|^2/N1 + |S2|^2/N2 - |S|^2/N of error, S being the sums.
        double* left = stackalloc double[4] { 0.0, 0.0, 0.0, 0.0 };
        int leftCount = 0;
        for (k = 0; k < entries - 1; k++)
        {
            byte* histogram = (byte*)items[k];
            int num = *(int*)(histogram + 88);
            leftCount = leftCount + num;
            double gain = -whole;
            for (int c = 0; c < 4; c++)
            {
                left[c] = left[c] + (*(double*)(histogram + c * 8) - *(double*)(first + c * 8)) * num;
                double right = sum[c] - left[c];
                // Example in one channel: colours at 0 and 2, one pixel each. whole is 2²/2 = 2,
                // and cutting after the first gives 0 + 2²/1 − 2 = 2, the whole spread, so neither
                // half keeps any error.
                gain = gain + left[c] * left[c] / leftCount + right * right / (count - leftCount);
            }
            // Only a strictly larger gain moves the split; otherwise it stays at the head.
            if (gain > *(double*)(node + 64))
            {
                *(double*)(node + 64) = gain;
                *(byte**)(node + 88) = (byte*)items[k + 1];
            }
        }
    }

    internal static unsafe int exq_find_nearest_color(_exq_data* pExq, _exq_color* pColor)
    {
        // -1 matches no index, so no palette colour is skipped.
        return exq_find_nearest_other(pExq, pColor, -1);
    }

    /// <summary>
    /// Returns the index of the palette colour nearest to pColor by squared distance, passing over
    /// the one at except: 0 when there is no other.
    /// </summary>
    internal static unsafe int exq_find_nearest_other(_exq_data* pExq, _exq_color* pColor, int except)
    {
        byte* data = (byte*)pExq;
        double best = double.MaxValue;
        int nearest = 0;
        for (int k = 0; k < *(int*)(data + 286720); k++)
        {
            double dist = 0.0;
            for (int c = 0; c < 4; c++)
            {
                double d = *(double*)((byte*)pColor + c * 8) - *(double*)(data + k * 96 + 262176 + c * 8);
                dist = dist + d * d;
            }
            // The strict < keeps the lowest index among equal distances.
            if (k != except && dist < best)
            {
                best = dist;
                nearest = k;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Writes one palette index byte for each 4-byte pixel. The pixel's colour is moved by one of
    /// four steps of a 2x2 pattern, picked by position when ordered and at random otherwise, along
    /// the line from its nearest palette colour to the next, and the palette colour nearest to that
    /// is taken: between two palette colours the steps mix both, on a palette colour they stay on it.
    /// A fed pixel keeps that line at +40 and the index for each step at +72 of its histogram entry.
    /// </summary>
    internal static unsafe void exq_map_image_dither(_exq_data* pExq, int width, int height, byte* pIn, byte* pOut, int ordered)
    {
        byte* data = (byte*)pExq;
        byte mask = (byte)(65280 >> *(int*)(data + 286724));
        // Steps by position: (0,0) −0.375, (1,0) 0.125, (0,1) 0.375, (1,1) −0.125. They sum to 0,
        // so the four moved colours average to the pixel's own colour.
        double* steps = stackalloc double[4] { -0.375, 0.125, 0.375, -0.125 };
        double* moved = stackalloc double[4];
        // Scratch entry for unfed pixels; only its colour, line and index fields are used.
        byte* unfed = stackalloc byte[104];
        Random random = new Random();
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                byte* histogram = (byte*)exq_find_histogram(pExq, pIn);
                // A pixel that was not fed gets its colour as exq_feed makes it, worked out anew.
                if (histogram == null)
                {
                    histogram = unfed;
                    double a = pIn[3] / 255.0;
                    double weight = *(int*)(data + 286732) != 0 ? a : 1.0;
                    *(double*)histogram = weight * ((byte)(pIn[0] & mask) / 255.0);
                    *(double*)(histogram + 8) = weight * ((byte)(pIn[1] & mask) / 255.0 * 1.2000000476837158);
                    *(double*)(histogram + 16) = weight * ((byte)(pIn[2] & mask) / 255.0 * 0.800000011920929);
                    *(double*)(histogram + 24) = a;
                    *(int*)(histogram + 72) = -1;
                }
                // -1 means no indices yet. exq_feed sets it on each new entry and unfed pixels set
                // it every time, so a fed colour searches the palette once and later pixels of
                // that colour reuse the stored indices.
                if (*(int*)(histogram + 72) == -1)
                {
                    int nearest = exq_find_nearest_color(pExq, (_exq_color*)histogram);
                    // With a single palette colour, next is also 0, so the line is zero and all
                    // four steps give that colour.
                    int next = exq_find_nearest_other(pExq, (_exq_color*)histogram, nearest);
                    for (int c = 0; c < 4; c++)
                    {
                        *(double*)(histogram + 40 + c * 8) = *(double*)(data + next * 96 + 262176 + c * 8) - *(double*)(data + nearest * 96 + 262176 + c * 8);
                    }
                    for (int s = 0; s < 4; s++)
                    {
                        for (int c = 0; c < 4; c++)
                        {
                            moved[c] = *(double*)(histogram + c * 8) + *(double*)(histogram + 40 + c * 8) * steps[s];
                        }
                        *(int*)(histogram + 72 + s * 4) = exq_find_nearest_color(pExq, (_exq_color*)moved);
                    }
                }
                // Ordered mode repeats the pattern every two pixels in x and y. Random mode uses
                // an unseeded Random, so its output can differ between runs.
                int step = ordered != 0 ? (x & 1) + 2 * (y & 1) : random.Next(4);
                *pOut = (byte)*(int*)(histogram + 72 + step * 4);
                pIn = pIn + 4;
                pOut = pOut + 1;
            }
        }
    }
}
