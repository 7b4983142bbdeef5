/*
 * Tests Module1's runtime members on stack records whose fields are set and read by byte offset.
 * It covers values left by the initializers, string editing and comparison, stream state bits and
 * the exception mask, a file buffer over a libc FILE, locale ids, a char inserter, and copied text
 * blocks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using static Converter.Module1;

namespace Converter.Tests
{
    public unsafe class RuntimeTests
    {
        /// <summary>
        /// Imported directly so the test can open the FILE that the file buffer wraps.
        /// </summary>
        [DllImport("libc")]
        private static extern _iobuf* fopen(string path, string mode);

        [DllImport("libc")]
        private static extern void rewind(_iobuf* file);

        /// <summary>
        /// The length is the int at offset 16, the same field stringReplace keeps.
        /// </summary>
        private static string Text(std.basic_string* text)
        {
            std._String_iterator data;
            return new string(op_MemberSelection(begin(text, &data)), 0, *(int*)((byte*)text + 16));
        }

        [Fact]
        public void Initializers_RunBeforeAnythingElse_InOrder()
        {
            // These values are what the static constructor leaves behind.
            Assert.Equal(30, NUMOFCOLOURS);
            Assert.Equal(double.PositiveInfinity, bbo);
            Assert.Equal(double.PositiveInfinity, ben);
        }

        [Fact]
        public void String_GrowsInsertsShortensAndCopies()
        {
            std.basic_string text, copy;
            basic_string(&text, 3u, (sbyte)'a');
            fixed (byte* tail = Encoding.ASCII.GetBytes("bcdefghijklmnop\0"))
            {
                append(&text, (sbyte*)tail);
            }
            std.basic_string middle;
            basic_string(&middle, 2u, (sbyte)'-');
            insert(&text, 1u, &middle);
            pop_back(&text);
            basic_string(&copy, 0u, 0);
            op_Assign(&copy, &text);
            // "aaa" plus "bcdefghijklmnop" gives 18 chars; inserting "--" at 1 gives
            // "a--aabcdefghijklmnop"; pop_back drops the final p, leaving 19.
            Assert.Equal("a--aabcdefghijklmno", Text(&copy));
            Assert.True(capacity(&copy) >= 19u);
            fixed (byte* same = Encoding.ASCII.GetBytes("a--aabcdefghijklmno\0"), prefix = Encoding.ASCII.GetBytes("a--aab\0"))
            {
                Assert.True(op_Equality(&copy, (sbyte*)same));
                // The prefix matches the first six chars, so equality must also compare lengths.
                Assert.False(op_Equality(&copy, (sbyte*)prefix));
            }
        }

        [Fact]
        public void StreamWithoutBuffer_IsBad_AndThrowsForMaskedState()
        {
            std.basic_ios stream;
            init(&stream, null, false);
            // With no buffer, init leaves the bad bit, 4.
            Assert.Equal(4, rdstate((std.ios_base*)&stream));
            Assert.False(good((std.ios_base*)&stream));
            Assert.True(fail((std.ios_base*)&stream));
            // setstate ORs the new bit 2 into the old 4, giving 6.
            setstate(&stream, 2, false);
            Assert.Equal(6, rdstate((std.ios_base*)&stream));
            clear(&stream, 0, false);
            // Clearing a stream that has no buffer still leaves the bad bit.
            Assert.Equal(4, rdstate((std.ios_base*)&stream));
            std.basic_ios* masked = &stream;
            *(int*)((byte*)masked + 16) = 2;
            Assert.Throws<IOException>(() => setstate(masked, 2, false));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FileBuffer_WritesReadsPutsBackAndCloses(bool buffered)
        {
            string path = Path.GetTempFileName();
            std.basic_filebuf buffer;
            *(_iobuf**)((byte*)&buffer + 84) = fopen(path, "w+");
            sbyte* own = (sbyte*)new_array(64u);
            // A null buffer with size 0 asks for no buffering; on success setbuf returns the
            // buffer itself.
            Assert.True(setbuf(&buffer, buffered ? own : null, buffered ? 64L : 0L) == (std.basic_streambuf*)&buffer);
            _iobuf* file = *(_iobuf**)((byte*)&buffer + 84);
            Assert.True(_Fputc((sbyte)'x', file) && _Fputc((sbyte)'y', file));
            rewind(file);
            sbyte ch = 0;
            Assert.True(_Fgetc(&ch, file) && ch == 'x');
            // A char that is put back is read again before the rest of the file.
            Assert.True(_Ungetc(&ch, file));
            Assert.True(_Fgetc(&ch, file) && ch == 'x');
            Assert.True(_Fgetc(&ch, file) && ch == 'y');
            // At end of file the read reports false.
            Assert.False(_Fgetc(&ch, file));
            Assert.True(close(&buffer) == &buffer);
            // The first close returns the buffer; the second finds the file already closed and
            // returns null.
            Assert.True(close(&buffer) == null);
            // The block is freed only after close, since the FILE may buffer into it until then.
            delete_array(own);
            Assert.Equal("xy", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void LocaleIdsAndCharInserter()
        {
            std.locale classic;
            locale(&classic);
            // The global locale is built once with the name "C".
            Assert.Equal("C", new string(_C_str(&classic)));
            std.locale.id first, second;
            *(int*)&first = 0;
            *(int*)&second = 0;
            // An id of 0 has none yet, so the first conversion hands one out, later conversions
            // return the same one, and a second id gets a different value.
            uint id = op_Implicit(&first);
            Assert.NotEqual(id, op_Implicit(&second));
            Assert.Equal(id, op_Implicit(&first));

            std.basic_streambuf buffer;
            sbyte room;
            sbyte* begin = &room, next = &room;
            int count = 1;
            // The get and put areas cover the single byte room, with a count of 1.
            _Init(&buffer, &begin, &next, &count, &begin, &next, &count);
            std.ostreambuf_iterator inserter;
            ostreambuf_iterator(&inserter, &buffer);
            op_Assign(&inserter, (sbyte)'z');
            Assert.False(failed(&inserter));
            Assert.Equal((sbyte)'z', room);
            op_Assign(&inserter, (sbyte)'w');
            // The count is now 0, so sputc returns -1 and the inserter records the failure.
            Assert.True(failed(&inserter));
        }

        [Fact]
        public void CopiesTextIntoAllocatedBlocks_AndFreesThem()
        {
            std.numpunct blocks;
            fixed (byte* name = Encoding.ASCII.GetBytes("C\0"))
            {
                // Offsets run 8, 16, 20 and then stop at 24: the first step is 8 and the rest are
                // 4. This fills the three pointer fields that _Tidy frees.
                for (int offset = 8; offset <= 20; offset = offset + (offset == 8 ? 8 : 4))
                {
                    sbyte* copy = _Maklocstr((sbyte*)name, null, null);
                    Assert.Equal("C", new string(copy));
                    // The copy keeps its terminator.
                    Assert.Equal(0, copy[1]);
                    *(sbyte**)((byte*)&blocks + offset) = copy;
                }
            }
            _Tidy(&blocks);
        }
    }
}
