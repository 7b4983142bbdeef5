// Stand-in for the Microsoft C runtime that the native program was linked with: its FILE, lconv and
// _Cvtvec types, and the functions the program calls, handed on to the system's libc.
using System.Runtime.InteropServices;

internal struct _iobuf
{
}

internal struct lconv
{
}

internal struct _Cvtvec
{
}

namespace Converter
{
    partial class Module1
    {
        [DllImport("libc")]
        internal static extern unsafe void* malloc(uint _Size);

        [DllImport("libc")]
        internal static extern unsafe void free(void* _Memory);

        [DllImport("libc")]
        internal static extern unsafe int fgetc(_iobuf* _File);

        [DllImport("libc")]
        internal static extern unsafe int fputc(int _Ch, _iobuf* _File);

        [DllImport("libc")]
        internal static extern unsafe int ungetc(int _Ch, _iobuf* _File);

        [DllImport("libc")]
        internal static extern unsafe int fclose(_iobuf* _File);

        [DllImport("libc")]
        internal static extern unsafe lconv* localeconv();

        [DllImport("libc", EntryPoint = "flockfile")]
        internal static extern unsafe void _lock_file(_iobuf* _File);

        [DllImport("libc", EntryPoint = "funlockfile")]
        internal static extern unsafe void _unlock_file(_iobuf* _File);

        [DllImport("libc", EntryPoint = "setvbuf")]
        private static extern unsafe int libc_setvbuf(_iobuf* _File, sbyte* _Buf, int _Mode, uint _Size);

        /// <summary>
        /// The callers pass the Microsoft modes, 0 for full buffering and 4 for none; libc's none is 2.
        /// </summary>
        internal static unsafe int setvbuf(_iobuf* _File, sbyte* _Buf, int _Mode, uint _Size)
        {
            return libc_setvbuf(_File, _Buf, _Mode == 4 ? 2 : _Mode, _Size);
        }
    }
}
