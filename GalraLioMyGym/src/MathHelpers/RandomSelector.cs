/*
 * Picks an index from a list of weights by walking their running sums until one interval contains
 * a random pointer. It returns -1 for a null or empty array, or when the pointer falls past the
 * last interval.
 */
using UnityEngine;

namespace MathHelpers {
    public static class RandomSelector {
        public static int SelectFrom(params float[] probabilities) {
            return SelectFromArray(probabilities);
        }

        public static int SelectFromWithMultiplier(float multiplier, params float[] probabilities) {
            return SelectFromArray(probabilities, multiplier);
        }
        
        public static int SelectFromArray(float[] probabilities) {
            if (probabilities != null) {
                var len = probabilities.Length;

                var max = 0f;
                for (var i = 0; i < len; i++) {
                    max += probabilities[i];
                }

                // The pointer comes from [0, 1] when the weights sum to at most 1, and from [0,
                // sum] otherwise. For weights 0.2, 0.5, 0.3, a pointer of 0.6 lands in index 1.
                // For weights 0.2, 0.3, a pointer of 0.7 exceeds the total and yields -1.
                var pointer = max <= 1 ? Random.value : Random.Range(0, max);
                var s = 0f;
                for (var i = 0; i < len; i++) {
                    var p = probabilities[i];

                    if (pointer >= s && pointer < s + p) {
                        return i;
                    }

                    s += p;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// The multiplier scales every weight and the sum alike. Multiplier 2 turns weights 0.2 and
        /// 0.3 into 0.4 and 0.6, closing the gap that yielded -1.
        /// </summary>
        public static int SelectFromArray(float[] probabilities, float multiplier = 1f) {
            if (probabilities != null) {
                var len = probabilities.Length;

                var max = 0f;
                for (var i = 0; i < len; i++) {
                    max += probabilities[i] * multiplier;
                }

                var pointer = max <= 1 ? Random.value : Random.Range(0, max);
                var s = 0f;
                for (var i = 0; i < len; i++) {
                    var p = probabilities[i] * multiplier;

                    if (pointer >= s && pointer < s + p) {
                        return i;
                    }

                    s += p;
                }
            }

            return -1;
        }
    }
}
