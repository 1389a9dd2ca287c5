/*
 * PHP-style static helpers with no shared state: every regex function builds its Regex through
 * MkRegex, so each accepts a PHP /body/flags pattern or a plain .NET pattern; the rest cover
 * substrings, number checks, JSON, dates, paths, files, console, shell and a repeating-key XOR.
 * preg_match with a list fills it from arr_match, so both give the same groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace GardeTix
{
    /// <summary>
    /// php同名函数的C#实现，正则支持php的 /正则/修饰符 写法和C#的原生写法
    /// </summary>
    public class EvnovexPhp
    {
        /// <summary>
        /// 生成正则对象，/body/flags 按php修饰符(i s m x)解析，其他按C#正则原样使用
        /// </summary>
        private static Regex MkRegex(string pattern)
        {
            // The last slash marks where flags start: "/o+/i" gives end 3, body "o+" and flags
            // "i". A pattern without a leading slash, a lone "/", or one like "/a/b" whose tail is
            // not only i, m, s, x letters is used whole as a .NET pattern, slashes included.
            int end = pattern.LastIndexOf('/');
            string flags = pattern.Substring(end + 1);
            if (pattern.StartsWith("/") && end > 0 && Regex.IsMatch(flags, "^[imsx]*$"))
            {
                RegexOptions opt = RegexOptions.None;
                foreach (char c in flags)
                {
                    if (c == 'i') opt |= RegexOptions.IgnoreCase;
                    if (c == 's') opt |= RegexOptions.Singleline;
                    if (c == 'm') opt |= RegexOptions.Multiline;
                    if (c == 'x') opt |= RegexOptions.IgnorePatternWhitespace;
                }
                return new Regex(pattern.Substring(1, end - 1), opt);
            }
            return new Regex(pattern);
        }

        /// <summary>
        /// 正则是否匹配，以!开头的/正则/取反
        /// </summary>
        public static bool preg_match(string pattern, string subject)
        {
            // Only a leading "!/" negates: "!/x/" is true when x does not match, while "!x" is an
            // ordinary pattern starting with "!".
            if (pattern.StartsWith("!/")) return !MkRegex(pattern.Substring(1)).IsMatch(subject);
            return MkRegex(pattern).IsMatch(subject);
        }

        /// <summary>
        /// 正则是否匹配，grp重新填入第一个匹配的分组，grp[1]是第一个分组
        /// </summary>
        public static bool preg_match(string pattern, string subject, List<string> grp)
        {
            // The list is cleared first, so on no match it is left empty; on a match index 0 holds
            // the whole match.
            grp.Clear();
            string[] arr = arr_match(pattern, subject);
            if (arr == null) return false;
            grp.AddRange(arr);
            return true;
        }

        /// <summary>
        /// 返回第一个匹配的分组数组，不匹配返回null
        /// </summary>
        public static string[] arr_match(string pattern, string subject)
        {
            Match m = MkRegex(pattern).Match(subject);
            if (!m.Success) return null;
            // Groups.Count includes group 0, so two groups give three entries; a group that took
            // no part gives an empty string.
            string[] ret = new string[m.Groups.Count];
            for (int i = 0; i < ret.Length; i++) ret[i] = m.Groups[i].Value;
            return ret;
        }

        /// <summary>
        /// 全部匹配，isPatternOrder为true时ret[0]是全部整体匹配，ret[1]是全部第一分组，否则每个匹配一个分组数组，无匹配返回null
        /// </summary>
        public static string[][] preg_match_all(string pattern, string subject, bool isPatternOrder)
        {
            Regex reg = MkRegex(pattern);
            MatchCollection ms = reg.Matches(subject);
            if (ms.Count == 0) return null;
            // n counts group 0 too. "/(\d)/" on "a1b2" gives two matches and n = 2; pattern order
            // returns [["1","2"],["1","2"]] (whole matches, then first groups), otherwise
            // [["1","1"],["2","2"]], one row per match.
            int n = reg.GetGroupNumbers().Length;
            string[][] ret = new string[isPatternOrder ? n : ms.Count][];
            for (int i = 0; i < ret.Length; i++) ret[i] = new string[isPatternOrder ? ms.Count : n];
            for (int i = 0; i < ms.Count; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    if (isPatternOrder) ret[j][i] = ms[i].Groups[j].Value; else ret[i][j] = ms[i].Groups[j].Value;
                }
            }
            return ret;
        }

        /// <summary>
        /// 正则替换全部匹配
        /// </summary>
        public static string preg_replace(string pattern, string replacement, string subject)
        {
            // The replacement uses .NET substitution syntax, so $1 or ${name} inserts a group.
            return MkRegex(pattern).Replace(subject, replacement);
        }

        /// <summary>
        /// 正则分割字符串
        /// </summary>
        public static string[] preg_split(string pattern, string subject)
        {
            // As with Regex.Split, text captured by groups in the pattern is included in the
            // result.
            return MkRegex(pattern).Split(subject);
        }

        /// <summary>
        /// 返回第一个匹配的文本，不匹配返回空字符串
        /// </summary>
        public static string str_match(string pattern, string subject)
        {
            // Match.Value is empty both when nothing matches and when the match is empty text, so
            // the two can't be told apart.
            return MkRegex(pattern).Match(subject).Value;
        }

        /// <summary>
        /// php的substr，负数从末尾算起，越界不报错
        /// </summary>
        public static string substr(string str, int start, int length = int.MaxValue)
        {
            int len = str.Length;
            if (start < 0) start = Math.Max(0, len + start);
            if (start >= len) return "";
            // Long arithmetic keeps start + int.MaxValue from overflowing. With "abcdef": (2, 3)
            // gives end 5 and "cde"; start -2 becomes 4 and gives "ef"; (0, -1) gives "abcde"; (4,
            // -3) gives end 3, not past start, so "".
            long end = length < 0 ? len + (long)length : Math.Min(len, start + (long)length);
            if (end <= start) return "";
            return str.Substring(start, (int)(end - start));
        }

        /// <summary>
        /// php的is_numeric，数字或数字字符串
        /// </summary>
        public static bool is_numeric(string str)
        {
            // Surrounding whitespace, a sign, a leading or trailing dot and an exponent are
            // accepted: " +.5e3 " is numeric, "0x1A", "1e" and "." are not.
            return str != null && Regex.IsMatch(str, @"^\s*[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?\s*$");
        }

        /// <summary>
        /// 转json字符串，isUnicode为true时中文原样保留，否则转为\uXXXX
        /// </summary>
        public static string json_encode(object obj, bool isUnicode)
        {
            JsonSerializerSettings set = new JsonSerializerSettings();
            // With isUnicode true the Json.NET default escaping is kept, so non-ASCII text stays
            // as is.
            if (!isUnicode) set.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
            return JsonConvert.SerializeObject(obj, set);
        }

        /// <summary>
        /// php的date，支持Y m d H i s，time为0是当前时间，否则是Unix秒数
        /// </summary>
        public static string date(string format, long time = 0)
        {
            // Unix seconds become local time, so output depends on the machine's time zone; every
            // character other than the six letters is copied unchanged.
            DateTime t = time == 0 ? DateTime.Now : DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
            StringBuilder sb = new StringBuilder();
            foreach (char c in format)
            {
                if (c == 'Y') sb.Append(t.ToString("yyyy"));
                else if (c == 'm') sb.Append(t.ToString("MM"));
                else if (c == 'd') sb.Append(t.ToString("dd"));
                else if (c == 'H') sb.Append(t.ToString("HH"));
                else if (c == 'i') sb.Append(t.ToString("mm"));
                else if (c == 's') sb.Append(t.ToString("ss"));
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 文件或目录是否存在，isFile为true时只认文件
        /// </summary>
        public static bool file_exists(string path, bool isFile = false)
        {
            return File.Exists(path) || (!isFile && Directory.Exists(path));
        }

        /// <summary>
        /// 路径的最后一段，支持/和\
        /// </summary>
        public static string basename(string path)
        {
            // Trailing separators are trimmed first, so "/a/b/" gives "b"; with no separator the
            // index is -1 and the whole trimmed string is returned.
            string item = path.TrimEnd('/', '\\');
            return item.Substring(item.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }

        /// <summary>
        /// 读取utf-8文本文件
        /// </summary>
        public static string file_get_contents(string file)
        {
            return File.ReadAllText(file, Encoding.UTF8);
        }

        /// <summary>
        /// 写入utf-8文本文件
        /// </summary>
        public static void file_put_contents(string file, string str)
        {
            // File.WriteAllText writes UTF-8 without a byte order mark.
            File.WriteAllText(file, str);
        }

        /// <summary>
        /// 输出到控制台
        /// </summary>
        public static void print(object obj)
        {
            Console.WriteLine(obj);
        }

        /// <summary>
        /// 执行shell命令，返回输出
        /// </summary>
        public static string system(string cmd)
        {
            return EvnovexSys.Exec_shell(cmd);
        }

        /// <summary>
        /// 核心加解密，每个字节依次与key的字节异或，再次调用即还原
        /// </summary>
        public static byte[] CoreCrypt(byte[] data, byte[] key)
        {
            byte[] ret = new byte[data.Length];
            // The key repeats: with a 3-byte key, data index 4 uses key index 1. XOR undoes
            // itself, so the same key restores the data.
            for (int i = 0; i < data.Length; i++) ret[i] = (byte)(data[i] ^ key[i % key.Length]);
            return ret;
        }
    }
}
