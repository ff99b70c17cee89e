/*
 * MakeTEnum lazily yields five new T instances; MakeTArray runs it to completion and returns a
 * five-element array.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Core
{
    public class TestGeneric
    {
        public T[] MakeTArray<T>() where T : new() => MakeTEnum<T>().ToArray();

        public IEnumerable<T> MakeTEnum<T>() where T : new()
        {
            for (var i = 0; i < 5; i++)
            {
                yield return new T();
            }
        }
    }
}
