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
        [DllImport("libc")]
        private static extern _iobuf* fopen(string path, string mode);

        [DllImport("libc")]
        private static extern void rewind(_iobuf* file);

        private static string Text(std.basic_string* text)
        {
            std._String_iterator data;
            return new string(eoc(ena(text, &data)), 0, *(int*)((byte*)text + 16));
        }

        [Fact]
        public void Initializers_RunBeforeAnythingElse_InOrder()
        {
            Assert.Equal(30, NUMOFCOLOURS);
            Assert.Equal(double.PositiveInfinity, bbo);
            Assert.Equal(double.PositiveInfinity, ben);
        }

        [Fact]
        public void String_GrowsInsertsShortensAndCopies()
        {
            std.basic_string text, copy;
            dsg(&text, 3u, (sbyte)'a');
            fixed (byte* tail = Encoding.ASCII.GetBytes("bcdefghijklmnop\0"))
            {
                emz(&text, (sbyte*)tail);
            }
            std.basic_string middle;
            dsg(&middle, 2u, (sbyte)'-');
            eoy(&text, 1u, &middle);
            elu(&text);
            dsg(&copy, 0u, 0);
            kve(&copy, &text);
            Assert.Equal("a--aabcdefghijklmno", Text(&copy));
            Assert.True(erw(&copy) >= 19u);
            fixed (byte* same = Encoding.ASCII.GetBytes("a--aabcdefghijklmno\0"), prefix = Encoding.ASCII.GetBytes("a--aab\0"))
            {
                Assert.True(dxz(&copy, (sbyte*)same));
                Assert.False(dxz(&copy, (sbyte*)prefix));
            }
        }

        [Fact]
        public void StreamWithoutBuffer_IsBad_AndThrowsForMaskedState()
        {
            std.basic_ios stream;
            epc(&stream, null, false);
            Assert.Equal(4, ekx((std.ios_base*)&stream));
            Assert.False(eky((std.ios_base*)&stream));
            Assert.True(ekz((std.ios_base*)&stream));
            elz(&stream, 2, false);
            Assert.Equal(6, ekx((std.ios_base*)&stream));
            enc(&stream, 0, false);
            Assert.Equal(4, ekx((std.ios_base*)&stream));
            std.basic_ios* masked = &stream;
            *(int*)((byte*)masked + 16) = 2;
            Assert.Throws<IOException>(() => elz(masked, 2, false));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FileBuffer_WritesReadsPutsBackAndCloses(bool buffered)
        {
            string path = Path.GetTempFileName();
            std.basic_filebuf buffer;
            *(_iobuf**)((byte*)&buffer + 84) = fopen(path, "w+");
            sbyte* own = (sbyte*)hpj(64u);
            Assert.True(emn(&buffer, buffered ? own : null, buffered ? 64L : 0L) == (std.basic_streambuf*)&buffer);
            _iobuf* file = *(_iobuf**)((byte*)&buffer + 84);
            Assert.True(elh((sbyte)'x', file) && elh((sbyte)'y', file));
            rewind(file);
            sbyte ch = 0;
            Assert.True(elg(&ch, file) && ch == 'x');
            Assert.True(eli(&ch, file));
            Assert.True(elg(&ch, file) && ch == 'x');
            Assert.True(elg(&ch, file) && ch == 'y');
            Assert.False(elg(&ch, file));
            Assert.True(enp(&buffer) == &buffer);
            Assert.True(enp(&buffer) == null);
            fqs(own);
            Assert.Equal("xy", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void LocaleIdsAndCharInserter()
        {
            std.locale locale;
            dof(&locale);
            Assert.Equal("C", new string(eke(&locale)));
            std.locale.id first, second;
            *(int*)&first = 0;
            *(int*)&second = 0;
            uint id = ekc(&first);
            Assert.NotEqual(id, ekc(&second));
            Assert.Equal(id, ekc(&first));

            std.basic_streambuf buffer;
            sbyte room;
            sbyte* begin = &room, next = &room;
            int count = 1;
            epg(&buffer, &begin, &next, &count, &begin, &next, &count);
            std.ostreambuf_iterator inserter;
            eoj(&inserter, &buffer);
            eqt(&inserter, (sbyte)'z');
            Assert.False(eok(&inserter));
            Assert.Equal((sbyte)'z', room);
            eqt(&inserter, (sbyte)'w');
            Assert.True(eok(&inserter));
        }

        [Fact]
        public void CopiesTextIntoAllocatedBlocks_AndFreesThem()
        {
            std.numpunct blocks;
            fixed (byte* name = Encoding.ASCII.GetBytes("C\0"))
            {
                for (int offset = 8; offset <= 20; offset = offset + (offset == 8 ? 8 : 4))
                {
                    sbyte* copy = esw((sbyte*)name, null, null);
                    Assert.Equal("C", new string(copy));
                    Assert.Equal(0, copy[1]);
                    *(sbyte**)((byte*)&blocks + offset) = copy;
                }
            }
            era(&blocks);
        }
    }
}
