/*
 * Pairs a value with an integer Id; the one-argument constructor sets Id to -1.
 */
using JetBrains.Annotations;

namespace GalraLio.Shared.Utils
{
    public struct Identifiable<T> {
        public int Id;
        public T Thing;

        public Identifiable(int id, T thing) {
            Id = id;
            Thing = thing;
        }
        
        [PublicAPI]
        public Identifiable(T thing) : this(-1, thing) {
        }
    }
}
