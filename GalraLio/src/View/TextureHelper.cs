/*
 * Builds a width-by-height texture with every pixel set to one colour; for example, 2×3 fills six
 * pixels, and Apply uploads them to the GPU.
 */
using UnityEngine;

namespace View
{
    public static class TextureHelper
    {
        public static Texture2D MakeColoredTexture(int width, int height, Color col)
        {
            var pixels = new Color[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = col;
            }
            var result = new Texture2D(width, height);
            result.SetPixels(pixels);
            result.Apply();
            return result;
        }
    }
}
