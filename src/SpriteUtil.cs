/*
 * Builds sprites with a centred pivot from an image file on disk, a whole texture or a rectangle
 * of one. A missing file or a null texture returns null.
 */
using UnityEngine;
using System.IO;

public static class SpriteUtil
{
	public static Sprite convertToSprite(string texturePath)
	{
		Texture2D tex = null;
		if (File.Exists(texturePath))
		{
			var fileData = File.ReadAllBytes(texturePath);
			tex = new Texture2D(2, 2);
			tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
			return convertToSprite (tex);
		}
		return null;
	}
	public static Sprite convertToSprite(Texture2D texture)
	{
		if (texture!=null)
		return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		return null;
	}

	/// <summary>
	/// maxX and maxY are passed as the rectangle's width and height, since Rect takes x, y, width,
	/// height.
	/// </summary>
	public static Sprite convertToSpriteFromCoords(Texture2D texture, int x, int y, int maxX, int maxY)
	{
		if (texture!=null)
			return Sprite.Create(texture, new Rect(x, y, maxX, maxY), new Vector2(0.5f, 0.5f));
			return null;
	}
}
