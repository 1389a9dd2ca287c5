/*
 * Enumerates a file's lines lazily through preg_match, keeping lines whose match result differs
 * from IsReverse; the file is opened again on each enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GardeTix
{
    /// <summary>
    /// 按正则过滤读取文件的行，isReverse为false时只返回匹配的行，为true时只返回不匹配的行
    /// </summary>
    public class EvnovexReadRows : IEnumerable<string>
    {
        private string FilePath = "";
        private string Filter = "";
        private bool IsReverse = false;
        public EvnovexReadRows(string file, string filter, bool isReverse)
        {
            FilePath = file;
            Filter = filter;
            IsReverse = isReverse;
        }
        public IEnumerator<string> GetEnumerator()
        {
            foreach (string line in File.ReadLines(FilePath))
            {
                // A "!/" filter is negated inside preg_match and isReverse negates again, so the
                // two combine.
                if (EvnovexPhp.preg_match(Filter, line) != IsReverse) yield return line;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
