/*
 * Typed pool: the constructor records T as the pool type, and GetInstance casts the base pool's
 * result to T.
 */
using strange.extensions.pool.api;
using UnityEngine;
using strange.framework.api;
using JetBrains.Annotations;

namespace strange.extensions.pool.impl
{
    public class Pool<T> : Pool, IPool<T>
    {
        public Pool()
        {
            poolType = typeof(T);
        }

        public T GetInstance()
        {
            return (T)base.GetInstance();
        } 
    }
}
