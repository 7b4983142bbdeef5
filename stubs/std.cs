// Stand-in for the Microsoft C++ library that the native program was linked with: the types its
// code points at, its globals, and the members it calls, written from their callers on the 32-bit
// layouts those callers read. Memory comes from the C runtime stand-in (crt.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace vc_attributes
{
    internal enum YesNoMaybe
    {
        Yes,
        No,
        Maybe
    }

    internal enum AccessType
    {
        NoAccess,
        Read,
        Write,
        ReadWrite
    }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct basic_string { }
    internal struct allocator<T> { }
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _String_iterator { }
    internal struct _String_const_iterator { }
    internal struct _Yarn { }
    internal struct fpos { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ostreambuf_iterator { }
    internal struct _List_const_iterator { }
    internal struct list { }
    internal struct codecvt { }
    internal struct _List_iterator { }
    internal struct _List_val { }
    internal struct num_put { }
    internal struct _List_unchecked_const_iterator { }
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct numpunct { }
    internal struct basic_ostream { }
    [StructLayout(LayoutKind.Sequential, Size = 68)]
    internal struct basic_ios { }
    [StructLayout(LayoutKind.Sequential, Size = 68)]
    internal struct basic_streambuf { }
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    internal struct ios_base { }
    internal struct error_code { }
    internal struct error_category { }
    internal struct system_error { }
    internal struct _Mutex { }
    internal struct _Locinfo { }
    internal struct _Container_base0 { }
    internal struct _Iterator_base0 { }
    internal struct _Bool_struct { }

    internal struct _List_nod
    {
        internal struct _Node { }
    }

    [StructLayout(LayoutKind.Sequential, Size = 88)]
    internal struct basic_filebuf
    {
        internal enum _Initfl
        {
            _Openfl
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct locale
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct id { }
        internal struct facet { }
    }

    namespace io_errc
    {
        internal enum io_errc { }
    }
}

namespace Converter
{
    partial class Module1
    {
        internal static int ajk, acm, ajm, bdo, bds, bcx;
        // The last locale id handed out (locale::id's op_Implicit), and the initial conversion state
        // of a file buffer.
        internal static int _Id_cnt, _Stinit;
        internal static double bar, bbo, bek, ben;
        internal static vc_attributes.YesNoMaybe bbu, bcr, bcb, bes, bey, bew;
        internal static vc_attributes.AccessType bbq, bcl, bax, bbs, beo, bex, bel, beq;

        private static readonly nint[] standardStreams = new nint[8];
        private static readonly List<nint> registeredFacets = new List<nint>();
        private static readonly object[] runtimeLocks = { new object(), new object(), new object(), new object() };
        private static readonly unsafe nint iostreamCategory = (nint)new_array(4);
        private static unsafe void* classicLocale;

        [DllImport("libc")]
        private static extern unsafe void* memmove(void* _Dst, void* _Src, uint _Size);

        internal static unsafe void* @new(uint _Size)
        {
            void* block = malloc(_Size);
            // A size that can't be had throws, as operator new does.
            if (block == null)
            {
                throw new OutOfMemoryException();
            }
            return block;
        }

        internal static unsafe void* new_array(uint _Size)
        {
            return @new(_Size);
        }

        internal static unsafe void delete(void* _Ptr)
        {
            free(_Ptr);
        }

        internal static unsafe void delete_array(void* _Ptr)
        {
            delete(_Ptr);
        }

        /// <summary>
        /// Puts _Count chars from _Ptr in place of the _N0 chars at _Off, or, with a null _Ptr,
        /// leaves that room for the caller to fill; every change to a string goes through here.
        /// Returns the text.
        /// </summary>
        private static unsafe sbyte* stringReplace(std.basic_string* self, uint _Off, uint _N0, sbyte* _Ptr, uint _Count)
        {
            std._String_iterator text;
            sbyte* old = op_MemberSelection(begin(self, &text));
            uint size = (uint)(*(int*)((nint)(void*)self + 16));
            uint newSize = size - _N0 + _Count;
            sbyte* result = old;
            if (capacity(self) < newSize)
            {
                uint newCapacity = newSize | 15;
                result = (sbyte*)new_array(newCapacity + 1);
                memmove(result, old, _Off);
                *(int*)((nint)(void*)self + 20) = (int)newCapacity;
            }
            // The tail moves with its terminator.
            memmove(result + _Off + _Count, old + _Off + _N0, size - _Off - _N0 + 1);
            if (_Ptr != null)
            {
                memmove(result + _Off, _Ptr, _Count);
            }
            // The old block is freed only now, as _Ptr may point into it.
            if (result != old)
            {
                if (old != (sbyte*)self)
                {
                    delete_array(old);
                }
                *(int*)self = (int)result;
            }
            *(int*)((nint)(void*)self + 16) = (int)newSize;
            return result;
        }

        internal static unsafe int compare(std.basic_string* self, uint _Off, uint _N0, sbyte* _Ptr, uint _Count)
        {
            std._String_iterator text;
            byte* left = (byte*)op_MemberSelection(begin(self, &text)) + _Off;
            uint available = (uint)(*(int*)((nint)(void*)self + 16)) - _Off;
            if (available < _N0)
            {
                _N0 = available;
            }
            for (uint index = 0u; index < _N0 && index < _Count; index++)
            {
                if (left[index] != (byte)_Ptr[index])
                {
                    return left[index] < (byte)_Ptr[index] ? -1 : 1;
                }
            }
            return _N0 < _Count ? -1 : (_N0 == _Count ? 0 : 1);
        }

        internal static unsafe std.basic_string* assign(std.basic_string* self, std.basic_string* _Right)
        {
            std._String_iterator text;
            stringReplace(self, 0u, (uint)(*(int*)((nint)(void*)self + 16)), op_MemberSelection(begin(_Right, &text)), (uint)(*(int*)((nint)(void*)_Right + 16)));
            return self;
        }

        internal static unsafe std.basic_string* assign(std.basic_string* self, uint _Count, sbyte _Ch)
        {
            sbyte* text = stringReplace(self, 0u, (uint)(*(int*)((nint)(void*)self + 16)), null, _Count);
            for (uint index = 0u; index < _Count; index++)
            {
                text[index] = _Ch;
            }
            return self;
        }

        internal static unsafe std.basic_string* erase(std.basic_string* self, uint _Off, uint _Count)
        {
            uint available = (uint)(*(int*)((nint)(void*)self + 16)) - _Off;
            stringReplace(self, _Off, _Count < available ? _Count : available, null, 0u);
            return self;
        }

        internal static unsafe std.basic_string* append(std.basic_string* self, std.basic_string* _Right, uint _Roff, uint _Count)
        {
            std._String_iterator text;
            uint available = (uint)(*(int*)((nint)(void*)_Right + 16)) - _Roff;
            return append(self, op_MemberSelection(begin(_Right, &text)) + _Roff, _Count < available ? _Count : available);
        }

        internal static unsafe std.basic_string* append(std.basic_string* self, sbyte* _Ptr, uint _Count)
        {
            stringReplace(self, (uint)(*(int*)((nint)(void*)self + 16)), 0u, _Ptr, _Count);
            return self;
        }

        internal static unsafe std.basic_string* insert(std.basic_string* self, uint _Off, std.basic_string* _Right, uint _Roff, uint _Count)
        {
            std._String_iterator text;
            uint available = (uint)(*(int*)((nint)(void*)_Right + 16)) - _Roff;
            stringReplace(self, _Off, 0u, op_MemberSelection(begin(_Right, &text)) + _Roff, _Count < available ? _Count : available);
            return self;
        }

        /// <summary>
        /// A state bit that the exception mask at offset 16 also holds throws.
        /// </summary>
        internal static unsafe void clear(std.ios_base* ios, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise)
        {
            *(int*)((nint)(void*)ios + 12) = _State;
            if ((_State & *(int*)((nint)(void*)ios + 16)) != 0)
            {
                throw new IOException("ios_base::failure, state " + _State);
            }
        }

        internal static unsafe sbyte widen(std.basic_ios* self, sbyte _Ch)
        {
            return _Ch;
        }

        /// <summary>
        /// Gives a standard stream its slot in the runtime's table, kept at offset 8; slot 0 means
        /// none.
        /// </summary>
        internal static unsafe void _Addstd(std.ios_base* ios)
        {
            int slot = 1;
            while (slot < 7 && standardStreams[slot] != 0 && standardStreams[slot] != (nint)ios)
            {
                slot = slot + 1;
            }
            standardStreams[slot] = (nint)ios;
            *(int*)((nint)(void*)ios + 8) = slot;
        }

        /// <summary>
        /// Leaves no get or put area: the six slots point at the buffer's own fields, zeroed.
        /// </summary>
        internal static unsafe void _Init(std.basic_streambuf* self)
        {
            for (int offset = 8; offset < 16; offset = offset + 4)
            {
                *(int*)((nint)(void*)self + offset) = 0;
                *(int*)((nint)(void*)self + offset + 16) = 0;
                *(int*)((nint)(void*)self + offset + 32) = 0;
            }
            _Init(self, (sbyte**)((nint)(void*)self + 8), (sbyte**)((nint)(void*)self + 24), (int*)((nint)(void*)self + 40), (sbyte**)((nint)(void*)self + 12), (sbyte**)((nint)(void*)self + 28), (int*)((nint)(void*)self + 44));
        }

        /// <summary>
        /// Puts _Ch at the put position while the count at *(offset 52) leaves room. Returns it as
        /// 0..255, or -1 when there is no room.
        /// </summary>
        internal static unsafe int sputc(std.basic_streambuf* self, sbyte _Ch)
        {
            int* count = (int*)(*(int*)((nint)(void*)self + 52));
            sbyte** next = (sbyte**)(*(int*)((nint)(void*)self + 36));
            if (*count <= 0)
            {
                return -1;
            }
            *count = *count - 1;
            **next = _Ch;
            *next = *next + 1;
            return (byte)_Ch;
        }

        /// <summary>
        /// Only a converter at offset 68 holds output back, and this program makes none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool _Endwrite(std.basic_filebuf* self)
        {
            return true;
        }

        /// <summary>
        /// The one locale implementation, the classic "C" locale: a reference count at offset 4,
        /// and its name at 24 as _C_str reads it, inline at 28.
        /// </summary>
        internal static unsafe void* _Getgloballocale()
        {
            _Lockit_ctor(0);
            if (classicLocale == null)
            {
                byte* block = (byte*)new_array(32u);
                *(int*)((nint)(void*)block + 4) = 1;
                _Yarn((std._Yarn*)((nint)(void*)block + 24));
                *(block + 28) = (byte)'C';
                *(block + 29) = 0;
                classicLocale = block;
            }
            _Lockit_dtor(0);
            return classicLocale;
        }

        internal static unsafe int _Init()
        {
            return (int)_Getgloballocale();
        }

        internal static unsafe void _Incref(std.locale.facet* facet)
        {
            Interlocked.Increment(ref *(int*)((nint)(void*)facet + 4));
        }

        /// <summary>
        /// The runtime keeps registered facets until exit.
        /// </summary>
        internal static unsafe void _Facet_Register(std.locale.facet* facet)
        {
            lock (registeredFacets)
            {
                registeredFacets.Add((nint)facet);
            }
        }

        internal static void _Lockit_ctor(int kind)
        {
            Monitor.Enter(runtimeLocks[kind]);
        }

        internal static void _Lockit_dtor(int kind)
        {
            Monitor.Exit(runtimeLocks[kind]);
        }

        internal static unsafe std.error_category* iostream_category()
        {
            return (std.error_category*)iostreamCategory;
        }

        internal static unsafe void _Mtxinit(std._Mutex* mutex)
        {
            *(int*)mutex = (int)GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
        }
    }
}
