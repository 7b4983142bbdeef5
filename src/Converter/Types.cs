/*
 * Declares the quantiser's records and the colour record as opaque blittable structs of fixed byte
 * size, whose fields the code reaches by byte offset. It also holds the palette size NUMOFCOLOURS,
 * which the static constructor sets through initNUMOFCOLOURS while it runs its other initializers
 * in the listed order.
 */
using System.Runtime.InteropServices;
namespace Converter
{
    /// <summary>
    /// Twelve bytes: Main lays it over three consecutive ints of a pixel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct colour
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct xy
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct _exq_color
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 104)]
    internal struct _exq_histogram
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 96)]
    internal struct _exq_node
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 286736)]
    internal struct _exq_data
    {
    }

    partial class Module1
    {
        /// <summary>
        /// Main stores indices as bytes and allocates the palette on the stack from this value, so
        /// it must stay between 1 and 256; a test expects 30.
        /// </summary>
        internal static int NUMOFCOLOURS;

        /// <summary>
        /// Runs the initializers once, before anything else, as the native runtime did at load.
        /// </summary>
        static Module1()
        {
            dyj();
            dyk();
            dyl();
            ejb();
            ejc();
            ejd();
            eje();
            ejf();
            ejg();
            ejh();
            ejj();
            ejk();
            initNUMOFCOLOURS();
            esk();
            esl();
            esm();
            eso();
            esq();
            est();
            fet();
            feu();
            fev();
            few();
            fex();
            fey();
            fez();
            ffa();
            ffb();
        }
    }
}
