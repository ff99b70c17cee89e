/*
 * Formats a color as #RRGGBB, dropping alpha. Channels are clamped to 0..1 and truncated, so 0.5
 * becomes 127 (7F).
 */
namespace UnityEngine
{
    public static class ColorExtension
    {
        public static string ToRGBHex(this Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            f = Mathf.Clamp01(f);
            return (byte) (f*255);
        }
    }
}
