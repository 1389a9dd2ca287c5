/*
 * xUnit facts fixing the behaviour of the GardeTix helpers: SQL formatting, string comparison and
 * kind checks, comparers, truthiness, version comparison, XML reply wrapping, shell and folder
 * helpers, hashing and encoding round trips, ID parsing and a counted timer. The noisy shell test
 * uses Unix commands.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GardeTix;
using Xunit;

namespace GardeTix.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void FormatCreateTabSqlPutsOneColumnALineAndKeepsDecimalTogether()
        {
            // One column per line with four spaces of indent, the space before a comma dropped and
            // "decimal( 10, 2 )" tightened so its comma doesn't split the column.
            string sql = "CREATE TABLE t (\n  id int NOT NULL ,\n  price decimal( 10, 2 ) DEFAULT NULL,\n  name varchar(20)\n)";
            Assert.Equal("CREATE TABLE t (\n    id int NOT NULL,\n    price decimal(10,2) DEFAULT NULL,\n    name varchar(20)\n)",
                EvnovexDb.FormatCreateTabSql(sql));
            // Line breaks inside the header or a column definition become single spaces.
            Assert.Equal("CREATE TABLE t (\n    id int,\n    name text\n)", EvnovexDb.FormatCreateTabSql("CREATE TABLE\nt (\nid int,\nname\ntext\n)"));
        }

        [Fact]
        public void StringOperatorsAndNaturalOrder()
        {
            Assert.True(new EvnovexString("a") == new EvnovexString("a"));
            Assert.True(new EvnovexString("a") < new EvnovexString("b"));
            // Equals is false for null and for a plain string with the same text.
            Assert.False(new EvnovexString("a").Equals(null));
            Assert.False(new EvnovexString("a").Equals("a"));
            // Digit runs compare as numbers, so "v2" comes before "v10", unlike ordinal order.
            Assert.True(EvnovexString.NatCompare("v2", "v10") < 0);
            Assert.Equal(new[] { "v1", "v2", "v10" }, EvnovexString.Natsort(new[] { "v10", "v2", "v1" }));
        }

        [Fact]
        public void StringKindTests()
        {
            // Spaces around JSON are allowed, an unclosed tag is not XML, and serialized array,
            // bool and integer forms are recognised.
            Assert.True(EvnovexString.is_json(" {\"a\":1} "));
            Assert.False(EvnovexString.is_json("a"));
            Assert.True(EvnovexString.is_xml("<a>x</a>"));
            Assert.False(EvnovexString.is_xml("<a>"));
            Assert.True(EvnovexString.is_ser("a:1:{i:0;s:1:\"x\";}"));
            Assert.True(EvnovexString.is_ser("b:1;"));
            Assert.True(EvnovexString.is_ser("i:5;"));
            Assert.False(EvnovexString.is_ser("hello"));
        }

        [Fact]
        public void CompSortsWithArraySort()
        {
            int[] arr = { 1, 3, 2 };
            // Exe wraps a lambda as a comparer for Array.Sort; swapped arguments give descending
            // order.
            Array.Sort(arr, EvnovexComp.Exe((a, b) => ((int)b).CompareTo((int)a)));
            Assert.Equal(new[] { 3, 2, 1 }, arr);
        }

        [Fact]
        public void EvnovexBoolFollowsPhp()
        {
            // Zero, "0.0", "false", an empty array and an all-zero date string are false; "0.5"
            // and "abc" are true.
            Assert.False(EvnovexSys.EvnovexBool(0));
            Assert.False(EvnovexSys.EvnovexBool("0.0"));
            Assert.False(EvnovexSys.EvnovexBool("false"));
            Assert.False(EvnovexSys.EvnovexBool(new int[0]));
            Assert.False(EvnovexSys.EvnovexBool("0000-00-00"));
            Assert.True(EvnovexSys.EvnovexBool("0.5"));
            Assert.True(EvnovexSys.EvnovexBool("abc"));
        }

        [Fact]
        public void CompVersion3PointComparesThreeParts()
        {
            // A leading v is dropped and parts compare as numbers, so 10 beats 9; equal versions
            // give false, and anything beats an empty string.
            Assert.True(EvnovexSys.CompVersion3Point("v1.10.0", "1.9.9"));
            Assert.False(EvnovexSys.CompVersion3Point("1.2", "1.2.1"));
            Assert.False(EvnovexSys.CompVersion3Point("1.2.3", "1.2.3"));
            Assert.True(EvnovexSys.CompVersion3Point("1.0.0", ""));
        }

        [Fact]
        public void RetMessWrapsStringKvsAndObject()
        {
            // One string goes under data with mess ok!, two strings set mess and data, dictionary
            // entries and object properties become escaped child elements, array items repeat as
            // array elements.
            Assert.Equal("<response><mess>ok!</mess><data>abc</data></response>", EvnovexSys.retMess("abc").ToStr(null, false));
            Assert.Equal("<response><mess>err!</mess><data>why</data></response>", EvnovexSys.retMess("err!", "why").ToStr(null, false));
            EvnovexKvs kvs = new EvnovexKvs();
            kvs["a"] = "1<2";
            Assert.Equal("<response><mess>ok!</mess><data><a>1&lt;2</a></data></response>", EvnovexSys.retMess(kvs).ToStr(null, false));
            string xml = EvnovexSys.retMess(new { n = 5 }).ToStr();
            Assert.StartsWith("<?xml", xml);
            Assert.EndsWith("<mess>ok!</mess><data><n>5</n></data></response>", xml);
            Assert.Equal("<response><mess>ok!</mess><data><array>x</array><array>y</array></data></response>", EvnovexSys.retMess(new[] { "x", "y" }).ToStr(null, false));
            Assert.Equal("<response><mess>ok!</mess><data>5</data></response>", EvnovexSys.retMess(5).ToStr(null, false));
            Assert.Equal("<response><mess>ok!</mess><data>a &amp; b</data></response>", EvnovexSys.retMess("a & b").ToStr(null, false));
        }

        [Fact]
        public void ShellAndMkdir()
        {
            // The trailing newline is removed.
            Assert.Equal("hi", EvnovexSys.Exec_shell("echo hi"));
            // A 20 second wait checks that 200000 bytes on stderr don't stall the call and only
            // stdout is returned.
            Task<string> noisy = Task.Run(() => EvnovexSys.Exec_shell("head -c 200000 /dev/zero | tr '\\0' x >&2; echo ok"));
            Assert.True(noisy.Wait(20000));
            Assert.Equal("ok", noisy.Result);
            // Two levels under a new random folder, so every missing level must be created.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "a", "b");
            Assert.True(EvnovexSys.MkdirApache(dir));
            Assert.True(Directory.Exists(dir));
        }

        [Fact]
        public void HashesAndBase64()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EvnovexTools.EvnovexMD5("abc"));
            Assert.Equal("中文", EvnovexTools.DecodeBase64(EvnovexTools.EncodeBase64("中文")));
            // true selects another text encoding both ways; invalid base64 gives null, not an
            // exception.
            Assert.Equal("1tA=", EvnovexTools.EncodeBase64("中", true));
            Assert.Equal("中", EvnovexTools.DecodeBase64("1tA=", true));
            Assert.Null(EvnovexTools.DecodeBase64("not base64!"));
        }

        [Fact]
        public void EncodeDecodeRoundTrip()
        {
            string enc = EvnovexTools.EvnovexEncode("{\"call\":\"中\"}", "123");
            // The result differs from plain base64, and a different key doesn't restore the text.
            Assert.NotEqual(EvnovexTools.EncodeBase64("{\"call\":\"中\"}"), enc);
            Assert.Equal("{\"call\":\"中\"}", EvnovexTools.EvnovexDecode(enc, "123"));
            Assert.NotEqual("{\"call\":\"中\"}", EvnovexTools.EvnovexDecode(enc, "124"));
        }

        [Fact]
        public void CardIdAndRandomString()
        {
            // Birth date, sex, age as current year minus birth year, and the first six digits; a
            // 10-character number gives null.
            string[] card = EvnovexTools.CardIDParse("11010519491231002X");
            Assert.Equal(new[] { "1949-12-31", "女", (DateTime.Now.Year - 1949).ToString(), "110105" }, card);
            Assert.Null(EvnovexTools.CardIDParse("1101051949"));
            string r = EvnovexTools.RandomString(15);
            Assert.Equal(15, r.Length);
            Assert.True(r.All(char.IsDigit));
        }

        [Fact]
        public void ImageFileRoundTrip()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            byte[] data = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(dir + "/a.png", data);
            // The output starts with a # marker, the first data bytes change, and decoding with
            // the same key restores every byte.
            EvnovexTools.EncodeImageFile(dir + "/a.png", dir + "/b.png", "k");
            byte[] enc = File.ReadAllBytes(dir + "/b.png");
            Assert.Equal((byte)'#', enc[0]);
            Assert.NotEqual(data.Take(9), enc.Skip(1).Take(9));
            EvnovexTools.DecodeImageFile(dir + "/b.png", dir + "/c.png", "k");
            Assert.Equal(data, File.ReadAllBytes(dir + "/c.png"));
        }

        [Fact]
        public void TimerStopsAfterMax()
        {
            int calls = 0;
            // 20 ms interval, at most 3 calls; the loop waits up to 5 seconds for the timer to
            // disable itself and the extra 100 ms would catch a late fourth call.
            var timer = EvnovexTools.EvnovexTimer(() => { Interlocked.Increment(ref calls); return true; }, 20, 3);
            for (int i = 0; i < 100 && timer.Enabled; i++) Thread.Sleep(50);
            Thread.Sleep(100);
            Assert.Equal(3, calls);
            Assert.False(timer.Enabled);
        }
    }
}
