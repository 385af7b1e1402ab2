/*
 * Copies a texture's pixels once at construction and serves per-pixel colour lookups from that
 * copy, clamping coordinates to the image.
 */
using UnityEngine;

public class BitmapData
{
	public int height;
	public int width;

	private Color[] pixels;
	public BitmapData(Texture2D texture)
	{
		height = texture.height;
		width = texture.width;

		pixels = texture.GetPixels();
	}

	public Color getPixelColor(int x, int y)
	{
		// Out-of-range coordinates clamp to the nearest edge, so x = -3 reads column 0 and x =
		// width + 5 reads column width - 1.
		if (x >= width) x = width - 1;
		if (y >= height) y = height - 1;
		
		if (x < 0) x = 0;
		if (y < 0) y = 0;

		// GetPixels returns rows one after another, so row y starts at y * width.
		return pixels[y * width + x];
	}
}
