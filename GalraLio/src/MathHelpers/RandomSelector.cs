/*
 * Picks a random index from an array of weights, returning -1 for a null array or when the draw
 * lands past every weight's slice. Weights summing to at most 1 act as absolute chances, and the
 * gap up to 1 is a chance of no pick. Weights summing above 1 act as relative weights. The
 * multiplier overloads scale each weight before both the sum and the walk.
 */
using UnityEngine;

namespace MathHelpers
{
    public static class RandomSelector
    {
        /// <summary>
        /// Resolves to the single-argument SelectFromArray, because C# prefers the overload that
        /// needs no optional default.
        /// </summary>
        public static int SelectFrom(params float[] probabilities)
        {
            return SelectFromArray(probabilities);
        }

        public static int SelectFromWithMultiplier(float multiplier, params float[] probabilities)
        {
            return SelectFromArray(probabilities, multiplier);
        }

        public static int SelectFromArray(float[] probabilities)
        {
            if (probabilities != null)
            {
                float sum = 0f;

                for (int i = 0; i < probabilities.Length; ++i)
                {
                    sum += probabilities[i];
                }
                // A sum above 1 means relative weights: for {2, 1, 1} the sum is 4 and the draw
                // lies in 0..4, so values under 2 give 0, under 3 give 1, and the rest give 2.
                if (sum > 1)
                {
                    float rnd = Random.Range(0f, sum);
                    float accumulated = 0f;

                    for (int i = 0; i < probabilities.Length; i++)
                    {
                        float probability = probabilities[i];

                        // Each index owns the half-open slice from accumulated up to accumulated
                        // plus its weight, so a zero weight is never picked.
                        if (rnd >= accumulated && rnd < accumulated + probability)
                        {
                            return i;
                        }
                        accumulated += probability;
                    }
                }
                else
                {
                    // With a sum of at most 1 the draw still spans 0..1: for {0.2, 0.3}, draws
                    // below 0.2 give 0, below 0.5 give 1, and from 0.5 up give -1.
                    float rnd = Random.value;
                    float accumulated = 0f;

                    for (int i = 0; i < probabilities.Length; i++)
                    {
                        float probability = probabilities[i];

                        if (rnd >= accumulated && rnd < accumulated + probability)
                        {
                            return i;
                        }
                        accumulated += probability;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Once the scaled sum passes 1 the multiplier cancels out: {0.2, 0.3} times 3 becomes
        /// {0.6, 0.9}, which keeps the same 2:3 odds.
        /// </summary>
        public static int SelectFromArray(float[] probabilities, float multiplier = 1f)
        {
            if (probabilities != null)
            {
                float sum = 0f;

                for (int i = 0; i < probabilities.Length; ++i)
                {
                    sum += probabilities[i] * multiplier;
                }
                if (sum > 1)
                {
                    float rnd = Random.Range(0f, sum);
                    float accumulated = 0f;

                    for (int i = 0; i < probabilities.Length; i++)
                    {
                        float probability = probabilities[i] * multiplier;

                        if (rnd >= accumulated && rnd < accumulated + probability)
                        {
                            return i;
                        }
                        accumulated += probability;
                    }
                }
                else
                {
                    float rnd = Random.value;
                    float accumulated = 0f;

                    for (int i = 0; i < probabilities.Length; i++)
                    {
                        float probability = probabilities[i] * multiplier;

                        if (rnd >= accumulated && rnd < accumulated + probability)
                        {
                            return i;
                        }
                        accumulated += probability;
                    }
                }
            }
            return -1;
        }
    }
}
