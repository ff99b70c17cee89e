// Stand-in for StrangeIoC (strange.extensions.pool.impl): the untyped pool (the game declares the
// typed Pool<T> on top of it). GetInstance hands back a returned instance, or asks the instance
// provider for a new one of poolType; ReturnInstance makes an instance available again.
using System;
using System.Collections.Generic;
using strange.extensions.pool.api;
using strange.framework.api;

namespace strange.extensions.pool.impl
{
    public class Pool : IPool
    {
        private readonly Stack<object> available = new Stack<object>();
        private readonly HashSet<object> availableSet = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public IInstanceProvider instanceProvider { get; set; }

        public Type poolType { get; set; }

        public object GetInstance()
        {
            if (available.Count > 0)
            {
                var instance = available.Pop();
                availableSet.Remove(instance);
                return instance;
            }
            if (instanceProvider == null)
                throw new InvalidOperationException("Pool of " + poolType + " is empty and has no instance provider.");
            return instanceProvider.GetInstance(poolType);
        }

        public void ReturnInstance(object value)
        {
            if (value != null && availableSet.Add(value)) available.Push(value);
        }
    }
}
