/*
 * Static helpers for text and bytes: CSV line splitting with quotes, choosing GBK or BOM-less
 * UTF-8, reading a stream into memory, clamped byte slicing and splitting on any line ending; they
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GardeTix
{
    /// <summary>
    /// 文本、编码、字节流的读写工具
    /// </summary>
    public class EvnovexIo
    {
        /// <summary>
        /// 按分隔符拆分一行csv，引号内的分隔符保留，两个引号代表一个引号
        /// </summary>
        public static List<string> Csv2List(string line, char sep, char quote)
        {
            List<string> ret = new List<string>();
            StringBuilder item = new StringBuilder();
            bool inQuote = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // A doubled quote is a literal quote only inside quotes. With ',' and '"',
                // a,"b,c","""" gives a, b,c and one " character; an empty line gives one empty
                // item, a trailing separator a trailing empty item.
                if (c == quote && inQuote && i + 1 < line.Length && line[i + 1] == quote)
                {
                    item.Append(c);
                    i++;
                }
                else if (c == quote) inQuote = !inQuote;
                else if (c == sep && !inQuote)
                {
                    ret.Add(item.ToString());
                    item.Clear();
                }
                else item.Append(c);
            }
            ret.Add(item.ToString());
            return ret;
        }

        /// <summary>
        /// 取得编码，isGbk为true时是GBK，否则是无BOM的utf-8
        /// </summary>
        public static Encoding GetEncoding(bool isGbk)
        {
            if (!isGbk) return new UTF8Encoding(false);
            // Code page 936 is not built into .NET Core, so the code-pages provider is registered
            // before the lookup.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(936);
        }

        /// <summary>
        /// 读出流的全部字节
        /// </summary>
        public static byte[] GetSBytes(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            // CopyTo reads from the stream's current position, so a partly read stream yields only
            // the rest.
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// 截取字节数组，从start开始最多length个
        /// </summary>
        public static byte[] SubBytes(byte[] bytes, int start, int length)
        {
            // Size is clamped to what remains after start and never below zero: 10 bytes, start 8,
            // length 5 gives 2 bytes.
            byte[] ret = new byte[Math.Max(0, Math.Min(length, bytes.Length - start))];
            Array.Copy(bytes, start, ret, 0, ret.Length);
            return ret;
        }

        /// <summary>
        /// 文本按行拆分，支持\r\n、\n、\r
        /// </summary>
        public static string[] Txt2Rows(string str)
        {
            // \r\n is tried first so a Windows line ending splits once; text ending in a newline
            // gives a trailing empty string.
            return Regex.Split(str, "\r\n|\n|\r");
        }
    }
}
