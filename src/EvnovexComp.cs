/*
 * Wraps a two-argument comparison delegate as a non-generic IComparer, so sort routines that take
 * an IComparer can use a lambda; the private constructor leaves Exe as the only way to build one.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace GardeTix
{
    public class EvnovexComp:IComparer
    {
        /// <summary>
        /// php的usort函数声明，参数就是一个object1，object2之类，实现C#的IComparer接口
        /// </summary>
        public static EvnovexComp Exe(Func<object, object, int> fuc)
        {
            return new EvnovexComp(fuc);
        }
        private Func<object, object, int> CB = null;
        private EvnovexComp(Func<object, object, int> fuc) {
            CB = fuc;
        }
        /// <summary>
        /// The result is the delegate's own return value, with no checks added.
        /// </summary>
        public int Compare(object x, object y)
        {
            return CB(x, y);
        }
    }
}
