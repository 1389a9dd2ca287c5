/*
 * Generates documentation pages for a folder of C# source files. The constructor picks each .cs
 * file whose first line is a `//` comment and records that text as the file's title in CsFiles.
 * ToXStr reads a file's `///` doc lines and declaration lines into an XML-like string of `<group>`
 * entries. ToTxt parses those entries back with regexes into Markdown, and it appends a one-line
 * summary per entry to SubTitle. MakeAll and MakeAllHtml write an index page, one page per file,
 * and an appendix built from SubTitle, so the appendix is only complete after ToTxt has run on
 * every file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Markdig;
using Newtonsoft.Json;

using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.ConstrainedExecution;

namespace GardeTix
{
    /*
     *
     *MakeLibDoc.cs
     *程序集帮助文档生成工具
     *
     */

    public class EvnovexCSDoc
    {
        public string Path = "";
        /// <summary>
        /// Set by the constructor only when a path is given.
        /// </summary>
        public string Title = "";
        /// <summary>
        /// 附录，函数表
        /// </summary>
        public string SubTitle = "";
        /// <summary>
        /// Maps each file path returned by EvnovexFiles.Find to the title taken from its first
        /// line. It stays null when the constructor gets no path, so GetFile and ToTxt need an
        /// instance built with a path.
        /// </summary>
        public EvnovexKvs CsFiles; // 所有.cs文件  [path_cs, title_cs]
        /// <summary>
        /// Closes the body and html elements opened by html_head; Md2Html puts the rendered
        /// Markdown between the two.
        /// </summary>
        private string html_tail = @"
 </body> </html>
";

        /// <summary>
        /// Full page header with an inline stylesheet; Md2Html replaces the ___TITLE___ placeholder
        /// with the page title.
        /// </summary>
        private string html_head = @"
<!DOCTYPE html>
<html>
<head>
<title>___TITLE___</title>
<meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
<style type=""text/css"">

/* RESET
=============================================================================*/

html, body, div, span, applet, object, iframe, h1, h2, h3, h4, h5, h6, p, blockquote, pre, a, abbr, acronym, address, big, cite, code, del, dfn, em, img, ins, kbd, q, s, samp, small, strike, strong, sub, sup, tt, var, b, u, i, center, dl, dt, dd, ol, ul, li, fieldset, form, label, legend, table, caption, tbody, tfoot, thead, tr, th, td, article, aside, canvas, details, embed, figure, figcaption, footer, header, hgroup, menu, nav, output, ruby, section, summary, time, mark, audio, video {
  margin: 0;
  padding: 0;
  border: 0;
}

/* BODY
=============================================================================*/

body {
  font-family: Helvetica, arial, freesans, clean, sans-serif;
  font-size: 14px;
  line-height: 1.6;
  color: #333;
  background-color: #fff;
  padding: 20px;
  max-width: 960px;
  margin: 0 auto;
}

body>*:first-child {
  margin-top: 0 !important;
}

body>*:last-child {
  margin-bottom: 0 !important;
}

/* BLOCKS
=============================================================================*/

p, blockquote, ul, ol, dl, table, pre {
  margin: 15px 0;
}

/* HEADERS
=============================================================================*/

h1, h2, h3, h4, h5, h6 {
  margin: 20px 0 10px;
  padding: 0;
  font-weight: bold;
  -webkit-font-smoothing: antialiased;
}

h1 tt, h1 code, h2 tt, h2 code, h3 tt, h3 code, h4 tt, h4 code, h5 tt, h5 code, h6 tt, h6 code {
  font-size: inherit;
}

h1 {
  font-size: 28px;
  color: #000;
}

h2 {
  font-size: 24px;
  border-bottom: 1px solid #ccc;
  color: #000;
}

h3 {
  font-size: 18px;
}

h4 {
  font-size: 16px;
}

h5 {
  font-size: 14px;
}

h6 {
  color: #777;
  font-size: 14px;
}

body>h2:first-child, body>h1:first-child, body>h1:first-child+h2, body>h3:first-child, body>h4:first-child, body>h5:first-child, body>h6:first-child {
  margin-top: 0;
  padding-top: 0;
}

a:first-child h1, a:first-child h2, a:first-child h3, a:first-child h4, a:first-child h5, a:first-child h6 {
  margin-top: 0;
  padding-top: 0;
}

h1+p, h2+p, h3+p, h4+p, h5+p, h6+p {
  margin-top: 10px;
}

/* LINKS
=============================================================================*/

a {
  color: #4183C4;
  text-decoration: none;
}

a:hover {
  text-decoration: underline;
}

/* LISTS
=============================================================================*/

ul, ol {
  padding-left: 30px;
}

ul li > :first-child, 
ol li > :first-child, 
ul li ul:first-of-type, 
ol li ol:first-of-type, 
ul li ol:first-of-type, 
ol li ul:first-of-type {
  margin-top: 0px;
}

ul ul, ul ol, ol ol, ol ul {
  margin-bottom: 0;
}

dl {
  padding: 0;
}

dl dt {
  font-size: 14px;
  font-weight: bold;
  font-style: italic;
  padding: 0;
  margin: 15px 0 5px;
}

dl dt:first-child {
  padding: 0;
}

dl dt>:first-child {
  margin-top: 0px;
}

dl dt>:last-child {
  margin-bottom: 0px;
}

dl dd {
  margin: 0 0 15px;
  padding: 0 15px;
}

dl dd>:first-child {
  margin-top: 0px;
}

dl dd>:last-child {
  margin-bottom: 0px;
}

/* CODE
=============================================================================*/

pre, code, tt {
  font-size: 12px;
  font-family: Consolas, ""Liberation Mono"", Courier, monospace;
}

code, tt {
  margin: 0 0px;
  padding: 0px 0px;
  white-space: nowrap;
  border: 1px solid #eaeaea;
  background-color: #f8f8f8;
  border-radius: 3px;
}

pre>code {
  margin: 0;
  padding: 0;
  white-space: pre;
  border: none;
  background: transparent;
}

pre {
  background-color: #f8f8f8;
  border: 1px solid #ddd;
  font-size: 13px;
  line-height: 19px;
  overflow: auto;
  padding: 6px 10px;
  border-radius: 3px;
}

pre code, pre tt {
  background-color: transparent;
  border: none;
}

kbd {
    -moz-border-bottom-colors: none;
    -moz-border-left-colors: none;
    -moz-border-right-colors: none;
    -moz-border-top-colors: none;
    background-color: #DDDDDD;
    background-image: linear-gradient(#F1F1F1, #DDDDDD);
    background-repeat: repeat-x;
    border-color: #DDDDDD #CCCCCC #CCCCCC #DDDDDD;
    border-image: none;
    border-radius: 2px 2px 2px 2px;
    border-style: solid;
    border-width: 1px;
    font-family: ""Helvetica Neue"",Helvetica,Arial,sans-serif;
    line-height: 10px;
    padding: 1px 4px;
}

/* QUOTES
=============================================================================*/

blockquote {
  border-left: 1px dashed #DDD;
  padding: 0 0 0 15px ; 
  color: #777;
}

blockquote>:first-child {
  margin-top: 0px;
}

blockquote>:last-child {
  margin-bottom: 0px;
}

/* HORIZONTAL RULES
=============================================================================*/

hr {
  clear: both;
  margin: 15px 0;
  height: 0px;
  overflow: hidden;
  border: none;
  background: transparent;
  border-bottom: 4px solid #ddd;
  padding: 0;
}

/* TABLES
=============================================================================*/
table{
    border-collapse: collapse;
    font-size: 12px;
}

table th {
  font-weight: bold;
  background-color: #dcdcdc;
}

table th, table td {
  border: 1px solid #ccc;
  padding: 2px 8px;
}

table tr {
  border-top: 1px solid #ccc;
  background-color: #fff;
}

table tr:nth-child(2n) {
  background-color: #f8f8f8;
}

/* IMAGES
=============================================================================*/

img {
  max-width: 100%
}
</style>
</head>
<body>

";
        /// <summary>
        /// With a null path it returns at once, leaving Title empty and CsFiles null; such an
        /// instance is only useful for Md2Html.
        /// </summary>
        public EvnovexCSDoc(string path = null, string title = "")
        {
            if (path == null) return; // path
            Title = title;
            CsFiles = new EvnovexKvs();
            string[] files = EvnovexFiles.Find(path, "*.cs", false, true); // filter, isRelativePath, isOrderByTimeUp

            // Flips the order Find returned, so CsFiles, the index pages and the per-file loops
            // all list files in the reverse of that order.
            Array.Reverse(files);
            foreach (string file in files)
            {
                // Only the first line is read; the file's title must come from it.
                string first = EvnovexFiles.Head(file, 1);
                string t = "";

                List<string> grp = new List<string>();
                // Captures the text after `//`. For example, "// 字符串工具" gives t = "字符串工具".
                if (EvnovexPhp.preg_match(@"^\s*//(.+)$", first.Trim(), grp))
                {
                    t = grp[1].Trim();
                }
                if (t.StartsWith("<") || t.StartsWith("--"))
                {
                    continue;
                }
                // Files without a leading `//` comment leave t empty and are left out of every
                // generated page.
                if (t == "") continue;
                CsFiles[file] = t;

            }
            return;
        }
        /// <summary>
        /// 获取文件列表
        /// </summary>
        /// <returns></returns>
        public string[] GetFile()
        {
            // Reading the keys of CsFiles throws a NullReferenceException when the instance was
            // built without a path.
            return CsFiles.Array_keys().ToArray();
        }
        /// <summary>
        /// xml格式的说明字符串
        /// </summary>
        /// <param name="fileCs"></param>
        /// <returns></returns>
        public string ToXStr(string fileCs)
        {
            string ret = "<root path=\"" + fileCs + "\">\n";
            // The row filter picks `///` lines and lines starting with public, namespace or class.
            // The loop relies on a member's `///` lines arriving just before its declaration line.
            EvnovexReadRows rec = new EvnovexReadRows(fileCs, @"/^\s*///|^\s*public|^\s*namespace|^\s*class/", false); // isReverse=false

            // ns and cname persist across rows, so each entry is tagged with the most recent
            // namespace and class seen above it.
            string ns = "";  // 命名空间
            string cname = ""; // 类名
            string funcname = ""; // 函数名
            
            string t2 = ""; // 类型
            // Accumulates the doc-comment text for the next declaration; it is emptied after that
            // declaration is emitted.
            string t1 = "";  // 说明
            string[] grp;
            foreach (var x in rec)
            {
                string s = x.Trim();
                // A new <summary> discards any doc text gathered so far. Each declaration then
                // keeps only the comment block directly above it.
                if (EvnovexPhp.preg_match("/<summary>/i", s)) t1 = "";

                // The trailing "{" is stripped from public lines so the ")$" test below still sees
                // a method signature. For example, "public void Run() {" becomes "public void
                // Run()" and is listed as a method.
                if ((grp = EvnovexPhp.arr_match(@"^(.+?)\s*\{$", s))!=null && EvnovexPhp.preg_match("/public/i", s))
                {
                    s = grp[1];
                }


                // A namespace row only updates ns and is never emitted as an entry. For example,
                // "namespace GardeTix" sets ns = "GardeTix".
                if ((grp = EvnovexPhp.arr_match(@"^\s*namespace\s+(.+)", s))!=null)
                {
                    ns = grp[1];
                    continue;
                }
                // A declaration row defaults to a property. A row ending in ")" is a method, and a
                // class or interface keyword overrides both.
                t2 = "###属性";
                if (EvnovexPhp.preg_match(@"\)$", s)) t2 = "###方法";
                // The `[^/]*?` prefix stops comment lines that mention "class" from being taken as
                // declarations. For example, "public class EvnovexCSDoc" sets cname =
                // "EvnovexCSDoc".
                if ((grp = EvnovexPhp.arr_match(@"^[^/]*?class\s+(.+)", s)) != null){
                    cname = grp[1];
                    t2 = "##类"; 
                }
                if ((grp = EvnovexPhp.arr_match(@"^[^/]*?interface\s+(.+)", s)) != null) { cname = grp[1]; t2 = "##接口";
                }

                // Any row that is not a `///` line is treated as a declaration; otherwise the row
                // is added to t1 in the else branch.
                if (EvnovexPhp.arr_match(@"/^\s*////", s) == null || t2 == "")
                {
                    // A declaration with no doc comment above it is dropped, so only documented
                    // members appear in the output.
                    if (t1 == "") continue;
                    // Default name: the first non-space run that is followed by "=" or by the end
                    // of the row. The lines below refine it by type.
                    if ((grp = EvnovexPhp.arr_match(@"([\S]+?)\s*(?:\=|$)", s)) != null) funcname = grp[1];
                    // For "public string Title = \"\";" the earliest run followed by "=", ";", "{"
                    // or the end is "Title".
                    if (t2 == "###属性" && (grp = EvnovexPhp.arr_match(@"([\S]+?|[\S]+?\[.+\])\s*(?:\=|;|{|$)", s)) != null) funcname = grp[1];
                    // For "public string ToTxt(string fileCs)" the earliest run directly followed
                    // by "(" is "ToTxt".
                    if (t2 == "###方法" && (grp = EvnovexPhp.arr_match(@"([\S]+?)\s*\(", s)) != null) funcname = grp[1];
                    // For "public class EvnovexCSDoc" the earliest run followed by ":", "{" or the
                    // end of the row is "EvnovexCSDoc".
                    if ((t2 == "##类" || t2 == "##接口") && (grp = EvnovexPhp.arr_match(@"([\S]+?)\s*(?:\:|{|$)", s)) != null) funcname = grp[1];
                    // The declaration itself is kept as `<item>`; ToTxt reads it back as the 定义
                    // line.
                    t1 = t1 +"\n        <item>" + s + "</item>\n";
                    // Summaries whose text begins with "--" are left out ("!" negates the match).
                    // For example, "/// <summary>Adds two" is listed, while "///
                    // <summary>--Adds two" is dropped silently.
                    if (EvnovexPhp.preg_match("!/<summary>[\\n\\s]*--(.*?)<\\/summary>/is", t1))
                        ret = ret + "\n    <group namespace=\"" + ns + "\" funcname=\"" + funcname + "\" type=\"" + t2+ "\" classPath=\"" + ns + "." + cname + "\" >\n" + t1 + "\n    </group>\n";
                    // Cleared even when the entry was filtered out, so the next declaration cannot
                    // reuse this comment.
                    t1 = "";

                }else
                {
                    // Strips the `///` marker and up to one four-space indent, then stores each
                    // row on its own line so multi-line tags survive.
                    s = s.Replace("///", "");
                    if (s.StartsWith("    ")) s = s.Substring(4);
                    t1 = t1 + "\n  " + s;
                }

            }
            ret = ret + "</root>\n";

            return ret;
        }
        /// <summary>
        /// 文本格式说明
        /// </summary>
        /// <param name="fileCs">代码文件路径</param>
        /// <returns></returns>
        public string ToTxt(string fileCs)
        {
            string block_type = "";
            string[] grp;
            string[][] grp2;
            // Page header built from the file's title in CsFiles, so fileCs must be one of its
            // keys.
            string ret = "## 〖" + CsFiles[fileCs] + "〗 " + fileCs + "\n\n\n";
            // With true, the result is grouped by capture index, so grp2[0] lists every whole
            // `<group>` match. At the later call, false gives one array per match instead.
            grp2 = EvnovexPhp.preg_match_all(@"/<group\s(.+?)<\/group>/s", ToXStr(fileCs), true); 
            // A file with no documented entries yields an empty string, with no header either.
            if (grp2 == null) return "";

            // ii numbers only class and interface entries (-1., -2., …). Members get the ">  "
            // blockquote prefix instead of a number.
            int ii = 0;
            foreach (var x in grp2[0])
            {
                string one = "";
                grp = EvnovexPhp.arr_match(@"/\stype=""(.+?)""\s/s", x);
                block_type = grp[1];
                string sharp = "";
                string ii_str = "";
                if (block_type.Substring(0, 3) == "###") sharp = ">  ";
                else
                {
                    ii++;
                    ii_str = "-" + ii + ".";
                }
                // Only the first line of the summary goes into the heading, after " ▕→ ".
                grp = EvnovexPhp.arr_match(@"/<summary>(.*?)<\/summary>/s", x);
                string qmark = "";
                if (grp != null)
                {
                    string[] grp_p1 = EvnovexIo.Txt2Rows(grp[1].Trim());
                    qmark = " ▕→ " + grp_p1[0].Trim();
                }

                grp = EvnovexPhp.arr_match(@"/\sfuncname=""(.+?)""\s/s", x);
                // For example, a class gives "##类-1.名称: EvnovexCSDoc ▕→ …" and a method gives
                // "###方法名称: `ToTxt` ▕→ 文本格式说明".
                string s1 = block_type+ii_str+ "名称: " + grp[1] + qmark;
                if (block_type.StartsWith("###")) s1 = block_type + ii_str + "名称: `" + grp[1]+ "`" + qmark;

                one = one + "\n*****\n" +  s1 + "\n";

                grp = EvnovexPhp.arr_match(@"/\snamespace=""(.+?)""\s/s", x);
                one = one + sharp + "    "+"命名空间: " + grp[1] + "\n";

                grp = EvnovexPhp.arr_match(@"/\sclassPath=""(.+?)""\s/s", x);
                one = one + sharp + "    " + "所属类: " + grp[1] + "\n";

                // One appendix line per entry: the class path, then the heading without '#'.
                // SubTitle keeps growing, so calling ToTxt twice on the same file lists its
                // entries twice.
                string s8 = "     "+ grp[1] + " ▕→ "+ s1.Replace("#", "") + "\n";
                // Class and interface lines are wrapped in horizontal rules so the appendix is
                // split into one section per type.
                if (ii_str != "") s8 = "\n*****\n"+s8.Trim()+"\n\n";
                // Every "▕→" in the line, including the one inside s1, becomes a tab.
                SubTitle += s8.Replace("▕→", "\t");

                grp = EvnovexPhp.arr_match(@"/<summary>(.*?)<\/summary>/s", x);
                if (grp != null)
                {
                    one = one + sharp + "    " + "说明: \n";
                    string[] rows = EvnovexIo.Txt2Rows(grp[1]);

                    foreach (string kv in rows)
                    {

                        // Member rows keep the ">" prefix so multi-line summaries stay inside the
                        // same blockquote.
                        string m = " "; if (sharp == ">  ") m = ">   ";  if (kv.Trim() != "") one = one + m + "    " + kv + "\n";
                    }
                }

                // Requires at least one param with non-empty text. The collection below then also
                // lists params whose text is empty.
                if (EvnovexPhp.preg_match(@"/<param\s+name=""(.+?)"">(.+?)<\/param>/s", x))
                {
                    grp2 = EvnovexPhp.preg_match_all(@"/<param\s+name=""(.+?)"">(.*?)<\/param>/s", x, false);
                    one = one + sharp + "    " + "参数: \n";

                    foreach (string[] x2 in grp2)
                    {
                        // The first text line follows "name : ", and later lines are indented
                        // under it.
                        one = one + sharp + "        " + x2[1] + " : ";
                        string[] a = EvnovexIo.Txt2Rows(x2[2].Trim());
                        string z = "";
                        foreach (string b in a)
                        {
                            one = one + z + b.Trim() + "\n";
                            z = sharp + "            ";
                        }

                    }
                }
                grp = EvnovexPhp.arr_match(@"/<returns>(.*?)<\/returns>/s", x);
                if (grp != null)
                {
                    one = one + sharp + "    " + "返回: \n";
                    // A multi-line returns text is collapsed onto one line, with ';' between its
                    // lines.
                    if (grp[1].Trim() != "") one = one + sharp + "        " + grp[1].Trim().Replace('\n', ';') + "\n";

                }

                // Every group has an `<item>`, because ToXStr adds it before emitting the group.
                grp = EvnovexPhp.arr_match(@"/<item>(.+?)<\/item>/s", x);
                one = one + sharp + "    " + "定义: \n";
                one = one + sharp + "        " + grp[1].TrimStart() + "\n";
                one = one + "\n\n";
                ret = ret + one;


            }
            return ret;
        }

        /// <summary>
        /// 生成程序集的html文件
        /// </summary>
        /// <param name="sPath">程序集目录</param>
        /// <param name="dPath">生成目录</param>
        /// <param name="title">网页名</param>
        /// <param name="nuGetUrl">程序集描述网址</param>
        public static void MakeAllHtml(string sPath, string dPath, string title, string nuGetUrl = null){
            // If either path is missing, only a message is printed and no file is written.
            if (!EvnovexPhp.file_exists(sPath)) EvnovexPhp.print("发布失败! 无程序集路径"); else if (!EvnovexPhp.file_exists(dPath)) EvnovexPhp.print("发布失败! 无发布目录路径"); else {
                // The page name comes from the source folder name. For example, sPath "src/Lib"
                // gives "Lib.html".
                string bs = EvnovexPhp.basename(sPath); bs += ".html"; EvnovexPhp.print(bs);
                string ds = dPath + "/" + bs;
                // index.html gets the same content as the named main page.
                string ds_idx = dPath + "/index.html"; 
                string main_readmd = "\n##" + title + "\n\n\n*****\n";
                main_readmd = main_readmd + "\n     程序集文档目录及路径 (本帮助文档网页由 GardeTix.EvnovexCSDoc.MakeAll() 方法自动生成):\n\n";

                EvnovexCSDoc md = new EvnovexCSDoc(sPath, title);
                foreach (var x in md.CsFiles)
                {
                    string k0 = x.Key; // path
                    // Links point to pages named after the file's base name, matching the names
                    // written in the per-file loop below.
                    string k1 = "./" + EvnovexPhp.basename(k0).Replace(".cs", ".html");
                    var v = x.Value;
                    // Titles shorter than 100 characters are padded with dots to line up the list;
                    // longer titles are left as they are.
                    string v0 = v.PadRight(100, '.');

                    // Each file becomes a "1." list item inside a blockquote, with its title as
                    // the link text and its path after the link.
                    main_readmd = main_readmd + "> 1. [" + v0 + "](" + k1 + " \"" + v + "\") " + k0 + "\n";
                }

                string nu = "";
                if (nuGetUrl != null)
                {
                    nu = " ▕▏ [NuGet库](" + nuGetUrl + "  \"NuGet库\")";
                }
                main_readmd = main_readmd + "\n*****\n";
                main_readmd = main_readmd + "*   [附录: 函数表](./SubTitle.html \"函数表\")  "+nu+" \n";
                main_readmd = main_readmd + "\n*****\n";
                main_readmd = main_readmd + "      编译日期: " + EvnovexPhp.date("Y-m-d") + " ▕▏ Email: author@mail.example \n";
                // A readme.md in the source folder, if present, is appended below the generated
                // index.
                string rm = sPath + "/readme.md";
                if (File.Exists(rm)){
                    main_readmd = main_readmd + "\n" + EvnovexPhp.file_get_contents(rm);
                }

                main_readmd = md.Md2Html(main_readmd, title);
                EvnovexPhp.file_put_contents(ds, main_readmd);
                EvnovexPhp.file_put_contents(ds_idx, main_readmd);

                string[] files = md.GetFile(); // 文件列表


                foreach (var x in files)
                {
                    string ds_one = dPath + "/" + EvnovexPhp.basename(x).Replace(".cs", ".html");
                    main_readmd = "  [<返主目录](" + bs + " \"返主目录\")  ▕▏";
                    string s_tt = title + " : " + md.CsFiles[x];
                    main_readmd = main_readmd + s_tt + "  ▕▏  编译日期: " + EvnovexPhp.date("Y-m-d") + "▕▏  Email: author@mail.example \n";
                    // ToTxt fills SubTitle as a side effect, so this loop must run before the
                    // appendix below is built.
                    main_readmd = main_readmd + md.ToTxt(x);
                    main_readmd = md.Md2Html(main_readmd, md.CsFiles[x]);
                    EvnovexPhp.file_put_contents(ds_one, main_readmd);
                }

                ////////////////////
                // 附录  函数表
                ////////////////////
                main_readmd = "  [<返主目录](" + bs + " \"返主目录\")  ▕▏  编译日期: " + EvnovexPhp.date("Y-m-d") + "▕▏  Email: author@mail.example \n";
                // Splits the accumulated SubTitle into rows so each one can be filtered on its
                // own.
                string[] tmp = EvnovexIo.Txt2Rows(md.SubTitle);
                string fnb = "";
                foreach (string s2 in tmp)
                {
                    // Property rows ("属性名称:") are dropped, so the appendix lists classes,
                    // interfaces and methods.
                    if (EvnovexPhp.preg_match("/属性名称:/", s2)) continue;
                    // Backticks are removed so names show as plain text in the appendix.
                    string s3 = s2.Replace("`", "");
                    fnb = fnb + s3 + "\n";
                }
                main_readmd = main_readmd + "\n##附录: 函数表\n" + fnb;
                main_readmd = md.Md2Html(main_readmd, "函数表");
                // Written under the name the index links to as ./SubTitle.html.
                EvnovexPhp.file_put_contents(dPath + "/SubTitle.html", main_readmd);


            }
        }

        /// <summary>
        /// 生成程序集的md文件
        /// </summary>
        /// <param name="sPath">程序集目录</param>
        /// <param name="dPath">生成目录</param>
        /// <param name="title">网页名</param>
        /// <param name="nuGetUrl">程序集描述网址</param>
        public static void MakeAll(string sPath, string dPath ,string title, string nuGetUrl = null){

            // Same existence checks as MakeAllHtml; a missing path only prints a message.
            if (!EvnovexPhp.file_exists(sPath)) EvnovexPhp.print("发布失败! 无程序集路径"); else if (!EvnovexPhp.file_exists(dPath)) EvnovexPhp.print("发布失败! 无发布目录路径"); else {
                // Same flow as MakeAllHtml, but it writes Markdown (.md) files and does not call
                // Md2Html.
                string bs = EvnovexPhp.basename(sPath); bs += ".md"; EvnovexPhp.print(bs);
                string ds = dPath + "/" + bs;
                string main_readmd = "\n##" + title + "\n\n\n*****\n";
                main_readmd = main_readmd + "\n     程序集文档目录及路径 (本帮助文档网页由 GardeTix.EvnovexCSDoc.MakeAll() 方法自动生成):\n\n";

                EvnovexCSDoc md = new EvnovexCSDoc(sPath, title);
                foreach (var x in md.CsFiles)
                {
                    string k0 = x.Key; // path
                    string k1 = "./" + EvnovexPhp.basename(k0).Replace(".cs", ".md");
                    var v = x.Value;
                    string v0 = v.PadRight(100,'.');

                    main_readmd = main_readmd + "> 1. ["+v0+"](" + k1 +" \"" + v + "\") " + k0 +"\n";
                }

                string nu = "";
                if(nuGetUrl != null)
                {
                    nu = " ▕▏ [NuGet库]("+nuGetUrl+"  \"NuGet库\")";
                }
                main_readmd = main_readmd + "\n*****\n";
                main_readmd = main_readmd + "*   [附录: 函数表](./SubTitle.md \"函数表\")  "+nu+" \n";
                main_readmd = main_readmd + "\n*****\n";
                main_readmd = main_readmd + "      编译日期: " + EvnovexPhp.date("Y-m-d") + " ▕▏ Email: author@mail.example \n";
                string rm = sPath + "/readme.md";
                if (File.Exists(rm))
                {
                    main_readmd = main_readmd + "\n" + EvnovexPhp.file_get_contents(rm);
                }

                // Unlike the HTML variant, no index.md copy is written.
                EvnovexPhp.file_put_contents(ds, main_readmd);

                string[] files = md.GetFile(); // 文件列表


                foreach(var x in files)
                {
                    string ds_one = dPath + "/" + EvnovexPhp.basename(x).Replace(".cs",".md");
                    main_readmd = " [<返主目录]("+bs+" \"返主目录\")  ▕▏";
                    string s_tt = title+ " : " + md.CsFiles[x];
                    main_readmd = main_readmd + s_tt + "  ▕▏  编译日期: " + EvnovexPhp.date("Y-m-d") + "▕▏  Email: author@mail.example \n";
                    // As in MakeAllHtml, this call fills SubTitle for the appendix below.
                    main_readmd = main_readmd + md.ToTxt(x);
                    EvnovexPhp.file_put_contents(ds_one, main_readmd);
                }

                ////////////////////
                // 附录  函数表
                ////////////////////
                main_readmd = " [<返主目录](" + bs + " \"返主目录\")  ▕▏  编译日期: " + EvnovexPhp.date("Y-m-d") + "▕▏  Email: author@mail.example \n";
                string[] tmp = EvnovexIo.Txt2Rows(md.SubTitle);
                string fnb = "";
                foreach(string s2 in tmp)
                {
                    if (EvnovexPhp.preg_match("/属性名称:/", s2)) continue;
                    string s3 = s2.Replace("`","");
                    fnb = fnb + s3 + "\n";
                }
                main_readmd = main_readmd + "\n##附录: 函数表\n" + fnb;
                EvnovexPhp.file_put_contents(dPath + "/SubTitle.md", main_readmd);
                // The plain-text function table is also written into the source folder itself, not
                // into dPath.
                EvnovexPhp.file_put_contents(sPath+"/函数表.txt", "函数表▕▏编译日期: "+EvnovexPhp.date("Y-m-d") + "▕▏  Email: author@mail.example \n\n" + fnb);


            }
        }


        /// <summary>
        /// 将 MarkDown 格式文本转为网页格式 
        /// </summary>
        /// <param name="mdTxt">MarkDown 格式文本</param>
        /// <param name="title">网页标题（必须要有标题）</param>
        /// <param name="css_url">样式表网址</param>
        /// <returns>网页格式文本</returns>
        public string Md2Html(string mdTxt, string title = null, string css_url = null){
            string ret = "";
            // A new Markdig pipeline with the advanced extensions (tables and similar) is built on
            // every call.
            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
            string result = Markdown.ToHtml(mdTxt, pipeline);
            // With no title the bare HTML fragment is returned, without head or body.
            if (title == null) return result;
            // With a css_url the page links that stylesheet instead of embedding html_head's
            // inline styles.
            if (css_url != null){
                ret = "<!DOCTYPE html><html><head><title>" + title + "</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><link rel=\"stylesheet\" type=\"text/css\" href=\"" + css_url + "\" /></head><body>\n" + result + "\n</body></html>";
                return ret;
            }
            // Default page: html_head with the title filled in, then the rendered body, then
            // html_tail.
            ret = html_head.Replace("___TITLE___", title) + result + html_tail;
            return ret;

        }

    }
}
