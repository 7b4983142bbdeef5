/*
 * Static helpers work on raw memory at fixed byte offsets. They compare and build strings, read
 * and set stream state, point file buffers at a C file and close them, build printf-style number
 * formats, do arithmetic on three-int colour records, copy bitmap pixels into flat RGB arrays, and
 * free and hash into a bucketed histogram block. Most take a self pointer and hand it back, so
 * calls can be chained. The stream helpers share one layout: the ios_base _Init fills the state
 * fields, init then stores the buffer at offset 56, and setstate, clear and rdbuf read that slot
 * later. Many of the parameterless methods only assign a constant to a static field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Drawing;
namespace Converter
{
    partial class Module1
    {
        /// <summary>
        /// Walks the null-terminated _Right to its zero byte, then compares all of _Left against
        /// that many bytes, using the int at offset 16 of _Left as its length, the same size slot
        /// pop_back reads. For "ab" the cursor stops two bytes past _Right, so length is 2, and the
        /// result is true only when compare reports no difference.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool op_Equality(std.basic_string* _Left, sbyte* _Right)
        {
            sbyte* cursor = _Right;
            if (*_Right != 0)
            {
                do
                {
                    cursor = cursor + 1;
                } while (*cursor != 0);
            }

            // The length excludes the terminator, and an empty string gives 0. compare returning 0
            // makes this true.
            int length = (int)(cursor - _Right);
            return compare(_Left, 0u, (uint)(*(int*)((nint)(void*)_Left + 16)), _Right, (uint)length) == 0;
        }

        /// <summary>
        /// Returns the pointer it was given and reads or writes no memory; dyb, esn, erl and esx do
        /// the same for their own pointer types.
        /// </summary>
        internal static unsafe std.allocator<sbyte>* dya(std.allocator<sbyte>* _Arg)
        {
            return _Arg;
        }

        internal static unsafe std.basic_string* dyb(std.basic_string* _Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// Returns false for any two pointers, and the op_Equality overload for the same type
        /// further down returns true for any two pointers, so every pair of these allocators
        /// compares as equal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool op_Inequality(std.allocator<sbyte>* _Left, std.allocator<sbyte>* _Right)
        {
            return false;
        }

        /// <summary>
        /// dyj, dyk and dyl each zero one static field; esk, esl and esm further down zero the same
        /// three fields again.
        /// </summary>
        internal static unsafe void dyj()
        {
            ajk = 0;
        }

        internal static unsafe void dyk()
        {
            acm = 0;
        }

        internal static unsafe void dyl()
        {
            ajm = 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool op_Equality(std.allocator<sbyte>* left, std.allocator<sbyte>* right)
        {
            return true;
        }

        /// <summary>
        /// ejb to ejh each store one vc_attributes member in its own static field: Yes, No and
        /// Maybe from YesNoMaybe, then NoAccess, Read, Write and ReadWrite from AccessType. fet to
        /// fez repeat the pattern with other fields.
        /// </summary>
        internal static void ejb()
        {
            bbu = vc_attributes.YesNoMaybe.Yes;
        }

        internal static void ejc()
        {
            bcr = vc_attributes.YesNoMaybe.No;
        }

        internal static void ejd()
        {
            bcb = vc_attributes.YesNoMaybe.Maybe;
        }

        internal static void eje()
        {
            bbq = vc_attributes.AccessType.NoAccess;
        }

        internal static void ejf()
        {
            bcl = vc_attributes.AccessType.Read;
        }

        internal static void ejg()
        {
            bax = vc_attributes.AccessType.Write;
        }

        internal static void ejh()
        {
            bbs = vc_attributes.AccessType.ReadWrite;
        }

        /// <summary>
        /// Initialises the mutex in place through _Mtxinit and returns the same pointer; the
        /// storage itself belongs to the caller.
        /// </summary>
        internal static unsafe std._Mutex* _Mutex(std._Mutex* mutex)
        {
            _Mtxinit(mutex);
            return mutex;
        }

        /// <summary>
        /// ejk copies bar into bbo, so ejj must run first for bbo to hold positive infinity; run
        /// the other way round, bbo gets whatever bar held before. ffa and ffb follow the same
        /// order with bek and ben.
        /// </summary>
        internal static void ejj()
        {
            bar = double.PositiveInfinity;
        }

        internal static void ejk()
        {
            bbo = bar;
        }

        internal static unsafe void _Bool_struct(std._Bool_struct* self)
        { }

        /// <summary>
        /// Placement form: no memory is allocated and _Where comes back as given, so the object is
        /// built in storage the caller already owns; the matching delete below does nothing.
        /// </summary>
        internal static unsafe void* @new(uint _Size, void* _Where)
        {
            return _Where;
        }

        internal static unsafe void delete(void* _Ptr, void* _Where)
        { }

        /// <summary>
        /// Maps -1 to 0 and passes every other value through, so the result is never -1: 65 gives
        /// 65, 0 gives 0, -1 gives 0.
        /// </summary>
        internal static unsafe int not_eof(int* _Meta)
        {
            if (*_Meta == -1)
            {
                return 0;
            }
            return *_Meta;
        }

        internal static unsafe void _Adopt(std._Iterator_base0* self, void* _Container)
        { }

        /// <summary>
        /// Returns the C runtime's localeconv data; self is never read.
        /// </summary>
        internal static unsafe lconv* _Getlconv(std._Locinfo* self)
        {
            return localeconv();
        }

        /// <summary>
        /// Stores _Val as the first int of the id; op_Implicit below treats a zero there as not yet
        /// assigned.
        /// </summary>
        internal static unsafe std.locale.id* id(std.locale.id* id, uint _Val)
        {
            *(int*)id = (int)_Val;
            return id;
        }

        /// <summary>
        /// Gives an id its number lazily. A zero id takes the next counter value under the lock,
        /// and the second zero test inside the lock means two threads that both passed the first
        /// test still assign it only once. With _Id_cnt at 4, the first call on a zero id stores
        /// and returns 5; later calls see 5, skip the lock and return 5.
        /// </summary>
        internal static unsafe uint op_Implicit(std.locale.id* id)
        {
            if (*(int*)id == 0)
            {
                int lockKind = 0;
                bool locked = false;
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                    RuntimeHelpers.PrepareConstrainedRegions();
                    // _Lockit_ctor runs inside a finally block, so nothing can interrupt between it
                    // and setting locked. The outer finally then calls _Lockit_dtor only when
                    // _Lockit_ctor actually completed.
                    try
                    {
                    }
                    finally
                    {
                        _Lockit_ctor(lockKind);
                        locked = true;
                    }
                    if (*(int*)id == 0)
                    {
                        // _Id_cnt is incremented before it is stored, so each assignment takes a
                        // value no earlier id has received.
                        _Id_cnt = _Id_cnt + 1;
                        *(int*)id = _Id_cnt;
                    }
                }
                finally
                {
                    if (locked)
                    {
                        _Lockit_dtor(lockKind);
                    }
                }
            }
            return (uint)(*(int*)id);
        }

        internal static unsafe void _Register(std.locale.facet* facet)
        {
            _Facet_Register(facet);
        }

        /// <summary>
        /// Fills the locale's first int from _Init and adds a reference to the global locale
        /// through _Incref; the ios_base _Init below repeats these two steps for the locale it
        /// allocates.
        /// </summary>
        internal static unsafe std.locale* locale(std.locale* locale)
        {
            *(int*)locale = _Init();
            _Incref((std.locale.facet*)_Getgloballocale());
            return locale;
        }

        /// <summary>
        /// Finds the name record 24 bytes past the address held in the locale's first int. Its
        /// first int is a text pointer; when that is null the result is the inline byte at offset
        /// 4, which _Yarn sets to zero.
        /// </summary>
        internal static unsafe sbyte* _C_str(std.locale* locale)
        {
            std._Yarn* name = (std._Yarn*)(*(int*)locale + 24);
            sbyte* text = (sbyte*)(*(int*)name);
            if (text != null)
            {
                return text;
            }
            return (sbyte*)((nint)(void*)name + 4);
        }

        /// <summary>
        /// Packs the value into the first int and the category pointer, cast to int, into the next
        /// four bytes; make_error_code fills the same two slots with the io_errc value and
        /// iostream_category.
        /// </summary>
        internal static unsafe std.error_code* error_code(std.error_code* code, int _Val, std.error_category* _Cat)
        {
            *(int*)code = _Val;
            *(int*)((nint)(void*)code + 4) = (int)_Cat;
            return code;
        }

        internal static unsafe std.error_code* make_error_code(std.error_code* code, std.io_errc.io_errc _Errno)
        {
            *(int*)code = (int)_Errno;
            *(int*)((nint)(void*)code + 4) = (int)iostream_category();
            return code;
        }

        internal static unsafe void ekp(std.system_error* self)
        { }

        /// <summary>
        /// Clears with reraise off by passing false to the three-argument overload.
        /// </summary>
        internal static unsafe void clear(std.ios_base* ios, int _State)
        {
            clear(ios, _State, false);
        }

        /// <summary>
        /// Offset 12 holds the state bits that setstate and clear write. good tests for all zero,
        /// while fail tests the mask 6, so a state of 1 is not good yet does not fail, and a state
        /// of 2 or 4 fails.
        /// </summary>
        internal static unsafe int rdstate(std.ios_base* ios)
        {
            return *(int*)((nint)(void*)ios + 12);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool good(std.ios_base* ios)
        {
            return *(int*)((nint)(void*)ios + 12) == 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool fail(std.ios_base* ios)
        {
            return (*(int*)((nint)(void*)ios + 12) & 6) != 0;
        }

        /// <summary>
        /// flags, precision and width read the slots the ios_base _Init fills at offsets 20, 24 and
        /// 32.
        /// </summary>
        internal static unsafe int flags(std.ios_base* ios)
        {
            return *(int*)((nint)(void*)ios + 20);
        }

        internal static unsafe long precision(std.ios_base* ios)
        {
            return *(long*)((nint)(void*)ios + 24);
        }

        internal static unsafe long width(std.ios_base* ios)
        {
            return *(long*)((nint)(void*)ios + 32);
        }

        /// <summary>
        /// Swaps in the new width and returns the old one, so a caller can restore it later: with
        /// width 10, width(ios, 0) returns 10 and leaves 0 stored.
        /// </summary>
        internal static unsafe long width(std.ios_base* ios, long _Newwidth)
        {
            long oldWidth = *(long*)((nint)(void*)ios + 32);
            *(long*)((nint)(void*)ios + 32) = _Newwidth;
            return oldWidth;
        }

        /// <summary>
        /// Offset 24 is what precision returns and offset 32 is what width returns and swaps, so
        /// these lines set their starting values, 6 and 0.
        /// </summary>
        internal static unsafe void _Init(std.ios_base* ios)
        {
            *(int*)((nint)(void*)ios + 48) = 0;
            *(int*)((nint)(void*)ios + 8) = 0;
            *(int*)((nint)(void*)ios + 16) = 0;
            *(int*)((nint)(void*)ios + 20) = 513;
            *(long*)((nint)(void*)ios + 24) = 6L;
            *(long*)((nint)(void*)ios + 32) = 0L;
            *(int*)((nint)(void*)ios + 40) = 0;
            *(int*)((nint)(void*)ios + 44) = 0;
            // The state is cleared only after the fields above are set, and the locale at offset
            // 48 is filled last.
            clear(ios, 0, false);
            std.locale* allocated = (std.locale*)@new(4u);
            std.locale* localePointer;
            // A null allocation leaves offset 48 null; otherwise the new locale gets its first int
            // from _Init and a reference on the global locale, as the locale constructor above
            // does.
            if (allocated != null)
            {
                *(int*)allocated = _Init();
                _Incref((std.locale.facet*)_Getgloballocale());
                localePointer = allocated;
            }
            else
            {
                localePointer = null;
            }
            *(int*)((nint)(void*)ios + 48) = (int)localePointer;
        }

        /// <summary>
        /// On -1 from fgetc the result is false and *_Byte is left untouched; otherwise the low
        /// byte is stored as sbyte, so 200 read from the file becomes -56.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool _Fgetc(sbyte* _Byte, _iobuf* _File)
        {
            int ch = fgetc(_File);
            if (ch == -1)
            {
                return false;
            }
            *_Byte = (sbyte)ch;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool _Fputc(sbyte _Byte, _iobuf* _File)
        {
            return fputc(_Byte, _File) != -1;
        }

        /// <summary>
        /// Casting to byte first pushes a stored -1 back as 255, so ungetc is not handed -1, which
        /// it treats as end of file and fails on; -56 goes back as 200.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool _Ungetc(sbyte* _Byte, _iobuf* _File)
        {
            return ungetc((byte)*_Byte, _File) != -1;
        }

        /// <summary>
        /// Writes x then y as two adjacent ints; the list helpers below find an xy 8 bytes into
        /// each node.
        /// </summary>
        internal static unsafe xy* xy(xy* point, int x, int y)
        {
            *(int*)point = x;
            *(int*)((nint)(void*)point + 4) = y;
            return point;
        }

        /// <summary>
        /// A colour is three ints, r at 0, g at 4 and b at 8, and every colour helper below reads
        /// and writes these offsets.
        /// </summary>
        internal static unsafe colour* colour(colour* col, int r, int g, int b)
        {
            *(int*)col = r;
            *(int*)((nint)(void*)col + 4) = g;
            *(int*)((nint)(void*)col + 8) = b;
            return col;
        }

        internal static void initNUMOFCOLOURS()
        {
            NUMOFCOLOURS = 30;
        }

        /// <summary>
        /// Sums the squared channel differences with no square root, so the result can only order
        /// distances: (10,20,30) against (13,16,30) gives 9 + 16 + 0 = 25.
        /// </summary>
        internal static unsafe int squaredDistanceRGB(colour* a, colour* b)
        {
            int db = *(int*)((nint)(void*)a + 8) - *(int*)((nint)(void*)b + 8);
            int dg = *(int*)((nint)(void*)a + 4) - *(int*)((nint)(void*)b + 4);
            int dr = *(int*)a - *(int*)b;
            return dr * dr + dg * dg + db * db;
        }

        /// <summary>
        /// Scales each channel through float and double, and the int cast truncates toward zero:
        /// 100 times 0.5 gives 50, 7 gives 3, -7 gives -3. result may point at col itself, since
        /// each channel is read before the same channel is written.
        /// </summary>
        internal static unsafe colour* colMulti(colour* result, colour* col, float factor)
        {
            *(int*)result = (int)((double)(float)(*(int*)col) * factor);
            *(int*)((nint)(void*)result + 4) = (int)((double)(float)(*(int*)((nint)(void*)col + 4)) * factor);
            *(int*)((nint)(void*)result + 8) = (int)((double)(float)(*(int*)((nint)(void*)col + 8)) * factor);
            return result;
        }

        /// <summary>
        /// Subtracts channel by channel with no clamping, so channels can go negative: (10,20,30)
        /// minus (15,20,5) gives (-5,0,25). colAdd applied to that with (15,20,5) brings back
        /// (10,20,30).
        /// </summary>
        internal static unsafe colour* differenceRGB(colour* result, colour* left, colour* right)
        {
            *(int*)result = *(int*)left - *(int*)right;
            *(int*)((nint)(void*)result + 4) = *(int*)((nint)(void*)left + 4) - *(int*)((nint)(void*)right + 4);
            *(int*)((nint)(void*)result + 8) = *(int*)((nint)(void*)left + 8) - *(int*)((nint)(void*)right + 8);
            return result;
        }

        /// <summary>
        /// Adds channel by channel; sums are not limited to any range.
        /// </summary>
        internal static unsafe colour* colAdd(colour* result, colour* left, colour* right)
        {
            *(int*)result = *(int*)left + *(int*)right;
            *(int*)((nint)(void*)result + 4) = *(int*)((nint)(void*)left + 4) + *(int*)((nint)(void*)right + 4);
            *(int*)((nint)(void*)result + 8) = *(int*)((nint)(void*)left + 8) + *(int*)((nint)(void*)right + 8);
            return result;
        }

        /// <summary>
        /// Copies the bitmap into a new int array, three ints per pixel in R, G, B order, rows top
        /// to bottom and pixels left to right, and returns it without freeing it. A 2 by 2 image
        /// needs 12 ints, 48 bytes, and the pixel at column 1, row 1 starts at int (1 * 2 + 1) * 3
        /// = 9.
        /// </summary>
        internal static unsafe int* getImageBuffer(Bitmap image)
        {
            int column;
            int row;
            int* pixel;
            int width;
            int* rowStart;
            int height;
            int* buffer;
            uint count;
            int stride;
            width = image.Size.Width;
            height = image.Size.Height;
            count = (uint)(height * width * 3);
            uint byteCount;
            // The shift turns an int count into bytes; up to 1073741823 ints, times 4, still fits
            // in uint, and any larger count asks for uint.MaxValue bytes instead.
            if (count <= 1073741823u)
            {
                byteCount = count << 2;
            }
            else
            {
                byteCount = uint.MaxValue;
            }
            buffer = (int*)new_array(byteCount);
            row = 0;
            if (0 < height)
            {
                // stride is the bytes in one row, three 4-byte ints per pixel; rowStart begins 8
                // bytes in, at the blue slot of the first pixel, so red is written 8 bytes back
                // and green 4.
                stride = width * 12;
                rowStart = (int*)((nint)(void*)buffer + 8);
                do
                {
                    column = 0;
                    if (0 < width)
                    {
                        pixel = rowStart;
                        // GetPixel runs three times per pixel, once for each channel, with the
                        // same column and row.
                        do
                        {
                            *(int*)((nint)pixel - 8) = image.GetPixel(column, row).R;
                            *(int*)((nint)pixel - 4) = image.GetPixel(column, row).G;
                            *pixel = image.GetPixel(column, row).B;
                            column = column + 1;
                            pixel = pixel + 3;
                        } while (column < width);
                    }
                    row = row + 1;
                    rowStart = (int*)((nint)(void*)rowStart + stride);
                } while (row < height);
            }
            return buffer;
        }

        /// <summary>
        /// Same walk as getImageBuffer with one byte per channel, so a 2 by 2 image fills 12 bytes
        /// and the count goes to new_array as it is.
        /// </summary>
        internal static unsafe byte* getCharImageBuffer(Bitmap image)
        {
            int column;
            int row;
            byte* pixel;
            int width;
            byte* rowStart;
            int height;
            byte* buffer;
            int stride;
            width = image.Size.Width;
            height = image.Size.Height;
            buffer = (byte*)new_array((uint)(height * width * 3));
            row = 0;
            if (0 < height)
            {
                // Three bytes per pixel make the row stride; the cursor starts 2 bytes in at blue,
                // with red at -2 and green at -1.
                stride = width * 3;
                rowStart = (byte*)((nint)(void*)buffer + 2);
                do
                {
                    column = 0;
                    if (0 < width)
                    {
                        pixel = rowStart;
                        do
                        {
                            *(byte*)((nint)pixel - 2) = image.GetPixel(column, row).R;
                            *(byte*)((nint)pixel - 1) = image.GetPixel(column, row).G;
                            *pixel = image.GetPixel(column, row).B;
                            column = column + 1;
                            pixel = pixel + 3;
                        } while (column < width);
                    }
                    row = row + 1;
                    rowStart = (byte*)((nint)(void*)rowStart + stride);
                } while (row < height);
            }
            return buffer;
        }

        internal static unsafe std.basic_string* op_Assign(std.basic_string* self, std.basic_string* _Right)
        {
            return assign(self, _Right);
        }

        /// <summary>
        /// Erases from size minus 1 to the end, taking off the last character, with the size read
        /// from offset 16.
        /// </summary>
        internal static unsafe void pop_back(std.basic_string* self)
        {
            erase(self, (uint)(*(int*)((nint)(void*)self + 16) - 1), uint.MaxValue);
        }

        /// <summary>
        /// Sets the text pointer to null and the inline byte at 4 to zero, the byte _C_str falls
        /// back to.
        /// </summary>
        internal static unsafe std._Yarn* _Yarn(std._Yarn* self)
        {
            *(int*)self = 0;
            *(sbyte*)((nint)(void*)self + 4) = 0;
            return self;
        }

        /// <summary>
        /// A zero _State leaves the stream untouched. Otherwise the new bits are ORed into the
        /// current state, while clear below replaces the state outright.
        /// </summary>
        internal static unsafe void setstate(std.basic_ios* self, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise)
        {
            if (_State != 0)
            {
                int state;
                int combined = *(int*)((nint)(void*)self + 12) | _State;
                // A null buffer at offset 56 forces bit 4 on: a stream with state 0 and no buffer
                // asked to set 2 ends with 6.
                if (*(int*)((nint)(void*)self + 56) == 0)
                {
                    state = combined | 4;
                }
                else
                {
                    state = combined;
                }
                clear((std.ios_base*)self, state, _Reraise);
            }
        }

        internal static unsafe std.basic_streambuf* rdbuf(std.basic_ios* self)
        {
            return (std.basic_streambuf*)(*(int*)((nint)(void*)self + 56));
        }

        /// <summary>
        /// Offset 84 holds the C file; with none held, _Lock and _Unlock both skip the call.
        /// </summary>
        internal static unsafe void _Lock(std.basic_filebuf* self)
        {
            _iobuf* file = (_iobuf*)(*(int*)((nint)(void*)self + 84));
            if (file != null)
            {
                _lock_file(file);
            }
        }

        internal static unsafe void _Unlock(std.basic_filebuf* self)
        {
            _iobuf* file = (_iobuf*)(*(int*)((nint)(void*)self + 84));
            if (file != null)
            {
                _unlock_file(file);
            }
        }

        /// <summary>
        /// A null buffer with a zero count picks mode 4, any other pair mode 0, and setvbuf applies
        /// it. Success reinitialises the file buffer as opened and returns it; a missing file or a
        /// nonzero setvbuf result gives null.
        /// </summary>
        internal static unsafe std.basic_streambuf* setbuf(std.basic_filebuf* self, sbyte* _Buffer, long _Count)
        {
            int mode;
            _iobuf* file = (_iobuf*)(*(int*)((nint)(void*)self + 84));
            if (file != null)
            {
                if (_Buffer == null && _Count == 0L)
                {
                    mode = 4;
                }
                else
                {
                    mode = 0;
                }
                if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
                {
                    _Init(self, file, std.basic_filebuf._Initfl._Openfl);
                    return (std.basic_streambuf*)self;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the element count kept at offset 4 of the list.
        /// </summary>
        internal static unsafe uint size(std.list* self)
        {
            return (uint)(*(int*)((nint)(void*)self + 4));
        }

        /// <summary>
        /// Capacity 15 with size 0 and a leading zero byte puts the string in inline mode before
        /// assign fills it.
        /// </summary>
        internal static unsafe std.basic_string* basic_string(std.basic_string* self, uint _Count, sbyte _Ch)
        {
            *(int*)((nint)(void*)self + 20) = 15;
            *(int*)((nint)(void*)self + 16) = 0;
            *(sbyte*)self = 0;
            // assign then fills the empty string, so a count of 3 with 'x' gives "xxx".
            assign(self, _Count, _Ch);
            return self;
        }

        /// <summary>
        /// A capacity of 16 or more means the characters sit elsewhere and the first int holds
        /// their address; below that they lie inside the object, the inline mode the constructor
        /// sets with capacity 15.
        /// </summary>
        internal static unsafe std._String_iterator* begin(std.basic_string* self, std._String_iterator* result)
        {
            sbyte* data;
            if (16u <= (uint)(*(int*)((nint)(void*)self + 20)))
            {
                data = (sbyte*)(*(int*)self);
            }
            else
            {
                data = (sbyte*)self;
            }
            *(int*)result = (int)data;
            return result;
        }

        /// <summary>
        /// Unlike setstate, the given state replaces the old one; a stream without a buffer still
        /// gets bit 4, so clear(0) on it leaves 4.
        /// </summary>
        internal static unsafe void clear(std.basic_ios* self, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise)
        {
            int state;
            if (*(int*)((nint)(void*)self + 56) == 0)
            {
                state = _State | 4;
            }
            else
            {
                state = _State;
            }
            clear((std.ios_base*)self, state, _Reraise);
        }

        /// <summary>
        /// Reads the fill character that init stores at offset 64 by widening a space.
        /// </summary>
        internal static unsafe sbyte fill(std.basic_ios* self)
        {
            return *(sbyte*)((nint)(void*)self + 64);
        }

        /// <summary>
        /// The result turns null when no file is held, when _Endwrite fails or when fclose fails.
        /// _Endwrite failing does not stop the fclose call.
        /// </summary>
        internal static unsafe std.basic_filebuf* close(std.basic_filebuf* self)
        {
            std.basic_filebuf* result = self;
            if (*(int*)((nint)(void*)self + 84) == 0)
            {
                result = null;
            }
            else
            {
                if (!_Endwrite(self))
                {
                    result = null;
                }
                if (fclose((_iobuf*)(*(int*)((nint)(void*)self + 84))) != 0)
                {
                    result = null;
                }
            }
            *(sbyte*)((nint)(void*)self + 80) = 0;
            *(sbyte*)((nint)(void*)self + 73) = 0;
            // From here on the buffer is reset whatever the result: the flag bytes at 80 and 73
            // are cleared, the streambuf _Init runs, the file slot is zeroed and offset 76 takes
            // _Stinit, as at the end of the file buffer _Init below.
            _Init((std.basic_streambuf*)self);
            *(int*)((nint)(void*)self + 84) = 0;
            *(int*)((nint)(void*)self + 76) = _Stinit;
            *(int*)((nint)(void*)self + 68) = 0;
            return result;
        }

        /// <summary>
        /// Sets offset 80 to 1 only for _Openfl and 0 otherwise, clears 73 and runs the streambuf
        /// _Init before any area pointer is written.
        /// </summary>
        internal static unsafe void _Init(std.basic_filebuf* self, _iobuf* _File, std.basic_filebuf._Initfl _Which)
        {
            _iobuf* countPointer;
            sbyte** basePointer;
            int isOpened = _Which == std.basic_filebuf._Initfl._Openfl ? 1 : 0;
            *(sbyte*)((nint)(void*)self + 80) = (sbyte)isOpened;
            *(sbyte*)((nint)(void*)self + 73) = 0;
            _Init((std.basic_streambuf*)self);
            // With a null file, the six area pointers keep whatever _Init has just set.
            if (_File != null)
            {
                // By the slot order of the seven-argument _Init below, both first-pointer slots
                // get the address 8 bytes into the C file record, both next-pointer slots the
                // record itself and both count slots the address 4 bytes in, so get and put share
                // the file's own fields.
                basePointer = (sbyte**)((nint)(void*)_File + 8);
                *(int*)((nint)(void*)self + 16) = (int)basePointer;
                *(int*)((nint)(void*)self + 20) = (int)basePointer;
                *(int*)((nint)(void*)self + 32) = (int)_File;
                *(int*)((nint)(void*)self + 36) = (int)_File;
                countPointer = (_iobuf*)((nint)(void*)_File + 4);
                *(int*)((nint)(void*)self + 48) = (int)countPointer;
                *(int*)((nint)(void*)self + 52) = (int)countPointer;
            }
            *(int*)((nint)(void*)self + 84) = (int)_File;
            *(int*)((nint)(void*)self + 76) = _Stinit;
            *(int*)((nint)(void*)self + 68) = 0;
        }

        /// <summary>
        /// The end iterator takes the node held in the list's first int; op_MemberSelection then
        /// reads that node's xy 8 bytes in.
        /// </summary>
        internal static unsafe std._List_iterator* end(std.list* self, std._List_iterator* result)
        {
            *(int*)result = *(int*)self;
            return result;
        }

        /// <summary>
        /// Frees the node whose address is the first int of the list value.
        /// </summary>
        internal static unsafe void eoa(std._List_val* self)
        {
            delete((void*)(*(int*)self));
        }

        internal static unsafe std.allocator<xy>* allocator(std.allocator<xy>* self)
        {
            return self;
        }

        [SpecialName]
        internal static unsafe std.allocator<xy>* allocator(std.allocator<xy>* self, std.allocator<xy>* other)
        {
            return self;
        }

        internal static unsafe sbyte* op_MemberSelection(std._String_iterator* self)
        {
            return (sbyte*)(*(int*)self);
        }

        /// <summary>
        /// Starts with the failed flag byte clear and stores the buffer at offset 4; op_Assign sets
        /// the flag and failed reports it.
        /// </summary>
        internal static unsafe std.ostreambuf_iterator* ostreambuf_iterator(std.ostreambuf_iterator* self, std.basic_streambuf* _Sb)
        {
            *(sbyte*)self = 0;
            *(int*)((nint)(void*)self + 4) = (int)_Sb;
            return self;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool failed(std.ostreambuf_iterator* self)
        {
            return *(byte*)self != 0;
        }

        /// <summary>
        /// Zeroes offset 0 and stores the position at 8 and the state at 16. op_Implicit adds only
        /// the low 32 bits of the position, as a signed int, to the value at 0, so a position of
        /// 100 gives 100.
        /// </summary>
        internal static unsafe std.fpos* fpos(std.fpos* self, int _State, long _Fileposition)
        {
            *(long*)self = 0L;
            *(long*)((nint)(void*)self + 8) = _Fileposition;
            *(int*)((nint)(void*)self + 16) = _State;
            return self;
        }

        internal static unsafe int state(std.fpos* self)
        {
            return *(int*)((nint)(void*)self + 16);
        }

        internal static unsafe long seekpos(std.fpos* self)
        {
            return *(long*)((nint)(void*)self + 8);
        }

        internal static unsafe long op_Implicit(std.fpos* self)
        {
            return (int)(*(long*)((nint)(void*)self + 8)) + *(long*)self;
        }

        /// <summary>
        /// Converts nothing: both next pointers are left at their starts and 3 comes back; do_out
        /// and do_unshift behave the same way.
        /// </summary>
        internal static unsafe int do_in(std.codecvt* self, int* _State, sbyte* _First1, sbyte* _Last1, sbyte** _Mid1, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
        {
            *_Mid1 = _First1;
            *_Mid2 = _First2;
            return 3;
        }

        internal static unsafe int do_out(std.codecvt* self, int* _State, sbyte* _First1, sbyte* _Last1, sbyte** _Mid1, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
        {
            *_Mid1 = _First1;
            *_Mid2 = _First2;
            return 3;
        }

        internal static unsafe int do_unshift(std.codecvt* self, int* _State, sbyte* _First2, sbyte* _Last2, sbyte** _Mid2)
        {
            *_Mid2 = _First2;
            return 3;
        }

        /// <summary>
        /// Returns the smaller of _Count and the bytes in range: a 10-byte range with _Count 4
        /// gives 4, with _Count 20 gives 10.
        /// </summary>
        internal static unsafe int do_length(std.codecvt* self, int* _State, sbyte* _First1, sbyte* _Last1, uint _Count)
        {
            uint available = (uint)(_Last1 - _First1);
            return (int)(_Count < available ? _Count : available);
        }

        /// <summary>
        /// A list node holds the next pointer at 0 and the previous pointer at 4, as _Nextnode and
        /// _Prevnode return, and its xy at 8; the const iterator and _Myval read the same offset.
        /// </summary>
        internal static unsafe xy* op_MemberSelection(std._List_iterator* self)
        {
            return (xy*)(*(int*)self + 8);
        }

        /// <summary>
        /// Reads the tied stream at offset 60, which init sets to null.
        /// </summary>
        internal static unsafe std.basic_ostream* tie(std.basic_ios* self)
        {
            return (std.basic_ostream*)(*(int*)((nint)(void*)self + 60));
        }

        /// <summary>
        /// Offset 56 is read as the buffer pointer by rdbuf, setstate and clear, and offset 60 by
        /// tie.
        /// </summary>
        internal static unsafe void init(std.basic_ios* self, std.basic_streambuf* _Strbuf, [MarshalAs(UnmanagedType.U1)] bool _Isstd)
        {
            _Init((std.ios_base*)self);
            *(int*)((nint)(void*)self + 56) = (int)_Strbuf;
            *(int*)((nint)(void*)self + 60) = 0;
            *(sbyte*)((nint)(void*)self + 64) = widen(self, 32);
            // A null _Strbuf adds bit 4 to the state at once.
            if (*(int*)((nint)(void*)self + 56) == 0)
            {
                int state = *(int*)((nint)(void*)self + 12) | 4;
                clear((std.ios_base*)self, state, false);
            }
            // Only streams flagged as standard are passed to _Addstd.
            if (_Isstd)
            {
                _Addstd((std.ios_base*)self);
            }
        }

        /// <summary>
        /// Get and put pointers are interleaved: first pointers at 16 and 20, next pointers at 32
        /// and 36, counts at 48 and 52.
        /// </summary>
        internal static unsafe void _Init(std.basic_streambuf* self, sbyte** _Gf, sbyte** _Gn, int* _Gc, sbyte** _Pf, sbyte** _Pn, int* _Pc)
        {
            *(int*)((nint)(void*)self + 16) = (int)_Gf;
            *(int*)((nint)(void*)self + 20) = (int)_Pf;
            *(int*)((nint)(void*)self + 32) = (int)_Gn;
            *(int*)((nint)(void*)self + 36) = (int)_Pn;
            *(int*)((nint)(void*)self + 48) = (int)_Gc;
            *(int*)((nint)(void*)self + 52) = (int)_Pc;
        }

        internal static unsafe std._List_nod._Node** _Nextnode(std._List_nod._Node* _Pnode)
        {
            return (std._List_nod._Node**)_Pnode;
        }

        internal static unsafe std._List_nod._Node** _Prevnode(std._List_nod._Node* _Pnode)
        {
            return (std._List_nod._Node**)((nint)(void*)_Pnode + 4);
        }

        internal static unsafe std._List_nod* _List_nod(std._List_nod* self, std.allocator<xy>* _Al)
        {
            return self;
        }

        /// <summary>
        /// _Count is not used; the single node goes to delete.
        /// </summary>
        internal static unsafe void deallocate(std.allocator<std._List_nod._Node>* self, std._List_nod._Node* _Ptr, uint _Count)
        {
            delete(_Ptr);
        }

        internal static unsafe std._String_iterator* _String_iterator(std._String_iterator* self, sbyte* _Parg, std._Container_base0* _Pstring)
        {
            *(int*)self = (int)_Parg;
            return self;
        }

        internal static unsafe sbyte* op_MemberSelection(std._String_const_iterator* self)
        {
            return (sbyte*)(*(int*)self);
        }

        /// <summary>
        /// Builds a float format: '%', '+' for flag 32, '#' for flag 16, then ".*" so the precision
        /// comes as an argument, an optional length letter, the conversion and a zero. Flags 32
        /// with 8192 and no _Spec give "%+.*f". The longest result, "%+#.*" with spec, conversion
        /// and terminator, takes 8 bytes.
        /// </summary>
        internal static unsafe sbyte* _Ffmt(std.num_put* self, sbyte* _Fmt, sbyte _Spec, int _Flags)
        {
            *_Fmt = (sbyte)'%';
            sbyte* cursor = _Fmt + 1;
            if ((_Flags & 32) != 0)
            {
                *cursor = (sbyte)'+';
                cursor = cursor + 1;
            }
            if ((_Flags & 16) != 0)
            {
                *cursor = (sbyte)'#';
                cursor = cursor + 1;
            }
            *cursor = (sbyte)'.';
            cursor = cursor + 1;
            *cursor = (sbyte)'*';
            cursor = cursor + 1;
            if (_Spec != 0)
            {
                *cursor = _Spec;
                cursor = cursor + 1;
            }
            // Of the two bits in 12288, 8192 alone gives f, both give a, 4096 alone gives e and
            // neither gives g.
            int floatField = _Flags & 12288;
            sbyte conversion;
            if (floatField == 8192)
            {
                conversion = (sbyte)'f';
            }
            else if (floatField == 12288)
            {
                conversion = (sbyte)'a';
            }
            else if (floatField != 4096)
            {
                conversion = (sbyte)'g';
            }
            else
            {
                conversion = (sbyte)'e';
            }
            *cursor = conversion;
            *(cursor + 1) = 0;
            return _Fmt;
        }

        /// <summary>
        /// Builds an integer format: '%', '+' for flag 32, '#' for flag 8, then the first _Spec
        /// character, except that 'L' becomes "I64". _Spec "Ld" with flags 0 gives "%I64d", and the
        /// longest result takes 8 bytes with the terminator.
        /// </summary>
        internal static unsafe sbyte* _Ifmt(std.num_put* self, sbyte* _Fmt, sbyte* _Spec, int _Flags)
        {
            *_Fmt = (sbyte)'%';
            sbyte* cursor = _Fmt + 1;
            if ((_Flags & 32) != 0)
            {
                *cursor = (sbyte)'+';
                cursor = cursor + 1;
            }
            if ((_Flags & 8) != 0)
            {
                *cursor = (sbyte)'#';
                cursor = cursor + 1;
            }
            sbyte first = *_Spec;
            if (first != (sbyte)'L')
            {
                *cursor = first;
                cursor = cursor + 1;
            }
            else
            {
                *cursor = (sbyte)'I';
                cursor = cursor + 1;
                *cursor = (sbyte)'6';
                cursor = cursor + 1;
                *cursor = (sbyte)'4';
                cursor = cursor + 1;
            }
            // The bits in 3584 equal to 1024 give 'o'; any value other than 2048 keeps _Spec's
            // second character; exactly 2048 picks a hex letter.
            int baseField = _Flags & 3584;
            sbyte conversion;
            if (baseField == 1024)
            {
                conversion = (sbyte)'o';
            }
            else if (baseField != 2048)
            {
                conversion = *(_Spec + 1);
            }
            else
            {
                // Shifting left by 3 moves flag 4 to 32, and the inverse keeps 32 only when flag 4
                // is clear; ORed with 88 that gives 120 'x', or 88 'X' when flag 4 is set. _Spec
                // "ld" with flags 2048 gives "%lx", with 2048 and 4 "%lX".
                conversion = (sbyte)(~(_Flags << 3) & 32 | 88);
            }
            *cursor = conversion;
            *(cursor + 1) = 0;
            return _Fmt;
        }

        internal static unsafe std._List_iterator* _List_iterator(std._List_iterator* self, std._List_nod._Node* _Pnode, std._List_val* _Plist)
        {
            *(int*)self = (int)_Pnode;
            return self;
        }

        internal static unsafe xy* op_MemberSelection(std._List_const_iterator* self)
        {
            return (xy*)(*(int*)self + 8);
        }

        internal static unsafe std._List_nod._Node* _Mynode(std._List_unchecked_const_iterator* self)
        {
            return (std._List_nod._Node*)(*(int*)self);
        }

        /// <summary>
        /// The decimal point is the byte at offset 12 and the thousands separator the byte at 13.
        /// </summary>
        internal static unsafe sbyte do_decimal_point(std.numpunct* self)
        {
            return *(sbyte*)((nint)(void*)self + 12);
        }

        internal static unsafe sbyte do_thousands_sep(std.numpunct* self)
        {
            return *(sbyte*)((nint)(void*)self + 13);
        }

        internal static unsafe xy* _Myval(std._List_nod._Node* _Pnode)
        {
            return (xy*)((nint)(void*)_Pnode + 8);
        }

        internal static unsafe std._String_const_iterator* _String_const_iterator(std._String_const_iterator* self, sbyte* _Parg, std._Container_base0* _Pstring)
        {
            *(int*)self = (int)_Parg;
            return self;
        }

        /// <summary>
        /// Writes one character through sputc and returns the iterator in either case, so callers
        /// read failed to learn whether the write went through.
        /// </summary>
        internal static unsafe std.ostreambuf_iterator* op_Assign(std.ostreambuf_iterator* self, sbyte _Right)
        {
            std.basic_streambuf* buffer = (std.basic_streambuf*)(*(int*)((nint)(void*)self + 4));
            // A missing buffer and a failed write both set the flag byte that failed reads.
            if (buffer == null || sputc(buffer, _Right) == -1)
            {
                *(sbyte*)self = 1;
            }
            return self;
        }

        internal static unsafe std.ostreambuf_iterator* equ(std.ostreambuf_iterator* self)
        {
            return self;
        }

        internal static unsafe std.ostreambuf_iterator* eqv(std.ostreambuf_iterator* self)
        {
            return self;
        }

        internal static unsafe std._List_const_iterator* _List_const_iterator(std._List_const_iterator* self, std._List_nod._Node* _Pnode, std._List_val* _Plist)
        {
            *(int*)self = (int)_Pnode;
            return self;
        }

        /// <summary>
        /// Frees the three arrays whose addresses are at offsets 8, 16 and 20 through delete_array.
        /// </summary>
        internal static unsafe void _Tidy(std.numpunct* self)
        {
            delete_array((void*)(*(int*)((nint)(void*)self + 8)));
            delete_array((void*)(*(int*)((nint)(void*)self + 16)));
            delete_array((void*)(*(int*)((nint)(void*)self + 20)));
        }

        internal static unsafe std._List_unchecked_const_iterator* _List_unchecked_const_iterator(std._List_unchecked_const_iterator* self, std._List_nod._Node* _Pnode, std._List_val* _Plist)
        {
            *(int*)self = (int)_Pnode;
            return self;
        }

        internal static unsafe xy* erl(xy* _Arg)
        {
            return _Arg;
        }

        internal static unsafe void _Dest_val(std.allocator<std._List_nod._Node>* _Alval, std._List_nod._Node* _Pdest)
        { }

        internal static unsafe std.allocator<std._List_nod._Node>* allocator(std.allocator<std._List_nod._Node>* self, std.allocator<xy>* other)
        {
            return self;
        }

        /// <summary>
        /// Returns the byte unchanged; _Dummy and _Cvt are not read.
        /// </summary>
        internal static unsafe sbyte _Maklocchr(sbyte _Byte, sbyte* _Dummy, _Cvtvec* _Cvt)
        {
            return _Byte;
        }

        /// <summary>
        /// Position 0 with uint.MaxValue as the count asks for all of _Right; insert below passes
        /// the same pair.
        /// </summary>
        internal static unsafe std.basic_string* append(std.basic_string* self, std.basic_string* _Right)
        {
            return append(self, _Right, 0u, uint.MaxValue);
        }

        /// <summary>
        /// Measures the terminated string with the same loop as op_Equality and appends that many
        /// bytes, without the terminator.
        /// </summary>
        internal static unsafe std.basic_string* append(std.basic_string* self, sbyte* _Ptr)
        {
            sbyte* cursor = _Ptr;
            if (*_Ptr != 0)
            {
                do
                {
                    cursor = cursor + 1;
                } while (*cursor != 0);
            }
            int length = (int)(cursor - _Ptr);
            return append(self, _Ptr, (uint)length);
        }

        internal static unsafe std.basic_string* insert(std.basic_string* self, uint _Off, std.basic_string* _Right)
        {
            return insert(self, _Off, _Right, 0u, uint.MaxValue);
        }

        /// <summary>
        /// Capacity is the int at offset 20, the value begin compares with 16.
        /// </summary>
        internal static unsafe uint capacity(std.basic_string* self)
        {
            return (uint)(*(int*)((nint)(void*)self + 20));
        }

        internal static unsafe void destroy(std.allocator<std._List_nod._Node>* self, std._List_nod._Node* _Ptr)
        { }

        /// <summary>
        /// Both overloads return the same fixed limit and read nothing from self.
        /// </summary>
        internal static unsafe uint max_size(std.list* self)
        {
            return 536870911u;
        }

        internal static unsafe uint max_size(std.allocator<xy>* self)
        {
            return 536870911u;
        }

        internal static unsafe void _Init(std.codecvt* self, std._Locinfo* _Lobj)
        { }

        internal static unsafe void esk()
        {
            ajk = 0;
        }

        internal static unsafe void esl()
        {
            acm = 0;
        }

        internal static unsafe void esm()
        {
            ajm = 0;
        }

        internal static unsafe std.basic_string* esn(std.basic_string* _Arg)
        {
            return _Arg;
        }

        /// <summary>
        /// eso, esq and est zero three more fields, as the dyj group does.
        /// </summary>
        internal static unsafe void eso()
        {
            bdo = 0;
        }

        internal static unsafe void esq()
        {
            bds = 0;
        }

        internal static unsafe void est()
        {
            bcx = 0;
        }

        internal static unsafe void _Destroy(std._List_nod._Node* _Ptr)
        { }

        /// <summary>
        /// Copies the string with its terminator into a new array one byte longer than the text:
        /// "abc" gives a 4-byte copy ending in zero. An empty string gives a one-byte copy holding
        /// only the terminator.
        /// </summary>
        internal static unsafe sbyte* _Maklocstr(sbyte* _Ptr, sbyte* _Dummy, _Cvtvec* _Cvt)
        {
            sbyte* cursor = _Ptr;
            if (*_Ptr != 0)
            {
                do
                {
                    cursor = cursor + 1;
                } while (*cursor != 0);
            }
            uint size = (uint)(cursor - _Ptr + 1);
            sbyte* copy = (sbyte*)new_array(size);
            for (uint index = 0u; index < size; index++)
            {
                copy[index] = _Ptr[index];
            }
            return copy;
        }

        internal static unsafe xy* esx(xy* _Val)
        {
            return _Val;
        }

        /// <summary>
        /// fet to fez store the same seven vc_attributes members as ejb to ejh, in a second set of
        /// fields.
        /// </summary>
        internal static void fet()
        {
            bes = vc_attributes.YesNoMaybe.Yes;
        }

        internal static void feu()
        {
            bey = vc_attributes.YesNoMaybe.No;
        }

        internal static void fev()
        {
            bew = vc_attributes.YesNoMaybe.Maybe;
        }

        internal static void few()
        {
            beo = vc_attributes.AccessType.NoAccess;
        }

        internal static void fex()
        {
            bex = vc_attributes.AccessType.Read;
        }

        internal static void fey()
        {
            bel = vc_attributes.AccessType.Write;
        }

        internal static void fez()
        {
            beq = vc_attributes.AccessType.ReadWrite;
        }

        internal static void ffa()
        {
            bek = double.PositiveInfinity;
        }

        internal static void ffb()
        {
            ben = bek;
        }

        /// <summary>
        /// Zeroes one int 286732 bytes into the data block and changes nothing else.
        /// </summary>
        internal static unsafe void exq_no_transparency(_exq_data* pExq)
        {
            *(int*)((nint)pExq + 286732) = 0;
        }

        /// <summary>
        /// Walks the 65536 pointer slots at the start of the data block; each non-null slot heads a
        /// chain linked through the pointer at offset 96 of every entry, and all entries are freed
        /// before the block itself.
        /// </summary>
        internal static unsafe void exq_free(_exq_data* pExq)
        {
            _exq_histogram* entry;
            int bucket = 0;
            do
            {
                entry = *(_exq_histogram**)(bucket * 4 + (nint)(void*)pExq);
                if (entry != null)
                {
                    _exq_histogram* next;
                    do
                    {
                        // The next pointer is read before free, since the entry cannot be read
                        // once released.
                        next = *(_exq_histogram**)((nint)(void*)entry + 96);
                        free(entry);
                        entry = next;
                    } while (next != null);
                }
                bucket = bucket + 1;
            } while (bucket < 65536);
            free(pExq);
        }

        /// <summary>
        /// Mixes the value five times by subtracting its 19-bit left rotation, in unsigned
        /// arithmetic that wraps around. Input 0 stays 0 through every round and hashes to 0.
        /// </summary>
        internal static uint exq_make_hash(uint rgba)
        {
            rgba = rgba - ((rgba << 19) | (rgba >> 13));
            rgba = rgba - ((rgba << 19) | (rgba >> 13));
            rgba = rgba - ((rgba << 19) | (rgba >> 13));
            rgba = rgba - ((rgba << 19) | (rgba >> 13));
            rgba = rgba - ((rgba << 19) | (rgba >> 13));
            // Keeping the low 16 bits puts every result in 0 to 65535.
            return rgba & 65535u;
        }
    }
}
