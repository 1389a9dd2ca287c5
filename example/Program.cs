//GardeTix 示例：生成源码目录的网页文档
using System;
using System.IO;
using GardeTix;

namespace GardeTixExample
{
    /// <summary>
    /// 示例程序，用EvnovexCSDoc把一个源码目录生成html帮助文档
    /// </summary>
    public class Program
    {
        /// <summary>
        /// 程序入口，先建好输出目录再生成文档
        /// </summary>
        /// <param name="args">源码目录，输出目录，可选的标题</param>
        public static void Main(string[] args)
        {
            // Fewer than two arguments only prints the usage line and returns without generating
            // anything.
            if (args.Length < 2)
            {
                Console.WriteLine("用法: dotnet run --project example -- <源码目录> <输出目录> [标题]");
                return;
            }
            // CreateDirectory also makes missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(args[1]);
            // A third argument becomes the title; without it the title is GardeTix.
            EvnovexCSDoc.MakeAllHtml(args[0], args[1], args.Length > 2 ? args[2] : "GardeTix");
        }
    }
}
