/*
 * Creates a new width-by-height Texture2D filled with one color by setting every pixel, then calls
 * Apply to upload it.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.RenderHelpers {
public static class TextureHelper {
	public static Texture2D MakeColoredTexture(int width, int height, Color col)
	{
		Color[] pix = new Color[width * height];
		
		for (int i = 0; i < pix.Length; i++)
			pix[i] = col;
		
		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();
		
		return result;
	}

}

} // namespace
