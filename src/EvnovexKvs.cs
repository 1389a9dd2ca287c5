/*
 * String dictionary with a PHP-named helper that copies the keys into a new list, unaffected by
 * later dictionary changes.
 */
using System;
using System.Collections.Generic;

namespace GardeTix
{
    /// <summary>
    /// 字符串键值对，按加入顺序，php的关联数组
    /// </summary>
    public class EvnovexKvs : Dictionary<string, string>
    {
        /// <summary>
        /// php的array_keys，返回全部键
        /// </summary>
        public List<string> Array_keys()
        {
            return new List<string>(Keys);
        }
    }
}
