using System;

namespace GardeTix
{
    public class EvnovexEventArgs1<T>:System.EventArgs
    {
        public EvnovexEventArgs1(T t)
        {
            data = t;
        }
        public T data { get; }
    }
}
