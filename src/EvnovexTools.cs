/*
 * Hashing, Base64 and keyed byte encoding, a parser for 18-digit ID numbers, random helpers, image
 * file encoding, and a repeating timer. The keyed operations all pass the input and key bytes
 * through EvnovexPhp.CoreCrypt, and decoding applies the same call to the stored bytes, so
 * encoding and decoding must use the same key and the same isGbk choice. EvnovexWebClient uses
 * time33 and EvnovexEncode together: the hash of the request JSON becomes the key.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Timers;

namespace GardeTix
{
    public class EvnovexTools
    {

        public static string EvnovexMD5(string strPwd)
        {
            // Hashes the Encoding.Default bytes of the text and writes each byte as two lowercase
            // hex digits, giving 32 characters.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(strPwd);
            byte[] hash = md5.ComputeHash(bytes);
            md5.Clear();
            string strMd5 = "";
            for (int i = 0; i < hash.Length; i++)
            {
                strMd5 += hash[i].ToString("x").PadLeft(2, '0');
            }
            return strMd5;
        }

        public static string EncodeBase64(string source, bool isGbk = false)
        {
            string result = "";
            // Text is turned into bytes with EvnovexIo.GetEncoding(isGbk), so decoding must use
            // the same flag to get the same characters back.
            Encoding endType = EvnovexIo.GetEncoding(isGbk);
            byte[] bytes = endType.GetBytes(source);
            try
            {
                result = System.Convert.ToBase64String(bytes);
            }
            catch
            {
                result = source;
            }
            return result;
        }

        /// <summary>
        /// 解码base64
        /// </summary>
        public static string DecodeBase64(string result, bool isGbk = false)
        {
            // Input containing anything other than Base64 characters returns null before decoding,
            // and so does input that FromBase64String rejects.
            if (!EvnovexPhp.preg_match(@"/^[0-9a-zA-Z+\/=]+$/", result.Trim())) return null;
            string source = "";
            Encoding endType = EvnovexIo.GetEncoding(isGbk);
            try
            {
                byte[] bytes = System.Convert.FromBase64String(result);
                source = endType.GetString(bytes);
            }
            catch
            {
                source = null;
            }
            return source;
        }
        /// <summary>
        /// base64的简单加密和解密算法
        /// </summary>
        public static object Base64(object data)
        {
            // The direction depends on the type: a string is decoded into text through
            // Encoding.Default, a byte array is encoded into a Base64 string, and any other type
            // returns null.
            byte[] ba;
            if (data is string)
            {

                string str = data.ToString();
                if (!EvnovexPhp.preg_match(@"/^[0-9a-zA-Z+\/=]+$/", str.Trim())) return null;
                try
                {
                    ba = System.Convert.FromBase64String(str);
                    return Encoding.Default.GetString(ba);
                }
                catch
                {
                    return null;
                }
            }
            else if (data is byte[])
            {
                ba = data as byte[];
                return System.Convert.ToBase64String(ba);
            }
            return null;
        }

        /// <summary>
        /// base64加密基础算法,gbk和utf8两种
        /// </summary>
        public static string EvnovexEncode(string str,string key=null, bool isGbk = false)
        {
            // Applies the key through CoreCrypt to the text's bytes and then Base64-encodes the
            // result so it can travel as text. Leaving the key null uses the built-in default key
            // here and in EvnovexDecode.
            if (key == null) key = "ENCODE_KEY_PLACEHOLDER";
            Encoding type = EvnovexIo.GetEncoding(isGbk);
            var arr = EvnovexPhp.CoreCrypt(type.GetBytes(str), type.GetBytes(key));
            return System.Convert.ToBase64String(arr);
        }
        /// <summary>
        /// base64 逆向解密算法，gbk和utf8编码
        /// </summary>
        public static string EvnovexDecode(string str, string key = null, bool isGbk = false)
        {
            if (!EvnovexPhp.preg_match(@"/^[0-9a-zA-Z+\/=]+$/", str.Trim()) ) return null;
            if (key == null) key = "ENCODE_KEY_PLACEHOLDER";
            try
            {
                Encoding type = EvnovexIo.GetEncoding(isGbk);
                // Reverses EvnovexEncode: Base64 first, then CoreCrypt with the same key bytes.
                // Any failure, including an invalid byte sequence, returns null.
                var arr = EvnovexPhp.CoreCrypt(System.Convert.FromBase64String(str), type.GetBytes(key));
                return type.GetString(arr);
            }catch
            {
                return null;
            }
        }

        public static string[] CardIDParse(string cardid)
        {
            string[] Acard = new string[4];
            // Accepts 17 digits followed by a digit or X. The result holds the birth date as
            // yyyy-MM-dd from characters 6–13, the sex from the parity of character 16 (odd gives
            // 男), an age from the year, and the first six characters.
            if (!EvnovexPhp.preg_match(@"/^[0-9]{17}[0-9xX]$/",cardid)) return null;
            Acard[0] = EvnovexPhp.substr(cardid, 6, 4) + "-" + EvnovexPhp.substr(cardid, 10, 2) + "-" + EvnovexPhp.substr(cardid, 12, 2);
            string _sex = EvnovexPhp.substr(cardid, 16, 1);
            int num = int.Parse(_sex) % 2;
            if (num == 1)
            {
                Acard[1] = "男";
            }
            else
            {
                Acard[1] = "女";
            }
            string _date = EvnovexPhp.substr(cardid, 6, 4);
            string _year = EvnovexPhp.date("Y", 0);
            // The age is the year returned by EvnovexPhp.date("Y", 0) minus the birth year, so it
            // ignores month and day.
            num = int.Parse(_year) - int.Parse(_date);
            Acard[2] = num.ToString();
            Acard[3] = EvnovexPhp.substr(cardid, 0, 6);
            return Acard;
        }

        /// <summary>
        /// 一个 1/n概率的函数，可以用来模拟随机事件，通常为0概率开始的，跟php的略有不同（php从1开始，这里不是）1/0返回true,1/1就是false，
        /// </summary>
        public static bool HitsOn(int n)
        {
            Random rd = new Random();
            // Next(n) returns 0 to n-1, and 0 is the only falsy value, so for n = 4 the result is
            // true with a one-in-four chance.
            int i = rd.Next(n);
            return !EvnovexSys.EvnovexBool(i);
        }

        /// <summary>
        /// 产生一个n长度的随机数
        /// </summary>
        public static string RandomString(int n)
        {
            if (n < 1) return "";
            Random rd = new Random();
            // For n below 10 each random draw is below 10^n - 1; for n = 3 each draw is 0 to 998.
            // Draws are appended until there are at least n digits, and substr with start -n then
            // cuts the string to n characters.
            int num = int.MaxValue;
            if (n < 10)
            {
                num = (int)Math.Pow(10, n);
                num--;
            }
            int i = 0;
            string str = "";
            while (str.Length < n)
            {
                i = rd.Next(num);
                str += i.ToString();
            }
            return EvnovexPhp.substr(str, n * -1, int.MaxValue);
        }

        /// <summary>
        /// 编码图片文件，这里不兼容php，需要使用#开头才兼容，否者c#解析不了，前面自动或粗一个#和9个亲加密字节
        /// </summary>
        /// <param name="sFile">原始文件</param>
        /// <param name="oFile">输出文件名，支持null或者不传</param>
        public static void EncodeImageFile(string sFile, string oFile = null, string pass = null)
        {
            if (pass == null) pass = "IMAGE_KEY_PLACEHOLDER";
            FileStream fs= File.Open(sFile, FileMode.Open, FileAccess.Read);
            var bytes=EvnovexIo.GetSBytes(fs);
            fs.Close();
            // A file that already starts with '#' (0x23) counts as encoded: it is only copied when
            // an output name is given, and File.Copy throws if that file already exists.
            if (bytes[0]==0x23)
            {
                if (oFile != null) File.Copy(sFile, oFile);
                return;
            }
            // With no output name the source is overwritten; the whole file was read into memory
            // first, so it can be deleted and rewritten.
            if (oFile == null) oFile = sFile;
            if (File.Exists(oFile)) File.Delete(oFile);
            fs = File.Open(oFile, FileMode.Create, FileAccess.Write);
            // Output layout: '#', then the first 9 source bytes passed through CoreCrypt, then the
            // remaining bytes unchanged. The file grows by one byte.
            fs.WriteByte((byte)'#');
            byte[] ba1 = EvnovexIo.SubBytes(bytes, 0, 9);
            byte[] ss = EvnovexPhp.CoreCrypt(ba1, Encoding.UTF8.GetBytes(pass));
            fs.Write(ss, 0, 9);
            fs.Write(bytes, 9, bytes.Length-9);
            fs.Close();
        }

        /// <summary>
        /// 解密一个编码过的图片还原图片，c#兼容
        /// </summary>
        public static void DecodeImageFile(string sFile, string oFile,string pass)
        {
            FileStream fs = File.Open(sFile, FileMode.Open, FileAccess.Read);
            var bytes = EvnovexIo.GetSBytes(fs);
            fs.Close();
            // Only files starting with '#' are decoded; any other file is treated as plain and
            // only copied.
            if (bytes[0] != 0x23)
            {
                if (oFile != null) File.Copy(sFile, oFile);
                return;
            }
            if (oFile == null) oFile = sFile;
            if (File.Exists(oFile)) File.Delete(oFile);
            fs = File.Open(oFile, FileMode.Create, FileAccess.Write);
            // Skips the '#' marker, restores bytes 1–9 with CoreCrypt and the same password, and
            // copies everything from byte 10 on unchanged. pass has no default here, so a file
            // encoded with the default password needs that password passed in explicitly.
            byte[] ba1 = EvnovexIo.SubBytes(bytes, 1, 9);
            byte[] ss = EvnovexPhp.CoreCrypt(ba1,Encoding.UTF8.GetBytes(pass));
            fs.Write(ss, 0, 9);
            fs.Write(bytes,10,bytes.Length-10);
            fs.Close();
        }

        /// <summary>
        /// php.js里面的定时器run一个函数，最大执行次数，和间隔毫秒执行如果函数返回false则计时器中断,但是c#的定时器多了最大执行次数
        /// </summary>
        public static System.Timers.Timer EvnovexTimer(Func<bool> func, int interval,int max=-1)
        {
            int count=0;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = interval;
            if (max == 1)
            {
                // max == 1 makes the timer fire once. Otherwise it repeats until the count limit
                // or func stops it, and a max of zero or less means no limit.
                timer.AutoReset = false;
            }
            else
            {
                timer.AutoReset = true;
            }
            timer.Elapsed+=new System.Timers.ElapsedEventHandler((object s, ElapsedEventArgs e)=>{
                // Elapsed can run on thread-pool threads, so the tick count is increased
                // atomically. On the tick that reaches max, the timer is stopped but func still
                // runs once more; for max = 3, func runs on ticks 1, 2 and 3.
                int n = System.Threading.Interlocked.Increment(ref count);
                if(max>0 && n>=max) timer.Stop();
                if(!func()) timer.Stop();
            });
            timer.Start();
            return timer;
        }

        /// <summary>
        /// time33 防撞库的算法
        /// </summary>
        public static string time33(string str)
        {
            byte[] ss=Encoding.UTF8.GetBytes(str);
            int hash = 5381;
            for (int i = 0; i < ss.Length; ++i)
            {
                int code = ss[i];
                // Bytes above 127 are treated as signed, for example 200 becomes -56. hash * 33 +
                // code then wraps in int arithmetic, and masking with int.MaxValue keeps the
                // result non-negative; "a" gives "177670".
                if (code > 127) code = ss[i] - 256;
                hash += (hash << 5) + code;
            }
            hash &=  int.MaxValue;
            return hash.ToString();
        }
    }
}
