/*
 * Event arguments that carry one value of type T, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace GardeTix
{
    public class EvnovexEventArgs<T>:System.EventArgs
    {
        public EvnovexEventArgs(T t)
        {
            data = t;
        }
        public T data { get; }
    }
}
