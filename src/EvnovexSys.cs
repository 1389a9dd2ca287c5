/*
 * Process-level and system helpers: directory and path lookup, process counting and killing,
 * running shell commands, detecting the OS, truthiness tests, directory creation, assembly and
 * type lookup, hashing, local IPv4 listing, reachability checks, version comparison, and building
 * a response XML document. OS detection comes from the first word of
 * Environment.OSVersion.VersionString, and OsIsUnix, GetCfgPath, MkdirApache and Exec_shell all
 * branch on it. EvnovexBool is the shared truthiness rule used by GetIpAddress and
 * CompVersion3Point. Most helpers are static and keep no state of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using UnicastIPAddressInformation = System.Net.NetworkInformation.UnicastIPAddressInformation;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;
using System.Net.NetworkInformation;
using System.Numerics;

namespace GardeTix
{
    public class EvnovexSys
    {

        /// <summary>
        /// Shared path separator and newline for the current platform, exposed as strings so they
        /// can be concatenated directly.
        /// </summary>
        public static string PathSplit=Path.DirectorySeparatorChar.ToString();
        public static string SysNewLine=Environment.NewLine;
        /// <summary>
        /// 获取应用程序的真实目录，Main主程序目录，或者自动加载模块sln的项目程序目录
        /// </summary>
        public static string GetAppDir(bool isMain=true)
        {
            string item = "";
            if (isMain)
            {
                // BaseDirectory is the directory the host process was started from, while the else
                // branch returns the folder of the assembly holding this code; these differ when
                // the code is loaded as a module from elsewhere.
                item = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                item = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return item;
        }

        public static string GetCfgPath()
        {
            // Uses a fixed configuration directory for each OS family and creates it on first use
            // through MkdirApache.
            string item = "";
            if (OsIsUnix())
            {
                item = @"/var/gardetix_cs";
            }else
            {
                item = @"D:\gardetix_cs";
            }
            if(!Directory.Exists(item))
            {
                MkdirApache(item);
            }
            return item;
        }

        public static int GetProTimes()
        {
            Process currentProcess = Process.GetCurrentProcess();
            string exeName = currentProcess.ProcessName;
            var processes = Process.GetProcesses(".");

            // The count includes the current process itself, so 1 means no other copy with the
            // same process name is running.
            int count = 0;
            foreach (var proc in processes)
            {
                if(proc.ProcessName == exeName) count++;
            }
            return count;
        }

        public static int CloseProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();
            string exeName = currentProcess.ProcessName;
            int num = 0;
            // Kills every other process that shares this process's name and returns how many were
            // found. It stops and returns -1 at the first Kill that throws, and processes already
            // killed stay killed.
            foreach (var process in Process.GetProcessesByName(exeName))
            {
                if (process.Id == currentProcess.Id) continue;
                num++;
                try
                {
                    process.Kill();
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            return num;
        }

        public static string Exec_shell(string cmd)
        {
            string shell = "";
            string  vers = Environment.OSVersion.VersionString;
            int pos= vers.IndexOf(" ");
            // The shell is chosen from the first word of the OS version string; any word other
            // than Unix, Linux, Windows or Microsoft leads to the exception below.
            string os = vers.Substring(0,pos);
            if ("Unix" == os || "Linux" == os)
            {
                shell = "bash";
            }
            if ("Windows" == os||"Microsoft"==os)
            {
                shell = "cmd.exe";
            }
            if (shell == "") throw new Exception("未知的操作系统(" + vers + ")!");
            using Process p = new Process();
            p.StartInfo.FileName = shell;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Standard error is redirected and read asynchronously so that it does not block the
            // process; only standard output is returned.
            p.BeginErrorReadLine();
            p.StandardInput.WriteLine(cmd);
            // Writing "exit" after the command makes the shell terminate, which is what lets
            // ReadToEnd return.
            p.StandardInput.WriteLine("exit");
            string result = p.StandardOutput.ReadToEnd();
            if (!OsIsUnix())
            {
                // On Windows, cmd.exe echoes a startup banner and the prompt with the typed
                // commands; these two patterns strip the first four banner lines and the trailing
                // line that echoes "exit".
                result = EvnovexPhp.preg_replace("/^Mic[^\\n]+\\n[^\\n]+\\n[^\\n]+\\n[^\\n]+\\n/", "", result);
                result = EvnovexPhp.preg_replace("/\\n[^\\n]+>exit.*\\n/s", "", result);
            }
            return result.Trim();
        }

        public static bool OsIsUnix()
        {
            string vers = Environment.OSVersion.VersionString;
            int pos = vers.IndexOf(" ");
            // Returns true only when the version string begins with "Unix" or "Linux"; every other
            // platform counts as non-Unix, which sends callers to the Windows branches.
            string os = vers.Substring(0, pos);
            if ("Unix" == os || "Linux" == os)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建一个php连接的object类型，默认是数组object['a']['b'] php object使用，php数组可以为php objec使用
        /// </summary>
        public static object EvnovexObject(char sour_oda = 'o')
        {
            // 'o' and any unrecognised character return an ExpandoObject, 'd' returns an empty
            // JObject, and 'a' returns an empty JArray.
            object oda = new ExpandoObject();
            if (sour_oda == 'o')
            {
                return oda;
            }
            else
            {

                if (sour_oda == 'd')
                {
                    oda = new JObject();
                }
                else if (sour_oda == 'a')
                {
                    oda = new JArray();
                }
                return oda;
            }
        }
        /// <summary>
        /// 判断这个字符串和当个元素的object是否true？会返回true,空值和数组长度为0和false都是false，数字0是false，其他的都是true
        /// </summary>
        public static bool EvnovexBool(object obj)
        {
            try
            {
                // The truthiness rule: null, an empty array or collection, false, and a set of
                // strings (empty, "0", zero dates, "false", "null", "#null", "none", "err!", with
                // case ignored) are false; everything else is true, and any exception also gives
                // false.
                if (obj is null) return false;
                if (obj is Array array)
                {
                    if (array.Length > 0)
                    {
                        return true;
                    }
                    return false;
                }
                if (obj is ICollection item)
                {
                    if (item.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                if (obj is bool) return (bool)obj;
                string str = obj.ToString();
                // Numeric strings such as "0.00" parse to zero and are cleared to empty, so they
                // count as false; "0.5" stays true. This relies on EvnovexPhp.is_numeric accepting
                // the string.
                if(EvnovexPhp.is_numeric(str) && str.StartsWith("0."))
                {
                    double num = double.Parse(str);
                    if(num == 0) str = "";
                }
                if (!string.IsNullOrEmpty(str)
                        && str != "0"
                        && str != "0000-00-00"
                        && str != "0000-00-00 00:00:00"
                        && str.ToLower() != "false"
                        && str.ToLower() != "null"
                        && str.ToLower() != "#null"
                        && str.ToLower() != "none"
                        && str.ToLower() != "err!")
                {
                    return true;
                }
            }catch{
                return false;
            }
            return false;
        }

        /// <summary>
        /// 创建文件夹， php类似，它会判断绝对路径是否创建
        /// </summary>
        public static bool MkdirApache(string path)
        {
            // On Windows, CreateDirectory already builds every missing parent, so success is
            // simply whether the path exists afterwards.
            if (!OsIsUnix())
            {
                Directory.CreateDirectory(path);
                return EvnovexPhp.file_exists(path, false);
            }
            // On Unix the path is rebuilt one segment at a time, with a separator before each
            // segment. Every segment that is missing is created and then passed to chown, so each
            // new parent also gets the new owner.
            string[] arr = EvnovexPhp.preg_split("/", path);
            string fpath = "";
            foreach (var item in arr)
            {
                fpath += PathSplit + item;
                if (!EvnovexPhp.file_exists(fpath, false))
                {
                    Directory.CreateDirectory(fpath);
                    // Each single quote inside the path is replaced with '\'' so the whole path
                    // stays one quoted shell argument.
                    EvnovexPhp.system("chown apache:apache '" + fpath.Replace("'", "'\\''") + "'");
                }
            }
            return EvnovexPhp.file_exists(path, false);
        }

        /// <summary>
        /// 获得一个guid的唯一ID
        /// </summary>
        public static string GetGuid(bool addLine = false)
        {
            // The "D" format gives 36 characters with hyphens, and the "N" format gives 32 hex
            // digits without them.
            if (addLine) return Guid.NewGuid().ToString("D");
            return Guid.NewGuid().ToString("N");
        }

        public static Type EvnovexFindClass(Assembly assembly, string Iname)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsClass)
                {
                    // GetInterface matches the interface by name, and the first class found in
                    // assembly type order is returned; null means no class implements it.
                    Type interfaceType = type.GetInterface(Iname);
                    if (interfaceType != null)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 自动遍历加载过的Assembly对象，取得其中的一个
        /// </summary>
        public static Assembly EvnovexFindAssembly(string urlName)
        {
            string url = urlName;
            if (!urlName.StartsWith("http://") && !urlName.StartsWith("file:///"))
            {
                url = "file:///" + urlName.Replace(@"\", "/");
            }
            AppDomain domain = AppDomain.CurrentDomain;
            foreach (Assembly a in domain.GetAssemblies())
            {
                if (a.GetName().CodeBase == url) return a;
            }
            return null;
        }

        /// <summary>
        /// time33 防撞库的算法
        /// </summary>
        public static long Time33(string str, bool IsMd5 = false)
        {
            if (IsMd5) str = EvnovexTools.EvnovexMD5(str);
            // Each step does hash * 33 + byte, because hash << 5 is hash * 32. Only the first
            // UTF-8 byte of each character is used. For "a" the hash is 5381 * 33 + 97 = 177670.
            long hash = 5381;
            for (int i = 0, j = str.Length; i < j; ++i)
            {
                char[] ss= str.ToCharArray(i,1);
                byte[] bss = Encoding.UTF8.GetBytes(ss);
                hash += (hash << 5) + bss[0];
            }
            // Masking keeps the low 31 bits, so the result is never negative whatever the long
            // arithmetic produced.
            hash &= 0x7fffffff;
            return hash;
        }
        /// <summary>
        /// 查找本机的ipv4地址，match支持正则过滤，为空时全部返回
        /// </summary>
        public static string[] GetIpAddress(string match="")
        {
            // A bare pattern is wrapped in slashes for EvnovexPhp.str_match, so "192\.168" becomes
            // "/192\.168/"; an empty pattern keeps every address.
            if(EvnovexBool(match) && !match.StartsWith("/")) match = "/" + match + "/";
            List<string> arr = new List<string>();
            NetworkInterface[] net = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface eth in net){
                foreach(UnicastIPAddressInformation ips in eth.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 unicast addresses from all interfaces are collected, loopback
                    // included if the system lists it.
                    if (ips.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        string ipAdd=ips.Address.ToString();
                        if (!EvnovexBool(match))
                        {
                            arr.Add(ipAdd);
                        }
                        else if (EvnovexBool(EvnovexPhp.str_match(match, ipAdd)))
                        {
                            arr.Add(ipAdd);
                        }
                    }
                }
            }
            return arr.ToArray();
        }

        /// <summary>
        /// ping 或者 http 测试可交换
        /// </summary>
        public static bool IsOnline(string Ip)
        {
            bool status = false;
            try
            {
                //http测试
                if (Ip.StartsWith("http"))
                {
                    // For URLs, only a 200 response returns true at once; otherwise the host name
                    // is taken from the URL and pinged instead.
                    WebRequest request = WebRequest.Create(Ip);
                    using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    if (response.StatusCode == HttpStatusCode.OK) return true;
                    Uri myUri = new Uri(Ip);
                    Ip = myUri.Host;
                }

                //ping测试
                Ping ping = new Ping();
                PingReply reply = ping.Send(Ip);
                if (reply.Status == IPStatus.Success)
                {
                    status = true;
                }
            }
            catch (Exception ee)
            {
                (ee as WebException)?.Response?.Dispose();
                // Error statuses surface as a WebException. A 404 in the message still proves the
                // server answered, so it counts as online; any other exception counts as offline.
                if (EvnovexPhp.preg_match("/404/",ee.Message))
                {
                    return true;
                }
                return false;
            }
            return status;
        }

        /// <summary>
        /// 版本比较浓缩3.1.1.1之后的比较(1为新,2为旧)
        /// </summary>
        public static bool CompVersion3Point(string ver1, string ver2)
        {
            //处理第一版本
            if (!EvnovexBool(ver1)) return false;
            // Returns true only when ver1 is strictly newer than ver2. An empty ver1 is never
            // newer, and a non-empty ver1 is always newer than an empty ver2.
            if (!EvnovexBool(ver2)) return true;
            // Characters other than digits and dots are removed, so "v3.2-beta" becomes "3.2".
            ver1 = EvnovexPhp.preg_replace(@"/[^0-9\.]/",@"", ver1);
            ver2 = EvnovexPhp.preg_replace(@"/[^0-9\.]/",@"", ver2);
            string[] arr1 = { "0", "0", "0" };
            int i = 0;
            // Only the first three dot-separated fields are kept, and a missing or falsy field
            // stays "0"; so "3.2" is compared as 3,2,0.
            foreach (string item in EvnovexIo.Csv2List(ver1, '.', '"'))
            {
                if (i > 2) break;
                if (EvnovexBool(item)) arr1[i] = item;
                i++;
            }
            //处理第二版本
            string[] arr2 = { "0", "0", "0" };
            i = 0;
            foreach (string item in EvnovexIo.Csv2List(ver2, '.', '"'))
            {
                if (i > 2) break;
                if (EvnovexBool(item)) arr2[i] = item;
                i++;
            }
            try
            {
                // Fields are compared numerically from the left, so "3.10.0" against "3.9.9" gives
                // 10 > 9, which is true. Equal versions, or a field too large for int (int.Parse
                // throws), return false.
                for (i = 0; i < 3; i++)
                {
                    int n1 = int.Parse(arr1[i]);
                    int n2 = int.Parse(arr2[i]);
                    if (n1 == n2) continue;
                    return n1 > n2;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// 获得程序名包含扩展名
        /// </summary>
        public static string GetAppName()
        {
            return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// 整合参数，返回一个<response>形式的e4x对象，mess在第一项，data在第二项
        /// </summary>
        /// <param name="dataXml">可以是字符串或者wjwKvs对象或者一个任意类型的对象，传字符串就是字符串节点，array会转为array节点，对象会转为object多节点，数字或字符串也有意义</param>
        public static EvnovexE4x retMess(object dataXml = null, string errMess = "")
        {
            // The result is always <response><mess>…</mess>…</response>, where mess is "err!" only
            // when the data is a string that is empty or equal to "err!".
            string mess = "ok!";
            string str = "";
            string xml = "";
            //处理data 标签
            if (dataXml == null) dataXml = "";
            if (dataXml is string)
            {
                str = (dataXml as string).Trim();
                if (str == "err!" || string.IsNullOrEmpty(str))
                {
                    mess = "err!";
                    // The error text replaces the data, so the caller's errMess becomes the
                    // content of <data>.
                    str = errMess;
                }
                // A string that looks like markup is inserted as XML unescaped, after removing any
                // leading <?xml ...?> declaration so that it can be nested.
                if (str.StartsWith("<") && str.EndsWith(">"))
                {
                    if (str.StartsWith("<?xml"))
                    {
                        str = EvnovexPhp.preg_replace(@"/^<\?xml[^>]+>/", "", str);
                    }
                    xml = str;
                }
                else
                {
                    xml = "<data>" + EvnovexE4x.ToXmlValue(str) + "</data>";
                }
            }
            else if(dataXml is EvnovexKvs)
            {
                xml = "<data>";
                EvnovexKvs kvs = dataXml as EvnovexKvs;
                // Each key becomes an element name and each value is escaped by ToXmlValue; the
                // keys must already be valid XML names.
                foreach (KeyValuePair<string, string> item in kvs)
                {
                    string name = item.Key;
                    string value = EvnovexE4x.ToXmlValue(item.Value);
                    xml += "<" + name + ">" + value + "</" + name + ">";
                }
                xml += "</data>";
            }
            else
            {
                string str1 = JsonConvert.SerializeObject(dataXml);
                // DeserializeXmlNode needs a JSON object, so other JSON is wrapped first: an array
                // under "array", and a number or string under "#text", which becomes the text of
                // <data>. For example, 5 becomes {"#text":5} and then <data>5</data>.
                if (!str1.StartsWith("{")) str1 = "{\"" + (str1.StartsWith("[") ? "array" : "#text") + "\":" + str1 + "}";
                var doc1 = JsonConvert.DeserializeXmlNode(str1, "data");
                var e4xItem = new EvnovexE4x(doc1);
                xml += e4xItem.ToStr(null,false);
            }
            //拼接最终对象，并返回
            string body = "<response>";
            body += "<mess>" + mess + "</mess>";
            body += xml;
            body += "</response>";
            return new EvnovexE4x(body);
        }

        /// <summary>
        /// 参考的判断是否为整数
        /// </summary>
        public static bool IsInteger(ValueType value)
        {
            // Checks the boxed runtime type only, so a double holding 3.0 is not an integer.
            return value is sbyte
                    || value is short
                    || value is int
                    || value is long
                    || value is byte
                    || value is ushort
                    || value is uint
                    || value is ulong
                    || value is BigInteger;
        }

        /// <summary>
        /// 参考的判断是否为浮点数
        /// </summary>
        public static bool IsFloat(ValueType value)
        {
            return value is float
                    || value is double
                    || value is decimal;
        }

        /// <summary>
        /// 判断是否为数字类型，参考
        /// </summary>
        public static bool IsNumeric(ValueType value)
        {
            return value is byte
                || value is short
                || value is int
                || value is long
                || value is sbyte
                || value is ushort
                || value is uint
                || value is ulong
                || value is BigInteger
                || value is decimal
                || value is double
                || value is float;
        }

        /// <summary>
        /// 同一exe 执行目录，控制台默认会变动在"d:\windows\system32"（第一次这么的），这里可以统一修改， 也不需要手动修改，默认会是和exe、dll一样的目录
        /// 并返回当前设置后的目录绝对路径名
        /// </summary>
        public static string SetWorkDir(string newDirectory = null)
        {
            // The current directory is process-wide, so this changes relative path resolution for
            // all code in the process.
            if (newDirectory == null) newDirectory = AppContext.BaseDirectory;  // 获取当前进程的可执行文件目录
            Directory.SetCurrentDirectory(newDirectory);
            return newDirectory;
        }
    }
}
