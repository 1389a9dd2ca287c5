/*
 * Static file helpers: Find walks a folder tree for a wildcard and orders hits by last write time,
 * optionally relative to the root; Head joins a file's first lines.
 */
using System;
using System.IO;
using System.Linq;

namespace GardeTix
{
    /// <summary>
    /// 文件查找和读取工具
    /// </summary>
    public class EvnovexFiles
    {
        /// <summary>
        /// 查找目录及全部子目录下匹配通配符的文件，按修改时间排序，isOrderByTimeUp为true时旧的在前
        /// </summary>
        public static string[] Find(string path, string filter, bool isRelativePath, bool isOrderByTimeUp)
        {
            string[] files = Directory.GetFiles(path, filter, SearchOption.AllDirectories);
            Func<string, DateTime> time = f => File.GetLastWriteTime(f);
            // Sorting uses the full paths, before they are made relative.
            files = (isOrderByTimeUp ? files.OrderBy(time) : files.OrderByDescending(time)).ToArray();
            return files.Select(f => isRelativePath ? Path.GetRelativePath(path, f) : f).ToArray();
        }

        /// <summary>
        /// 读取文件前n行，用\n连接
        /// </summary>
        public static string Head(string file, int n)
        {
            // ReadLines is lazy, so only n lines are read; a shorter file gives all its lines.
            return string.Join("\n", File.ReadLines(file).Take(n));
        }
    }
}
