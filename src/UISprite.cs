/*
 * Sets this object's Image sprite from a Resources path, either filePath under the global texture
 * root or a full Resources path. If no asset is found, the sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UISprite : MonoBehaviour {

	public string filePath;

	private void Start()
	{
		_createSpriteFromPath();
	}

	protected void _createSpriteFromPath()
	{
		// The null check covers only the log line; the load below always runs.
		if (filePath!=null)
		Debug.Log ("Attempting to load: " + GlobalAppVariables.s_TextureRootFolder + filePath);
		GetComponent<Image>().sprite = Resources.Load<Sprite>(GlobalAppVariables.s_TextureRootFolder + filePath);
	}

	public void recreateWithRelativePath(string newPath)
	{
		filePath = newPath;
		_createSpriteFromPath();
	}

	public void recreateWithAbsolutePath(string absPath)
	{
		GetComponent<Image>().sprite = Resources.Load<Sprite>(absPath);
	}

}
