using System;
using Newtonsoft.Json;


#if NETCOREAPP
using System.Security.Cryptography;
#endif


using System.Data.Common;

namespace GardeTix
{
    public class EvnovexDb
    {
        /// <summary>
        /// 格式化建表语句
        /// </summary>
        /// <param name="sql">需格式的原建表语句</param>
        /// <returns>格式化后的建表语句</returns>
        public static string FormatCreateTabSql(string sql)
        {
            string sql_2 = "";
            sql_2 = EvnovexPhp.preg_replace(@"\s*\n\s*", " ", sql);
            sql_2 = EvnovexPhp.preg_replace(@"\s+", " ", sql_2);
            sql_2 = EvnovexPhp.preg_replace(@"\s*,\s*", ",", sql_2);
            sql_2 = EvnovexPhp.preg_replace(@"\(\s*", "(", sql_2);
            sql_2 = EvnovexPhp.preg_replace(@"\s*\)",")", sql_2);
            sql_2 = EvnovexPhp.preg_replace(",", ",\n    ", sql_2);
            sql_2 = EvnovexPhp.preg_replace(@"\)$", "\n)", sql_2);
            int i1 = sql_2.IndexOf("(");
            sql_2 = sql_2.Substring(0,i1 + 1) +"\n    " + sql_2.Substring(i1+1);


            string[][] ret = EvnovexPhp.preg_match_all(@"/(\([^\)\(\n]+,\n[^\)\(]+\))/s", sql_2, true);
            if (ret != null)
            {
                foreach (var x in ret[1])
                {
                    string sd = EvnovexPhp.preg_replace(@"\s*\n\s*", "", x);
                    sql_2 = sql_2.Replace(x, sd);
                }

            }
            return sql_2;


        }
    }
}
