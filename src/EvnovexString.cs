/*
 * Wraps a string so it can be compared with operators, and adds static helpers that guess a text's
 * format and compare strings that contain numbers. The format checks trim the input and look only
 * at its first and last characters or at regex patterns, so they never fully parse the text.
 * NatCompare and Natsort use the same algorithm: they split each string into digit and non-digit
 * runs and compare the runs pair by pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GardeTix
{
    public class EvnovexString
    {
        public string Value { get; set; }
        /// <summary>
        /// Stores value.ToString(), so the string is fixed at construction time; a null value
        /// throws here.
        /// </summary>
        public EvnovexString(object value)
        {
            Value = value.ToString();
        }

        /// <summary>
        /// The == and != operators are null-tolerant through ?.: two nulls are equal, and a null
        /// operand equals a wrapper only if that wrapper's Value is null.
        /// </summary>
        public static bool operator ==(EvnovexString a, EvnovexString b)
        {
            return a?.Value == b?.Value;
        }
        public static bool operator !=(EvnovexString a, EvnovexString b)
        {
            return a?.Value!=b?.Value;
        }
        /// <summary>
        /// The relational operators use culture-sensitive string.Compare, while == uses ordinal
        /// string equality. They read a.Value and b.Value directly, so a null operand throws
        /// NullReferenceException.
        /// </summary>
        public static bool operator >(EvnovexString a, EvnovexString b)
        {
            return string.Compare(a.Value,b.Value)>0;
        }
        public static bool operator <(EvnovexString a, EvnovexString b)
        {
            return string.Compare(a.Value, b.Value) < 0;
        }
        public static bool operator >=(EvnovexString a, EvnovexString b)
        {
            return string.Compare(a.Value, b.Value) >= 0;
        }
        public static bool operator <=(EvnovexString a, EvnovexString b)
        {
            return string.Compare(a.Value, b.Value) <= 0;
        }
        public override bool Equals(object obj)
        {
            EvnovexString item = obj as EvnovexString;
            if(item!=null) return this.Value == item.Value;
            return false;
        }
        public override int GetHashCode()
        {
            // Matches Equals, which compares only Value, so equal wrappers land in the same hash
            // bucket.
            return Value.GetHashCode();
        }

        public static bool is_json(string str)
        {
            // The check uses only the first and last characters after trimming: "{x" fails, but
            // "{not json}" passes because it starts with { and ends with }.
            string item = str.Trim();
            if (string.IsNullOrEmpty(item)) return false;
            string prefix = EvnovexPhp.substr(item, 0, 1) + EvnovexPhp.substr(item, -1);
            return prefix == "{}" || prefix == "[]";
        }

        public static bool is_xml(string str)
        {
            string item = str.Trim();
            if (string.IsNullOrEmpty(item)) return false;
            string prefix = EvnovexPhp.substr(item, 0, 1) + EvnovexPhp.substr(item, -1);
            // The text must start with < and end with >, and must also contain a closing "</" or a
            // self-closing "/>" somewhere; so "<a>" is false and "<a/>" or "<a></a>" is true.
            return prefix == "<>" && EvnovexPhp.preg_match(@"/<\/|\/>/",item);
        }

        public static bool is_ser(string str)
        {
            string item = str.Trim();
            if (string.IsNullOrEmpty(item)) return false;
            // Recognises the PHP serialize() format by shape alone: the literals "i:0;" and "N;",
            // an stdClass object prefix of 15 characters, an "a:count:{...}" array, integer,
            // string or double entries ending in ";", and "b:digits;" booleans.
            if ((item == "i:0;" || item == "N;") || EvnovexPhp.substr(item, 0, 15) == "O:8:\"stdClass\":")
            {
                return true;
            }
            else if (EvnovexPhp.preg_match(@"/^a:\d+:\{.+\}$/", item))
            {
                return true;
            }
            else if (EvnovexPhp.preg_match(@"/^(i:|s:|d:|i:)\d+.*;$/", item))
            {
                return true;
            }
            else if (EvnovexPhp.preg_match(@"/^b:\d+;$/",item))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 比较版本号大小，或者携带数字的字符串，1改进版
        /// </summary>
        public static int NatCompare(string x, string y)
        {
            // Example: "v1.10" and "v1.9" split into "v","1",".","10" and "v","1",".","9"; the
            // fourth pair compares as 10 against 9, so the result is positive. A digit run too
            // large for int fails TryParse, and that pair is then compared ordinally as text.
            var splitRegex = new Regex(@"(\d+|\D+)");
            var xParts = splitRegex.Matches(x);
            var yParts = splitRegex.Matches(y);

            var minLength = Math.Min(xParts.Count, yParts.Count);
            for (int i = 0; i < minLength; i++)
            {
                if (int.TryParse(xParts[i].Value, out int xPart) &&
                    int.TryParse(yParts[i].Value, out int yPart))
                {
                    var compare = xPart.CompareTo(yPart);
                    if (compare != 0) return compare; // 数字比较结果不为0，返回
                }
                else
                {
                    var compare = string.Compare(xParts[i].Value, yParts[i].Value, StringComparison.Ordinal);
                    if (compare != 0) return compare; // 字符串比较结果不为0，返回
                }
            }

            // When every shared run is equal, the string with fewer runs sorts first; "a1" comes
            // before "a1b".
            return xParts.Count.CompareTo(yParts.Count);
        }

        public static IEnumerable<string> Natsort(IEnumerable<string> items)
        {
            // Sorts a copy, so the caller's sequence is not reordered. List.Sort is not stable, so
            // items that compare equal may come out in any order.
            var sortedItems = items.ToList();
            sortedItems.Sort(new Comparison<string>((x, y) =>
            {
                var splitRegex = new Regex(@"(\d+|\D+)");
                var xParts = splitRegex.Matches(x);
                var yParts = splitRegex.Matches(y);

                var minLength = Math.Min(xParts.Count, yParts.Count);
                for (int i = 0; i < minLength; i++)
                {
                    if (int.TryParse(xParts[i].Value, out int xPart) &&
                        int.TryParse(yParts[i].Value, out int yPart))
                    {
                        var compare = xPart.CompareTo(yPart);
                        if (compare != 0) return compare; // 数字比较结果不为0，返回
                    }
                    else
                    {
                        var compare = string.Compare(xParts[i].Value, yParts[i].Value, System.StringComparison.Ordinal);
                        if (compare != 0) return compare; // 字符串比较结果不为0，返回
                    }
                }
                return xParts.Count.CompareTo(yParts.Count);
            }));

            return sortedItems;
        }
    }
}
