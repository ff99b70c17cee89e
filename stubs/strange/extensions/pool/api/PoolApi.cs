// Stand-in for StrangeIoC (strange.extensions.pool.api): a pool of reusable instances.
using System;

namespace strange.extensions.pool.api
{
    public interface IPool
    {
        Type poolType { get; set; }
        object GetInstance();
        void ReturnInstance(object value);
    }

    public interface IPool<T> : IPool
    {
        new T GetInstance();
    }
}
